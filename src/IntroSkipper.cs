/*
 * Leaves the intro for scene 2 after 17 seconds, or at once while Fire1 is held.
 */
using UnityEngine;
using UnityEngine.SceneManagement;


public class IntroSkipper : MonoBehaviour {
	public float count;




	

	void Start () 
	{
		Invoke("CG",17);
	}
	
	
	void Update () 
	{
		count += Time.deltaTime;
		print(count);
		if (Input.GetButton("Fire1"))
			SceneManager.LoadScene(2);
	}

	
	void CG()
	{
		SceneManager.LoadScene(2);
	}


}
