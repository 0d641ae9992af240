/*
 * Drives one wandering enemy: it alternates walking phases, turning at a random rate while
 * stepping forward, with pauses of one to three seconds, and picks a random dance animation every
 * few seconds. Touching a Wall makes the next turn a half turn per second the other way. Entering
 * the Score trigger slows it, and while that object's TimeScore is set, it plays the death
 * animation instead.
 */
using UnityEngine;


public class EnemyController : MonoBehaviour {
	
	public int RandomAnim;
	public Animator AnimEnemy;
	public float RandomTime;
	public GameObject ScoreObj;


	private bool AnimDeath;
	private float speed = 1;
	private float currentRotate = 0;
	private float currentWalk = 0;
	private float rotateTime = 0;
	private float walkTime = 0;
	private float direction;
	private float stopedTime = 0;
	private float stopedCoolDown;
	private bool colided = false;
	private bool shouldWalk = true;

	void Awake()
	{
		// Integer Range excludes the maximum, so this is 3, 4 or 5 seconds, and Start reads it as
		// the repeat period.
		RandomTime = Random.Range (3, 6);

	}
	void Start()
	{
		ScoreObj = GameObject.Find("Cube_Score");
		InvokeRepeating("RandomEnemyAnim", 0, RandomTime);



	}


	void Update () 
	{
		// Once the death animation is set, this check stops the dance value from overwriting it.
		if (AnimDeath == false)
		{
			AnimEnemy.SetInteger ("Dance", RandomAnim);
		
		}
	
	
		if (shouldWalk == true)
		{
			// This is rolled on every walking frame, so only the value from the last walking frame
			// sets the pause length.
			stopedCoolDown = Random.Range (1f, 3f);
			currentRotate += Time.deltaTime;
			currentWalk += Time.deltaTime;
			if (currentRotate < rotateTime)
			{
				transform.Rotate (0, direction * Time.deltaTime, 0);
			} else {
				rotateTime = Random.Range (0f, 2f);

				if (colided != true)
				{
					direction = Random.Range (-150f, 150f);
				}else{
					// After a wall hit the turn flips sign at a full 180 degrees per second, e.g.
					// a direction of -40 becomes 180.
					if (direction < 0)
					{
						direction = 180;
					}else{
						direction = -180;
					}
					colided = false;
				}
				currentRotate = 0;
			}
			if (currentWalk < walkTime)
			{
				transform.Translate (0, 0, speed * Time.deltaTime);
			}else{
				walkTime = Random.Range (0f, 2f);
				currentWalk = 0;
				shouldWalk = false;
			}
		} else {
			stopedTime += Time.deltaTime;
			if (stopedTime > stopedCoolDown)
			{
				shouldWalk = true;
				stopedTime = 0;
			}
		}
	}
	void OnCollisionEnter(Collision collision)
	{
		if (collision.gameObject.tag == "Wall")
		{
			colided = true;
		}
	
	}
		
	void OnTriggerEnter(Collider collision)
	{
		if (collision.gameObject.tag == "Score")
		{
			speed = 0.4f;
		}
		if (collision.gameObject.tag == "Score" && ScoreObj.GetComponent<Score>().TimeScore == true)
		{
			AnimDeath = true;
			AnimEnemy.SetInteger("Dance", 4);
		}

	}

	void OnTriggerExit(Collider other)
	{
		if (other.gameObject.tag == "Score")
		{
			speed = 1;
		}
	
	}



	void RandomEnemyAnim ()
	{
		RandomAnim = Random.Range (0, 3);
		RandomTime = Random.Range (3, 6);
	
	}
}
