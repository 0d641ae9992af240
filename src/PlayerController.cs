/*
 * Handles the player each frame: movement, aiming a marker object, a cone knockback attack and a
 * short forward teleport, each gated by a one-second cooldown. Start reads the Control preference
 * to choose between stick and mouse aiming. Once the score object sets Morte or GameOver, the
 * camera zooms in and the final score is shown. Death also stops all input.
 */
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class PlayerController : MonoBehaviour 
{
	public GameObject Mira;
	public GameObject Particula;
	public  GameObject Particula2;
	public Animator Anim;
	public bool Morte;
	public int Control = 1;

	GameObject FinalScore;
	GameObject Score;

	public GameObject ParticleBlink;
	
	public bool control;


	float attackCoolDown = 1;
	float attackTime = 0.2f;
	
	float teleportCoolDown = 1;
	float teleportTime = 1;
	public bool GameOver;

	// Use this for initialization
	void Start () 
	{
		Particula.SetActive (false);
		// Find only sees active objects, so the label must start active in the scene and is hidden
		// here until the end.
		FinalScore = GameObject.Find ("Final_Score");
		FinalScore.SetActive (false);
		Score = GameObject.Find ("Cube_Score");
		PlayerPrefs.GetInt ("Control");
		Control = PlayerPrefs.GetInt ("Control");

		// A missing preference reads as 0, which selects stick aiming.
		if (Control == 0)
		{
			control = true;
		}

		if (Control == 1) 
		{
			control = false;
		}
	}

	// Update is called once per frame
	void Update () 
	{
		if (GameOver == true)
		{
			// Each frame closes 5% of the remaining gap, so the view narrows smoothly toward 22
			// degrees.
			Camera.main.fieldOfView =  Mathf.Lerp(Camera.main.fieldOfView, 22, 0.05f);
			FinalScore.SetActive (true);
			FinalScore.GetComponent<Text>().text = "Final Score: " + Score.GetComponent<Score> ().Point;
			Score.GetComponent<Score> ().ScoreText.SetActive (false);
		}

		if (Morte == true)
		{
			Camera.main.fieldOfView = Mathf.Lerp(Camera.main.fieldOfView, 22, 0.05f);
			Anim.Play ("death");
			FinalScore.SetActive (true);
			FinalScore.GetComponent<Text>().text = "Final Score: " + Score.GetComponent<Score> ().Point;
			Score.GetComponent<Score> ().ScoreText.SetActive (false);
		}

		if (Morte == false)
		{
			Move();
			Aim();
			Attack();
			Teleport();

			// The particles show that a teleport is ready.
			if (teleportTime >= teleportCoolDown)
			{
				Particula.SetActive (true);
				Particula2.SetActive (true);
			}else{
				Particula.SetActive (false);
				Particula2.SetActive (false);
			}
		}
		
	}
	void Move()
	{
	
		// Movement is three units per second along the local axes, scaled by the axis input.
		float h = Input.GetAxis ("Horizontal") * Time.deltaTime * 3;
		float v = Input.GetAxis ("Vertical") * Time.deltaTime * 3;

		

		transform.Translate (h, 0, v);
	
	}
	
	void Aim()
	{
		float h = Input.GetAxis ("RotacaoX");
		float v = Input.GetAxis ("RotacaoY");
		
		float x = Input.mousePosition.x;
		float y = Input.mousePosition.y;
		
		Vector3 playerOnScreen = Camera.main.WorldToViewportPoint(transform.position);
			
	
		// The player is taken to screen pixels, where the mouse is, so the offset keeps the screen's
		// proportions.
		x = x - playerOnScreen.x * Screen.width;
		y = y - playerOnScreen.y * Screen.height;
		
		
		float norma = Mathf.Sqrt(x*x + y*y);
		x /= norma;
		y /= norma;
	
		float ang = Mathf.Atan2(h, v);

		if (control == false)
		{
			// Atan2(x, y) measures from screen up, turning clockwise, so a mouse straight to the
			// right gives 90 degrees about Y. Multiplying by 180/3.14 converts radians to degrees.
			ang = Mathf.Atan2(x, y);
			Mira.transform.rotation = Quaternion.identity;
			Mira.transform.Rotate(0, 180 * ang / (3.14f), 0);
			
		}

		if (control == true)
		{

			//por controle
			if(Mathf.Abs(h) > 0 || Mathf.Abs(v) > 0)
			{
				// Aim only updates while the stick is deflected, so it keeps its last direction
				// when the stick is released.
				Mira.transform.rotation = Quaternion.identity;
				Mira.transform.Rotate(0, 180 * ang / (3.14f), 0);
			}
		}
		
	}
	
	void Attack()
	{

		// The timer starts at 0.2 against a 1 second cooldown, so the first attack is ready 0.8
		// seconds in.
		attackTime += Time.deltaTime;
		bool atackInput = false;
		float triggerValue = 	Input.GetAxis("Skill");

		// On a controller one trigger axis serves both skills: negative values attack and positive
		// values teleport.
		if((control == true) && triggerValue <= -0.1f)
		{
				atackInput = true;
		}
		if(Input.GetButton ("Fire2"))
		{
				atackInput = true;
		}


		if (atackInput && attackTime >= attackCoolDown  )
		{
			GameObject.Find("shot").GetComponent<ParticleSystem>().Play();
			Anim.Play("Attack");
			GetComponent<AudioSource>().Play();
			attackTime = 0;
			
			GameObject[] enemys = GameObject.FindGameObjectsWithTag("Enemy");
			
			for(int i = 0; i < enemys.Length; i++)
			{
				Vector3 dirToEnemy = enemys[i].transform.position - transform.position;
				
				float distToEnemy = Vector3.Distance(enemys[i].transform.position, transform.position);
				float angBetween  = Vector3.Angle(dirToEnemy, Mira.transform.forward);
				
				// Only enemies inside a 45 degree half-angle cone around the aim and closer than 4
				// units are hit.
				if (angBetween < 45 && distToEnemy < 4)
				{
					// The offset's length equals the distance, so the impulse always has magnitude
					// 8 and only its direction varies; e.g. at 2 units the offset is scaled by 4.
					enemys[i].GetComponent<Rigidbody>().AddForce(dirToEnemy * (8 / distToEnemy), ForceMode.Impulse);
				}
				
			}	
			
		}
		
		
	}

	void Teleport()
	{
		float triggerValue = Input.GetAxis("Skill");
		Vector3 forwardVector;
		bool teleportInput = false;

		forwardVector = Mira.transform.forward;

		// The timer starts at 1, equal to the cooldown, so teleport is ready from the first frame.
		teleportTime += Time.deltaTime;
		
		
		if((control == true) && triggerValue >= 0.1f)
		{
			teleportInput = true;
		}
		
		if(Input.GetButton("Fire1"))
		{
			teleportInput = true;
		}
		
		
		if (teleportInput && teleportTime >= teleportCoolDown)
		{
			
			// The farthest spot, 1.5 units ahead, is tried first, then the distance steps back by
			// 0.1 while it stays above 0.5, and the first clear spot is taken.
			for (float i = 1.5f; i > 0.5f && teleportTime >= teleportCoolDown; i-= 0.1f)
			{
				
				
				Vector3 p =  transform.position + forwardVector * i;
				Debug.Log(forwardVector);

				
				Collider[] colliders = Physics.OverlapSphere( p , 0.2f);
				
				bool valid = true;
				
				for (int j = 0; j < colliders.Length; j++)
				{
					// A spot is clear when the 0.2 radius sphere touches only Floor or Score
					// colliders, or touches nothing.
					if(colliders[j].tag != "Floor" && colliders[j].tag != "Score")
					{
						valid = false;
						
					}
				}
				if (valid)
				{
					// The blink effect is left at the old position before the move.
					Instantiate(ParticleBlink, transform.position, transform.rotation);

					transform.position += forwardVector * i;
					teleportTime = 0;
					break;
				}
				
				
			}
		 
		}
		
		
	}
	
	
}
