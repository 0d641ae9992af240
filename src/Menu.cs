/*
 * Menu buttons store the aim mode in the Control preference as 0 or 1, which the player reads on
 * start, and Next loads scene 1.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Menu : MonoBehaviour {



	public int nextSceneIndex;

	public static int SetInt;

	void Start () {
	
	
	}
	
	// Update is called once per frame
	void Update () {

		print(PlayerPrefs.GetInt("Control"));


	}


	public void OnckickControle()
	{
		PlayerPrefs.SetInt("Control", 0);


	}

	public void OnckickComp()
	{
		PlayerPrefs.SetInt("Control", 1);
	}
	public void Next()
	{
		SceneManager.LoadScene(1);
	}
}
