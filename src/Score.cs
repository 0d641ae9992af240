/*
 * Runs the bomb: on a fixed timetable it plays the explosion, opens a brief window where TimeScore
 * is true, then moves itself to a random spot. While the window is open, each enemy touching it
 * scores once and is flung up and destroyed. A touching player dies, which halts the timetable.
 * After ten blasts it flags game over and returns to scene 0.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.SceneManagement;


public class Score : MonoBehaviour {

	public bool TimeScore;
	public int Point;
	public GameObject ScoreText;

	GameObject Player;
	public GameObject Teste;
	public GameObject TesteSpwn;
	public GameObject explosion;

	public float ElapsedTime;


	Animator animator;

	/// <summary>
	/// Holds the enemies already counted in the current blast, because OnCollisionStay fires on
	/// every physics step while contact lasts.
	/// </summary>
	HashSet<GameObject> scored;

	// Use this for initialization
	void Start () 
	{
		animator = GameObject.Find ("bomb").GetComponent<Animator> ();
		Player = GameObject.Find ("Player");

		StartCoroutine(CountTime());
		scored = new HashSet<GameObject>();
	}
	
	void FixedUpdate () 
	{

		// Inside FixedUpdate, deltaTime gives the fixed step, so this counts physics time.
		ElapsedTime += Time.deltaTime;
		ScoreText.GetComponent<Text> ().text = "Score: " + Point;

	}


	void OnCollisionStay(Collision objHitted) 
	{

		if ( TimeScore == true && objHitted.gameObject.tag == "Enemy")
		{
			if (!scored.Contains(objHitted.gameObject))
			{
				Point++;
			}
			scored.Add(objHitted.gameObject);

			objHitted.gameObject.GetComponent<Rigidbody>().AddForce(new Vector3 (0, 5, 0), ForceMode.Impulse);
			Destroy (objHitted.gameObject, 1.5f);
		}

		if (TimeScore == true && objHitted.gameObject.tag == "Player")
		{
			// Stopping all coroutines cancels the rest of the timetable, so no later blast or game
			// over runs.
			Player.GetComponent<PlayerController> ().Morte = true;
			
			StopAllCoroutines();
			TimeScore = false;

		}
	}

	IEnumerator Explode()
	{
		animator.Play ("Explode");
		yield return new WaitForSeconds (1.5f);
		// The scoring window opens once the explosion animation has run 1.5 seconds and lasts 0.02
		// seconds.
		TimeScore = true; 

		scored.Clear();
		yield return new WaitForSeconds (0.02f);
		TimeScore = false;
		yield return new WaitForSeconds (1);

		transform.position = new Vector3(0, 0, 0);
		// Integer Range gives -5 to 4, so rndX spans -4.12 to 2.9 in steps of 0.78.
		float rndX = Random.Range(-5, 5) * 0.78f - 0.22f;
		float rndZ = Random.Range(-5, 5) * 0.78f - 0.27f;
		transform.Translate(rndX, -2.81f, rndZ);

	}

	IEnumerator CountTime()
	{
		// The ten waits add up to 248.2 seconds, so game over comes 2 seconds later at 250.2, and
		// the scene reloads at 255.2.
		yield return new WaitForSeconds (32.4f);
		StartCoroutine (Explode());
		yield return new WaitForSeconds (41.5f);
		StartCoroutine (Explode());
		yield return new WaitForSeconds (23.9f);
		StartCoroutine (Explode());
		yield return new WaitForSeconds (17.2f);
		StartCoroutine (Explode());
		yield return new WaitForSeconds (49.1f);
		StartCoroutine (Explode());
		yield return new WaitForSeconds (3.3f);
		StartCoroutine (Explode());
		yield return new WaitForSeconds (53.2f);
		StartCoroutine (Explode());
		yield return new WaitForSeconds (6.1f);
		StartCoroutine (Explode());
		yield return new WaitForSeconds (3.3f);
		StartCoroutine (Explode());
		yield return new WaitForSeconds (18.2f);
		StartCoroutine (Explode());
		yield return new WaitForSeconds (2);
		Player.GetComponent<PlayerController> ().GameOver = true; 
		yield return new WaitForSeconds (5);
		SceneManager.LoadScene (0);
	}


}
