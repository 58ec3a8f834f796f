using UnityEngine;

public class StartUI : MonoBehaviour
{
    public static StartUI instance;

    void Awake()
    {
        instance = this;
    }

    // Revives the ball once the rewarded video has been watched to the end.
    public void GetLifeByPlayAds()
    {
        AdManage.SetDisplayListener(iscomplete =>
        {
            if (iscomplete)
            {
                GameManager.game.Reborn();
            }
        });
        AdManage.instance.ShowIncentivizedAd();
    }
}
