/*
 * Runs the game's startup as a chain of asynchronous callbacks, each of which starts the next
 * step. The chain loads the font and loading-language file, initialises the platform SDK, reads
 * the bundled and persistent version strings, fetches service URLs by HTTP POST and reads the
 * server version. If the major or resource number is newer it offers a full package download.
 * Otherwise it may unpack the bundled compressed bundles, compares resource lists by MD5,
 * downloads the differing files, writes the version and list files, and loads the game assembly.
 * m_state tells Update which tip and progress to draw, and a background decompress thread reports
 * back only through shared fields that Update polls.
 */
using UnityEngine;
using System;
using System.IO;
using System.Text;
using System.Reflection;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

public class GameLoading : MonoBehaviour
{
    //加载界面
    private GameObject m_loadUI;
    //进度条
    private UITexture m_progressBar;
    //版本号label
    private UILabel m_versionLabel;
    //loading提示
    private UILabel m_loadingLabel;
    //游戏logo
    private GameObject m_logo;
    //字体文件
    private Dylib.File.WWWFile m_fontFile;
    //分割文件的解压加载计数
    private int m_decompressLoadCount;
    //解压完成计数（大文件的分割解压不计数）
    private int m_decompressCount;
    //文件解压缩数据  Key为路径
    private Dictionary<string, byte[]> m_decompressData;
    //解压线程
    private Thread m_decompressThread;
    //解压线程是否结束，解压完成或失败
    private DECOMPRESS_RESULT m_decompressResult;
    //状态
    private LoadState m_state;
    //提示
    private LoadingAlert m_loadingAlert;

    // 下载文件时，显示提示使用的数据
    private int m_downloadSize;
    /// <summary>
    /// KB total of changed files whose MD5 already matches a row in the already-download record.
    /// Update adds it to the live downloaded KB, and the confirmation text subtracts it from
    /// m_downloadSize.
    /// </summary>
    private int alreadyDownloadSize;

    /// <summary>
    /// LoadResComplete appends one "path,md5,size" line here after each file is written, and
    /// CompareResList reads it back on a later launch. The file is deleted once a whole update
    /// finishes, so an interrupted update can skip finished files only until then.
    /// </summary>
    private string m_alreadyDownloadFile = "/res/tmp/alreadyDownload.txt";
    //server  下载列表 路径
    private string m_downloadListPath = "/res/downloadList.txt";
    //本地  资源版本配置文件路径
    private string m_versionFilePath = "/res/version.txt";
    //loading Language 路径
    private string m_languageFilePath = "/res/LoadingLanguage.xml";
    //解压配置文件路径
    private string m_decompressFilePath = "/res/decompress.txt";
    //本地缓存文件路径
    private string m_cachePath = string.Empty;
    //资源列表文件路径
    private string m_resListFilePath = "/res/resList.txt";

    /// <summary>
    /// One row of a resource list, "path,md5,size". Sizes are treated as KB everywhere they are
    /// summed or shown. A ResInfo is boxed as param1 of each download and unboxed in both the
    /// completion and the fault handler.
    /// </summary>
    private struct ResInfo
    {
        public string path;
        public int size;
        public string md5;
        /// <summary>
        /// The argument order is path, md5, size, which differs from the field order and from the
        /// order of the text columns being parsed. Callers pass the columns as [0], [1], [2] to
        /// match it.
        /// </summary>
        public ResInfo(string path, string md5, int size)
        {
            this.path = path;
            this.md5 = md5;
            this.size = size;
        }
    }

    //需要解压的文件列表
    private List<Dylib.File.WWWFile> m_decompressList = new List<Dylib.File.WWWFile>();
    //要更新的资源列表
    private List<ResInfo> m_updateResList;
    //要下载的文件列表
    private List<Dylib.File.DownLoadFile> m_loadResList;

    //更新资源时下载索引
    private int m_loadIndex;
    //asset bundle包内容版本
    private string m_streamAssetVersion = string.Empty;
    //客户端内容版本
    private string m_persistentVersion = string.Empty;
    //客户端当前版本
    private string m_clientVersion = string.Empty;
    //服务器版本
    private string m_serverVersion = string.Empty;
    //客户端资源列表
    private string m_clientResList = string.Empty;
    //服务器资源列表
    private string m_serverResList = string.Empty;
    //Code文件路径
    private string m_codeFilePath = "/res/code/Assembly-CSharp.assetbundle";
    //apk文件名字（区分平台）
    private string m_apkFilePath = "/ylws_{0}_{1}.apk";
    //时间戳（用于去掉请求缓存）
    private double m_timeStamp;

	/// <summary>
	/// Language key for the UPDATE tip. CompareResList switches it to "alreadyupdateRes" when part
	/// of the update was finished on an earlier launch.
	/// </summary>
	private string downloadString = "updateRes";

    //解压完成判断出来（后台线程无法访问主线程的API）
    private enum DECOMPRESS_RESULT
    {
        /// <summary>
        /// INVAILD means no result is pending. The thread writes SUCCEED or FAIL once, and Update
        /// sets the value back to INVAILD after handling it, so each outcome is acted on only once.
        /// </summary>
        INVAILD,
        SUCCEED,
        FAIL,
    }

    // 资源加载流程状态
    private enum LoadState
    {
        /// <summary>
        /// Only some states have a case in Update. NONE and DOWN_LOAD_GAME draw nothing per frame;
        /// during the package download, the tip and bar are set by the DownLoadGameProgress
        /// callback instead.
        /// </summary>
        NONE, //无状态
        FONT,  //加载字体
        GET_VERSION,  //获取版本
        CLEAR_CACHE,  //清理cache
        DECOMPRESS, //解压
        CHECK_UPDATE,   //检查更新
        UPDATE,   //下载更新资源
        PREPARE,  //加载
        DOWN_LOAD_GAME, //下载最新包
    }

    // 本地是否有新版本标志
    private bool m_localNewVersionFlag = false;
    /// <summary>
    /// The asset-bundle branch starts the chain through a delayed ShowLogoComplete. The other
    /// branch gives the labels a font from Resources and calls Finish at once, with no version or
    /// update checks.
    /// </summary>
    private void Awake()
    {
        // Keeps the screen awake through the long download and decompress steps.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        //创建ErrorCollection，用于捕获Unity API的异步异常
        if (!Application.isEditor)
        {
            // The ErrorCollection object is only created outside the editor and survives scene
            // loads.
            GameObject errorCollectionObj = new GameObject("ErrorCollection");
            errorCollectionObj.AddComponent<ErrorCollection>();
            GameObject.DontDestroyOnLoad(errorCollectionObj);
        }

        SetResolution();

        // Persistent folder that receives unpacked bundles. LoadDecompressConfigComplete creates
        // it before unpacking starts.
        m_cachePath = Application.persistentDataPath + "/res/";
        //创建 FileLoader
        GameObject fileLoader = new GameObject("FileLoader");
        // Later code reaches this component through Dylib.File.FileLoader.instance to register
        // decompress paths and to hold the loaded game assembly.
        fileLoader.AddComponent<Dylib.File.FileLoader>();
        GameObject.DontDestroyOnLoad(fileLoader);

        //加载 progress bar
        m_loadUI = GameObject.Find("UI_SCENE_LOAD_Prefab");
        // The whole loading chain is started inside this branch, so nothing further begins here
        // when the scene object is not found.
        if (m_loadUI != null)
        {
            GameObject.DontDestroyOnLoad(m_loadUI);
            if (Setting.UseAssetBundle())
            {
                // The progress texture and loading label are only looked up in this branch.
                // SetProgress and SetLoadingTip null-check them, so in the other branch they do
                // nothing.
                m_progressBar = m_loadUI.transform.Find("progress").gameObject.GetComponent<UITexture>();
                m_loadingLabel = m_loadUI.transform.Find("loadingLabel").gameObject.GetComponent<UILabel>();

                //背景自适应屏幕大小
                GameObject loadingBg = m_loadUI.transform.Find("bg").gameObject;
                loadingBg.AddComponent<UILoadingBgAjustor>();

                SetProgress(0);
                SetLoadingTip(string.Empty);

                //取得开始加载时时间戳，用于加入请求去cache
                System.DateTime startTime = new System.DateTime(1970, 1, 1);// 当地时区
                // Milliseconds between local time now and 1970-01-01. The value is appended as
                // "?v" plus the number to every server text URL, so each launch requests a URL no
                // earlier launch used.
                m_timeStamp = (System.DateTime.Now - startTime).TotalMilliseconds;

                //2s后播放logo消失动画

                Invoke("ShowLogoComplete", 2.0f);
            }
            else
            {
                // Without asset bundles, the font comes from Resources and Finish adds the "Game"
                // component by name.
                GameObject font = Resources.Load("font/simhei", typeof(GameObject)) as GameObject;
                UIFont uifont = font.GetComponent<UIFont>();
                UILabel[] allLabel = m_loadUI.GetComponentsInChildren<UILabel>();
                foreach (UILabel label in allLabel)
                {
                    label.bitmapFont = uifont;
                }
                Finish();
            }

            //用于显示提示
            Transform alertTransform = m_loadUI.transform.Find("alert");
            // Most failure handlers check this for null and show nothing without it, so a prefab
            // without an "alert" child gives no prompts on those paths.
            if (alertTransform != null)
            {
                m_loadingAlert = alertTransform.gameObject.AddComponent<LoadingAlert>();
            }
        }

    }

    /// <summary>
    /// 手机分辨率调整
    /// </summary>
    public void SetResolution()
    {
        // Only heights above 720 are changed; the value is snapped to 720, 768 or 1080 while the
        // aspect ratio is kept. For example, 2560x1600 gives ratio 1.6, height 1080 and width
        // 1728. 1280x800 gives height 768 and width (int)1228.8 = 1228.
        if (Application.isEditor)
            return;
        //锁死屏幕比例，但是收到设备分辨率的影响。
        //for example 要求比例16:9 但是ipad初始化只能是 4:3 设置后还是 4:3
        float currentHeight = Screen.currentResolution.height;
        float currentWidth = Screen.currentResolution.width;
        if (currentHeight > 720)
        {
            //锁死比例不适配分辨率
            float ratio = currentWidth / currentHeight;
            int height = (int)currentHeight;
            if (currentHeight < 770)
            {
                height = 720;
            }
            else if (currentHeight < 1100)
            {
                height = 768;
            }
            else
            {
                height = 1080;
            }
            // The cast truncates toward zero, so the width can end up one pixel short of the exact
            // ratio.
            int width = (int)(ratio * height);
            Screen.SetResolution(width, height, true);
        }
    }
    /// <summary>
    /// Prefers the font bundle in persistent data, which a hot update may have written, and
    /// otherwise uses the bundled copy. Existence is tested on the file-system path, but the load
    /// uses the URL-style prefixes from Setting.
    /// </summary>
    private void ShowLogoComplete()
    {
        if (m_logo != null)
        {
            GameObject.Destroy(m_logo);
        }

        string fontFile = "/res/ui/font/font.assetbundle";

        string fontSrcPath = string.Empty;
        string persistentPath = Application.persistentDataPath + fontFile;
        if (File.Exists(persistentPath))
        {
            fontSrcPath = Setting.PERSISTENT_PATH + fontFile;
        }
        else
        {
            fontSrcPath = Setting.FILEPATH + fontFile;
        }
        m_fontFile = new Dylib.File.WWWFile(fontSrcPath);
        m_fontFile.GetContentWhenReady(LoadFontComplete);
        // The state is set after the load has started, so Update's FONT case can poll
        // m_fontFile.GetProgress each frame.
        m_state = LoadState.FONT;
    }

    //字体文件加载完成
    private void LoadFontComplete(Dylib.File.IFile file, object param1, object param2, object param3)
    {
        // The font bundle's main asset is a prefab carrying a UIFont. It is applied to every
        // active UILabel under the loading UI, because GetComponentsInChildren skips inactive
        // objects by default, and it is also passed to the alert.
        Dylib.File.WWWFile fontFile = file as Dylib.File.WWWFile;
        GameObject uiFont = fontFile.GetWWW().assetBundle.mainAsset as GameObject;

        UIFont font = uiFont.GetComponent<UIFont>();

        UILabel[] allLabel = m_loadUI.GetComponentsInChildren<UILabel>();
        foreach (UILabel label in allLabel)
        {
            label.bitmapFont = font;
        }

        if (m_loadingAlert != null)
        {
            m_loadingAlert.SetFont(font);
        }

        // Releases the loaded bundle data once the font has been taken from it.
        fontFile.Clear();
        fontFile = null;

        //删除logo
        if (m_logo != null)
        {
            GameObject.Destroy(m_logo);
        }

        //加载多国语言xml
        Dylib.File.TextFile s_languageXml = new Dylib.File.TextFile(Setting.FILEPATH + m_languageFilePath);
        s_languageXml.GetContentWhenReady(LoadLanguageComplete);
    }

    //加载语言文件完成
    private void LoadLanguageComplete(Dylib.File.IFile file, object param1, object param2, object param3)
    {
        Dylib.File.TextFile s_languageXml = file as Dylib.File.TextFile;
        // LoadingLanguage has to be initialised before any GetString call. GET_VERSION is set only
        // after Init, because Update's GET_VERSION case calls GetString every frame.
        LoadingLanguage.instance.Init((string)s_languageXml.GetContent());
        m_state = LoadState.GET_VERSION;
        SetProgress(0);
        // The chain continues only when the SDK calls SDKInitComplete back.
        Game_Platform.PlatformMgr.instance.InitSDK(SDKInitComplete);
    }

    private void SDKInitComplete()
    {
        LoadStreamAssetVersion();
    }

    private void LoadStreamAssetVersion()
    {
        // The version steps move the bar through 0.2, 0.4, 0.6, 0.8 and 1.0 in turn.
        SetProgress(0.2f);

        //加载 sa_version.txt
        Dylib.File.TextFile s_streamAssetVersionFile = new Dylib.File.TextFile(Setting.FILEPATH + m_versionFilePath);
        s_streamAssetVersionFile.GetContentWhenReady(LoadStreamAssetVersionComplete,LoadStreamAssetVersionFault);
    }

    private void LoadStreamAssetVersionComplete(Dylib.File.IFile file, object param1, object param2, object param3)
    {
        Dylib.File.TextFile versionFile = file as Dylib.File.TextFile;
        m_streamAssetVersion = (string)versionFile.GetContent();
        //加载上报 （开始加载）
        Game_Platform.PlatformMgr.instance.GameEvent(Game_Platform.PlatEventType.GAME_LOAD_START);
        LoadPersistentVersion();
    }

    private void LoadStreamAssetVersionFault(Dylib.File.IFile file, object param1, object param2, object param3)
    {
    }

    /// <summary>
    /// Reads only the first line of the persistent version.txt and keeps the newer of the bundled
    /// and persistent versions as the client version. Bundled "1.2.3" with persistent "1.2.5" gives
    /// "1.2.5". Bundled "1.3.0" with persistent "1.2.5" gives "1.3.0", which then differs from the
    /// persistent value and triggers unpacking.
    /// </summary>
    private void LoadPersistentVersion()
    {
        m_state = LoadState.GET_VERSION;
        SetProgress(0.4f);

        //加载 p_version.txt
        string p_versionPath = Application.persistentDataPath + m_versionFilePath;

        if (File.Exists(p_versionPath))
        {
            using (FileStream fsread = File.OpenRead(p_versionPath))
            {
                using (StreamReader sr = new StreamReader(fsread))
                {
                    m_persistentVersion = sr.ReadLine();
                }
            }
        }

        // With no persistent file or an empty first line, the bundled version is used as is.
        if (string.IsNullOrEmpty(m_persistentVersion))
        {
            m_clientVersion = m_streamAssetVersion;
        }
        else
        {
            m_clientVersion = IsNewVersion(m_streamAssetVersion, m_persistentVersion) ? m_persistentVersion : m_streamAssetVersion;
        }

        GetUrlList();
    }

    /// <summary>
    /// Posts type, platform name and client version as a form-style body to START_UP_URL with a
    /// 10-second timeout. The type is "interandroid" for internal builds and "android" otherwise.
    /// </summary>
    private void GetUrlList()
    {
        SetProgress(0.6f);

        //获取服务器地址列表
        string typeStr = string.Empty;
        if (Game_Platform.PlatformMgr.instance.IsInternalVersion())
        {
            typeStr = "interandroid";
        }
        else
        {
            typeStr = "android";
        }
        string param = string.Format("type={0}&platform={1}&client_version={2}", typeStr, Game_Platform.PlatformMgr.instance.platformName, m_clientVersion);
        SimpleHttp.HttpPost(Setting.START_UP_URL, null, DataUtils.StringToBytes(param), GetUrlListComplete, 10f);
    }

    private void GetUrlListComplete(WWW www)
    {
        // A null response, an error text, or an empty body all count as failure. The alert's retry
        // action calls GetUrlList again, and the chain waits until then.
        if (www == null || !string.IsNullOrEmpty(www.error) || www.bytes == null || www.bytes.Length == 0)
        {
            if (m_loadingAlert != null)
            {
                m_loadingAlert.Alert(LoadingLanguage.instance.GetString("getUrlFail"), GetUrlList, LoadingLanguage.instance.GetString("tryAgain"));
            }
            return;
        }
        // Each recognised JSON key overrides one Setting address, and absent keys leave the
        // current value. If the body does not decode to an object, no address is changed and the
        // chain goes on to the server version.
        Hashtable objects = MiniJSON.jsonDecode(DataUtils.BytesToString(www.bytes)) as Hashtable;
        if (objects != null)
        {
            if (objects.ContainsKey("res"))
            {
                Setting.SERVER_RESOURCE_ADDR = objects["res"].ToString();
            }
            if (objects.ContainsKey("serverlist"))
            {
                Setting.SERVER_LIST_URL = objects["serverlist"].ToString();
            }
            if (objects.ContainsKey("verifying"))
            {
                Setting.LOGIN_URL = objects["verifying"].ToString();
            }
            if (objects.ContainsKey("logserver"))
            {
                Setting.REPORT_ERROR_URL = objects["logserver"].ToString();
            }
            if (objects.ContainsKey("charge"))
            {
                Setting.PAY_URL = objects["charge"].ToString();
            }
            if (objects.ContainsKey("updaterole"))
            {
                Setting.REPORT_LOGIN_URL = objects["updaterole"].ToString();
            }
            if (objects.ContainsKey("apk_res"))
            {
                Setting.APK_ADDR = objects["apk_res"].ToString();
            }
            if (objects.ContainsKey("ipa_addr"))
            {
                Setting.IPA_ADDR = objects["ipa_addr"].ToString();
            }
            // Only flag 1 stops the chain and offers the full package. A non-numeric flag parses
            // to 0 and is treated as no flag. The stop happens only when the alert exists.
            if (objects.ContainsKey("flag"))
            {
                string flagStr = objects["flag"].ToString();
                int flag = 0;
                int.TryParse(flagStr, out flag);
                if (flag == 1 && m_loadingAlert != null)
                {
                    m_loadingAlert.Alert(LoadingLanguage.instance.GetString("needDownloadGame"), DownLoadGameHandler);
                    return;
                }
            }
        }
        LoadServerVersion();
    }

    private void LoadServerVersion()
    {
        m_state = LoadState.GET_VERSION;
        SetProgress(0.8f);
        // SERVER_RESOURCE_ADDR may have just been replaced by the "res" key from the URL list. The
        // timestamp suffix gives each launch a distinct request URL.
        Dylib.File.TextFile s_versionFile = new Dylib.File.TextFile(Setting.SERVER_RESOURCE_ADDR + m_versionFilePath + "?v" + m_timeStamp);
        s_versionFile.GetContentWhenReady(LoadServerVersionComplete,LoadServerVersionFault);
    }

    private void LoadServerVersionComplete(Dylib.File.IFile file, object param1, object param2, object param3)
    {
        Dylib.File.TextFile versionFile = file as Dylib.File.TextFile;
        m_serverVersion = (string)versionFile.GetContent();

        // Trimmed because the value is compared with other versions and later written to the
        // persistent version.txt.
        m_serverVersion = m_serverVersion.Trim();
        m_state = LoadState.GET_VERSION;
        SetProgress(1.0f);
        // Only the first two parts are compared. Client "1.2.9" with server "1.3.0" asks for a
        // package download. Client "1.2.3" with server "1.2.7" goes on to the resource path
        // instead.
        if (NeedDownLoadGame(m_clientVersion, m_serverVersion))
        {
            if (m_loadingAlert != null)
            {
                m_loadingAlert.Alert(LoadingLanguage.instance.GetString("needDownloadGame"), DownLoadGameHandler);
            }
        }
        else
        {
            LoadDecompressConfig();
        }
    }

    private void LoadServerVersionFault(Dylib.File.IFile file, object param1, object param2, object param3)
    {
        if (m_loadingAlert != null)
        {
            // Retry restarts only the server version request; the URL list already fetched is
            // kept.
            m_loadingAlert.Alert(LoadingLanguage.instance.GetString("getServerVersionFail"), LoadServerVersion, LoadingLanguage.instance.GetString("tryAgain"));
        }
    }

    //下载游戏
    private void DownLoadGameHandler()
    {
        // On LAN reachability (Wi-Fi) the download starts at once; otherwise the user is asked
        // first. Cancelling passes a null action, so the chain simply stops there.
        if (Game_Platform.PlatformMgr.instance.IsGooglePlay())
        {
            Game_Platform.PlatformMgr.instance.GotoGooglePlay();
        }
        else
        {
            //判段是否是wifi
            if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
            {
                ConfirmDownLoadGameHandler();
            }
            else
            {
                m_loadingAlert.Confirm(LoadingLanguage.instance.GetString("downloadGameAlert"), ConfirmDownLoadGameHandler, null, LoadingLanguage.instance.GetString("confirmDownloadGame"));
            }
        }
        
    }

    private void ConfirmDownLoadGameHandler()
    {
        // DOWN_LOAD_GAME has no Update case; the tip and bar come only from DownLoadGameProgress.
        m_state = LoadState.DOWN_LOAD_GAME;
        DownLoadGameProgress(0);

        string downloadVersion = string.Empty;
        // The package version is the server version with its third part set to "0". For example,
        // "1.3.7" becomes "1.3.0", giving "/ylws_<platform>_1.3.0.apk". With fewer than three
        // parts, the version slot in the file name is left empty.
        string[] downloadVersionArr = m_serverVersion.Split('.');
        if (downloadVersionArr.Length >= 3)
        {
            downloadVersionArr[2] = "0";
            downloadVersion = string.Join(".", downloadVersionArr);
        }

        string downLoadUrl = Setting.APK_ADDR + string.Format(m_apkFilePath, Game_Platform.PlatformMgr.instance.platformName, downloadVersion);
        // Substring(1) drops the leading '/' so the platform receives a bare file name.
        string fileName = string.Format(m_apkFilePath, Game_Platform.PlatformMgr.instance.platformName, downloadVersion).Substring(1);
        Game_Platform.PlatformMgr.instance.AndroidStartDownLoadGame(DownLoadGameSucceed, DownLoadGameFail, DownLoadGameProgress, downLoadUrl, fileName);
    }

    private void DownLoadGameSucceed()
    {
        //提示安装apk
        SetLoadingTip(LoadingLanguage.instance.GetString("downLoadGameComplete"));
        SetProgress(1f);
        // The install alert's action hands the same success and failure callbacks to InstallGame,
        // so a reported success brings this alert back.
        m_loadingAlert.Alert(LoadingLanguage.instance.GetString("installGameAlert"), InstallGameHandler, LoadingLanguage.instance.GetString("install"));
    }

    private void DownLoadGameFail()
    {
       
        SetLoadingTip(LoadingLanguage.instance.GetString("downLoadGameFail"));
        m_loadingAlert.Alert(LoadingLanguage.instance.GetString("downLoadGameFailAlert"), DownLoadGameHandler, LoadingLanguage.instance.GetString("tryAgain"));
    }

    //下载游戏进度
    private void DownLoadGameProgress(int progress)
    {
        // The text clamps the percentage at 100, but the bar uses the raw value. A report of 45
        // shows "45" and a bar at 0.45.
        SetLoadingTip(string.Format(LoadingLanguage.instance.GetString("downLoadGameProgress"), Mathf.Min(progress, 100)));
        SetProgress(progress / 100f);
    }

    private void InstallGameHandler()
    {
        Game_Platform.PlatformMgr.instance.InstallGame(DownLoadGameSucceed, DownLoadGameFail);
    }

    //获取解压配置
    private void LoadDecompressConfig()
    {
        // The bundled decompress.txt lists one bundle name per line.
        Dylib.File.TextFile d_config = new Dylib.File.TextFile(Setting.FILEPATH + m_decompressFilePath);
        d_config.GetContentWhenReady(LoadDecompressConfigComplete);
    }

    //解压配置文件加载完成
    private void LoadDecompressConfigComplete(Dylib.File.IFile file, object param1, object param2, object param3)
    {
        Dylib.File.TextFile d_config = file as Dylib.File.TextFile;
        string content = (string)d_config.GetContent();
        // Lines are split on '\n' only. Each line is registered with FileLoader and names a
        // bundled "/res/<line>.unity3d". For example, "ui/common" is loaded from Setting.FILEPATH
        // + "/res/ui/common.unity3d".
        decompressConfigList.Clear();
        decompressConfigList = new List<string>(content.Split('\n'));
        for (int i = 0; i < decompressConfigList.Count; i++)
        {
            Dylib.File.FileLoader.instance.AddDecompressPath(decompressConfigList[i]);
        }

        // Unpacking happens only when the chosen client version differs from the persistent one:
        // on first launch, or when a newer bundled build replaced it. The flag also makes
        // NeedUpdate consult the server on equal versions, and makes CheckUpdate write the version
        // file.
        if (!m_clientVersion.Equals(m_persistentVersion))
        {
            m_localNewVersionFlag = true;
            CreateFolder(m_cachePath);

            for (int i = 0; i < decompressConfigList.Count; i++)
            {
                Dylib.File.WWWFile file1 = new Dylib.File.WWWFile(Setting.FILEPATH + "/res/" + decompressConfigList[i] + ".unity3d");
                m_decompressList.Add(file1);
                // The bundle name rides in param2, but LoadCompressComplete only counts calls and
                // reads data from m_decompressList.
                file1.GetContentWhenReady(LoadCompressComplete, null, decompressConfigList[i]);
            }
            m_state = LoadState.DECOMPRESS;
            SetProgress(0);
            //加载上报 （开始解压）
            Game_Platform.PlatformMgr.instance.GameEvent(Game_Platform.PlatEventType.DECOMPRESS_START);
        }
        else
        {
            CheckUpdate();
        }
    }
    /// <summary>
    /// Bundle names from the bundled config. LoadStreamAssetResListFileComplete uses them again to
    /// pick which resource-list rows to take from the bundled list.
    /// </summary>
    private List<string> decompressConfigList = new List<string>();
    //加载文件完成计数
    private void LoadCompressComplete(Dylib.File.IFile file, object param1, object param2, object param3)
    {
        // Unpacking waits until the completion count reaches the list size, because every file's
        // bytes must be collected before the thread starts.
        m_decompressLoadCount++;
        if (m_decompressLoadCount >= m_decompressList.Count)
        {
            m_decompressData = new Dictionary<string, byte[]>();
            for (int i = 0; i < m_decompressList.Count; i++)
            {
                //将Path中的streamingassets替换到persistantdata,并且将unity3d后缀改为assetbundle
                string key = m_decompressList[i].GetUrl().Replace(Setting.FILEPATH, Application.persistentDataPath).Replace(".unity3d", ".assetbundle");
                m_decompressData.Add(key, m_decompressList[i].GetWWW().bytes);
            }
            //解压文件
            StartDecompress();
        }
    }
    //开始解压（线程池不可用，线程池异步方式有问题）
    private void StartDecompress()
    {
        // The result is reset before the thread starts so Update cannot act on a value left from
        // an earlier run.
        m_decompressResult = DECOMPRESS_RESULT.INVAILD;
        m_decompressThread = new Thread(DecompressOnThread);
        m_decompressThread.Start();
    }

    /// <summary>
    /// Runs off the main thread and touches only file IO, m_decompressData and the two shared
    /// result fields. Any exception marks FAIL and skips the remaining entries, while
    /// m_decompressCount keeps the number finished so far.
    /// </summary>
    private void DecompressOnThread()
    {
        try
        {
            //IO操作
            foreach (KeyValuePair<string, byte[]> decompress in m_decompressData)
            {
                string directoryPath = Path.GetDirectoryName(decompress.Key);
                CreateFolder(directoryPath);
                CompressHelper.DecompressBytesLZMA(decompress.Value, decompress.Key);
                // Update turns this count into progress: 0.2 + 0.8 × count / total.
                m_decompressCount++;
            }
            m_decompressResult = DECOMPRESS_RESULT.SUCCEED;
        }
        catch
        {
            m_decompressResult = DECOMPRESS_RESULT.FAIL;
        }
    }

    /// <summary>
    /// Called from Update on the main thread. Join returns promptly because the thread sets its
    /// result as its last step, and dropping the dictionary frees every unpacked byte array.
    /// </summary>
    private void DecompressSucceed()
    {
        //加载上报 （解压完成）
        Game_Platform.PlatformMgr.instance.GameEvent(Game_Platform.PlatEventType.DECOMPRESS_END);
        if (m_decompressThread != null)
        {
            m_decompressThread.Join();
            m_decompressThread = null;
        }
        if (m_decompressData != null)
        {
            m_decompressData.Clear();
            m_decompressData = null;
        }
        string p_resListPath = Application.persistentDataPath + m_resListFilePath;
        // A persistent resource list exists only after an earlier hot update. In that case the
        // bundled list is loaded so the rows for the bundles just unpacked can be refreshed.
        // Otherwise the bundled list is used later as the client list.
        if (File.Exists(p_resListPath))
        {
            Dylib.File.TextFile s_resListFile = new Dylib.File.TextFile(Setting.FILEPATH + m_resListFilePath);
            s_resListFile.GetContentWhenReady(LoadStreamAssetResListFileComplete);
        }
        else
        {
            CheckUpdate();
        }
    }

    /// <summary>
    /// Persistent rows are keyed by the text before the first comma. A bundled row replaces a
    /// persistent row only when its path is one of the unpacked bundles and the path is already
    /// present. For example, persistent "/res/ui/common.unity3d,aaa,120" becomes bundled
    /// "/res/ui/common.unity3d,bbb,130" when "ui/common" is configured, so the MD5 matches the
    /// freshly unpacked file.
    /// </summary>
    private void LoadStreamAssetResListFileComplete(Dylib.File.IFile file, object param1, object param2, object param3)
    {
        string p_resListPath = Application.persistentDataPath + m_resListFilePath;
        if (File.Exists(p_resListPath))
        {
            string content = string.Empty;
            using (FileStream fs = File.OpenRead(p_resListPath))
            {
                using (StreamReader sr = new StreamReader(fs))
                {
                    content = sr.ReadToEnd();
                }
            }
            string streamResListContent = (string)file.GetContent();
            if (!string.IsNullOrEmpty(content) && !string.IsNullOrEmpty(streamResListContent))
            {
                string[] persistentContentArr = content.Split('\n');
                Dictionary<string, string> persistentResList = new Dictionary<string, string>();
                for (int i = 0; i < persistentContentArr.Length; i++)
                {
                    persistentResList.Add(persistentContentArr[i].Split(',')[0], persistentContentArr[i]);
                }

                string[] streamContentArr = streamResListContent.Split('\n');
                for (int i = 0; i < streamContentArr.Length; i++)
                {
                    string path = streamContentArr[i].Split(',')[0];                    
                    for (int j = 0; j < decompressConfigList.Count; j++)
                    {
                        string configPath = string.Format("/res/{0}.unity3d", decompressConfigList[j]);
                        if (path.Equals(configPath))
                        {
                            if (persistentResList.ContainsKey(path))
                            {
                                persistentResList[path] = streamContentArr[i];
                            }
                            break;
                        }
                    }
                }

                // Rows are joined with '\n' and no trailing newline, matching the split used when
                // the list is read.
                StringBuilder builder = new StringBuilder();
                int totalCount = persistentResList.Count;
                int currCount = 0;
                foreach (KeyValuePair<string, string> kv in persistentResList)
                {
                    currCount++;
                    builder.Append(kv.Value);
                    if (currCount < totalCount)
                    {
                        builder.Append('\n');
                    }
                }
                //重要:数据写到文件要全覆盖
                using (FileStream fs = new FileStream(p_resListPath, FileMode.Create, FileAccess.Write))
                {
                    // FileMode.Create truncates the file, so a shorter list leaves no tail of the
                    // old one behind.
                    using (StreamWriter writer = new StreamWriter(fs))
                    {
                        writer.Write(builder.ToString());
                        fs.Flush();
                    }
                }
            }
        }
        CheckUpdate();
    }

    private void DecompressFail()
    {
        if (m_loadingAlert != null)
        {
            // The alert has no retry action, and m_state stays DECOMPRESS, so loading goes no
            // further on this run.
            m_loadingAlert.Alert(LoadingLanguage.instance.GetString("decompressFail"));
        }
    }

    /// <summary>
    /// When an update is due, the server decompress config is fetched first. When none is due, the
    /// client version is written only if unpacking happened, and the game starts. The alert's retry
    /// on the fault path calls this method again.
    /// </summary>
    private void CheckUpdate()
    {
        if (NeedUpdate(m_clientVersion, m_serverVersion))
        {
            m_state = LoadState.CHECK_UPDATE;
            Dylib.File.TextFile s_decompressConfig = new Dylib.File.TextFile(Setting.SERVER_RESOURCE_ADDR + m_decompressFilePath + "?v" + m_timeStamp);
            s_decompressConfig.GetContentWhenReady(LoadServerDecompressConfigComplete, LoadServerDecompressConfigFault);
        }
        else
        {
            if (m_localNewVersionFlag)
            {
                //重要:数据写到文件要全覆盖
                using (FileStream fsread = new FileStream(Application.persistentDataPath + m_versionFilePath, FileMode.Create, FileAccess.Write))
                {
                    using (StreamWriter sr = new StreamWriter(fsread))
                    {
                        sr.Write(m_clientVersion);
                        fsread.Flush();
                    }
                }
            }
            m_state = LoadState.NONE;
            Finish();
        }
    }

    //加载服务器解压配置文件完成
    private void LoadServerDecompressConfigComplete(Dylib.File.IFile file, object param1, object param2, object param3)
    {
		// The server's decompress list replaces the bundled list registered with FileLoader
		// earlier.
		Dylib.File.FileLoader.instance.ClearDecompressList();
        //获取解压配置
        Dylib.File.TextFile d_config = file as Dylib.File.TextFile;
        string content = (string)d_config.GetContent();
        List<string> serverDecompressList = new List<string>(content.Split('\n'));

        for (int i = 0; i < serverDecompressList.Count; i++)
        {
            Dylib.File.FileLoader.instance.AddDecompressPath(serverDecompressList[i]);
        }

        LoadServerResListFile();
    }

    //加载服务器解压配置文件失败
    private void LoadServerDecompressConfigFault(Dylib.File.IFile file, object param1, object param2, object param3)
    {
        if (m_loadingAlert != null)
        {
            m_loadingAlert.Alert(LoadingLanguage.instance.GetString("getDecompressListFail"), CheckUpdate, LoadingLanguage.instance.GetString("tryAgain"));
        }
    }

    private void LoadServerResListFile()
    {
        Dylib.File.TextFile s_resListFile = new Dylib.File.TextFile(Setting.SERVER_RESOURCE_ADDR + m_resListFilePath + "?v" + m_timeStamp);
        s_resListFile.GetContentWhenReady(LoadServerResListFileComplete, LoadServerResListFileFault);
    }

    private void LoadServerResListFileComplete(Dylib.File.IFile file, object param1, object param2, object param3)
    {
        Dylib.File.TextFile resListFile = file as Dylib.File.TextFile;
        m_serverResList = (string)resListFile.GetContent();

        string resListPath = string.Empty;
        string p_resListPath = Application.persistentDataPath + m_resListFilePath;
        // The client list is the persistent one after any earlier hot update; otherwise it is the
        // bundled one.
        if (File.Exists(p_resListPath))
        {
            resListPath = Setting.PERSISTENT_PATH + m_resListFilePath;
        }
        else
        {
            resListPath = Setting.FILEPATH + m_resListFilePath;
        }
        Dylib.File.TextFile c_resListFile = new Dylib.File.TextFile(resListPath);
        c_resListFile.GetContentWhenReady(LoadClientResListFileComplete);
    }

    private void LoadServerResListFileFault(Dylib.File.IFile file, object param1, object param2, object param3)
    {
        if (m_loadingAlert != null)
        {
            m_loadingAlert.Alert(LoadingLanguage.instance.GetString("getResListFail"), LoadServerResListFile, LoadingLanguage.instance.GetString("tryAgain"));
        }
    }

    private void LoadClientResListFileComplete(Dylib.File.IFile file, object param1, object param2, object param3)
    {
        Dylib.File.TextFile resListFile = file as Dylib.File.TextFile;
        m_clientResList = (string)resListFile.GetContent();

        CompareResList();
    }

    /// <summary>
    /// Rows with fewer than three fields, such as a blank last line, are skipped, and the first row
    /// for a path wins. Client paths missing on the server are ignored. Server A (md5 x, 100),
    /// client A (md5 y) with record A (md5 x, 100), plus new B (300, no record), gives
    /// m_downloadSize 400 and already 100. Only B is queued, and the prompt shows 300K.
    /// </summary>
    private void CompareResList()
    {
        Logger.Watch();
        //服务器资源表
        string[] serverResArr = m_serverResList.Split('\n');
        Dictionary<string, ResInfo> serverResDic = new Dictionary<string, ResInfo>();
        for (int i = 0, count = serverResArr.Length; i < count; i++)
        {
            string[] serverStr = serverResArr[i].Split(',');
            if (serverStr.Length >= 3 && !serverResDic.ContainsKey(serverStr[0]))
            {
                var res = new ResInfo(serverStr[0], serverStr[1], int.Parse(serverStr[2]));
                serverResDic.Add(serverStr[0], res);
            }
        }

		// 已经下载成功的列表放在这里
		string[] alreadyDownloadResArr = null;
		// The record file exists only if an earlier update was interrupted after at least one file
		// was written.
		if(FileUtils.Instance.isExisitFile( Application.persistentDataPath + m_alreadyDownloadFile) ) {
			alreadyDownloadResArr = FileUtils.Instance.readFile( Application.persistentDataPath + m_alreadyDownloadFile).Split('\n');
		}



        //本地资源表
        string[] clientResArr = m_clientResList.Split('\n');
        Dictionary<string, ResInfo> clientResDic = new Dictionary<string, ResInfo>();
        for (int i = 0, count = clientResArr.Length; i < count; i++)
        {
            string[] clientStr = clientResArr[i].Split(',');
            if (clientStr.Length >= 3 && !clientResDic.ContainsKey(clientStr[0]))
            {
                var res = new ResInfo(clientStr[0], clientStr[1], int.Parse(clientStr[2]));
                clientResDic.Add(clientStr[0], res);
            }
        }

		// 初始化成功的列表
		Dictionary<string, ResInfo> alreadyDownloadResDic = new Dictionary<string, ResInfo>();
		int alreadyDownloadResLength = 0;
		if(alreadyDownloadResArr!=null){
			alreadyDownloadResLength = alreadyDownloadResArr.Length;
		}

		for (int i = 0, count = alreadyDownloadResLength; i < count; i++)
		{
			string[] alreadyDownloadStr = alreadyDownloadResArr[i].Split(',');
			if (alreadyDownloadStr.Length >= 3 && !alreadyDownloadResDic.ContainsKey(alreadyDownloadStr[0]))
			{
				ResInfo res = new ResInfo(alreadyDownloadStr[0], alreadyDownloadStr[1], int.Parse(alreadyDownloadStr[2]));
				alreadyDownloadResDic.Add(alreadyDownloadStr[0], res);
			}
		}

        //对比资源表 获取需要更新的资源列表
        m_updateResList = new List<ResInfo>();

        // Only server entries that are new or whose MD5 differs from the client are counted; of
        // those, files the record shows with the same MD5 are not queued again.
        foreach (var serverRes in serverResDic)
        {
            var serverKey = serverRes.Key;
            var serverResValue = serverRes.Value;
			ResInfo value;
			//新服务器里面有
            if (clientResDic.TryGetValue(serverKey, out value))
            {
                //如果md5值不一样则加入更新列表
                if (!serverResValue.md5.Equals(value.md5))
                {
					// 所有的都要下载
					m_downloadSize += serverResValue.size;

					// 之前这个文件下载完成过
					if(alreadyDownloadResDic.TryGetValue(serverKey,out value)){
						
						// 当前文件与服务器不同
						if(!serverResValue.md5.Equals(value.md5)){
							m_updateResList.Add(serverResValue);
						}else{
							// 重要：这里计算已经下载的部分
							alreadyDownloadSize += value.size;
						}
					}else{
						m_updateResList.Add(serverResValue);
					}
					
				}
            }
			// 新文件不存在
            else
            {
				// 所有的都要下载
				m_downloadSize += serverResValue.size;

				// 判定已经下载
				if(alreadyDownloadResDic.TryGetValue(serverKey,out value)){
					// 如果md5不同,下载这个文件
					if(!serverResValue.md5.Equals(value.md5)){
						m_updateResList.Add(serverResValue);
					}else{
						// 重要：计算已经下载完成的文件
						alreadyDownloadSize += value.size;
					}
				}else{
					// 这个文件之前没有下载了，要下载这个文件
					m_updateResList.Add(serverResValue);
				}
            }
        }
		// The "already" wording is used whenever earlier progress counts toward the total.
		if (alreadyDownloadSize > 0) {
			downloadString = "alreadyupdateRes";		
		}else{
			downloadString = "updateRes";		
		}
        Logger.Log("compare version use time " + Logger.useTime);
        if (m_updateResList.Count > 0)
        {
            if (m_loadingAlert != null)
            {
				// The prompt shows the KB still to fetch, and its only action starts the download.
				m_loadingAlert.Alert(string.Format(LoadingLanguage.instance.GetString("confirmUpdateRes"), KBSizeToString(m_downloadSize - alreadyDownloadSize )), ConfirmUpdateHandler);
            }
        }
        else
        {
            //重要:数据写到文件要全覆盖
            using (FileStream fsread = new FileStream(Application.persistentDataPath + m_versionFilePath, FileMode.Create, FileAccess.Write))
            {
                using (StreamWriter sr = new StreamWriter(fsread))
                {
                    sr.Write(m_serverVersion);
                    fsread.Flush();
                }
            }
            // m_clientVersion is what Finish hands to Logger and the platform as the running
            // version.
            m_clientVersion = m_serverVersion;
            m_state = LoadState.NONE;
            Finish();
        }
    }
    //确认更新资源
    private void ConfirmUpdateHandler()
    {
        // m_loadIndex counts completed files from zero; it is not a position in the list.
        m_state = LoadState.UPDATE;
        SetProgress(0f);
        m_loadIndex = 0;
        Game_Platform.PlatformMgr.instance.GameEvent(Game_Platform.PlatEventType.UPDATE_START);
        CheckLoadRes();
    }

    //检查加载资源（新资源模块）
    private void CheckLoadRes()
    {
        // Every queued file starts downloading at once, with its ResInfo as param1. The guard
        // stops a second call from starting them again after the index has moved past the end.
        if (m_loadIndex < 0 || m_loadIndex >= m_updateResList.Count)
            return;

        if (m_loadResList == null)
        {
            m_loadResList = new List<Dylib.File.DownLoadFile>();
        }

        for (int i = 0; i < m_updateResList.Count; i++)
        {
            Dylib.File.DownLoadFile loadRes = new Dylib.File.DownLoadFile(Setting.SERVER_RESOURCE_ADDR + m_updateResList[i].path);
            loadRes.SetSize(m_updateResList[i].size);
            loadRes.MD5 = m_updateResList[i].md5;
            loadRes.GetContentWhenReady(LoadResComplete, LoadResFault, m_updateResList[i]);
            m_loadResList.Add(loadRes);
        }
    }

    //加载服务器资源完成
    private void LoadResComplete(Dylib.File.IFile file, object param1, object param2, object param3)
    {
        try
        {
			// The path from the server list is joined to the persistent folder. Any path that
			// resolves outside it, such as one climbing with "..", throws into the catch below.
			ResInfo res = (ResInfo)param1;

			string path = res.path;
			string downloadPath = Application.persistentDataPath + path;
			string downloadListPath = Application.persistentDataPath + m_alreadyDownloadFile;
			if (!IsInsideFolder(Application.persistentDataPath, downloadPath))
			{
				throw new IOException("Resource path outside data folder: " + path);
			}

            //在创建文件之前判断文件夹是否存在，若不存在重新创建。因为热更新可能会更新特别不常用的ab包，所以加了这个检查。（原来这方面有失败日志记录）
            string folderPath = downloadPath.Substring(0, downloadPath.LastIndexOf('/'));
            CreateFolder(folderPath);

            Dylib.File.DownLoadFile downloadFile = file as Dylib.File.DownLoadFile;
            //普通文件：直接写入内容
			if (downloadFile.GetUrl().Contains(".unity3d"))
			{
                string newPath = downloadPath.Replace(".unity3d", ".assetbundle");
				// The renamed path is checked again because the string replacement can change more
				// than the extension.
				if (!IsInsideFolder(Application.persistentDataPath, newPath))
				{
					throw new IOException("Resource path outside data folder: " + path);
				}
				CompressHelper.DecompressDownloadBytesLZMA(downloadFile.getBytes(),newPath,downloadFile.getTotleSize());
			} else {
            	using (FileStream fsRead = FileUtils.Instance.CreateFile( downloadPath ,FileMode.Create)){
				fsRead.Write(downloadFile.getBytes(),0,downloadFile.getTotleSize());
	            fsRead.Flush();
	            fsRead.Close();
	            fsRead.Dispose();
            	}
			}

			//更新数据写入已经下载列表中
			FileStream alreadyRes = FileUtils.Instance.CreateFile( downloadListPath, FileMode.Append );
			using (StreamWriter sw=new StreamWriter(alreadyRes)){
				sw.WriteLine (res.path+","+res.md5+","+res.size);
				sw.Close ();
				sw.Dispose ();
				alreadyRes.Close();
			}
			downloadFile.Clear ();
        }
        catch (Exception)
        {
            // Any failure while writing shows the space alert and returns before the index is
            // incremented. The count can then no longer reach the total, and the state stays
            // UPDATE.
            if (m_loadingAlert != null)
            {
                m_loadingAlert.Alert(LoadingLanguage.instance.GetString("updateResFailBySpace"));
            }
            return;
        }

        m_loadIndex++;
        // With three queued files, the third completion makes the index 3, which finishes the
        // update.
        if (m_loadIndex >= m_updateResList.Count)
        {
            //重要:数据写到文件要全覆盖
            using (FileStream fsread = new FileStream(Application.persistentDataPath + m_versionFilePath, FileMode.Create, FileAccess.Write))
            {
                using (StreamWriter sr = new StreamWriter(fsread))
                {
                    sr.Write(m_serverVersion);
                    fsread.Flush();
                }
            }
            //重要:数据写到文件要全覆盖
            using (FileStream fsread = new FileStream(Application.persistentDataPath + m_resListFilePath, FileMode.Create, FileAccess.Write))
            {
                using (StreamWriter sr = new StreamWriter(fsread))
                {
                    sr.Write(m_serverResList);
                    fsread.Flush();
                }
            }

            //更新已经完成，删除记录已下载文件的文件，以后启动就不能再断点重连了
            FileUtils.Instance.deleteFile( Application.persistentDataPath + m_alreadyDownloadFile);

            m_clientVersion = m_serverVersion;

            //加载上报 （更新结束）
            Game_Platform.PlatformMgr.instance.GameEvent(Game_Platform.PlatEventType.UPDATE_END);
           
            // Finish runs from inside this download callback.
            Finish();
        }
    }

    private void LoadResFault(Dylib.File.IFile file, object param1, object param2, object param3)
    {
        // Removing the failed downloader stops Update from counting its partial KB. A new
        // downloader with the same ResInfo then takes its place. This method sets no retry limit
        // or delay.
        Dylib.File.DownLoadFile loadfile = file as Dylib.File.DownLoadFile;
        if (loadfile != null)
        {
            if (m_loadResList.Contains(loadfile))
            {
                m_loadResList.Remove(loadfile);
            }
            loadfile.Clear();
            loadfile = null;
        }
        //下载失败时重新添加到下载列表
        ResInfo resInfo = (ResInfo)param1;
        Dylib.File.DownLoadFile loadResFail = new Dylib.File.DownLoadFile(Setting.SERVER_RESOURCE_ADDR + resInfo.path);
        loadResFail.SetSize(resInfo.size);
        loadResFail.MD5 = resInfo.md5;
        loadResFail.GetContentWhenReady(LoadResComplete, LoadResFault, resInfo);
        m_loadResList.Add(loadResFail);
    }

    //加载Code
    private void LoadCode()
    {
        // Prefers a code bundle that a hot update wrote to persistent data over the bundled one.
        m_state = LoadState.PREPARE;

        string codePath = string.Empty;
        string persistentPath = Application.persistentDataPath + m_codeFilePath;
        if (File.Exists(persistentPath))
        {
            codePath = Setting.PERSISTENT_PATH + m_codeFilePath;
        }
        else
        {
            codePath = Setting.FILEPATH + m_codeFilePath;
        }
        Dylib.File.WWWFile codeFile = new Dylib.File.WWWFile(codePath);
        codeFile.GetContentWhenReady(LoadCodeComplete);
    }

    //Code File加载完成
    private void LoadCodeComplete(Dylib.File.IFile file, object param1, object param2, object param3)
    {
        Dylib.File.WWWFile codeFile = file as Dylib.File.WWWFile;
        // The bundle's main asset is a TextAsset whose bytes are loaded as an assembly. The
        // assembly is stored on FileLoader, and its "Game" type is added to this object.
        TextAsset codeAsset = codeFile.GetWWW().assetBundle.mainAsset as TextAsset;
        Assembly assembly = Assembly.Load(codeAsset.bytes);
        Dylib.File.FileLoader.instance.assembly = assembly;
        Type type = assembly.GetType("Game");
        if (type != null)
        {
            gameObject.AddComponent(type);
        }
        else
        {
            Logger.LogError("can't find Game in Dll");
        }
        codeFile.Clear();
        codeFile = null;
        m_state = LoadState.NONE;
    }

    void Start()
    {

    }

    void Update()
    {
        // Runs every frame. It only draws state, except in DECOMPRESS, where it also polls the
        // background thread's result.
        switch (m_state)
        {
            case LoadState.FONT:
                SetLoadingTip(string.Empty);
                SetProgress(m_fontFile.GetProgress()); 
                break;
            case LoadState.GET_VERSION:
                SetLoadingTip(LoadingLanguage.instance.GetString("getVersion"));
                break;
            case LoadState.CLEAR_CACHE:
                SetLoadingTip(LoadingLanguage.instance.GetString("clearCache"));
                break;
            case LoadState.DECOMPRESS:
                //显示解压进度
                float progress = 0f;
                if (m_decompressList != null)
                {
                    if (m_decompressLoadCount < m_decompressList.Count)
                    {
                        for (int i = 0; i < m_decompressList.Count; i++)
                        {
                            // While the bundles load, they fill the first 20% together. Four files
                            // each at 0.5 give 4 × 0.5 / 4 × 0.2 = 0.1. After loading, two of four
                            // unpacked give 0.2 + 2 × 0.8 / 4 = 0.6, and the tip shows "60".
                            progress += m_decompressList[i].GetProgress() / m_decompressList.Count * 0.2f;
                        }
                    }
                    else
                    {
                        progress = 0.2f + m_decompressCount * 0.8f / m_decompressList.Count;
                    }
                }

                SetLoadingTip(string.Format(LoadingLanguage.instance.GetString("decompress"), Mathf.Min(Mathf.CeilToInt(progress * 100f),100)));
                SetProgress(progress);
                // The result is read on the main thread because the handlers call Unity and
                // platform APIs. m_state stays DECOMPRESS until the next step changes it, so
                // resetting the result keeps the handler from repeating.
                if (m_decompressResult == DECOMPRESS_RESULT.FAIL)
                {
                    //解压失败:提示
                    DecompressFail();
                    m_decompressResult = DECOMPRESS_RESULT.INVAILD;
                }
                else if (m_decompressResult == DECOMPRESS_RESULT.SUCCEED)
                {
                    //解压成功:清除解压缩数据 ==》检查更新
                    DecompressSucceed();
                    m_decompressResult = DECOMPRESS_RESULT.INVAILD;
                }
                break;
            case LoadState.CHECK_UPDATE:
                SetLoadingTip(LoadingLanguage.instance.GetString("checkUpdate"));
                SetProgress(1f);
                break;
            case LoadState.UPDATE:

				// 这里计算已经下载的部分
				int downloadingDownload = 0;
                if (m_loadResList != null) {
					for (int i=0;i<m_loadResList.Count;i++) {
						if(m_loadResList[i]!=null){
							// Each active downloader reports its KB so far. With m_downloadSize
							// 400, 100 already done and 150 in flight, the bar shows 250 / 400 =
							// 0.625.
							downloadingDownload += m_loadResList[i].GetKBDownloaded();
						}

					}
				}

				SetLoadingTip(string.Format(LoadingLanguage.instance.GetString(downloadString), KBSizeToString(downloadingDownload+alreadyDownloadSize), KBSizeToString(m_downloadSize)));
				SetProgress(( downloadingDownload + alreadyDownloadSize) / (float)m_downloadSize);
                break;
            case LoadState.PREPARE:
                SetLoadingTip(LoadingLanguage.instance.GetString("prepareGame"));
                SetProgress(1f);
                break;

        }

    }

    private void SetLoadingTip(string tip)
    {
        if (m_loadingLabel != null)
        {
            m_loadingLabel.text = tip;
        }
    }

    private void SetProgress(float progress)
    {
        if (m_progressBar != null)
        {
            // fillAmount is set as given, and only the tip text clamps at 100.
            m_progressBar.fillAmount = progress;
        }
    }


    /// <summary>
    /// 源版本是否小于目标版本
    /// </summary>
    private bool IsNewVersion(string sourceVersion, string targetVersion)
    {
        // Returns true only when the target is strictly greater, comparing three integers in
        // order; parts after the third are ignored. "1.2.3" against "1.2.10" is true because the
        // parts compare as numbers, not strings. Fewer than three parts or a parse error gives
        // false.
        string[] sourceStr = sourceVersion.Split('.');
        string[] targetStr = targetVersion.Split('.');

        if (sourceStr.Length >= 3 && targetStr.Length >= 3)
        {
            try
            {
                int sourceMainVersion = int.Parse(sourceStr[0]);
                int sourceResVersion = int.Parse(sourceStr[1]);
                int sourceSeqVersion = int.Parse(sourceStr[2]);
                int targetMainVersion = int.Parse(targetStr[0]);
                int targetResVersion = int.Parse(targetStr[1]);
                int targetSeqVersion = int.Parse(targetStr[2]);

                if (targetMainVersion > sourceMainVersion)
                {
                    return true;
                }
                else if (targetMainVersion < sourceMainVersion)
                {
                    return false;
                }
                else if (targetResVersion > sourceResVersion)
                {
                    return true;
                }
                else if (targetResVersion < sourceResVersion)
                {
                    return false;
                }
                else if (targetSeqVersion > sourceSeqVersion)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                Logger.LogError(string.Format("parse version error. clientversion: {0} serverversion: {1}\n {2}\n{3}", sourceVersion, targetVersion, e.Message, e.StackTrace));
                return false;
            }
        }
        else
        {
            return false;
        }
    }

    private bool NeedDownLoadGame(string clientVersion, string serverVersion)
    {
        // Only the major and resource numbers decide; a newer third part is left to the resource
        // update.
        string[] clientStr = clientVersion.Split('.');
        string[] serverStr = serverVersion.Split('.');

        if (clientStr.Length >= 3 && serverStr.Length >= 3)
        {
            try
            {
                int clientMainVersion = int.Parse(clientStr[0]);
                int clientResVersion = int.Parse(clientStr[1]);
                int serverMainVersion = int.Parse(serverStr[0]);
                int serverResVersion = int.Parse(serverStr[1]);

                if (serverMainVersion > clientMainVersion)
                {
                    return true;
                }
                else if (serverMainVersion < clientMainVersion)
                {
                    return false;
                }
                else if (serverResVersion > clientResVersion)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                Logger.LogError(string.Format("parse version error. clientversion: {0} serverversion: {1}\n {2}\n{3}", clientVersion, serverVersion, e.Message, e.StackTrace));
                return false;
            }
        }
        else
        {
            return false;
        }
    }

    private bool NeedUpdate(string clientVersion, string serverVersion)
    {
        // Equal versions still count as needing an update after unpacking. The resource lists are
        // then still compared with the server, for example when client and server are both "1.2.5"
        // right after a reinstall.
        if (IsNewVersion(clientVersion, serverVersion))
        {
            return true;
        }
        else
        {
            if (m_localNewVersionFlag && clientVersion.Equals(serverVersion))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }

    private void Finish()
    {
        // Every downloader and list is released and the alert destroyed before the game starts.
        // With bundles outside the editor, the code loads asynchronously and the load-end event is
        // reported as soon as that load starts. Otherwise "Game" is added by name, and exceptions
        // are only logged.
        m_state = LoadState.NONE;
        if (m_decompressList != null)
        {
            for (int i = 0; i < m_decompressList.Count; i++)
            {
                if (m_decompressList[i] != null)
                {
                    m_decompressList[i].Clear();
                }
            }
            m_decompressList.Clear();
            m_decompressList = null;
        }
        if (m_loadResList != null)
        {
            for (int i = 0; i < m_loadResList.Count; i++)
            {
                if (m_loadResList[i] != null)
                {
                    m_loadResList[i].Clear();
                }
            }
            m_loadResList.Clear();
            m_loadResList = null;
        }
        if (m_updateResList != null)
        {
            m_updateResList.Clear();
            m_updateResList = null;
        }

        if (m_loadingAlert != null && m_loadingAlert.gameObject != null)
        {
            GameObject.Destroy(m_loadingAlert.gameObject);
        }

        if (m_logo != null)
        {
            GameObject.Destroy(m_logo);
        }

        Logger.clientVerstion = m_clientVersion;
        Game_Platform.PlatformMgr.instance.gameVersion = m_clientVersion;
        try
        {
            if (Setting.UseAssetBundle() && !Application.isEditor)
            {
                LoadCode();
                Game_Platform.PlatformMgr.instance.GameEvent(Game_Platform.PlatEventType.GAME_LOAD_END);
            }
            else
            {
                gameObject.AddComponent("Game");
            }
        }
        catch (Exception e)
        {
            Logger.LogError(e.Message + "\n" + e.StackTrace);
        }
    }

    private void DeleteFolder(string path)
    {
        if (Directory.Exists(path))
        {
            string[] files = Directory.GetFiles(path);
            foreach (string file in files)
            {
                File.Delete(file);
            }

            string[] directoryPathArr = Directory.GetDirectories(path);
            foreach (string directoryPath in directoryPathArr)
            {
                DeleteFolder(directoryPath);
            }
            Directory.Delete(path);
        }
    }

    private static bool IsInsideFolder(string baseFolder, string path)
    {
        // A separator is appended to the base so that a sibling such as "<base>2" does not pass
        // the prefix test. The comparison is ordinal and case-sensitive.
        string fullBase = Path.GetFullPath(baseFolder).TrimEnd('/', '\\') + Path.DirectorySeparatorChar;
        string fullPath = Path.GetFullPath(path);
        return fullPath.StartsWith(fullBase, StringComparison.Ordinal);
    }

    private void CreateFolder(string path)
    {
        try
        {
            // Errors are logged, not thrown, so the callers on both threads carry on.
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
        }
        catch (Exception e)
        {
            Logger.Log("CreateFolder " + path + " fail " + e.ToString());
        }
    }

    private string KBSizeToString(int kbSize)
    {
        string str = string.Empty;
        // 1536 gives "1.5M" and 900 gives "900K". The one-decimal format follows the current
        // culture's decimal mark.
        if (kbSize >= 1024)
        {
            str = (kbSize / 1024f).ToString("0.0") + "M";
        }
        else
        {
            str = kbSize + "K";
        }
        return str;
    }

    void OnDestroy()
    {
        // Sets the stop flag on the shared download thread pool when this loader is destroyed or
        // the application quits.
        MyThread.DownLoadThreadPool.instance.isStop = true;
    }

    void OnApplicationQuit()
    {
        MyThread.DownLoadThreadPool.instance.isStop = true;
    }
}
