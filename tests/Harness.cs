/*
 * Builds a fresh loader environment for each test. The constructor copies the example server
 * folder into a new temp folder, starts a GameServer over that copy, resets the engine's static
 * settings and writes the code bundle into streaming assets. A test then calls Start to build the
 * loading scene and attach GameLoading. It drives frames with RunUntil or RunFor and reads the
 * screen through Tip, Progress, Alert and Label. xUnit makes a new instance per test, so each test
 * gets its own temp folder, which Dispose deletes after stopping the server.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

// The engine stand-in's state is static: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Sets the engine up as the example host does, over a copy of the example's server folder and a new
/// persistent folder, and runs frames.
/// </summary>
public class Harness : IDisposable
{
    public static readonly string BaseDir = AppContext.BaseDirectory.TrimEnd('/');
    /// <summary>
    /// Created in the field initializer, so the folder already exists when the constructor builds
    /// ServerDir inside it.
    /// </summary>
    public readonly string Temp = Directory.CreateTempSubdirectory("loader").FullName;
    public readonly string ServerDir;
    public readonly GameServer Server;
    public GameObject Loader;
    public Transform UI;
    private int m_runs;

    public Harness()
    {
        ServerDir = Path.Combine(Temp, "server");
        // Tests edit, move and corrupt server files, so they work on this copy and never on the
        // build output folder.
        CopyFolder(Path.Combine(BaseDir, "server"), ServerDir);
        Server = new GameServer(ServerDir);
        // Must run before WriteCodeBundle, which writes into the streamingAssetsPath that Reset
        // has just set.
        Reset(Path.Combine(BaseDir, "StreamingAssets"));
        Program.WriteCodeBundle(Application.streamingAssetsPath);
    }

    public string Persistent { get { return Application.persistentDataPath; } }

    /// <summary>A new scene and a new persistent folder, as on a fresh install.</summary>
    public void Reset(string streamingAssets)
    {
        EngineLoop.LoadScene();
        GameObject old;
        // Removes every loading UI object left by an earlier Start, since a test can call Reset
        // and Start more than once.
        while ((old = GameObject.Find("UI_SCENE_LOAD_Prefab")) != null)
        {
            UnityEngine.Object.Destroy(old);
        }
        Application.dataPath = BaseDir;
        Application.streamingAssetsPath = streamingAssets;
        // The counter gives each Reset its own empty folder (persistent1, persistent2, ...), so
        // nothing from an earlier run is found, as after a fresh install.
        Application.persistentDataPath = Directory.CreateDirectory(Path.Combine(Temp, "persistent" + ++m_runs)).FullName;
        Application.isEditor = false;
        // Starts every test on a local network; a test switches this to carrier data to reach the
        // ask-before-download path.
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Setting.USE_ASSET_BUNDLE = true;
        Setting.START_UP_URL = Server.Url + "/startup";
        Time.timeScale = 4f;
    }

    public void Start()
    {
        UI = Program.BuildLoadingScene().transform;
        Loader = new GameObject("GameLoading");
        Loader.AddComponent<GameLoading>();
    }

    public bool RunUntil(Func<bool> done, double seconds = 20)
    {
        // The deadline is wall-clock time, so slow frames use up the budget; on time-out the
        // method returns false rather than throwing, and callers wrap it in Assert.True.
        DateTime deadline = DateTime.Now.AddSeconds(seconds);
        while (DateTime.Now < deadline)
        {
            EngineLoop.Frame();
            // Checked after each frame, so the condition sees the state that frame produced.
            if (done())
            {
                return true;
            }
            // The pause lets real time pass between frames, so network answers and time-outs can
            // arrive.
            Thread.Sleep(5);
        }
        return false;
    }

    public void RunFor(double seconds)
    {
        // The condition is never met, so this always runs the full time and ignores the result.
        RunUntil(() => false, seconds);
    }

    /// <summary>
    /// Looks the component up by its type name, which is how the loader adds Game.
    /// </summary>
    public bool GameStarted { get { return Loader.GetComponent("Game") != null; } }

    public string Tip { get { return Label("loadingLabel"); } }

    public float Progress { get { return UI.Find("progress").GetComponent<UITexture>().fillAmount; } }

    public string Label(string path)
    {
        return UI.Find(path).GetComponent<UILabel>().text;
    }

    /// <summary>The message of the alert on screen, or null.</summary>
    public string Alert
    {
        get
        {
            Transform alert = UI.Find("alert");
            // Null covers both a missing alert and an alert that is present but hidden.
            return alert != null && alert.gameObject.activeInHierarchy ? Label("alert/winPanel/messageLbl") : null;
        }
    }

    public string WaitAlert()
    {
        // On failure, the message includes the current tip to show where loading stopped.
        Assert.True(RunUntil(() => Alert != null), "no alert; tip: " + Tip);
        return Alert;
    }

    public void Click(string button)
    {
        // Sends OnClick to the button, as a real tap would, so its handler runs.
        UI.Find("alert/winPanel/" + button).gameObject.SendMessage("OnClick");
    }

    public void WaitGame()
    {
        Assert.True(RunUntil(() => GameStarted), "game did not start; tip: " + Tip + "; alert: " + Alert);
    }

    public static string Text(string key)
    {
        return LoadingLanguage.instance.GetString(key);
    }

    public string Read(string path)
    {
        return File.ReadAllText(Path.Combine(Persistent, path));
    }

    public static void SendToListener(string method, string msg)
    {
        GameObject.Find("PlatformListener").SendMessage(method, msg);
    }

    public static object[] LastCall
    {
        get
        {
            List<object[]> calls = AndroidActivity.instance.Calls;
            // The most recent SDK call the activity recorded, or null when nothing has been called
            // yet.
            return calls.Count == 0 ? null : calls[calls.Count - 1];
        }
    }

    public static void CopyFolder(string from, string to)
    {
        foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
        {
            // Keeping the relative path keeps the subfolder layout of the source.
            string target = Path.Combine(to, Path.GetRelativePath(from, file));
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.Copy(file, target, true);
        }
    }

    public void Dispose()
    {
        Server.Dispose();
        try
        {
            // An IOException is ignored, so a file that is still held open does not fail a test
            // that has already passed.
            Directory.Delete(Temp, true);
        }
        catch (IOException)
        {
        }
    }
}
