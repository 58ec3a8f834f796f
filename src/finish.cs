using UnityEngine;

public class finish : MonoBehaviour {


	// Update is called once per frame
	void Update () {
		// Moves whether or not the game has started, unlike coins.
		transform.Translate(Vector3.back * GameManager.game.timeSpawn * Time.deltaTime);
	}
}
