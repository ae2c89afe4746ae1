/*
 * Calls a named Java method on the current Unity Android activity, and logs any exception instead
 * of letting it reach the caller.
 */
using UnityEngine;

public class AndroidSDKHelper
{
    public static void FuncCall(string methodName, params object[] param)
    {
        try
        {
            using (AndroidJavaClass ajc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            using (AndroidJavaObject currentActivity = ajc.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                if (currentActivity != null)
                {
                    currentActivity.Call(methodName, param);
                }
            }
        }
        catch (System.Exception e)
        {
            // Swallows the exception, so a failed or missing Java method is visible only in this
            // log line.
            Logger.Log("call sdk get exception methodName:" + methodName + " message: " + e.Message);
        }
    }
}
