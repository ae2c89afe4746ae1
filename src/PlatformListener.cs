/*
 * Forwards platform events to the PlatformMgr singleton: each private method takes one string,
 * which lets Unity's SendMessage call it by name, and mostly hands it on or ignores it. Unity's
 * pause and quit events are relayed as pause, resume and stop calls.
 */
using UnityEngine;
using System.Collections;
using Game_Platform;

public class PlatformListener : MonoBehaviour {
    private void InitCallback(string msg) {
        PlatformMgr.instance.InitSDKComplete(msg);
    }

    private void GATAInitCallback(string msg) {
        // A null result skips every assignment, but the imei fallback below still runs.
        Hashtable hash = DataUtils.HttpGetInfo(msg);
        if (hash != null) {
            if (hash.ContainsKey("imei")) PlatformMgr.instance.imei = hash["imei"].ToString();
            if (hash.ContainsKey("macAddr")) PlatformMgr.instance.macAddress = hash["macAddr"].ToString();
            if (hash.ContainsKey("idfa")) PlatformMgr.instance.idfa = hash["idfa"].ToString();
            if (hash.ContainsKey("idfv")) PlatformMgr.instance.idfv = hash["idfv"].ToString();
            if (hash.ContainsKey("appVersion")) PlatformMgr.instance.appVersion = hash["appVersion"].ToString();
        }

        //if get imei failed, use unity dynamic generate unique id
        if (string.IsNullOrEmpty(PlatformMgr.instance.imei)) {
            // This covers a missing key, an empty value, or an unparsable message.
            PlatformMgr.instance.imei = SystemInfo.deviceUniqueIdentifier;
        }
    }

    private void LoginCallback(string msg) {
        PlatformMgr.instance.VerifyLoginFromSDK(msg);
    }

    private void LogoutCallback(string msg) {
        // The message content is ignored; any logout starts a relogin.
        PlatformMgr.instance.Relogin();
    }

    private void PayCallback(string msg) {
        PlatformMgr.instance.SDKPayComplete(msg);
    }

    private void ProductInfoCallback(string productInfo) {
    }

    //下载游戏回调
    private void DownLoadGameCallback(string msg) {
        Logger.Log("download game callback msg: " + msg);
        int ret = -1;
        // A non-numeric message is dropped without calling the manager. Only 0 means success, so
        // "0" reports true and "3" reports false.
        if (int.TryParse(msg, out ret)) {
            PlatformMgr.instance.DownLoadGameEnd(ret == 0);
        }
    }

    //查看下载游戏进度回调
    private void DownLoadGameProgressCallback(string msg) {
        Logger.Log("download game progress: "+msg);
        int progress = 0;
        // The parsed number is passed on as-is, with no range check.
        if (int.TryParse(msg, out progress)) {
            PlatformMgr.instance.DownLoadGameProgress(progress);
        }
    }

    private void WXShareCallback(string msg) {
        
    }

    void OnApplicationPause(bool isPause) {
        // True means the app is being paused; false means it is resuming.
        if (isPause) {
            PlatformMgr.instance.GamePause();
        } else {
            PlatformMgr.instance.GameResume();
        }
    }

    void OnApplicationQuit() {
        PlatformMgr.instance.GameStop();
    }

    private void FBShareFail(string msg) {
        PlatformMgr.instance.FBShareFail();
    }

    private void ShowErrorMsg(string msg) {
        PlatformMgr.instance.ShowErrorMsg(msg);
    }
}
