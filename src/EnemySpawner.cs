/*
 * Spawns enemies in ten waves twenty seconds apart, five per wave, so fifty in all, with the last
 * wave at 180 seconds.
 */
using UnityEngine;
using System.Collections;

public class EnemySpawner : MonoBehaviour {


	public GameObject _enemy;

	public const int NUMBER_OF_ENEMIES = 5;

	// Use this for initialization
	void Start () 
	{
		StartCoroutine(CdSpawn());
	}

	IEnumerator CdSpawn()
	{
		yield return new WaitForSeconds(0);
		Spawn();
		yield return new WaitForSeconds(20);
		Spawn();
		yield return new WaitForSeconds(20);
		Spawn();
		yield return new WaitForSeconds(20);
		Spawn();
		yield return new WaitForSeconds(20);
		Spawn();
		yield return new WaitForSeconds(20);
		Spawn();
		yield return new WaitForSeconds(20);
		Spawn();
		yield return new WaitForSeconds(20);
		Spawn();
		yield return new WaitForSeconds(20);
		Spawn();
		yield return new WaitForSeconds(20);
		Spawn();
	}
	void Spawn()
	{
		for (int i = 0; i < NUMBER_OF_ENEMIES; i++)
		{
			// Each enemy appears at height 1 on a random point in a 10 by 10 square centred on the
			// origin.
			Instantiate(_enemy, new Vector3(Random.Range(-5f, 5f), 1, Random.Range(-5f, 5f)), Quaternion.identity);
		}
	}
}
