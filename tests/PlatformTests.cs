/*
 * Tests PlatformMgr through the calls it makes into the SDK and the messages it sends back to the
 * game. The SDK side is read through LastCall and driven by messages sent to PlatformListener. The
 * game side is Recorder components named GameModel, UIManager and RechargeListener, which log each
 * message they receive. Login and pay go to the local server's verify and charge endpoints.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using Game_Platform;
using UnityEngine;
using Xunit;

/// <summary>
/// Each method name matches a message the platform code sends, and each entry keeps its argument,
/// so tests compare whole message sequences.
/// </summary>
public class Recorder : MonoBehaviour
{
    public readonly List<string> Messages = new List<string>();

    void PlatLoginSucceed() { Messages.Add("PlatLoginSucceed"); }
    void Relogin() { Messages.Add("Relogin"); }
    void FBShareFail() { Messages.Add("FBShareFail"); }
    void ShowErrorMsg(string msg) { Messages.Add("ShowErrorMsg " + msg); }
    void AlertKnow(string msg) { Messages.Add("AlertKnow " + msg); }
    void ShowNetWaiting(string tip) { Messages.Add("ShowNetWaiting " + tip); }
    void HideNetWaiting() { Messages.Add("HideNetWaiting"); }
    void QQPayWithBalance(string json) { Messages.Add("QQPayWithBalance " + json); }
    void PlatRechargeResult(bool ok) { Messages.Add("PlatRechargeResult " + ok); }
}

public class PlatformTests : Harness
{
    /// <summary>
    /// PlatformMgr.instance is the same object in every test, so a test that changes platformID or
    /// other fields sets them itself.
    /// </summary>
    private readonly PlatformMgr m_platform = PlatformMgr.instance;
    private readonly Recorder m_gameModel;
    private readonly Recorder m_uiManager;
    private readonly Recorder m_recharge;

    public PlatformTests()
    {
        // Run before every test, with no callback.
        m_platform.InitSDK(null);
        GameObject gameModel = new GameObject("GameModel");
        m_gameModel = gameModel.AddComponent<Recorder>();
        m_uiManager = Child(gameModel, "UIManager");
        m_recharge = Child(gameModel, "RechargeListener");
        // Login verification and order requests go to this test's local server.
        Setting.LOGIN_URL = Server.Url + "/verify";
        Setting.PAY_URL = Server.Url + "/charge";
    }

    private static Recorder Child(GameObject parent, string name)
    {
        GameObject child = new GameObject(name);
        child.transform.parent = parent.transform;
        return child.AddComponent<Recorder>();
    }

    [Fact]
    public void InitSdkAndDeviceInfo()
    {
        bool called = false;
        m_platform.InitSDK(() => called = true);
        Assert.True(called);
        // These are the channel values InitSDK leaves: id 60, name GO, channel Google.
        Assert.Equal(60, m_platform.platformID);
        Assert.Equal("GO", m_platform.platformName);
        Assert.Equal("Google", m_platform.platformChannel);

        // The pay notify address is chosen from platformID when InitCallback arrives, so the id is
        // set first.
        m_platform.platformID = 14;
        SendToListener("InitCallback", "");
        Assert.Equal("http://api.game-server.example/MI/notify_payment", m_platform.payNotifyUrl);
        Assert.Equal("GO", Logger.platChannel);

        // Device info arrives as a query string with imei and macAddr keys.
        SendToListener("GATAInitCallback", "imei=8654&macAddr=00:11:22");
        Assert.Equal("8654", m_platform.GetDeviceID());
        Assert.Equal("00:11:22", m_platform.GetDeviceID1());
        // With imei cleared and none in the message, GetDeviceID returns
        // SystemInfo.deviceUniqueIdentifier.
        m_platform.imei = string.Empty;
        SendToListener("GATAInitCallback", "macAddr=00:11:22");
        Assert.Equal(SystemInfo.deviceUniqueIdentifier, m_platform.GetDeviceID());

        // The expected value is the first interface with a non-empty physical address, or empty if
        // there is none.
        string mac = NetworkInterface.GetAllNetworkInterfaces().Select(n => n.GetPhysicalAddress().ToString()).FirstOrDefault(a => a != string.Empty) ?? string.Empty;
        Assert.Equal(mac, m_platform.GetMacAddress());
    }

    [Fact]
    public void LoginIsVerifiedByTheServer()
    {
        bool loggedIn = false;
        m_platform.Login(() => loggedIn = true);
        Assert.Equal(new object[] { "MOBGameLogin" }, LastCall);
        SendToListener("LoginCallback", "token=t0k&uid=4242");
        Assert.True(RunUntil(() => m_platform.isLogin));
        Assert.True(loggedIn);
        Assert.Equal("4242", m_platform.platformUid);
        Assert.Equal(new[] { "PlatLoginSucceed" }, m_gameModel.Messages);
        // The waiting indicator is shown during verification and hidden when the answer arrives.
        Assert.Equal(new[] { "ShowNetWaiting verifyLogin", "HideNetWaiting" }, m_uiManager.Messages);

        // Without a token, verification fails and the UI is told to show the failure alert.
        SendToListener("LoginCallback", "uid=4242");
        Assert.True(RunUntil(() => m_uiManager.Messages.Contains("AlertKnow verifyLoginFail")));

        // Channel 24 does not verify a "refresh" notification.
        m_platform.platformID = 24;
        m_uiManager.Messages.Clear();
        // Channel 24 skips verification for a refresh state, so no UI message appears within 0.3
        // seconds.
        SendToListener("LoginCallback", "token=t1&ext={\"state\":\"refresh\"}");
        RunFor(0.3);
        Assert.Empty(m_uiManager.Messages);
    }

    [Fact]
    public void LogoutCallsTheSdkAndItsCallbackRelogs()
    {
        m_platform.isLogin = true;
        m_platform.Logout();
        // isLogin is cleared at once, before the SDK's own logout callback arrives.
        Assert.False(m_platform.isLogin);
        Assert.Equal(new object[] { "MOBGameLogout" }, LastCall);
        SendToListener("LogoutCallback", "");
        Assert.Equal(new[] { "Relogin" }, m_gameModel.Messages);
    }

    [Fact]
    public void PayGetsAnOrderThenPaysThroughTheSdk()
    {
        // Pay first gets a numeric order id from PAY_URL and then passes it to the SDK's pay call.
        m_platform.Pay(7, "hero", 3);
        Assert.True(RunUntil(() => m_uiManager.Messages.Contains("HideNetWaiting")));
        Assert.Equal("ShowNetWaiting recharging", m_uiManager.Messages[0]);
        Assert.Equal("MOBGamePayWithOrder", LastCall[0]);
        Assert.Matches("^[0-9]+$", (string)LastCall[1]);

        // Only ret=0 reaches RechargeListener, as a successful recharge.
        SendToListener("PayCallback", "ret=1");
        Assert.Empty(m_recharge.Messages);
        SendToListener("PayCallback", "ret=0");
        Assert.Equal(new[] { "PlatRechargeResult True" }, m_recharge.Messages);

        // An endpoint that cannot be reached ends in the connect-failure alert.
        Setting.PAY_URL = Server.Url + "/closed";
        m_platform.Pay(7, "hero", 3);
        Assert.True(RunUntil(() => m_uiManager.Messages.Contains("AlertKnow rechargeConnectFail")));

        // Channel 24 pays with its balance through the game, with the login's ext.
        m_platform.platformID = 24;
        // This login stores its ext; the channel-24 payment then sends it back as JSON, with the
        // token as openkey and the order id added.
        SendToListener("LoginCallback", "token=t2&ext={\"state\":\"login\"}");
        Setting.PAY_URL = Server.Url + "/charge";
        m_platform.Pay(7, "hero", 3);
        Assert.True(RunUntil(() => m_recharge.Messages.Any(m => m.StartsWith("QQPayWithBalance"))));
        Hashtable ext = (Hashtable)MiniJSON.jsonDecode(m_recharge.Messages.Last().Substring("QQPayWithBalance ".Length));
        Assert.Equal("login", ext["state"]);
        Assert.Equal("t2", ext["openkey"]);
        Assert.Matches("^[0-9]+$", (string)ext["orderid"]);
    }

    [Fact]
    public void RoleReportSetsTheSdkUserConfig()
    {
        m_platform.serverName = "S1";
        // Registering and logging in both send SetMobUserConfig, and only the role id changes
        // between the two calls (31, then 32).
        m_platform.GameRegist(31, "", 0);
        Assert.Equal(new object[] { "SetMobUserConfig", "1", "S1", "31", "abc" }, LastCall);
        m_platform.GameLogin(32, "hero", 5, 0, 0);
        Assert.Equal(new object[] { "SetMobUserConfig", "1", "S1", "32", "abc" }, LastCall);
    }

    [Fact]
    public void ShareCapturesTheScreenAndMessagesReachTheGame()
    {
        GameObject camera = new GameObject("Camera");
        UICamera.mainCamera = camera.AddComponent<Camera>();
        m_platform.FBShare(null);
        string png = Path.Combine(Persistent, "fb_share.png");
        Assert.True(RunUntil(() => (string)LastCall[0] == "FBShareImage"));
        Assert.Equal(new object[] { "FBShareImage", png }, LastCall);
        // The first four bytes of the saved file are checked, and the capture component is removed
        // afterwards.
        Assert.Equal(new byte[] { 137, 80, 78, 71 }, File.ReadAllBytes(png).Take(4));
        Assert.Null(camera.GetComponent<ScreenshotHelper>());

        SendToListener("FBShareFail", "");
        SendToListener("ShowErrorMsg", "server busy");
        Assert.Equal(new[] { "FBShareFail", "ShowErrorMsg server busy" }, m_gameModel.Messages);
    }

    [Fact]
    public void LookupTablesAndChannelChecks()
    {
        // The tables are keyed by platform id, negative ids included; ids 11 and 47 have no entry.
        Assert.Equal("GATA", PlatformMgr.GetPlatformList()[-2]);
        Assert.Equal("MC", PlatformMgr.GetPlatformList()[61]);
        Assert.False(PlatformMgr.GetPlatformList().ContainsKey(11));
        Assert.Equal("com.draralix.ylws", PlatformMgr.GetBundleIDList()[-1]);
        Assert.Equal("com.gaeagame.tw.ylws.mycard", PlatformMgr.GetBundleIDList()[61]);
        Assert.False(PlatformMgr.GetBundleIDList().ContainsKey(47));
        Assert.Equal("GATA", PlatformMgr.GetPlatformChannel()[-2]);
        Assert.Equal("Mycard", PlatformMgr.GetPlatformChannel()[61]);
        Assert.Equal("com.draralix.ylws", PlatformMgr.GetWXAppID(-1));
        Assert.Equal("WX_APP_ID_PLATFORM_56", PlatformMgr.GetWXAppID(56));
        // An id with no WeChat entry gives null.
        Assert.Null(PlatformMgr.GetWXAppID(57));
        Assert.Equal("SELL_ITEM", PlatformConfig.GetCoinReasonName(1));
        Assert.Equal("GET_SEVENDAY_AWARD", PlatformConfig.GetCoinReasonName(102));
        // Codes outside 1 to 102 give an empty name.
        Assert.Equal(string.Empty, PlatformConfig.GetCoinReasonName(0));
        Assert.Equal(string.Empty, PlatformConfig.GetCoinReasonName(103));

        Assert.Equal("PLATFORM_APP_ID", m_platform.GetPlatformAppID());
        // Expected check results per id: -2 is internal; for 0, GetPlatformAppID adds outnet; 1 is
        // app store and official; 61 passes no check.
        int[] ids = { -2, 0, 1, 11, 52, 60, 61 };
        string[] expected = { "internal", "internal outnet", "appstore official", "official", "official", "google", "" };
        for (int i = 0; i < ids.Length; i++)
        {
            m_platform.platformID = ids[i];
            // Keeps only the checks that hold, in a fixed order, so each expected string lists
            // exactly the checks that return true.
            string checks = string.Join(" ", new[] { m_platform.IsInternalVersion() ? "internal" : null, ids[i] == 0 ? m_platform.GetPlatformAppID() : null,
                m_platform.IsAppStore() ? "appstore" : null, m_platform.IsOfficialPlatform() ? "official" : null, m_platform.IsGooglePlay() ? "google" : null }.Where(s => s != null));
            Assert.Equal(expected[i], checks);
        }
        // Id 2 has no app id.
        m_platform.platformID = 2;
        Assert.Null(m_platform.GetPlatformAppID());
    }

    [Fact]
    public void SdkCallThatTheActivityLacksIsLoggedNotThrown()
    {
        List<string> logs = new List<string>();
        Application.RegisterLogCallback((message, stack, type) => logs.Add(message));
        int calls = AndroidActivity.instance.Calls.Count;
        // An unknown method name and a known one with the wrong arguments are each logged once,
        // and neither is recorded as a call.
        AndroidSDKHelper.FuncCall("NoSuchMethod");
        AndroidSDKHelper.FuncCall("MOBGameLogin", "extra");
        Assert.Equal(calls, AndroidActivity.instance.Calls.Count);
        Assert.Equal(2, logs.Count(l => l.StartsWith("call sdk get exception methodName:")));
    }
}
