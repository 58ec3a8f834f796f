using UnityEngine;

public class ball : MonoBehaviour
{
    public static ball instance;

    void Awake()
    {
        instance = this;
    }

    public void DestroyBall()
    {
        Destroy(gameObject);
    }

    void OnTriggerEnter(Collider col)
    {
        // An obstacle kills the ball, a helix's score trigger scores, the finish line wins the level.
        if (col.tag == "helix")
        {
            sound.sd.PlayDeadSd();
            GameManager.game.GameOver(transform.position, GetComponent<Renderer>().material);
            Destroy(gameObject);
        }
        else if (col.tag == "score")
        {
            GameManager.game.Scored();
            GameManager.game.ScoreTrack();
        }
        else if (col.tag == "finish")
        {
            sound.sd.PlayFinishSd();
            GameManager.game.win = true;
            GameManager.game.LevelCompleted();
            GameManager.game.levelTrack();
        }
    }
}
