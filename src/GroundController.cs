/*
 * Plays one of four wave animations at random intervals, the first after 2 to 4 seconds and each
 * later one after 5 to 8.
 */
using UnityEngine;

public class GroundController : MonoBehaviour 
{
	Animator animator;
	float currentTime;
	float IdleCoolDown;

	// Use this for initialization
	void Start () 
	{
		animator = gameObject.GetComponent<Animator>();
		IdleCoolDown = Random.Range(2f, 4f);
	}
	
	// Update is called once per frame
	void Update () 
	{
		currentTime += Time.deltaTime;

		if (currentTime >= IdleCoolDown)
		{
			int rnd = Random.Range(1, 387219387);
			// The remainder is 0 to 3, and adding one picks a clip from Wave1 to Wave4.
			rnd %= 4;
			rnd++;	
			Debug.Log(rnd);
			animator.Play("Wave" + rnd);
			currentTime = 0;
			IdleCoolDown = Random.Range(5f, 8f);
		}
	}
}
