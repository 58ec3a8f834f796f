/*
 * Keeps one audio player alive across scene loads and plays short one-shot clips for game events,
 * with a shared static mute flag flipped by MuteSound. Other code reaches it through the static sd
 * field, which stays null until the first Awake runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class sound : MonoBehaviour
{
    public static sound sd=null;

    public static bool stopsd;



    public AudioSource audioSd;
    public AudioClip click;
    public AudioClip dead;
    public AudioClip scoresd;
    public AudioClip finishsd;
    public AudioClip coinsd;
    public AudioClip loginsd;

    void Awake()
    {
        // The first instance claims sd and survives scene loads, and any later copy destroys its
        // own GameObject, so only the first instance's clips are used.
        if (sd==null)
        {
            DontDestroyOnLoad(gameObject);
            sd = this;
        }
        else if(sd!=this)
        {
            Destroy(gameObject);
        }
    }





    public void MuteSound() {
        GameObject musicBtn = GameObject.Find("soundBtn");
        stopsd = !stopsd;
        PlayClickSd();

        if (audioSd!=null)
        {
            audioSd.mute = stopsd;
        }
        if (musicBtn) {
            // The toggle is on while sound is muted, mirroring stopsd; if no object named soundBtn
            // exists, this step is skipped.
            musicBtn.GetComponent<Toggle> ().isOn = stopsd;
        }
    }

    public void PlayClickSd()
    {
        // No click is started while audioSd reports isPlaying.
        if(!audioSd.isPlaying){
            audioSd.PlayOneShot(click);
        }
     
    }
    public void PlayScoreSd()
    {
        audioSd.PlayOneShot(scoresd);
    }
    public void PlayDeadSd()
    {
        audioSd.PlayOneShot(dead);
    }
    public void PlayFinishSd()
    {
        audioSd.PlayOneShot(finishsd);
    }
    public void PlayCoinSd()
    {
        audioSd.PlayOneShot(coinsd);
    }
    public void PlayLoginSd()
    {
        audioSd.PlayOneShot(loginsd);
    }

}
