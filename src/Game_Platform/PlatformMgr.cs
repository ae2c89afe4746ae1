/*
 * Connects the game to a native Android SDK and to the game's own HTTP login and payment servers,
 * and keeps account, session and order state in one lazily created shared instance. The numeric
 * platformID picks the platform name, channel, bundle ID, notify URL and app IDs from fixed lookup
 * tables. Login runs Login, then the native login, then VerifyLoginFromSDK, which posts to the
 * login server; VerifyComplete parses the reply and ends in VerifyLoginSucceed or
 * VerifyLoginFault. Payment runs Pay, then GetPayOrderComplete, which stores the order and either
 * starts the native pay or forwards order data; SDKPayComplete reports the result. Tokens captured
 * at login are reused when paying, and UI feedback goes through SendMessage to GameObjects found
 * by name under "GameModel".
 */
using System;
using System.IO;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Net.NetworkInformation;

namespace Game_Platform
{
    /// <summary>
    /// Not a MonoBehaviour, so it lives as long as the static reference and talks to the scene only
    /// through GameObject.Find and SendMessage.
    /// </summary>
    public class PlatformMgr
    {
        /// <summary>
        /// Created on first read of the instance property and kept for the rest of the process.
        /// </summary>
        private static PlatformMgr m_instance;
        private const int EXCHANGE_RATE = 10;
        private const string GAME_NAME = "御龙无双";
        private const string FB_SHARE_IMAGE_NAME = "fb_share.png";

        /// <summary>
        /// Key into every lookup table in this class; values of 0 or below mark an internal build
        /// (see IsInternalVersion), and InitSDK sets it to 60.
        /// </summary>
        public int platformID;
        public string loginUid = string.Empty;
        public string gameVersion = string.Empty;
        /// <summary>
        /// Replaced in InitSDK by the m_platformList entry for platformID, so this default only
        /// lasts until InitSDK runs; it is sent to the servers in both the login and pay requests.
        /// </summary>
        public string platformName = "XY";						//平台ID名称，由服务器分配的字母串ID
        /// <summary>
        /// Left at this default in internal builds, because InitSDK only looks up the channel table
        /// when IsInternalVersion is false.
        /// </summary>
        public string platformChannel = "test_channel";			//渠道名（用于打包渠道回来区分的）
        /// <summary>
        /// Sent as "serverid" in the pay request and as the first SetMobUserConfig argument.
        /// </summary>
        public int serverID = 1;								//各平台数字服务器ID，由服务器分配的数字ID
        public string serverName = string.Empty;				//各平台服务器真实名字（玩家可见）
        /// <summary>
        /// Filled by VerifyComplete from the part of the server's "account" value after the first
        /// underscore, and sent as "platform_id" when paying.
        /// </summary>
        public string platformUid = string.Empty;				//平台账号

        public string gameUserName = string.Empty;
        public string gameSign = string.Empty;
        public int gameUid;
        public int gameUserLevel;

        /// <summary>
        /// Taken from the login server's "access_token" reply field; for platformID 22 it replaces
        /// payExt1 once an order is received.
        /// </summary>
        private string platformAccessToken = string.Empty;
        /// <summary>
        /// Token and ext come from the native login message; for platformID 24 the ext JSON is
        /// decoded again at pay time and this token is added to it as "openkey".
        /// </summary>
        private string loginToken = string.Empty;
        private string loginExt = string.Empty;
        private string productID = string.Empty;
        private string payContent = string.Empty;
        private string payOrder = string.Empty;
        private string orderTime = string.Empty;
        private string payExt1 = string.Empty;
        private string payExt2 = string.Empty;
        private double payMoney;
        private string bundleID = string.Empty;
        public string payNotifyUrl = string.Empty;
        public string imei = string.Empty;
        public string macAddress = string.Empty;
        public string idfa = string.Empty;
        public string idfv = string.Empty;
        public string appVersion = string.Empty;
        private string weltevelLoginType = string.Empty;

        /// <summary>
        /// Built once in the constructor from GetPlatformList.
        /// </summary>
        private Dictionary<int, string> m_platformList;
        /// <summary>
        /// Built lazily on the first GetPlatformAppID call.
        /// </summary>
        private Dictionary<int, string> m_appidList;
        /// <summary>
        /// Built lazily by ProductPayNotifyUrlList, which InitSDKComplete calls before reading it.
        /// </summary>
        private Dictionary<int, string> m_payNotifyUrlList;

        /// <summary>
        /// Set by InitSDK, and cleared right after it is invoked so that it runs at most once per
        /// InitSDK call.
        /// </summary>
        private PlatInitDelegate initDelFun;

        public bool isLogin;
        /// <summary>
        /// One-shot: invoked and cleared either in Login (internal builds) or in
        /// VerifyLoginSucceed.
        /// </summary>
        private System.Action loginCallback;

        /// <summary>
        /// Unity objects may only be created on the main thread, so the first read must happen
        /// there, because the constructor creates a GameObject.
        /// </summary>
        public static PlatformMgr instance
        {
            get
            {
                if (null == m_instance)
                {
                    m_instance = new PlatformMgr();
                }
                return m_instance;
            }
        }

        /// <summary>
        /// The listener object must exist before any native call is made, and the platform table
        /// must exist before InitSDK reads it.
        /// </summary>
        public PlatformMgr()
        {		
			InitPlatformListener();
			InitPlatformList ();
        }

		/// <summary>
		/// DontDestroyOnLoad keeps the listener alive across scene loads, and each PlatformMgr
		/// constructed adds another "PlatformListener" object.
		/// </summary>
		private void InitPlatformListener()
		{
			GameObject gm = new GameObject ();
			gm.name = "PlatformListener";
			gm.AddComponent<PlatformListener> ();
			GameObject.DontDestroyOnLoad (gm);
		}

		private void InitPlatformList()
		{
			m_platformList = GetPlatformList ();
		}		

        /// <summary>
        /// Sets the platform, resolves its name and, outside internal builds, its channel, then
        /// fires the init callback at once.
        /// </summary>
        public void InitSDK(PlatInitDelegate delFun)
        {					
			initDelFun = delFun;

			platformID = 60;
			// TryGetValue sets the out field to null when the key is missing, so an unknown
			// platformID leaves platformName null rather than keeping "XY".
			m_platformList.TryGetValue (platformID, out platformName);

			if (!IsInternalVersion()) {
								Dictionary<int, string> platformChnList = GetPlatformChannel ();
								platformChnList.TryGetValue (platformID, out platformChannel);                                
						}                 

			// After this runs, a later InitSDKComplete call only fires the callback if InitSDK has
			// stored a new one in between.
			if (initDelFun != null) 
			{
				initDelFun ();
				initDelFun = null;
			}
        }

        /// <summary>
        /// Resolves the pay-notify URL and bundle ID for the current platformID and tags the logger
        /// with the platform name.
        /// </summary>
        public void InitSDKComplete(string msg)
        {            
			ProductPayNotifyUrlList ();
			// The table only holds IDs 12 to 59 (47 and 48 are absent), so for platformID 60
			// TryGetValue sets payNotifyUrl to null.
			m_payNotifyUrlList.TryGetValue (platformID, out payNotifyUrl);

			Logger.platChannel = platformName;

			Dictionary<int, string> bundleIDList = GetBundleIDList ();
			// For platformID 60 this resolves to the entry added for 60 in GetBundleIDList.
			bundleIDList.TryGetValue (platformID, out bundleID);            

			if (initDelFun != null) 
			{
				initDelFun ();
				initDelFun = null;
			}
        }

        /// <summary>
        /// The callback is kept until login is confirmed; an internal build confirms it here at
        /// once, and every build still asks the native SDK to log in.
        /// </summary>
        public void Login(System.Action callback=null)
        {
			loginCallback = callback;

			if (IsInternalVersion())
            {
				isLogin = true;
				if (loginCallback != null)
				{
					loginCallback();
					loginCallback = null;
				}
			}

			// The native result does not return here; a server check only happens once
			// VerifyLoginFromSDK is called with the SDK's message.
			AndroidSDKHelper.FuncCall("MOBGameLogin", new object[0]);
        }

		/// <summary>
		/// Only clears the local flag and asks the "GameModel" object to handle "Relogin"; nothing
		/// is sent to the native SDK.
		/// </summary>
		public void Relogin()
		{
			isLogin = false;
			GameObject gameModel = GameObject.Find ("GameModel");
			if (gameModel != null) 
			{
				gameModel.SendMessage ("Relogin", SendMessageOptions.DontRequireReceiver);
			}
		}

		public void ShowUserCenter()
		{
		}

        /// <summary>
        /// Requests an order from the pay server; the result arrives in GetPayOrderComplete, which
        /// hides the waiting indicator shown here.
        /// </summary>
        public void Pay(int uid, string userName, int userLevel)
        {
            string strPlatform = string.Empty;
            if (Application.platform == RuntimePlatform.Android)
                strPlatform = "android";
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
                strPlatform = "iOS";

            // With uid 1001, platformName "GO", platformUid "12345" and serverID 1, the body is
            // "uid=1001&platform=GO&platform_id=12345&serverid=1".
            string get = string.Format("uid={0}&platform={1}&platform_id={2}&serverid={3}", uid, platformName, platformUid, serverID);

			ShowNetWaiting ("recharging");
			SimpleHttp.HttpPost(Setting.PAY_URL, null, DataUtils.StringToBytes(get), new SimpleHttp.HttpCallback(GetPayOrderComplete), 10);
		}

        public void Logout()
        {						
			// Cleared before the native call, so the game sees itself as logged out whatever the
			// SDK does.
			isLogin = false;
			AndroidSDKHelper.FuncCall ("MOBGameLogout", new object[0]);
        }

        public void GamePause()
        {           
        }

        public void GameResume()
        {          
        }

        public void GameStop()
        {
        }

        /// <summary>
        /// Sends server ID, server name and role ID to the native SDK, with a fixed fourth
        /// argument.
        /// </summary>
        public void GameRegist(int roleID, string roleName, int currentTime)
        {
						if (string.IsNullOrEmpty (roleName)) {
								roleName = "default";
						}

						AndroidSDKHelper.FuncCall ("SetMobUserConfig", 
											new object[4]{ serverID.ToString (), serverName, roleID.ToString (), "abc" });
		}

        /// <summary>
        /// Sends the same four values as GameRegist; level and times are not passed on.
        /// </summary>
        public void GameLogin(int roleID, string roleName, int level, int registerTime, int currentTime)
        { 						
						AndroidSDKHelper.FuncCall ("SetMobUserConfig", 
											new object[4]{ serverID.ToString (), serverName, roleID.ToString (), "abc" });
        }

		public void WeltevelLogin(int roleID)
		{	
		}

		public void GameUpgradeLevel(int roleID, string roleName, int level, int registerTime, int currentTime)
		{
		}

        public void GameLogout(int roleID)
        {
        }

        public void GameInitCoin(int totalCoin, PLAT_COIN_TYPE coinType) 
        {
        }

        public void GameAddCoin(int reason, PLAT_COIN_TYPE coinType, int addCoin, int totalCoin)
        {
        }

        public void GameLoseCoin(int reason, PLAT_COIN_TYPE coinType, int loseCoin, int totalCoin)
        {
        }

        public void GameEvent(string identifier)
        {
        }

        public void OpenWeltevelGMPage(int uid, string userName)
        {
        }

        /// <summary>
        /// Parses the native login message as key/value pairs, keeps its login fields and forwards
        /// the whole message to the login server for checking.
        /// </summary>
        public void VerifyLoginFromSDK(string msg)
        {                        
						Hashtable hashTable = DataUtils.HttpGetInfo (msg);

						if (hashTable.ContainsKey ("weltevel_login_type")) {
								weltevelLoginType = hashTable ["weltevel_login_type"].ToString ();
						}
						if (hashTable.ContainsKey ("token")) {
								loginToken = hashTable ["token"].ToString ();
						}
						if (hashTable.ContainsKey ("ext")) { 
								loginExt = hashTable ["ext"].ToString ();
								// Only platform 24 reads ext as JSON; a "state" of "refresh" ends
								// the method before the server call, so no waiting indicator is
								// shown and no check is made.
								if (platformID == 24)
								{
										// The cast yields null when the decoded JSON is not an
										// object, and the null check then skips the refresh test.
										Hashtable extHashDecode = MiniJSON.jsonDecode (loginExt) as Hashtable;
										if (extHashDecode != null && extHashDecode.ContainsKey ("state")) {
												string state = extHashDecode ["state"].ToString ();
												if (state == "refresh") {
														//不要处理本次通知，此处返回是为了防止验证两次Token
														return;
												} 
										}
								}
						}

						// The original message is posted unchanged plus the platform name, e.g.
						// "token=t&ext=e" becomes "token=t&ext=e&platform=GO".
						msg = msg + "&platform=" + platformName;
						ShowNetWaiting ("verifyLogin");
						SimpleHttp.HttpPost(Setting.LOGIN_URL, null, DataUtils.StringToBytes(msg), new SimpleHttp.HttpCallback(VerifyComplete), 10);
        }

        /// <summary>
        /// Handles the login server's reply; the raw reply is kept as gameSign, and only a parsed
        /// "ret" of 0 counts as success.
        /// </summary>
        private void VerifyComplete(WWW www)
        {   
			HideNetWaiting ();

            if (www != null && string.IsNullOrEmpty(www.error))
            {
                if (www.bytes != null && www.bytes.Length > 0)
                {
                    string msg = DataUtils.BytesToString(www.bytes);
					gameSign = msg;
					// Starts at -1 and TryParse leaves a failed parse at 0, so only a "ret" field
					// that parses as 0 reaches the success path; a missing field keeps -1 and
					// fails.
					int ret = -1;
					Hashtable hashTable = DataUtils.HttpGetInfo(msg);
					if (hashTable != null)
					{
						if (hashTable.ContainsKey("ret"))
						{
							int.TryParse(hashTable["ret"].ToString(), out ret);
						}
						if (hashTable.ContainsKey("account"))
						{
							loginUid = hashTable["account"].ToString();
								// Splits at the first underscore: "GO_12345" gives "12345" and
								// "a_b_c" gives "b_c"; with no underscore platformUid keeps its
								// previous value.
								int startIndex = loginUid.IndexOf("_");
								if (startIndex >= 0)
								{
									platformUid = loginUid.Substring(startIndex + 1);
									Logger.Log("platformUid : " + platformUid);									
								}

						}
						if (hashTable.ContainsKey("access_token"))
						{
							platformAccessToken = hashTable["access_token"].ToString();
						}
					}

					if (ret != 0)
					{
						Logger.Log("verify login fail!!! ret:" + ret);                        
						VerifyLoginFault();
					}
					else
					{
						Logger.Log("verify login succeed");						
						VerifyLoginSucceed();                        
					}
				}
				else
				{
                    VerifyLoginFault();
					Logger.Log("verify http error");
				}
			}
			else
			{

                // A transport error or missing response only raises the failure alert while the
                // device reports network reachability; offline it is only logged.
                if (Application.internetReachability != NetworkReachability.NotReachable)
					VerifyLoginFault();
				if (www != null && !string.IsNullOrEmpty(www.error))
				{
					Logger.Log("verify http error: " + www.error);
				}
			}
		}

        /// <summary>
        /// The caller's callback runs before "GameModel" is told with "PlatLoginSucceed".
        /// </summary>
        private void VerifyLoginSucceed()
        {
			isLogin = true;
			if (loginCallback != null)
			{
				loginCallback();
				loginCallback = null;
			}

			GameObject gameModel = GameObject.Find ("GameModel");
			if (gameModel != null) 
			{
				gameModel.SendMessage ("PlatLoginSucceed", SendMessageOptions.DontRequireReceiver);
			}
        }

        private void VerifyLoginFault()
        {
			Alert ("verifyLoginFail");
        }

        /// <summary>
        /// 获取订单
        /// </summary>
        private void GetPayOrderComplete(WWW www)
        {
			HideNetWaiting ();

            int ret = -1;
			if (www != null && string.IsNullOrEmpty(www.error) && www.bytes != null && www.bytes.Length > 0)
			{
				Logger.Log("receive payorder, msg: " + DataUtils.BytesToString(www.bytes));
				Hashtable hashTable = DataUtils.HttpGetInfo(DataUtils.BytesToString(www.bytes));
				if (hashTable != null)
				{
					if (hashTable.ContainsKey("code"))
					{
						// Unlike the TryParse used for login, int.Parse raises an exception here
						// when "code" is not an integer.
						ret = int.Parse(hashTable["code"].ToString());
					}
					if (hashTable.ContainsKey("order_id"))
					{
						payOrder = hashTable["order_id"].ToString();
					}
					if (hashTable.ContainsKey("order_time"))
					{
						orderTime = hashTable["order_time"].ToString();
					}
					if (hashTable.ContainsKey("orderExt1"))
					{
						payExt1 = hashTable["orderExt1"].ToString();
					}
					if (hashTable.ContainsKey("orderExt2"))
					{
						payExt2 = hashTable["orderExt2"].ToString();
					}
				}
			}
			else if (www != null && !string.IsNullOrEmpty(www.error))
			{
				Logger.Log("www error: " + www.error);
			}

			// An error reply, an empty body or a missing "code" all leave ret at -1 and end in the
			// "rechargeConnectFail" alert.
			if (ret == 0)
			{
										if(instance.platformID == 22)
										{
												payExt1 = platformAccessToken;
										}	

										// Platform 24 skips the native pay call: it adds the
										// order, amount, token and platformUid to the decoded
										// login ext JSON and sends that to RechargeListener as
										// "QQPayWithBalance".
										if (platformID == 24)
										{
												GameObject rechargeListener = GameObject.Find ("GameModel/RechargeListener");

												if (rechargeListener != null)
												{
														Logger.Log ("qq pay with balance before call sdk pay");

														Hashtable extHashDecode = MiniJSON.jsonDecode (loginExt) as Hashtable;				
														extHashDecode ["orderid"] = payOrder;
														extHashDecode ["amount"] = payMoney;
														extHashDecode ["openkey"] = loginToken;
														extHashDecode ["openid"] = platformUid;
														rechargeListener.SendMessage ("QQPayWithBalance", MiniJSON.jsonEncode (extHashDecode), SendMessageOptions.DontRequireReceiver);
												}
										}
										else 
										{
												SDKPay ();
										}

										Logger.Log ("payseq is: " + payOrder);
											}
										 else
										 {
												Alert ("rechargeConnectFail");
										 }			
		}

		/// <summary>
		/// Starts the native payment with only the order ID from the last GetPayOrderComplete, so
		/// it must follow a successful order request.
		/// </summary>
		public void SDKPay()
		{
			AndroidSDKHelper.FuncCall ("MOBGamePayWithOrder", new object[1]{ payOrder });
		}

        /// <summary>
        /// Handles the native pay result; a "ret" other than 0, or one that is missing, is only
        /// logged and nothing is forwarded.
        /// </summary>
        public void SDKPayComplete(string msg)
        {
			Logger.Log("sdk pay callback, msg: " + msg);
			int ret = -1;
			Hashtable hashTable = DataUtils.HttpGetInfo(msg);
			if (hashTable != null && hashTable.ContainsKey("ret"))
			{
				int.TryParse(hashTable["ret"].ToString(), out ret);
			}
            if (ret == 0)
            {
                GameObject rechargeListener = GameObject.Find("GameModel/RechargeListener");
                if (rechargeListener != null)
                {
									Logger.Log ("sdk pay succeed, start poll for result");

										// Platform 24 sends the same order JSON built at order
										// time, under "QQPayCallback"; every other platform sends
										// "PlatRechargeResult" with a boolean that is true in this
										// branch.
										if (platformID == 24)
										{
												Hashtable extHashDecode = MiniJSON.jsonDecode (loginExt) as Hashtable;				
												extHashDecode ["orderid"] = payOrder;
												extHashDecode ["amount"] = payMoney;
												extHashDecode ["openkey"] = loginToken;
												extHashDecode ["openid"] = platformUid;
												rechargeListener.SendMessage ("QQPayCallback", MiniJSON.jsonEncode (extHashDecode), SendMessageOptions.DontRequireReceiver);
										}
										else 
										{
												rechargeListener.SendMessage ("PlatRechargeResult", ret == 0, SendMessageOptions.DontRequireReceiver);                        
										}
                }
            }
        }
        
        public void WXInit()
        {
        }
        
        public void WXShareImage(string imageUrl)
        {
        }
        
        /// <summary>
        /// Does nothing in the editor; otherwise deletes any earlier image file so the existence
        /// check in ScreenshotCallback only passes for a new capture, then captures the whole
        /// screen from the UI camera.
        /// </summary>
        public void FBShare(GameObject shareBtn)
        {                    
			if(Application.isEditor)
			{
				return;
			}

			string fbShareImagePath = Application.persistentDataPath + "/" + FB_SHARE_IMAGE_NAME;
			if (File.Exists(fbShareImagePath))
			{
				try
				{
					File.Delete(fbShareImagePath);
				}
				catch (System.Exception ex)
				{
					Logger.Log(ex.Message);
				}
			}
			
			// With no UI camera nothing is captured and the share is dropped without notice.
			if (UICamera.mainCamera != null)
			{
				m_screenshotHelper = UICamera.mainCamera.gameObject.AddComponent<ScreenshotHelper>();
				m_screenshotHelper.CaptureScreenshot(fbShareImagePath, new Rect(0, 0, Screen.width, Screen.height), new System.Action(ScreenshotCallback));
			}
		}
        
        /// <summary>
        /// Holds the capture component added in FBShare until ScreenshotCallback removes it.
        /// </summary>
        private ScreenshotHelper m_screenshotHelper;
        /// <summary>
        /// Removes the temporary capture component, then passes the saved image path to the native
        /// share only if the file was written.
        /// </summary>
        private void ScreenshotCallback()
        {
			if (m_screenshotHelper != null)
			{
				GameObject.Destroy(m_screenshotHelper);
				m_screenshotHelper = null;
			}
			string fbShareImagePath = Application.persistentDataPath + "/" + FB_SHARE_IMAGE_NAME;
			if (File.Exists(fbShareImagePath))
			{
				AndroidSDKHelper.FuncCall("FBShareImage", new object[1] {fbShareImagePath});
			}
		}
		
		/// <summary>
		/// Forwards the failure to "GameModel" as "FBShareFail".
		/// </summary>
		public void FBShareFail()
		{
			GameObject gameModel = GameObject.Find("GameModel");
			if (gameModel != null)
			{
				gameModel.SendMessage("FBShareFail", SendMessageOptions.DontRequireReceiver);
			} 
        }

        /// <summary>
        /// Shared by the download and install flows: whichever of AndroidStartDownLoadGame or
        /// InstallGame ran last owns them when DownLoadGameEnd fires.
        /// </summary>
        private System.Action downLoadGameSucceed;
        private System.Action downLoadGameFail;
        private DownLoadGameProgressDelegate downLoadGameProgress;        
        
        /// <summary>
        /// Stores all three callbacks, then starts the native download of url under saveName.
        /// </summary>
        public void AndroidStartDownLoadGame(System.Action succeed, System.Action fail, DownLoadGameProgressDelegate progress, string url, string saveName)
        {
			downLoadGameSucceed = succeed;
			downLoadGameFail = fail;
			downLoadGameProgress = progress;
			AndroidSDKHelper.FuncCall("DownLoadGame", url, saveName);
		}

        public void AppstoreDownloadGame(string downloadUrl)
        {
        }
        
        public void GotoGooglePlay()
        {
            AndroidSDKHelper.FuncCall("GotoGooglePlay");
        }

		/// <summary>
		/// android下载游戏结束
		/// </summary>
		/// <param name="succeed">Succeed.</param>
		public void DownLoadGameEnd(bool succeed)
		{
			// Exactly one of the two callbacks runs, and then all three are cleared so a repeated
			// end call fires nothing.
			if (succeed)
			{
				if (downLoadGameSucceed != null)
				{
					downLoadGameSucceed();
				}
			}
			else
			{
				if (downLoadGameFail != null)
				{
					downLoadGameFail();
				}
			}

			downLoadGameSucceed = null;
			downLoadGameFail = null;
			downLoadGameProgress = null;
		}

		/// <summary>
		/// 安卓下载游戏 进度回调
		/// </summary>
		/// <param name="progress">Progress.</param>
		public void DownLoadGameProgress(int progress)
		{
			// Progress reports after DownLoadGameEnd, or during an install, find the delegate null
			// and are ignored.
			if (downLoadGameProgress != null)
			{
				downLoadGameProgress(progress);
			}
		}

		/// <summary>
		/// Reuses the download success and fail slots, so DownLoadGameEnd also reports the install
		/// result; the progress delegate is left unchanged.
		/// </summary>
		public void InstallGame(System.Action succeed, System.Action fail)
		{
			downLoadGameSucceed = succeed;
			downLoadGameFail = fail;

			AndroidSDKHelper.FuncCall("InstallApk");
		}
		
		/// <summary>
		/// Any coin type other than the two listed maps to "tongqian", the same as MONEY.
		/// </summary>
		private string CoinTypeToCoinName(PLAT_COIN_TYPE coinType)
		{
			switch (coinType)
			{
			case PLAT_COIN_TYPE.MONEY: //铜钱
				return "tongqian";
			case PLAT_COIN_TYPE.YUANBAO: //元宝
				return "yuanbao";
			default:
				return "tongqian";
			}
		}

        public bool IsInternalVersion()
        {
			// True for -2, -1 and 0, the internal entries in GetPlatformList.
			return platformID <= 0;
        }

		public bool IsAppStore()
		{
			return (platformID == 1);
		}

		public bool IsGooglePlay()
		{
			return (platformID == 60);
		}

        public bool IsOfficialPlatform()
        {
            // True for platform IDs 1, 11 and 52.
            return IsAppStore() || platformID == 11 || platformID == 52;
        }

		/// <summary>
		/// Does nothing when "GameModel/UIManager" is not in the scene, and DontRequireReceiver
		/// keeps a missing handler from logging an error.
		/// </summary>
		private void ShowNetWaiting(string tip)
		{
			    GameObject uiManager = GameObject.Find("GameModel/UIManager");
			    if (uiManager != null)
			    {
			        uiManager.SendMessage("ShowNetWaiting", tip, SendMessageOptions.DontRequireReceiver);
			    }
		}
		
		private void HideNetWaiting()
		{
		    GameObject uiManager = GameObject.Find("GameModel/UIManager");
		    if (uiManager != null)
		    {
		        uiManager.SendMessage("HideNetWaiting", SendMessageOptions.DontRequireReceiver);
		    }
		}

		/// <summary>
		/// The string is passed to "AlertKnow" as-is; callers here pass keys such as
		/// "verifyLoginFail" and "rechargeConnectFail".
		/// </summary>
		private void Alert(string msg)
		{
			    GameObject uiManager = GameObject.Find("GameModel/UIManager");
			    if (uiManager != null)
			    {
			        uiManager.SendMessage("AlertKnow", msg, SendMessageOptions.DontRequireReceiver);
			    }
        }
		
		//platformID和平台名称映射关系信息
		public static Dictionary<int, string> GetPlatformList()
		{				
			
			// Keys must stay unique, because Dictionary.Add throws on a duplicate. ID 11 has no
			// name here.
			Dictionary<int, string> platformList = new Dictionary<int, string>();
			// Builds a new dictionary on each call; InitSDK reads it through m_platformList to set
			// platformName.
			platformList.Add(-2, "GATA");
            platformList.Add(-1, "localnet");
            platformList.Add(0, "outnet");
            platformList.Add(1, "APPS");
            platformList.Add(2, "PP");
            platformList.Add(3, "XY");
            platformList.Add(4, "TB");
            platformList.Add(5, "BD");
            platformList.Add(6, "KY");
            platformList.Add(7, "HM");
            platformList.Add(8, "I4");
            platformList.Add(9, "IT");
            platformList.Add(10, "GP");
            platformList.Add(12, "QH");
            platformList.Add(13, "ABD");
            platformList.Add(14, "MI");
            platformList.Add(15, "WDJ");
            platformList.Add(16, "UC");
            platformList.Add(17, "HW");
            platformList.Add(18, "LX");
            platformList.Add(19, "JL");
            platformList.Add(20, "OP");
            platformList.Add(21, "VV");
            platformList.Add(22, "KP");
            platformList.Add(23, "DX");
            platformList.Add(24, "YYB");
            platformList.Add(25, "DL");
            platformList.Add(26, "PPS");
            platformList.Add(27, "BF");
            platformList.Add(28, "AZ");
            platformList.Add(29, "EW");
            platformList.Add(30, "MZW");
            platformList.Add(31, "PJ");
            platformList.Add(32, "Y49");
            platformList.Add(33, "SG");
            platformList.Add(34, "YM");
            platformList.Add(35, "HTC");
            platformList.Add(36, "YYH");
            platformList.Add(37, "ND");
            platformList.Add(38, "M43");
            platformList.Add(39, "JF");
            platformList.Add(40, "YK");
            platformList.Add(41, "PPTV");
            platformList.Add(42, "MZ");
			platformList.Add(43, "AGP");
            platformList.Add(44, "SY37");
            platformList.Add(45, "AIT");
            platformList.Add(46, "LS");
            platformList.Add(47, "SYB");
            platformList.Add(48, "MG");
            platformList.Add(49, "TTYY");
            platformList.Add(50, "AHM");
            platformList.Add(51, "CCZS");
            platformList.Add(52, "AGA");
            platformList.Add(53, "PYW");
            platformList.Add(54, "KPZS");
            platformList.Add(55, "LY");
            platformList.Add(56, "QMZS");
            platformList.Add(57, "SW");
            platformList.Add(58, "LB");
            platformList.Add(59, "QMYX");
            platformList.Add (60, "GO");
            platformList.Add (61,"MC"); 
			return platformList;

		}

        /// <summary>
        /// Builds a new dictionary on each call; IDs 47 and 48 have no entry, so bundleID becomes
        /// null for them, and some IDs share a value, such as 10 and 43.
        /// </summary>
        public static Dictionary<int, string> GetBundleIDList()
        {
            Dictionary<int, string> bundleIDList = new Dictionary<int, string>();
            bundleIDList.Add(-1, "com.draralix.ylws");
            bundleIDList.Add(0, "com.draralix.ylws");
            bundleIDList.Add(1, "com.fnta.m52vn");
            bundleIDList.Add(2, "com.draralix.ylwspp");
            bundleIDList.Add(3, "com.draralix.ylws.xy");
            bundleIDList.Add(4, "com.tongbu.draralix.ylws");
            bundleIDList.Add(5, "com.draralix.ylws.91.baidu");
            bundleIDList.Add(6, "com.draralix.ylwskuaiyong");
            bundleIDList.Add(7, "com.draralix.ylwshaima");
            bundleIDList.Add(8, "com.draralix.ylws.i4");
            bundleIDList.Add(9, "com.draralix.ylws.sky");
            bundleIDList.Add(10, "com.draralix.ylws.guopan");
            bundleIDList.Add(11, "com.gaeamobile.cn.ylwsyy");
            bundleIDList.Add(12, "com.draralix.ylws.threesix");
            bundleIDList.Add(13, "com.draralix.zylws.baidu");
            bundleIDList.Add(14, "com.draralix.ylws.mi");
            bundleIDList.Add(15, "com.draralix.ylws.wdj");
            bundleIDList.Add(16, "com.draralix.ylws.uc");
            bundleIDList.Add(17, "com.draralix.zylws.huawei");
            bundleIDList.Add(18, "com.draralix.zylws.lenovo");
            bundleIDList.Add(19, "com.draralix.zylws.am");
            bundleIDList.Add(20, "com.draralix.ylws.nearme.gamecenter");
            bundleIDList.Add(21, "com.draralix.ylws.vivo");
            bundleIDList.Add(22, "com.draralix.ylws.coolpad");
            bundleIDList.Add(23, "com.draralix.ylws.iyx");
            bundleIDList.Add(24, "com.tencent.tmgp.ylws");
            bundleIDList.Add(25, "com.draralix.ylws.dangle");
            bundleIDList.Add(26, "com.draralix.ylws.pps");
            bundleIDList.Add(27, "com.draralix.ylws.bf");
            bundleIDList.Add(28, "com.draralix.ylws.anzhi");
            bundleIDList.Add(29, "com.draralix.ylws.ewan");
            bundleIDList.Add(30, "com.draralix.ylws.mzw");
            bundleIDList.Add(31, "com.draralix.ylws.paojiao");
            bundleIDList.Add(32, "com.draralix.ylws.sj49you");
            bundleIDList.Add(33, "com.draralix.ylws.sougou.com");
            bundleIDList.Add(34, "com.draralix.ylws.ouwan");
            bundleIDList.Add(35, "com.draralix.ylws.htc");
            bundleIDList.Add(36, "com.draralix.ylws.yyh");
            bundleIDList.Add(37, "com.draralix.ylws.nduo");
            bundleIDList.Add(38, "com.draralix.ylws.m4399");
            bundleIDList.Add(39, "com.draralix.ylws.gfan");
            bundleIDList.Add(40, "com.draralix.ylws.youku");
            bundleIDList.Add(41, "com.draralix.ylws.pptv");
            bundleIDList.Add(42, "com.draralix.ylws.mz");
            bundleIDList.Add(43, "com.draralix.ylws.guopan");
            bundleIDList.Add(44, "com.draralix.ylws.sy37");
            bundleIDList.Add(45, "com.draralix.ylws.sky");
            bundleIDList.Add(46, "com.draralix.ylws.leshi");
            bundleIDList.Add(49, "com.draralix.ylws.tt");
            bundleIDList.Add(50, "com.draralix.ylws.haima");										 
						bundleIDList.Add(51, "com.draralix.ylws.cc");
						bundleIDList.Add(52, "com.gaeamobile.cn.ylws");
			bundleIDList.Add(53, "com.draralix.ylws.yq");
			bundleIDList.Add(54, "com.draralix.ylws.kaopu");
			bundleIDList.Add(55, "com.draralix.ylws.ly");
			bundleIDList.Add(56, "com.draralix.ylws.qm");
			bundleIDList.Add(57, "com.draralix.ylws.shunwang");
			bundleIDList.Add(58, "com.draralix.ylws.lb");
			bundleIDList.Add(59, "com.draralix.ylws.qmyx");
            bundleIDList.Add (60, "com.mobgame.nlvsen");
            bundleIDList.Add (61, "com.gaeagame.tw.ylws.mycard");
            return bundleIDList;
        }

		/// <summary>
		/// Builds a new dictionary on each call; InitSDK reads it only outside internal builds, and
		/// 47 and 48 are absent here as well.
		/// </summary>
		public static Dictionary<int, string> GetPlatformChannel()
		{
			
			
			Dictionary<int, string> platformChnList = new Dictionary<int, string>();
			platformChnList.Add(-2, "GATA");
            platformChnList.Add(-1, "localnet");
            platformChnList.Add(0, "outnet");
            platformChnList.Add(1, "AppStore");
            platformChnList.Add(2, "PP");
            platformChnList.Add(3, "XY");
            platformChnList.Add(4, "tongbutui");
            platformChnList.Add(5, "baidu91");
            platformChnList.Add(6, "kuaiyong");
            platformChnList.Add(7, "haima");
            platformChnList.Add(8, "i4");
            platformChnList.Add(9, "itools");
            platformChnList.Add(10, "guopan");
            platformChnList.Add(12, "360");
            platformChnList.Add(13, "baidu");
            platformChnList.Add(14, "mi");
            platformChnList.Add(15, "wdj");
            platformChnList.Add(16, "uc");
            platformChnList.Add(17, "huawei");
            platformChnList.Add(18, "lenovo");
            platformChnList.Add(19, "am");
            platformChnList.Add(20, "oppo");
            platformChnList.Add(21, "vivo");
            platformChnList.Add(22, "coolpad");
            platformChnList.Add(23, "DX");
            platformChnList.Add(24, "tencent");
            platformChnList.Add(25, "dangle");
            platformChnList.Add(26, "PPS");
            platformChnList.Add(27, "BF");
            platformChnList.Add(28, "anzhi");
            platformChnList.Add(29, "EW");
            platformChnList.Add(30, "mzw");
            platformChnList.Add(31, "paojiao");
            platformChnList.Add(32, "Y49");
            platformChnList.Add(33, "sogou");
            platformChnList.Add(34, "YM");
            platformChnList.Add(35, "htc");
            platformChnList.Add(36, "YYH");
            platformChnList.Add(37, "ND");
            platformChnList.Add(38, "m4399");
            platformChnList.Add(39, "JF");
            platformChnList.Add(40, "youku");
            platformChnList.Add(41, "pptv");
            platformChnList.Add(42, "mz");
            platformChnList.Add(43, "xxzhushou");
            platformChnList.Add(44, "sy37");
            platformChnList.Add(45, "itools_a");
            platformChnList.Add(46, "leshi");
            platformChnList.Add(49, "52tt");
            platformChnList.Add(50, "haimaandroid");
						platformChnList.Add(51, "cczs");
						platformChnList.Add(52, "weltevel");
			platformChnList.Add(53, "pengyouwan");
			platformChnList.Add(54, "KPZS");
			platformChnList.Add(55, "LY");
			platformChnList.Add(56, "QMZS");
			platformChnList.Add(57, "SW");
			platformChnList.Add(58, "LB");
			platformChnList.Add(59, "QMYX");
            platformChnList.Add (60, "Google");
            platformChnList.Add (61, "Mycard");
			return platformChnList;
			
		}

		/// <summary>
		/// 这个比较长，这里延迟加载
		/// </summary>
		private void ProductPayNotifyUrlList()
		{
			// Built only once; later calls keep the existing table.
			if (m_payNotifyUrlList != null)
			{
				return;
			}
			
			m_payNotifyUrlList = new Dictionary<int, string>();
            m_payNotifyUrlList.Add(12, "http://api.game-server.example/QH/notify_payment");
            m_payNotifyUrlList.Add(13, "http://api.game-server.example/ABD/notify_payment");
            m_payNotifyUrlList.Add(14, "http://api.game-server.example/MI/notify_payment");
            m_payNotifyUrlList.Add(15, "http://api.game-server.example/WDJ/notify_payment");
            m_payNotifyUrlList.Add(16, "http://api.game-server.example/UC/notify_payment");
            m_payNotifyUrlList.Add(17, "http://api.game-server.example/HW/notify_payment");
            m_payNotifyUrlList.Add(18, "http://api.game-server.example/LX/notify_payment");
            m_payNotifyUrlList.Add(19, "http://api.game-server.example/JL/notify_payment");
            m_payNotifyUrlList.Add(20, "http://api.game-server.example/OP/notify_payment");
            m_payNotifyUrlList.Add(21, "http://api.game-server.example/VV/notify_payment");
            m_payNotifyUrlList.Add(22, "http://api.game-server.example/KP/notify_payment");
            m_payNotifyUrlList.Add(23, "http://api.game-server.example/DX/notify_payment");
            m_payNotifyUrlList.Add(24, "http://api.game-server.example/YYB/notify_payment");
            m_payNotifyUrlList.Add(25, "http://api.game-server.example/DL/notify_payment");
            m_payNotifyUrlList.Add(26, "http://api.game-server.example/PPS/notify_payment");
            m_payNotifyUrlList.Add(27, "http://api.game-server.example/BF/notify_payment");
            m_payNotifyUrlList.Add(28, "http://api.game-server.example/AZ/notify_payment");
            m_payNotifyUrlList.Add(29, "http://api.game-server.example/EW/notify_payment");
            m_payNotifyUrlList.Add(30, "http://api.game-server.example/MZW/notify_payment");
            m_payNotifyUrlList.Add(31, "http://api.game-server.example/PJ/notify_payment");
            m_payNotifyUrlList.Add(32, "http://api.game-server.example/Y49/notify_payment");
            m_payNotifyUrlList.Add(33, "http://api.game-server.example/SG/notify_payment");
            m_payNotifyUrlList.Add(34, "http://api.game-server.example/YM/notify_payment");
            m_payNotifyUrlList.Add(35, "http://api.game-server.example/HTC/notify_payment");
            m_payNotifyUrlList.Add(36, "http://api.game-server.example/YYH/notify_payment");
            m_payNotifyUrlList.Add(37, "http://api.game-server.example/ND/notify_payment");
            m_payNotifyUrlList.Add(38, "http://api.game-server.example/M43/notify_payment");
            m_payNotifyUrlList.Add(39, "http://api.game-server.example/JF/notify_payment");
            m_payNotifyUrlList.Add(40, "http://api.game-server.example/YK/notify_payment");
            m_payNotifyUrlList.Add(41, "http://api.game-server.example/PPTV/notify_payment");
            m_payNotifyUrlList.Add(42, "http://api.game-server.example/MZ/notify_payment");
            m_payNotifyUrlList.Add(43, "http://api.game-server.example/AGP/notify_payment");
            m_payNotifyUrlList.Add(44, "http://api.game-server.example/SY37/notify_payment");
            m_payNotifyUrlList.Add(45, "http://api.game-server.example/AIT/notify_payment");
            m_payNotifyUrlList.Add(46, "http://api.game-server.example/LS/notify_payment");
            m_payNotifyUrlList.Add(49, "http://api.game-server.example/TTYY/notify_payment");
            m_payNotifyUrlList.Add(50, "http://api.game-server.example/AHM/notify_payment");
            m_payNotifyUrlList.Add(51, "http://api.game-server.example/CCZS/notify_payment");
            m_payNotifyUrlList.Add(52, "http://api.game-server.example/AGA/notify_payment");
            m_payNotifyUrlList.Add(53, "http://api.game-server.example/PYW/notify_payment");
            m_payNotifyUrlList.Add(54, "http://api.game-server.example/KPZS/notify_payment");
            m_payNotifyUrlList.Add(55, "http://api.game-server.example/LY/notify_payment");
            m_payNotifyUrlList.Add(56, "http://api.game-server.example/QMZS/notify_payment");
			m_payNotifyUrlList.Add(57, "http://api.game-server.example/SW/notify_payment");
			m_payNotifyUrlList.Add(58, "http://api.game-server.example/LB/notify_payment");
			m_payNotifyUrlList.Add(59, "http://api.game-server.example/QMYX/notify_payment");
		}
		
		/// <summary>
		/// Builds a new table on each call; 11, 47, 48 and IDs above 56 are absent.
		/// </summary>
		public static string GetWXAppID(int platform)
		{
			Dictionary<int, string> wxAppIDList = new Dictionary<int, string>();
			wxAppIDList.Add(-1, "com.draralix.ylws");
			wxAppIDList.Add(0, "com.draralix.ylws");
			wxAppIDList.Add(1, "WX_APP_ID_PLATFORM_1");
			wxAppIDList.Add(2, "WX_APP_ID_PLATFORM_2");
			wxAppIDList.Add(3, "WX_APP_ID_PLATFORM_3");
			wxAppIDList.Add(4, "WX_APP_ID_PLATFORM_4");
			wxAppIDList.Add(5, "WX_APP_ID_PLATFORM_5");
			wxAppIDList.Add(6, "WX_APP_ID_PLATFORM_6");
			wxAppIDList.Add(7, "WX_APP_ID_PLATFORM_7");
			wxAppIDList.Add(8, "WX_APP_ID_PLATFORM_8");
			wxAppIDList.Add(9, "WX_APP_ID_PLATFORM_9");
			wxAppIDList.Add(10, "WX_APP_ID_PLATFORM_10");
			wxAppIDList.Add(12, "WX_APP_ID_PLATFORM_12");
            wxAppIDList.Add(13, "WX_APP_ID_PLATFORM_13");
			wxAppIDList.Add(14, "WX_APP_ID_PLATFORM_14");
			wxAppIDList.Add(15, "WX_APP_ID_PLATFORM_15");
			wxAppIDList.Add(16, "WX_APP_ID_PLATFORM_16");
			wxAppIDList.Add(17, "WX_APP_ID_PLATFORM_17");
			wxAppIDList.Add(18, "WX_APP_ID_PLATFORM_18");
			wxAppIDList.Add(19, "WX_APP_ID_PLATFORM_19");
			wxAppIDList.Add(20, "WX_APP_ID_PLATFORM_20");
			wxAppIDList.Add(21, "WX_APP_ID_PLATFORM_21");
			wxAppIDList.Add(22, "WX_APP_ID_PLATFORM_22");
			wxAppIDList.Add(23, "WX_APP_ID_PLATFORM_23");
			wxAppIDList.Add(24, "WX_APP_ID_PLATFORM_24");
			wxAppIDList.Add(25, "WX_APP_ID_PLATFORM_25");
			wxAppIDList.Add(26, "com.draralix.ylws.pps");
			wxAppIDList.Add(27, "com.draralix.ylws.bf");
			wxAppIDList.Add(28, "WX_APP_ID_PLATFORM_28");
			wxAppIDList.Add(29, "com.draralix.ylws.ewan");
			wxAppIDList.Add(30, "WX_APP_ID_PLATFORM_30");
			wxAppIDList.Add(31, "WX_APP_ID_PLATFORM_31");
			wxAppIDList.Add(32, "com.draralix.ylws.sj49you");
			wxAppIDList.Add(33, "WX_APP_ID_PLATFORM_33");
			wxAppIDList.Add(34, "com.draralix.ylws.ouwan");
			wxAppIDList.Add(35, "WX_APP_ID_PLATFORM_35");
			wxAppIDList.Add(36, "com.draralix.ylws.yyh");
			wxAppIDList.Add(37, "WX_APP_ID_PLATFORM_37");
			wxAppIDList.Add(38, "WX_APP_ID_PLATFORM_38");
			wxAppIDList.Add(39, "com.draralix.ylws.gfan");
			wxAppIDList.Add(40, "WX_APP_ID_PLATFORM_40");
			wxAppIDList.Add(41, "WX_APP_ID_PLATFORM_41");
			wxAppIDList.Add(42, "WX_APP_ID_PLATFORM_42");
			wxAppIDList.Add(43, "WX_APP_ID_PLATFORM_43");
			wxAppIDList.Add(44, "WX_APP_ID_PLATFORM_44");
			wxAppIDList.Add(45, "WX_APP_ID_PLATFORM_45");
			wxAppIDList.Add(46, "WX_APP_ID_PLATFORM_46");
			wxAppIDList.Add(49, "WX_APP_ID_PLATFORM_49");
			wxAppIDList.Add(50, "WX_APP_ID_PLATFORM_50");
			wxAppIDList.Add(51, "WX_APP_ID_PLATFORM_51");
			wxAppIDList.Add(52, "WX_APP_ID_PLATFORM_52");
			wxAppIDList.Add(53, "WX_APP_ID_PLATFORM_53");
			wxAppIDList.Add(54, "WX_APP_ID_PLATFORM_54");
			wxAppIDList.Add(55, "WX_APP_ID_PLATFORM_55");
            wxAppIDList.Add(56, "WX_APP_ID_PLATFORM_56");
			string id = string.Empty;
			// TryGetValue overwrites the initial empty string, so an unknown platform returns
			// null, not an empty string.
			wxAppIDList.TryGetValue(platform, out id);
			return id;
		}

		//获取安卓设备IMEI号
		public string GetDeviceID()
		{
			return imei;      
		}
		
		public string GetDeviceID1()
		{
			return macAddress;
		}
		
		/// <summary>
		/// Returns the first interface's non-empty physical address, or an empty string if there is
		/// none; the local variable hides the macAddress field, which is left unchanged.
		/// </summary>
		public string GetMacAddress()
		{
            string macAddress = string.Empty;
            NetworkInterface[] nis = NetworkInterface.GetAllNetworkInterfaces();
            foreach (NetworkInterface ni in nis)
            {
                macAddress = ni.GetPhysicalAddress().ToString();
                if (macAddress != string.Empty)
                {
                    break;
                }
            }
            return macAddress;
		}
		
		public string GetDeviceID2()
		{	
			return string.Empty;
		}
		
		/// <summary>
		/// Forwards msg to "GameModel" as "ShowErrorMsg", and does nothing if that object is
		/// absent.
		/// </summary>
		public void ShowErrorMsg(string msg)
		{
			GameObject gameModel = GameObject.Find("GameModel");
			if (gameModel != null)
			{
				gameModel.SendMessage("ShowErrorMsg", msg, SendMessageOptions.DontRequireReceiver);
			}
		}

		public string GetPlatformAppID()
		{
			// Filled on first use; it only has entries for -1, 0, 1, 60 and 61.
			if (m_appidList == null) 
			{
				m_appidList = new Dictionary<int, string>();
				m_appidList.Add(-1, "localnet");
				m_appidList.Add(0, "outnet");
				m_appidList.Add(1, "PLATFORM_APP_ID");
				m_appidList.Add(60, "PLATFORM_APP_ID");
                m_appidList.Add(61, "PLATFORM_APP_ID");
			}
			
			string appid = string.Empty;
			// As with GetWXAppID, a platformID with no entry returns null rather than the empty
			// initial value.
			m_appidList.TryGetValue(platformID, out appid);
			return appid;
		}
    }
}
