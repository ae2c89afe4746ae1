// Stand-in for the game's own code, which is not part of this project. Its DLL, behind a "TextAsset"
// line, is the code bundle res/code/Assembly-CSharp.assetbundle that GameLoading loads and starts.
using UnityEngine;

public class Game : MonoBehaviour
{
    void Start()
    {
        Debug.Log("Game started, version " + Game_Platform.PlatformMgr.instance.gameVersion);
    }
}
