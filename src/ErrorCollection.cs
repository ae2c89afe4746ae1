using UnityEngine;

/// <summary>
/// Catches the exceptions that the engine logs (also those thrown in asynchronous callbacks) and
/// posts each, with its stack, the client version and the channel, to the log server.
/// </summary>
public class ErrorCollection : MonoBehaviour
{
    void Awake()
    {
        Application.RegisterLogCallback(HandleLog);
    }

    private void HandleLog(string condition, string stackTrace, LogType type)
    {
        // The log server is known once the start-up list has been read.
        if (type != LogType.Exception || string.IsNullOrEmpty(Setting.REPORT_ERROR_URL))
        {
            return;
        }
        string report = string.Format("version={0}&platform={1}&error={2}&stack={3}",
            WWW.EscapeURL(Logger.clientVerstion), WWW.EscapeURL(Logger.platChannel), WWW.EscapeURL(condition), WWW.EscapeURL(stackTrace));
        SimpleHttp.HttpPost(Setting.REPORT_ERROR_URL, null, DataUtils.StringToBytes(report), null, 10f);
    }
}
