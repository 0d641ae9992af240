/*
 * Tests the example's scenes by stepping frames directly. Each test boots a scene through
 * Engine.Boot, which resets time, PlayerPrefs and input; it then sets input fields, runs frames
 * with Run, Frame or Until, and checks what objects, animators and texts show. The engine's state
 * is static and shared across tests, so the assembly attribute turns off parallel runs, and the
 * static constructor fills the scene list once. Arena sets Control before the arena's first frame
 * and returns the player, and Logged captures what one frame writes through Debug.Log, which goes
 * to standard error.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// One test a job of shared/JOBS.md: the scenes are the example's, run by the stand-in's frames.
public class JobTests
{
	/// <summary>
	/// y 1 is the height at which player and enemies stand; x and z are the cube's centre.
	/// </summary>
	static readonly Vector3 Zone = new Vector3(-0.22f, 1, -0.27f);	// on Cube_Score where the arena starts it
	/// <summary>
	/// This point lies within the inner wall faces at ±5.
	/// </summary>
	static readonly Vector3 Safe = new Vector3(4.5f, 1, 4.5f);	// where the bomb never reaches

	static int SceneIndex => SceneManager.GetActiveScene().buildIndex;
	static GameObject[] Enemies => GameObject.FindGameObjectsWithTag("Enemy");
	static Score Bomb => GameObject.Find("Cube_Score").GetComponent<Score>();
	static Animator Animator(string name) => GameObject.Find(name).GetComponent<Animator>();
	static string FinalScore => GameObject.Find("Final_Score").GetComponent<Text>().text;

	static JobTests() => Game.Setup();

	static PlayerController Arena(int control)
	{
		Engine.Boot(2);
		PlayerPrefs.SetInt("Control", control);
		Engine.Frame();
		return GameObject.Find("Player").GetComponent<PlayerController>();
	}

	// Runs frames until the condition holds, for at most the given seconds, and gives the game time then.
	static float Until(Func<bool> condition, float seconds)
	{
		// Runs at most seconds / 0.02 frames, so 5 s gives 250, and stops as soon as the condition
		// holds. The time is returned even on timeout, so the callers' range checks catch a
		// condition that never held.
		for (int i = 0; i < seconds / 0.02f && !condition(); i++) Engine.Frame();
		return Time.time;
	}

	// What a frame writes to the log.
	static string Logged()
	{
		var error = Console.Error;
		var log = new StringWriter();
		// Standard error is swapped for a buffer only around the one frame and then restored; Trim
		// drops the trailing newline.
		Console.SetError(log);
		Engine.Frame();
		Console.SetError(error);
		return log.ToString().Trim();
	}

	[Fact]
	public void MenuStoresTheAimingAndStartsTheIntro()
	{
		Engine.Boot(0);
		var menu = GameObject.Find("Menu").GetComponent<Menu>();
		menu.OnckickComp();
		Assert.Equal("1", Logged());
		menu.OnckickControle();
		Assert.Equal(0, PlayerPrefs.GetInt("Control"));
		menu.Next();
		// LoadScene takes effect at the end of a frame, so one frame must run before the index
		// changes.
		Engine.Frame();
		Assert.Equal(1, SceneIndex);
	}

	[Fact]
	public void IntroLoadsTheArenaAfter17SecondsOrWhileFire1IsHeld()
	{
		Engine.Boot(1);
		Assert.Equal("0.02", Logged());
		// 16.9 s is 845 frames, which is still the intro; 0.2 s more brings the time to 17.1,
		// which is past the switch.
		Engine.Run(16.9f);
		Assert.Equal(1, SceneIndex);
		Engine.Run(0.2f);
		Assert.Equal(2, SceneIndex);
		Engine.Boot(1);
		Input.buttons.Add("Fire1");
		Engine.Frame();
		Assert.Equal(2, SceneIndex);
	}

	[Fact]
	public void SceneFadesInAndBeginFadeFadesOut()
	{
		Engine.Boot(0);
		Assert.InRange(Until(() => GUI.color.a == 0, 5), 3.3f, 3.4f);
		Assert.Equal(0.3f, GameObject.Find("Menu").GetComponent<Fading>().BeginFade(1));
		Engine.Run(1);
		Assert.Equal(0.3f, GUI.color.a, 2);
		GameObject.Find("Menu").GetComponent<Menu>().Next();
		Engine.Run(0.04f);
		Assert.Equal(1 - 0.006f, GUI.color.a, 3);
	}

	[Fact]
	public void AxesMoveThePlayerAt3UnitsASecond()
	{
		var player = Arena(1).transform;
		Input.axes["Horizontal"] = 1;
		Input.axes["Vertical"] = -1;
		Engine.Run(1);
		// 50 frames at 3 units a second move the player from (0, -3) to (3, -6).
		Assert.Equal(3, player.position.x, 2);
		Assert.Equal(-6, player.position.z, 2);
	}

	[Fact]
	public void MiraTurnsToTheMouseOrTheStickAsControlSays()
	{
		foreach (var mouse in new[] { 1, 7 })
		{
			var pc = Arena(mouse);
			// With the camera at the origin and orthographicSize 5, one unit is 60 pixels both
			// ways, centred at (400, 300). The player at z -3 therefore sits at (400, 120).
			Input.mousePosition = new Vector3(600, 120, 0);	// right of the player on the screen
			Engine.Frame();
			Assert.Equal(1, pc.Mira.transform.forward.x, 2);
			// An offset of 100 pixels across and 100 up is the same distance in x and z, so the
			// aim is at 45°.
			Input.mousePosition = new Vector3(500, 220, 0);	// diagonal on the 800 by 600 screen
			Engine.Frame();
			Assert.Equal(pc.Mira.transform.forward.x, pc.Mira.transform.forward.z, 2);
		}
		// Control 0 ignores the mouse. RotacaoY -1 turns the aim to -z, and a zero axis keeps the
		// last aim.
		var pad = Arena(0);
		Input.mousePosition = new Vector3(600, 120, 0);
		Input.axes["RotacaoY"] = -1;
		Engine.Frame();
		Assert.Equal(-1, pad.Mira.transform.forward.z, 2);
		Input.axes["RotacaoY"] = 0;
		Engine.Frame();
		Assert.Equal(-1, pad.Mira.transform.forward.z, 2);
	}

	[Fact]
	public void AttackPushesEnemiesInTheConeOnceASecond()
	{
		var pc = Arena(1);
		Input.mousePosition = new Vector3(400, 500, 0);	// ahead, along +z
		Engine.Run(1);
		var e = Enemies;
		foreach (var x in e) x.transform.position = Safe;	// in the cone, 8.7 away
		// e[0] stands 1.5 ahead of the player along +z and e[1] stands 1.5 behind.
		e[0].transform.position = new Vector3(0, 1, -1.5f);
		e[1].transform.position = new Vector3(0, 1, -4.5f);	// behind
		Input.axes["Skill"] = -1;	// the gamepad's trigger, no attack with the mouse
		Engine.Frame();
		Assert.Null(pc.Anim.state);
		Input.buttons.Add("Fire2");
		Engine.Frame();
		Assert.Equal(new[] { 8f, 0, 0, 0, 0 }, e.Select(x => (float)Math.Round(x.GetComponent<Rigidbody>().velocity.magnitude, 3)));
		Assert.True(e[0].GetComponent<Rigidbody>().velocity.z > 7.9f);
		Assert.Equal("Attack", pc.Anim.state);
		Assert.True(GameObject.Find("shot").GetComponent<ParticleSystem>().isPlaying);
		Assert.True(pc.GetComponent<AudioSource>().isPlaying);

		var body = e[0].GetComponent<Rigidbody>();
		body.velocity = new Vector3(0, 0, 0);
		e[0].transform.position = new Vector3(0, 1, -1.5f);
		// Within the second after the attack, holding Fire2 pushes nothing; at 1.1 s it pushes
		// again.
		Engine.Run(0.9f);
		Assert.Equal(0, body.velocity.magnitude);
		Engine.Run(0.2f);
		Assert.True(body.velocity.magnitude > 0);

		var pad = Arena(0);
		Engine.Run(1);
		Input.axes["Skill"] = -0.1f;
		Engine.Frame();
		Assert.Equal("Attack", pad.Anim.state);
	}

	[Fact]
	public void BlinkGoesToTheFarthestClearSpotOnceASecond()
	{
		var pc = Arena(0);	// Mira keeps +z
		Input.buttons.Add("Fire1");
		Engine.Frame();
		Assert.Equal(-1.5f, pc.transform.position.z, 2);
		Assert.Equal(-3, GameObject.Find("ParticleBlink(Clone)").transform.position.z);
		Assert.False(pc.Particula.activeSelf);
		foreach (var e in Enemies) e.transform.position = Safe;
		Engine.Run(0.9f);
		Assert.Equal(-1.5f, pc.transform.position.z, 2);
		Input.buttons.Clear();
		Engine.Run(0.2f);
		Assert.True(pc.Particula.activeSelf && pc.Particula2.activeSelf);

		// The wall's inner face is at z 5. Ending at 4.65 to 4.75 leaves the player's half depth
		// of 0.3 just inside it.
		pc.transform.position = new Vector3(0, 1, 3.5f);	// 1.5 from the wall's face
		Input.axes["Skill"] = 0.1f;
		Engine.Frame();
		Assert.InRange(pc.transform.position.z, 4.65f, 4.75f);
	}

	[Fact]
	public void ParticlesOrbitThePlayerAt100DegreesASecond()
	{
		var pc = Arena(1);
		var particle = pc.Particula2.transform;
		var from = particle.position - pc.transform.position;
		Engine.Run(0.9f);
		var offset = particle.position - pc.transform.position;
		// 90° in 0.9 s is 100° a second, and the radius stays 0.5.
		Assert.Equal(90, Vector3.Angle(from, offset), 1);
		Assert.Equal(0.5f, offset.magnitude, 3);
	}

	// Puts the enemy at one spot and the other in turn for 8 s and gives its largest step and turn in a frame.
	static (float step, float turn) Largest(GameObject enemy, Vector3 at, Vector3 other)
	{
		float step = 0, turn = 0;
		for (int i = 0; i < 400; i++)
		{
			// The position is reset before each frame, so step measures one frame's move and never
			// builds up over frames. 400 frames are 8 s.
			var spot = enemy.transform.position = i % 2 == 0 ? at : other;
			var from = enemy.transform.forward;
			Engine.Frame();
			step = Math.Max(step, Vector3.Distance(enemy.transform.position, spot));
			turn = Math.Max(turn, Vector3.Angle(from, enemy.transform.forward));
		}
		return (step, turn);
	}

	[Fact]
	public void EnemiesDanceWanderTurnFromWallsAndSlowInTheZone()
	{
		Arena(1);
		Engine.Run(0.1f);
		var enemy = Enemies[0];
		Assert.InRange(enemy.GetComponent<EnemyController>().RandomTime, 3, 5);
		Assert.InRange(enemy.GetComponent<Animator>().GetInteger("Dance"), 0, 2);
		// 0.008 a frame is 0.4 units a second inside the zone, against 0.02, or 1 a second,
		// outside it.
		Assert.Equal(0.008f, Largest(enemy, Zone, Zone).step, 3);
		Assert.Equal(0.02f, Largest(enemy, Safe, Safe).step, 3);
		// 3.6° a frame is 180° a second.
		Assert.Equal(3.6f, Largest(enemy, new Vector3(4.9f, 1, 0), new Vector3(4, 1, 0)).turn, 1);	// touching the wall, then not

		Bomb.TimeScore = true;
		enemy.transform.position = Zone;
		Engine.Frame();
		Bomb.TimeScore = false;
		Engine.Run(1);
		Assert.Equal(4, enemy.GetComponent<Animator>().GetInteger("Dance"));
	}

	[Fact]
	public void TenWavesOfFiveEnemies()
	{
		Arena(1);
		Engine.Run(0.1f);
		Assert.Equal(5, Enemies.Length);
		Assert.All(Enemies, e => Assert.True(Math.Abs(e.transform.position.x) <= 5.1f && Math.Abs(e.transform.position.z) <= 5.1f && e.transform.position.y == 1));
		Engine.Run(20);
		Assert.Equal(10, Enemies.Length);
		// 0.1 + 20 + 159.8 is 179.9 s. The wave at 180 s adds five, and none comes in the 20 s
		// after it.
		Engine.Run(159.8f);
		int before = Enemies.Length;
		Engine.Run(0.2f);
		Assert.Equal(before + 5, Enemies.Length);
		Engine.Run(20);
		Assert.Equal(before + 5, Enemies.Length);
	}

	[Fact]
	public void BombScoresEachEnemyInTheBlastOnce()
	{
		Arena(1).transform.position = Safe;
		var bomb = Animator("bomb");
		Engine.Run(32.3f);
		Assert.Null(bomb.state);
		foreach (var e in Enemies) e.transform.position = Safe;
		var hit = Enemies[0];
		hit.transform.position = Zone;
		Engine.Run(0.2f);
		Assert.Equal("Explode", bomb.state);
		Engine.Run(1.5f);
		Assert.Equal(1, Bomb.Point);
		Assert.True(hit.transform.position.y > 1);
		Assert.Equal("Score: 1", Bomb.ScoreText.GetComponent<Text>().text);
		Engine.Run(1.5f);
		Assert.DoesNotContain(hit, Enemies);
		var cube = Bomb.transform.position;
		Assert.Equal(-2.81f, cube.y, 3);
		// The cube's centre lands on a grid of 0.78 from (-0.22, -0.27) with k from -5 to 4; for
		// example, k = 1 gives x 0.56.
		foreach (var k in new[] { (cube.x + 0.22f) / 0.78f, (cube.z + 0.27f) / 0.78f })
			Assert.True(Math.Abs(k - Math.Round(k)) < 0.001 && k > -5.01f && k < 4.01f);

		// The surviving enemy is set on the cube's new spot, so a forced score counts it a second
		// time.
		Enemies[0].transform.position = new Vector3(cube.x, 1, cube.z);
		Bomb.TimeScore = true;
		Engine.Run(0.1f);
		Assert.Equal(2, Bomb.Point);
	}

	[Fact]
	public void PlayerCaughtInTheBlastDiesAndNoBombFollows()
	{
		var pc = Arena(1);
		Engine.Run(33);
		pc.transform.position = Zone;
		Engine.Run(1);
		Assert.True(pc.Morte);
		Assert.Equal("death", pc.Anim.state);
		Assert.InRange(Camera.main.fieldOfView, 22, 59);
		Assert.Equal("Final Score: " + Bomb.Point, FinalScore);
		Assert.False(Bomb.ScoreText.activeSelf);
		Animator("bomb").state = null;
		Engine.Run(45);
		Assert.Null(Animator("bomb").state);
	}

	[Fact]
	public void GameIsOver2SecondsAfterTheLastBombThenTheMenuLoads()
	{
		var pc = Arena(1);
		pc.transform.position = Safe;
		// The game ends between 250.2 and 250.3 s, and the menu loads 5 s later.
		Assert.InRange(Until(() => pc.GameOver, 260), 250.2f, 250.3f);
		Engine.Frame();
		Assert.Equal("Final Score: " + Bomb.Point, FinalScore);
		Assert.False(Bomb.ScoreText.activeSelf);
		Assert.True(Camera.main.fieldOfView < 60);
		Assert.InRange(Until(() => SceneIndex == 0, 10), 255.2f, 255.3f);
	}

	[Fact]
	public void GroundPlaysARandomWaveEvery5To8Seconds()
	{
		Arena(1);
		var ground = Animator("Floor");
		float first = Until(() => ground.state != null, 5);
		// The 0.05 margin allows for a 4 s mark that lands on a 0.02 s frame.
		Assert.InRange(first, 2, 4.05f);
		Assert.Matches("^Wave[1-4]$", ground.state);
		ground.state = null;
		Assert.InRange(Until(() => ground.state != null, 10) - first, 5, 8.05f);
	}
}
