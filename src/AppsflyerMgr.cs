using UnityEngine;

public class AppsflyerMgr : MonoBehaviour
{
    public static AppsflyerMgr instance;

    void Awake()
    {
        instance = this;
    }

    public void TrackEvent(string eventName, string eventValue)
    {
        AppsFlyer.TrackEvent(eventName, eventValue);
    }
}
