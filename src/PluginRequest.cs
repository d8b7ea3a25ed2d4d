/*
 * Sends the game's requests to the Android activity and handles its analytics calls. Each native
 * call reads currentActivity from com.unity3d.player.UnityPlayer. Call runs an instance method of
 * the activity, and CallStatic runs a static method of its class. Most analytics and account calls
 * run only when GameDef.IsRelease is true, while the Logger.Debug lines run in every build. Awake
 * stores the instance that other code reaches through Instance.
 */
using UnityEngine;
using CodeTitans.JSon;

public class PluginRequest : MonoBehaviour
{
	static PluginRequest _instance;
	public static PluginRequest Instance {
		get { return _instance; }
	}
	
	public static bool KupaoPauseState = false;
	
	// Use this for initialization
	void Awake ()
	{				
		// Gift defaults and GameDef are set up before any native call, and then the activity is
		// asked for its own channel id.
		_instance = this;
		ConfigGiftDefaultDataMgr.InitConfig ();
		GameDef.Init ();

		// The using blocks release the JNI class and activity references as soon as the call
		// returns.
		using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
			using (AndroidJavaObject obj = jc.GetStatic<AndroidJavaObject> ("currentActivity")) {
				obj.Call("GetOwnChannelId");
			}
		}	
	}
	
	void OnDestroy ()
	{		
		_instance = null;
		Logger.Debug ("haha OnDestory");
	}

	public void Purchase(ConfigPurchaseData m_cpd, string orderId = "")
	{
		Logger.Debug("m_cpd.appid == " + m_cpd.app_product_id);
		// Outside release builds, success is reported at once with the config id as the message,
		// the same form PurchaseSuc reads as its first '#' field; the native purchase call below
		// still runs.
		if (!GameDef.IsRelease) {
			PluginResponse.Instance.PurchaseSuc (m_cpd.id.ToString());
		}
		using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
			using (AndroidJavaObject obj = jc.GetStatic<AndroidJavaObject> ("currentActivity")) {
			
				// There are three native forms: the IsMoblieMM path sends app_product_id, other
				// non-SMS paths send product_id, and SMS purchases also pass message and
				// phone_number.
				if(GameDef.IsMoblieMM){
					obj.CallStatic ("onPurchase", m_cpd.app_product_id, m_cpd.price, m_cpd.name, m_cpd.desc, m_cpd.id);
				}else if(!GameDef.IsSMSPurchase){
					obj.CallStatic ("onPurchase", m_cpd.product_id, m_cpd.price, m_cpd.name, m_cpd.desc, m_cpd.id);
				}else{
					obj.CallStatic ("onPurchase", m_cpd.product_id, m_cpd.price, m_cpd.name, m_cpd.desc, m_cpd.id, m_cpd.message, m_cpd.phone_number);
				}
			}
		}
	}

	public void ExitGame ()
	{
		// Type 3 marks exit; SumbitPlayerInfo does nothing outside release builds.
		SumbitPlayerInfo(SystemInfo.deviceUniqueIdentifier, GameData.globalData.name, GameData.GetPlayerLevel(GameData.globalData.curPlayerId), 3);
		using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
			using (AndroidJavaObject obj = jc.GetStatic<AndroidJavaObject> ("currentActivity")) {
				// Player info is submitted before the activity is asked to exit, so the exit
				// record goes first.
				obj.Call ("ExitGame");
			}
		}
	}
	
	public void ShowMoreGame ()
	{
		using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
			using (AndroidJavaObject obj = jc.GetStatic<AndroidJavaObject> ("currentActivity")) {
				obj.Call ("ShowGameCenter");
			}
		}
	}

	/// <summary>
	/// 登入
	/// </summary>
	public void Login()
	{
		Logger.Debug ("玩家登入");
		// DCLogin checks IsRelease itself, so in non-release builds only the log line and this
		// no-op run before the early return.
		DCLogin ();
		if (!GameDef.IsRelease) {
			return;
		}
		// The device's unique id is sent as roleId, with type 1 for login.
		SumbitPlayerInfo(SystemInfo.deviceUniqueIdentifier, GameData.globalData.name, GameData.GetPlayerLevel(GameData.globalData.curPlayerId), 1);
		using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
			using (AndroidJavaObject obj = jc.GetStatic<AndroidJavaObject> ("currentActivity")) {
				obj.Call ("Login");
			}
		}
	}
	
	/// <summary>
	/// 提交角色数据
	/// </summary>
	/// 1:登入（创建角色），3：退出
	public void SumbitPlayerInfo(string roleId, string roleName, int level, int type)
	{
		Logger.Debug ("玩家数据提交");
		if (!GameDef.IsRelease) {
			return;
		}
		using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
			using (AndroidJavaObject obj = jc.GetStatic<AndroidJavaObject> ("currentActivity")) {
				obj.CallStatic ("SumbitPlayerInfo",roleId, roleName, level, type);
			}
		}
	}
	
	/// <summary>
	/// 提交兑换码数据
	/// </summary>
	/// <param name="code">兑换码.</param>
	public void SumbitExchangeCode(string code, string imei)
	{
		Logger.Debug ("玩家提交兑换码 " + code);
		using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
			using (AndroidJavaObject obj = jc.GetStatic<AndroidJavaObject> ("currentActivity")) {
				// This call does not check IsRelease, so the code is sent in every build.
				obj.Call ("ExchangeCDKey", code, imei);
			}
		}
	}
	
	public void OnGamePause ()
	{
		Logger.Debug ("OnGamePause");
		using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
			using (AndroidJavaObject obj = jc.GetStatic<AndroidJavaObject> ("currentActivity")) {
				obj.Call ("OnGamePause");
			}
		}
	}
	
	public void OnGameResult ()
	{
		Logger.Debug ("OnGameResult");
		using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
			using (AndroidJavaObject obj = jc.GetStatic<AndroidJavaObject> ("currentActivity")) {
				obj.Call ("OnGameResult");
			}
		}
	}

	#region 统计设置

	public void BeginLevel (string levelId)
	{
		Logger.Debug ("关卡 " + levelId + " 开始");
		if (GameDef.IsRelease) {
			DCLevels.begin (levelId);
		}
	}
	
	public void CompleteLevel (string levelId)
	{
		Logger.Debug ("关卡 " + levelId + " 完成");
		if (GameDef.IsRelease) {
			DCLevels.complete (levelId);
		}
	}
	
	public void FailLevel (string levelId, string reason)
	{
		Logger.Debug ("关卡 " + levelId + " 失败原因： " + reason);
		if (GameDef.IsRelease) {
			DCLevels.fail (levelId, reason);
		}
	}
	
	public void CancelLevel (string levelId)
	{
		Logger.Debug ("关卡 " + levelId + " 取消");
		if (GameDef.IsRelease) {
			// There is no separate cancel call; a cancel is recorded as a custom event whose label
			// carries the level id.
			DCEvent.onEvent ("玩家退出", "关卡id：" + levelId);
		}
	}
	
	public void BeginTask (string taskId, DCTaskType type = DCTaskType.DC_Daily)
	{
		if (GameDef.IsRelease) {
			// The task type defaults to DC_Daily when the caller passes none.
			DCTask.begin (taskId, type);
		}
	}
	
	public void CompleteTask (string taskId)
	{
		if (GameDef.IsRelease) {
			DCTask.complete (taskId);
		}
	}
	
	public void FailTask (string taskId, string reason)
	{
		if (GameDef.IsRelease) {
			DCTask.fail (taskId, reason);
		}
	}
	
	public void BuyItem (string itemId, string itemType, int itemCnt, int vituralCurrency, string currencyType, string consumePoint)
	{
		Logger.Debug ("物品购买: id = " + itemId + " name = " + itemType + " 数量 = " + itemCnt + " 消耗虚拟币数量 = " + vituralCurrency + " 消耗虚拟币类型 = " + currencyType + " 途径 = " + consumePoint);
		if (GameDef.IsRelease) {
			DCItem.buy (itemId, itemType, itemCnt, vituralCurrency, currencyType, consumePoint);
		} 
	}
	
	public void GetItem (string itemId, string itemType, int itemCnt, string reason)
	{
		Logger.Debug ("物品获得: id = " + itemId + " name = " + itemType + " 数量 = " + itemCnt + " 途径 = " + reason);
		if (GameDef.IsRelease) {
			DCItem.get (itemId, itemType, itemCnt, reason);
		}
	}
	
	public void ConsumeItem (string itemId, string itemType, int itemCnt, string reason)
	{
		Logger.Debug ("物品消耗: id = " + itemId + " name = " + itemType + " 数量 = " + itemCnt + " 途径 = " + reason);
		if (GameDef.IsRelease) {
			DCItem.consume (itemId, itemType, itemCnt, reason);
		}
	}
	
	public void paymentSuccess (string orderId, string iapId, double currencyAmount)
	{
		Logger.Debug ("付费统计: 订单号 = " + orderId + " 计费点id = " + iapId + " 价格: " + currencyAmount);
		if (GameDef.IsRelease) {
			// The currency is always CNY and the payment type label is fixed, so callers pass only
			// the order, the charge point and the amount.
			DCVirtualCurrency.paymentSuccess (orderId, iapId, currencyAmount, "CNY", "短代支付");
		}
	}
	
	public void SetCoinNum (long coinNum, string coinType)
	{
		if (GameDef.IsRelease) {
			DCCoin.setCoinNum (coinNum, coinType);
		}
	}
	
	public void GainCoin (string reason, string coinType, long gain, long left)
	{
		if (GameDef.IsRelease) {
			// gain and left are passed through unchanged; this method does not work out the
			// remaining balance.
			DCCoin.gain (reason, coinType, gain, left);
		}
	}
	
	public void LostCoin (string reason, string coinType, long lost, long left)
	{
		if (GameDef.IsRelease) {
			DCCoin.lost (reason, coinType, lost, left);
		}
	}
	
	public void OnEvent (string eventId)
	{
		Logger.Debug ("自定义事件 " + eventId);
		if (GameDef.IsRelease) {
			DCEvent.onEvent (eventId);
		}
	}
	
	public void OnEvent (string eventId, string label)
	{
		Logger.Debug ("自定义事件 " + eventId + " label == " + label);
		if (GameDef.IsRelease) {
			DCEvent.onEvent (eventId, label);
		}
	}
	#endregion

    #region 帐号统计设置
		//帐号登入时需要调用的方法
		public void DCLogin()
		{
			// The device's unique identifier serves as the analytics account id.
			if(GameDef.IsRelease)
				DCAccount.login(SystemInfo.deviceUniqueIdentifier);
		}
    #endregion
}
