using UnityEngine;

public class ParticleRotate : MonoBehaviour {
	public GameObject Player;
	public float x;
	public float y;
	public float z;
	float count;


	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {

		// Orbits the player at 100 degrees per second around the axis (x, y, z).
		transform.RotateAround(Player.transform.position, new Vector3(x, y, z), 100 * Time.deltaTime);
		
	}
}
