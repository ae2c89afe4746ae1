using System.Diagnostics;

public class Logger
{
    //set when loading finishes; sent with error reports
    public static string clientVerstion = string.Empty;
    //set when the SDK has initialised; sent with error reports
    public static string platChannel = string.Empty;

    private static Stopwatch m_watch = new Stopwatch();

    public static void Log(object message)
    {
        UnityEngine.Debug.Log(message);
    }

    public static void LogError(object message)
    {
        UnityEngine.Debug.LogError(message);
    }

    /// <summary>
    /// Starts timing; useTime gives the milliseconds since.
    /// </summary>
    public static void Watch()
    {
        m_watch.Reset();
        m_watch.Start();
    }

    public static long useTime
    {
        get { return m_watch.ElapsedMilliseconds; }
    }
}
