using UnityEngine;

/// <summary>
/// Paths and server addresses. The server addresses are filled from the start-up list
/// (GameLoading.GetUrlListComplete); START_UP_URL is set by the host before loading starts.
/// </summary>
public class Setting
{
    //start-up list address
    public static string START_UP_URL = string.Empty;
    public static string SERVER_RESOURCE_ADDR = string.Empty;
    public static string SERVER_LIST_URL = string.Empty;
    public static string LOGIN_URL = string.Empty;
    public static string REPORT_ERROR_URL = string.Empty;
    public static string PAY_URL = string.Empty;
    public static string REPORT_LOGIN_URL = string.Empty;
    public static string APK_ADDR = string.Empty;
    public static string IPA_ADDR = string.Empty;

    //false: the game runs from its own scripts and Resources, without bundles
    public static bool USE_ASSET_BUNDLE = true;

    //streaming assets as WWW reads them (on Android the path is already a jar:file:// URL)
    public static string FILEPATH
    {
        get
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                return Application.streamingAssetsPath;
            }
            return "file://" + Application.streamingAssetsPath;
        }
    }

    public static string PERSISTENT_PATH
    {
        get { return "file://" + Application.persistentDataPath; }
    }

    public static bool UseAssetBundle()
    {
        return USE_ASSET_BUNDLE;
    }
}
