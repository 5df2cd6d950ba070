// Stand-in for the Android toast plug-in (ToastPlugin): the toast is logged.
namespace ToastPlugin
{
    public static class ToastHelper
    {
        public static void ShowToast(string text, bool isLong)
        {
            UnityEngine.Debug.Log("Toast: " + text);
        }
    }
}
