// Stand-in for Firebase Analytics (Firebase.Analytics): each event is logged, nothing is sent.
namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
        public static void LogEvent(string name, string parameterName, long parameterValue)
        {
            UnityEngine.Debug.Log("Analytics: " + name + " " + parameterName + "=" + parameterValue);
        }
    }
}
