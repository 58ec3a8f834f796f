/*
 * Turns horizontal mouse movement into rotation of the ball around the game's centre point. Update
 * tracks whether the left button is held. FixedUpdate rotates only while it is held, a ball
 * exists, and the game has started and isn't won.
 */
using UnityEngine;
using UnityEngine.UI;

public class controlball : MonoBehaviour {

	float rotX;
	public float speed;
	float wide;
	bool isClick;
	public Text speedText;

	// Use this for initialization
	void Start () {
		wide = Screen.width;
		Debug.Log(wide);
		
		// Narrower screens rotate faster: a 1221-pixel width gives (2793 - 1221) / 786 = 2,
		// clamped to between 1 and 4.
		speed = Mathf.Clamp((2793f - Screen.width)/786f,1f,4f);
        Debug.Log(speed);
    }

	public void SpeedUp()
    {
		speed += 0.05f;
		speedText.text = speed.ToString();


	}
	public void SpeedDown ()
    {
		speed -= 0.05f;
		speedText.text = speed.ToString();
     
	}
	// Update is called once per frame
	void Update () {

       
        if (Input.GetMouseButtonDown(0))
		{

            isClick = true;
		}
		if(Input.GetMouseButtonUp(0))
		{
            isClick = false;
		}
		

	}
	void FixedUpdate()
	{

		if (isClick &&  GameManager.game.Ball && GameManager.game.start&& !GameManager.game.win)
		{
            rotX = Mathf.Clamp(Input.GetAxis("Mouse X"), -5, 5) *speed *(180f / Mathf.PI) * Time.deltaTime;
			
			GameManager.game.Ball.transform.RotateAround(GameManager.game.center, Vector3.forward, rotX);
		}
		
	}
}
