// Stand-in for the AppsFlyer analytics SDK, a service that cannot be reached here: it writes each event
// with its value to the log.
public static class AppsFlyer
{
    public static void TrackEvent(string eventName, string eventValue)
    {
        UnityEngine.Debug.Log("AppsFlyer: " + eventName + " = " + eventValue);
    }
}
