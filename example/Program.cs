// Does Unity's part on the stand-in in stubs/UnityEngine: builds the scenes, feeds the typed input, runs the frames.
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// Each entry of this array, by its index, builds one scene's objects. Engine.Boot(0) then clears
// time, PlayerPrefs and input and builds scene 0.
Game.Setup();
Engine.Boot(0);
string line;
// Each input line is one command. The loop ends when input ends, and any exception other than the
// two caught below ends the program.
while ((line = Console.ReadLine()) != null)
{
	// A blank line gives an empty array, so w[0] throws IndexOutOfRangeException and the line is
	// reported as skipped. The same happens to a command that is missing its argument.
	var w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
	try
	{
		switch (w[0])
		{
			case "click":
				// Calls the named public method, with no arguments, on every MonoBehaviour of a
				// live object that has it. The call goes directly, not through Engine.Send; "click
				// Next" reaches Menu.Next.
				foreach (var b in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>()) b.GetType().GetMethod(w[1])?.Invoke(b, null);
				break;
			// The button stays held until a release of the same name. Pressing it twice still
			// leaves one entry in the set.
			case "press": Input.buttons.Add(w[1]); break;
			case "release": Input.buttons.Remove(w[1]); break;
			// The value stays until it is set again.
			case "axis": Input.axes[w[1]] = Number(w[2]); break;
			case "mouse": Input.mousePosition = new Vector3(Number(w[1]), Number(w[2]), 0); break;
			case "wait":
				// Seconds round to whole 0.02 s frames: "wait 1" runs 50 frames, while "wait 0.01"
				// runs none yet still prints a line.
				Engine.Run(Number(w[1]));
				Console.WriteLine(Shown());
				break;
			// An unknown first word is reported the same way as a malformed command.
			default: throw new FormatException();
		}
	}
	catch (Exception e) when (e is FormatException or IndexOutOfRangeException)
	{
		Console.WriteLine("skipped, not a command: " + line);
	}
}

// The invariant culture makes "0.5" parse the same in every locale. Text that is not a number
// throws FormatException, which the loop reports.
static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);

// One line of what the screen would show.
static string Shown()
{
	var s = $"t={Time.time:F2} scene={SceneManager.GetActiveScene().buildIndex} Control={PlayerPrefs.GetInt("Control")} fade={GUI.color.a:F2}";
	var player = GameObject.Find("Player");
	// Menu and intro have no Player, so their line ends here. Once Player is found, Cube_Score is
	// looked up with no null check.
	if (player == null) return s;
	var pc = player.GetComponent<PlayerController>();
	var score = GameObject.Find("Cube_Score").GetComponent<Score>();
	var final = GameObject.Find("Final_Score");
	return s + $" player={player.transform.position} aim={pc.Mira.transform.forward} anim={pc.Anim.state ?? "idle"} ready={pc.Particula.activeSelf}"
		+ $" enemies={GameObject.FindGameObjectsWithTag("Enemy").Length} score={(score.ScoreText.activeSelf ? score.ScoreText.GetComponent<Text>().text : "hidden")}"
		+ (final == null ? "" : $" final={final.GetComponent<Text>().text}") + $" cube={score.transform.position} fov={Camera.main.fieldOfView:F1}";
}

// Each scene's objects, with what the scripts look up or are handed; no art, a blank fade texture.
public static class Game
{
	/// <summary>
	/// The index is the scene's build index: 0 menu, 1 intro, 2 arena. Engine.Load runs the entry
	/// after dropping the previous scene's objects.
	/// </summary>
	public static void Setup() => Engine.scenes = new Action[] { () => Faded("Menu").AddComponent<Menu>(), () => Faded("Intro").AddComponent<IntroSkipper>(), Arena };

	static GameObject Faded(string name)
	{
		var o = new GameObject(name);
		o.AddComponent<Fading>().fadeOutTexture = new Texture2D(1, 1);
		return o;
	}

	/// <summary>
	/// The collider is centred on position and size is its whole extent, so a wall of depth 1 at
	/// 5.5 spans 5 to 6.
	/// </summary>
	static GameObject Box(GameObject o, string tag, Vector3 position, Vector3 size)
	{
		o.tag = tag;
		o.transform.position = position;
		o.AddComponent<Collider>().size = size;
		return o;
	}

	static GameObject Orbit(string name, GameObject player, float x)
	{
		var o = new GameObject(name);
		o.transform.position = player.transform.position + new Vector3(x, 0, 0);
		var r = o.AddComponent<ParticleRotate>();
		r.Player = player;
		r.y = 1;
		return o;
	}

	static void Arena()
	{
		// The MainCamera tag lets Camera.main find it. Its height of 10 over the origin is what
		// the viewport mapping measures mouse aim against.
		var camera = Faded("Main Camera");
		camera.tag = "MainCamera";
		camera.transform.position = new Vector3(0, 10, 0);
		camera.AddComponent<Camera>();
		// The floor's surface is at height 0.5, inside walls around the 10 by 10 square.
		var floor = Box(new GameObject("Floor"), "Floor", new Vector3(0, 0, 0), new Vector3(10, 1, 10));
		floor.AddComponent<Animator>();
		floor.AddComponent<GroundController>();
		// The inner faces sit at ±5. A wall centred on x = 0 runs 12 along x, and the others run
		// 12 along z; for example (5.5, 0) gets size (1, 2, 12), so the corners close.
		foreach (var (x, z) in new[] { (5.5f, 0f), (-5.5f, 0f), (0f, 5.5f), (0f, -5.5f) })
			Box(new GameObject("Wall"), "Wall", new Vector3(x, 1, z), new Vector3(x == 0 ? 12 : 1, 2, z == 0 ? 12 : 1));
		new GameObject("bomb").AddComponent<Animator>();
		new GameObject("Final_Score").AddComponent<Text>();
		var text = new GameObject("ScoreText");
		text.AddComponent<Text>();
		// From its grid height of -2.81 the bomb's zone reaches just above the floor's surface.
		var cube = Box(new GameObject("Cube_Score"), "Score", new Vector3(-0.22f, -2.81f, -0.27f), new Vector3(1.56f, 6.7f, 1.56f));
		// This adds a trigger collider of the same size beside the solid one from Box, so the cube
		// gets trigger messages as well as collisions.
		var zone = cube.AddComponent<Collider>();
		zone.size = cube.GetComponent<Collider>().size;
		zone.isTrigger = true;
		cube.AddComponent<Score>().ScoreText = text;

		var player = Box(new GameObject("Player"), "Player", new Vector3(0, 1, -3), new Vector3(0.6f, 1, 0.6f));
		var pc = player.AddComponent<PlayerController>();
		pc.Anim = player.AddComponent<Animator>();
		player.AddComponent<AudioSource>();
		pc.Mira = new GameObject("Mira");
		pc.Particula = Orbit("Particula", player, 0.5f);
		pc.Particula2 = Orbit("Particula2", player, -0.5f);
		new GameObject("shot").AddComponent<ParticleSystem>();
		// ParticleBlink and Enemy are out of play, so no lookup finds them until they are cloned.
		// A clone's name ends in "(Clone)".
		pc.ParticleBlink = Engine.Prefab("ParticleBlink");
		pc.ParticleBlink.AddComponent<ParticleSystem>();

		var enemy = Box(Engine.Prefab("Enemy"), "Enemy", new Vector3(0, 1, 0), new Vector3(0.6f, 1, 0.6f));
		// Drag 2 scales velocity by 1 - 2 × 0.02 = 0.96 each frame, so a push dies away.
		enemy.AddComponent<Rigidbody>().drag = 2;
		enemy.AddComponent<EnemyController>().AnimEnemy = enemy.AddComponent<Animator>();
		new GameObject("EnemySpawner").AddComponent<EnemySpawner>()._enemy = enemy;
	}
}
