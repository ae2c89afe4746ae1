/*
 * Runs the whole GameLoading flow end to end against the local server. Each test first changes
 * server or persistent files, then calls Start and drives frames until an alert or the game
 * component appears. The unchanged example server lists changed files, so the loader asks to
 * hot-update unless ServerSameAsClient makes the lists equal. Failures are caused by moving,
 * truncating or blocking files and are recognized by the LoadingLanguage text in the alert.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

public class LoadingTests : Harness
{
    /// <summary>
    /// Paths are relative to this test's server copy, so a change affects no other test.
    /// </summary>
    private void ServerFile(string path, string content)
    {
        File.WriteAllText(Path.Combine(ServerDir, path), content);
    }

    /// <summary>
    /// Matching version and resource list mean there is nothing to update, so loading goes straight
    /// from unpacking to the game.
    /// </summary>
    private void ServerSameAsClient()
    {
        ServerFile("res/version.txt", "1.0.0");
        ServerFile("res/resList.txt", File.ReadAllText(Path.Combine(Application.streamingAssetsPath, "res/resList.txt")));
    }

    [Fact]
    public void FirstStartDecompressesBundlesAndStartsTheGame()
    {
        ServerSameAsClient();
        Start();
        WaitGame();

        Assert.Equal("TextAsset\nui/login", Read("res/ui/login.assetbundle"));
        Assert.Equal("TextAsset\nscene/main", Read("res/scene/main.assetbundle"));
        Assert.Equal("1.0.0", Read("res/version.txt"));
        Assert.Equal("Game", Dylib.File.FileLoader.instance.assembly.GetType("Game").Name);
        // The bundles are unpacked in this order, the order of the client's decompress list.
        Assert.Equal(new[] { "ui/login", "scene/main" }, Dylib.File.FileLoader.instance.decompressPathList);
        Assert.Equal("1.0.0", Game_Platform.PlatformMgr.instance.gameVersion);
    }

    [Fact]
    public void LoadingScreenShowsEachStateAndAdjustsTheScreen()
    {
        // 2340x1080 becomes 768 lines at the same ratio: 2340 * 768 / 1080 = 1664 wide.
        Screen.currentResolution = new Resolution { width = 2340, height = 1080 };
        Start();
        Assert.Equal(1664, Screen.width);
        Assert.Equal(768, Screen.height);

        List<string> tips = new List<string>();
        List<float> decompressProgress = new List<float>();
        Assert.True(RunUntil(() =>
        {
            // Records a tip only when it changes, so the list holds each state once per change.
            if (tips.Count == 0 || tips[tips.Count - 1] != Tip)
            {
                tips.Add(Tip);
            }
            if (Tip.StartsWith("Unpacking"))
            {
                decompressProgress.Add(Progress);
            }
            // Confirms any alert, such as the update prompt, so the run goes on to the game.
            if (Alert != null)
            {
                Click("alertBtn");
            }
            return GameStarted;
        }));

        UITexture bg = UI.Find("bg").GetComponent<UITexture>();
        Assert.Equal(1560, bg.width);
        Assert.Equal(878, bg.height);
        Assert.Contains(Text("getVersion"), tips);
        Assert.Contains(string.Format(Text("decompress"), 100), tips);
        Assert.Contains(Text("checkUpdate"), tips);
        Assert.Contains(string.Format(Text("updateRes"), "2K", "2K"), tips);
        Assert.Contains(Text("prepareGame"), tips);
        // Unpacking progress never goes backwards and ends at exactly 1.
        Assert.Equal(decompressProgress.OrderBy(p => p), decompressProgress);
        Assert.Equal(1f, decompressProgress.Last());

        // The clamp keeps the ratio and picks 720, 768 or 1080 lines; 720 and under are left alone.
        GameLoading loading = Loader.GetComponent<GameLoading>();
        // Each case is screen width, screen height, expected width, expected height: 1600x1200 at
        // 1080 lines gives 1440; 1024x768 at 720 gives 960; 1280x800 at 768 gives 1228.8, stored
        // as 1228; 960x640 is left as is.
        int[][] cases = { new[] { 1600, 1200, 1440, 1080 }, new[] { 1024, 768, 960, 720 }, new[] { 1280, 800, 1228, 768 }, new[] { 960, 640, 960, 640 } };
        foreach (int[] c in cases)
        {
            Screen.currentResolution = new Resolution { width = c[0], height = c[1] };
            // Sets the screen to the raw size first, so each case checks only what SetResolution
            // changes.
            Screen.SetResolution(c[0], c[1], true);
            loading.SetResolution();
            Assert.Equal(new[] { c[2], c[3] }, new[] { Screen.width, Screen.height });
        }
        // In the editor, the same 1600x1200 screen ends 960 wide, the 720-line size (1600 * 720 /
        // 1200), instead of 1440.
        Application.isEditor = true;
        Screen.currentResolution = new Resolution { width = 1600, height = 1200 };
        loading.SetResolution();
        Assert.Equal(960, Screen.width);
    }

    [Fact]
    public void HotUpdateDownloadsChangedFilesAndWritesTheNewLists()
    {
        Start();
        // The alert message comes wrapped in the colour tags [332f29] and [-].
        Assert.Equal("[332f29]" + string.Format(Text("confirmUpdateRes"), "2K") + "[-]", WaitAlert());
        Click("alertBtn");
        WaitGame();

        Assert.Equal("TextAsset\nui/login 1.0.1", Read("res/ui/login.assetbundle"));
        Assert.Equal("TextAsset\nscene/main", Read("res/scene/main.assetbundle"));
        Assert.Equal("Welcome to version 1.0.1", Read("res/config/notice.txt"));
        Assert.Equal("1.0.1", Read("res/version.txt"));
        Assert.Equal(File.ReadAllText(Path.Combine(ServerDir, "res/resList.txt")), Read("res/resList.txt"));
        // The record of finished downloads is removed once the update completes.
        Assert.False(File.Exists(Path.Combine(Persistent, "res/tmp/alreadyDownload.txt")));
        Assert.Equal("1.0.1", Game_Platform.PlatformMgr.instance.gameVersion);
    }

    [Fact]
    public void ResumeSkipsFilesAlreadyDownloaded()
    {
        // Takes the server's list line for notice.txt and records it as already downloaded, as an
        // interrupted update would.
        string notice = File.ReadAllLines(Path.Combine(ServerDir, "res/resList.txt")).Single(l => l.StartsWith("/res/config/notice.txt"));
        Directory.CreateDirectory(Path.Combine(Persistent, "res/tmp"));
        Directory.CreateDirectory(Path.Combine(Persistent, "res/config"));
        File.WriteAllText(Path.Combine(Persistent, "res/tmp/alreadyDownload.txt"), notice + "\n");
        // This content differs from the server's copy, so it only survives if the resumed download
        // skips the file.
        File.WriteAllText(Path.Combine(Persistent, "res/config/notice.txt"), "kept");
        Start();

        // The update size drops from 2K to 1K because the notice file is counted as done.
        Assert.Contains(string.Format(Text("confirmUpdateRes"), "1K"), WaitAlert());
        Click("alertBtn");
        bool resumeTip = false;
        // The |= keeps resumeTip true once the resume tip has been seen, even after the tip moves
        // on to later states.
        Assert.True(RunUntil(() => (resumeTip |= Tip.StartsWith("Resuming")) && GameStarted));

        Assert.Equal("kept", Read("res/config/notice.txt"));
        Assert.Equal("TextAsset\nui/login 1.0.1", Read("res/ui/login.assetbundle"));
        Assert.False(File.Exists(Path.Combine(Persistent, "res/tmp/alreadyDownload.txt")));
    }

    [Fact]
    public void FailedListsAlertAndTheirRetryWorks()
    {
        // The start-up request goes to a path the server does not have, so the first step fails.
        Setting.START_UP_URL = Server.Url + "/nothing";
        string[] files = { "res/version.txt", "res/decompress.txt", "res/resList.txt" };
        foreach (string file in files)
        {
            // Moved aside into Temp; one file is restored after each retry.
            File.Move(Path.Combine(ServerDir, file), Path.Combine(Temp, Path.GetFileName(file)));
        }
        Start();
        Assert.Contains(Text("getUrlFail"), WaitAlert());

        // A start-up address that never answers fails after its time-out.
        TcpListener silent = new TcpListener(IPAddress.Loopback, 0);
        silent.Start();
        Setting.START_UP_URL = "http://127.0.0.1:" + ((IPEndPoint)silent.LocalEndpoint).Port + "/startup";
        Click("alertBtn");
        // Right after the click the alert must close, showing that a retry started; it comes back
        // only after that request times out.
        Assert.True(RunUntil(() => Alert == null, 1));
        Assert.Contains(Text("getUrlFail"), WaitAlert());
        silent.Stop();
        Setting.START_UP_URL = Server.Url + "/startup";

        string[] alerts = { "getServerVersionFail", "getDecompressListFail", "getResListFail" };
        // Each retry gets one step further: restoring file i lets its step succeed, and the next
        // missing file causes the next failure alert.
        for (int i = 0; i < files.Length; i++)
        {
            Click("alertBtn");
            Assert.Contains(Text(alerts[i]), WaitAlert());
            File.Move(Path.Combine(Temp, Path.GetFileName(files[i])), Path.Combine(ServerDir, files[i]));
        }
        Click("alertBtn");
        Assert.Contains(string.Format(Text("confirmUpdateRes"), "2K"), WaitAlert());
    }

    [Fact]
    public void DownloadWithWrongMd5IsFetchedAgain()
    {
        // The served content does not match the list's MD5, so the file is never written and the
        // game does not start until the correct content is served.
        ServerFile("res/config/notice.txt", "not the listed file");
        Start();
        WaitAlert();
        Click("alertBtn");
        RunFor(1);
        Assert.False(GameStarted);
        Assert.False(File.Exists(Path.Combine(Persistent, "res/config/notice.txt")));

        ServerFile("res/config/notice.txt", "Welcome to version 1.0.1");
        WaitGame();
        Assert.Equal("Welcome to version 1.0.1", Read("res/config/notice.txt"));
    }

    [Fact]
    public void WriteAndDecompressFailuresAlert()
    {
        // A folder in place of the file makes writing it fail, which the loader reports as lack of
        // space.
        Directory.CreateDirectory(Path.Combine(Persistent, "res/config/notice.txt"));
        Start();
        WaitAlert();
        Click("alertBtn");
        Assert.Equal("[332f29]" + Text("updateResFailBySpace") + "[-]", WaitAlert());

        string streaming = Path.Combine(Temp, "StreamingAssets");
        CopyFolder(Application.streamingAssetsPath, streaming);
        string bundle = Path.Combine(streaming, "res/ui/login.unity3d");
        // Cutting the bundle to 20 bytes makes its decompression fail.
        File.WriteAllBytes(bundle, File.ReadAllBytes(bundle).Take(20).ToArray());
        // Points the loader at the copied, damaged streaming folder, so the shared one stays
        // intact.
        Reset(streaming);
        Start();
        Assert.Equal("[332f29]" + Text("decompressFail") + "[-]", WaitAlert());
    }

    [Fact]
    public void NewAppNeededGoesToTheStoreOrDownloadsAndInstalls()
    {
        // Start-up flag 1, Google Play channel: the store.
        string startup = Path.Combine(ServerDir, "startup.json");
        // Start-up flag 1 marks a new app as required.
        File.WriteAllText(startup, File.ReadAllText(startup).Replace("\"flag\":0", "\"flag\":1"));
        Start();
        Assert.Contains(Text("needDownloadGame").Replace("\n", " "), WaitAlert().Replace("\n", " "));
        Click("alertBtn");
        Assert.Equal(new object[] { "GotoGooglePlay" }, LastCall);

        // Server main version higher, another channel, not on Wi-Fi: ask, download, install.
        File.WriteAllText(startup, File.ReadAllText(startup).Replace("\"flag\":1", "\"flag\":0"));
        // A server version of 1.1.3 against the client's 1.0.0 also requires a new app.
        ServerFile("res/version.txt", "1.1.3");
        Reset(Application.streamingAssetsPath);
        Start();
        WaitAlert();
        // Changing the channel after the alert appears, but before the click, sends the click to
        // the download path instead of the store.
        Game_Platform.PlatformMgr.instance.platformID = 22;
        Application.internetReachability = NetworkReachability.ReachableViaCarrierDataNetwork;
        Click("alertBtn");
        Assert.Contains(Text("downloadGameAlert"), Alert);
        Click("confirmBtn");
        Assert.Equal(new object[] { "DownLoadGame", Server.Url + "/apk/ylws_GO_1.1.0.apk", "ylws_GO_1.1.0.apk" }, LastCall);

        // Fakes the SDK's answers by messaging PlatformListener: 40 percent shows as a 0.4 fill,
        // result "1" is a failure that offers a retry, and "0" is success, which leads to the
        // install prompt.
        SendToListener("DownLoadGameProgressCallback", "40");
        Assert.Equal(string.Format(Text("downLoadGameProgress"), 40), Tip);
        Assert.Equal(0.4f, Progress);
        SendToListener("DownLoadGameCallback", "1");
        Assert.Contains(Text("downLoadGameFailAlert"), Alert);
        Click("alertBtn");
        Click("confirmBtn");
        Assert.Equal("DownLoadGame", LastCall[0]);
        SendToListener("DownLoadGameCallback", "0");
        Assert.Contains(Text("installGameAlert").Replace("\n", " "), Alert.Replace("\n", " "));
        Click("alertBtn");
        Assert.Equal(new object[] { "InstallApk" }, LastCall);
    }

    [Fact]
    public void NoBundleStartAddsGameByName()
    {
        Assert.NotNull(typeof(Game));
        // Without bundles the loader adds Game during Start itself, so no frames need to run.
        Setting.USE_ASSET_BUNDLE = false;
        Start();
        Assert.True(GameStarted);
        Assert.NotNull(UI.Find("loadingLabel").GetComponent<UILabel>().bitmapFont);
    }

    /// <summary>
    /// Throws on every frame, giving the log handler an uncaught exception to report.
    /// </summary>
    private class Thrower : MonoBehaviour
    {
        void Update()
        {
            throw new System.InvalidOperationException("thrown in a frame");
        }
    }

    [Fact]
    public void UncaughtExceptionReachesTheLogServer()
    {
        ServerSameAsClient();
        Start();
        WaitGame();
        // InitCallback sets the logger's platform channel, which the report must contain.
        SendToListener("InitCallback", "");
        new GameObject("broken").AddComponent<Thrower>();

        Assert.True(RunUntil(() => !Server.Logs.IsEmpty, 10));
        // Reports arrive URL-encoded, so the first one is decoded before its fields are checked.
        string report = System.Web.HttpUtility.UrlDecode(Server.Logs.First());
        Assert.Contains("version=1.0.0", report);
        Assert.Contains("platform=GO", report);
        Assert.Contains("thrown in a frame", report);
    }
}
