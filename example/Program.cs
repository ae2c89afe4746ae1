// The start: a console host that does the Unity player's part for the loading scene and no more. It
// sets the engine stand-in's paths, starts the game server stand-in, builds the scene's objects, adds
// GameLoading and runs frames. It prints each loading tip and each alert; Enter answers an alert's
// confirm (or single) button and "c" its cancel button.
// Usage: dotnet run --project example [server folder, default example/server] [persistent folder, default ./persistent]
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        Application.dataPath = AppContext.BaseDirectory.TrimEnd('/');
        Application.streamingAssetsPath = Path.Combine(Application.dataPath, "StreamingAssets");
        Application.persistentDataPath = Path.GetFullPath(args.Length > 1 ? args[1] : "persistent");
        Directory.CreateDirectory(Application.persistentDataPath);
        WriteCodeBundle(Application.streamingAssetsPath);

        using (GameServer server = new GameServer(args.Length > 0 ? args[0] : "example/server"))
        {
            Setting.START_UP_URL = server.Url + "/startup";
            BuildLoadingScene();
            GameObject loader = new GameObject("GameLoading");
            loader.AddComponent<GameLoading>();
            return Run(loader) ? 0 : 1;
        }
    }

    /// <summary>The game's code bundle, in the stand-in bundle format, from the game stand-in's DLL.</summary>
    public static void WriteCodeBundle(string streamingAssetsPath)
    {
        string bundle = Path.Combine(streamingAssetsPath, "res/code/Assembly-CSharp.assetbundle");
        Directory.CreateDirectory(Path.GetDirectoryName(bundle));
        using (FileStream file = File.Create(bundle))
        {
            file.Write(Encoding.UTF8.GetBytes("TextAsset\n"));
            file.Write(File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "Game.dll")));
        }
    }

    /// <summary>The loading scene's objects that the loader looks up.</summary>
    public static GameObject BuildLoadingScene()
    {
        GameObject ui = new GameObject("UI_SCENE_LOAD_Prefab");
        Add<UITexture>(ui, "progress");
        Add<UILabel>(ui, "loadingLabel");
        UITexture bg = Add<UITexture>(ui, "bg");
        bg.width = 1280;
        bg.height = 720;
        GameObject alert = Child(ui, "alert");
        alert.SetActive(false);
        GameObject panel = Child(alert, "winPanel");
        Add<UILabel>(panel, "messageLbl");
        foreach (string button in new[] { "confirmBtn", "cancelBtn", "alertBtn" })
        {
            Add<UILabel>(Child(panel, button), button + "Lbl");
        }
        Add<UILabel>(Child(Child(panel, "confirmbg"), "tilteBg"), "titleLbl");
        return ui;
    }

    private static GameObject Child(GameObject parent, string name)
    {
        GameObject child = new GameObject(name);
        child.transform.parent = parent.transform;
        return child;
    }

    private static T Add<T>(GameObject parent, string name) where T : Component
    {
        return Child(parent, name).AddComponent<T>();
    }

    // Runs frames until the game has started, the SDK has taken the user to another app, or input
    // ends while an alert waits.
    private static bool Run(GameObject loader)
    {
        Transform ui = GameObject.Find("UI_SCENE_LOAD_Prefab").transform;
        UILabel tip = ui.Find("loadingLabel").GetComponent<UILabel>();
        UITexture bar = ui.Find("progress").GetComponent<UITexture>();
        Transform alert = ui.Find("alert");
        string shown = null;
        int calls = 0;
        while (true)
        {
            EngineLoop.Frame();
            if (loader.GetComponent("Game") != null)
            {
                EngineLoop.Frame();
                return true;
            }
            string line = string.Format("[{0,3:0}%] {1}", bar.fillAmount * 100, tip.text);
            if (line != shown)
            {
                Console.WriteLine(line);
                shown = line;
            }
            for (; calls < AndroidActivity.instance.Calls.Count; calls++)
            {
                object[] call = AndroidActivity.instance.Calls[calls];
                Console.WriteLine("SDK call: " + call[0] + "(" + string.Join(", ", call.Skip(1)) + ")");
                if ((string)call[0] == "GotoGooglePlay" || (string)call[0] == "InstallApk")
                {
                    return true;
                }
            }
            if (alert.gameObject.activeInHierarchy && !Answer(alert.Find("winPanel")))
            {
                return false;
            }
            Thread.Sleep(10);
        }
    }

    private static bool Answer(Transform panel)
    {
        bool confirm = panel.Find("confirmBtn").gameObject.activeSelf;
        Console.WriteLine("ALERT: " + Regex.Replace(Text(panel, "messageLbl"), @"\[[0-9a-fA-F]{6}\]|\[-\]", ""));
        Console.WriteLine(confirm ? "  Enter: " + Text(panel, "confirmBtn/confirmBtnLbl") + "   c: " + Text(panel, "cancelBtn/cancelBtnLbl")
                                  : "  Enter: " + Text(panel, "alertBtn/alertBtnLbl"));
        string answer = Console.ReadLine();
        if (answer == null)
        {
            return false;
        }
        string button = !confirm ? "alertBtn" : answer.Trim() == "c" ? "cancelBtn" : "confirmBtn";
        panel.Find(button).gameObject.SendMessage("OnClick");
        return true;
    }

    private static string Text(Transform panel, string path)
    {
        return panel.Find(path).GetComponent<UILabel>().text;
    }
}
