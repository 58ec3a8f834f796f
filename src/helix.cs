using UnityEngine;

public class helix : MonoBehaviour {

	// Update is called once per frame
	void Update () {
		// While the game runs the helix scrolls back with the tube and turns around the tube's axis.
		if (GameManager.game.start)
		{
			transform.Translate(Vector3.back * GameManager.game.timeSpawn * Time.deltaTime);
			transform.Rotate(Vector3.forward, GameManager.helixRotateSpeed * (180f / Mathf.PI) * Time.deltaTime);
		}
	}
}
