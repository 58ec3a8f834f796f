/*
 * Places a coin at one of five spots around its spawn x, ten units before GameManager's lastpos
 * depth. It then slides backward while the game runs. It is removed past local z -20, or on
 * touching the ball, which plays a sound and adds one coin.
 */
using System.Collections.Generic;
using UnityEngine;

public class coinsc : MonoBehaviour
{

	// Use this for initialization
	void Start()
	{
		
		
			List<Vector3> vecs = new List<Vector3>();
			
				
		
		Vector3 lane1 = new Vector3(transform.position.x , transform.position.y, GameManager.game.lastpos.z - 10);
		Vector3 lane2 = new Vector3(transform.position.x - 2f, transform.position.y + 0.5f , GameManager.game.lastpos.z - 10);
		Vector3 lane3 = new Vector3(transform.position.x + 2f, transform.position.y + 0.5f, GameManager.game.lastpos.z -10);
		Vector3 lane4 = new Vector3(transform.position.x - 3f, transform.position.y + 1.5f, GameManager.game.lastpos.z - 10);
		Vector3 lane5 = new Vector3(transform.position.x + 3f, transform.position.y + 1.5f, GameManager.game.lastpos.z - 10);

		
			vecs.Add(lane1);
			vecs.Add(lane2);
			vecs.Add(lane3);
			vecs.Add(lane4);
			vecs.Add(lane5);
		
		
		// The integer Random.Range excludes its upper bound, so the index is 0 to 4 and every lane
		// can be picked.
		transform.position =  vecs[Random.Range(0, vecs.Count)];
	}
	
	
	// Update is called once per frame
	void Update()
	{
		
		if(transform.childCount>0)
		{
			// Spins the first child at 500 degrees per second, independent of frame rate.
			transform.GetChild(0).transform.Rotate(Vector3.forward,500*Time.deltaTime);
		}
		if (GameManager.game.start)
		{
			transform.Translate(Vector3.back * GameManager.game.timeSpawn * Time.deltaTime);
		}
		
			
	
			if (transform.localPosition.z <= -20)
		{
			Destroy(gameObject);
		}

		
	}

	void OnTriggerEnter(Collider col)
	{
		if (col.tag == "ball")
		{
			sound.sd.PlayCoinSd();
			GameManager.game.CollectCoin(1);	
			Destroy(gameObject);
		}
	}
}
