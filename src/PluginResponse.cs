/*
 * Receives results from native code and turns them into game actions. Each public handler takes
 * one string, the form Unity uses when native code sends a message to a script by method name.
 * PurchaseSuc reads the config id from the message and sends the reward according to
 * purchaseAction. The caller must set purchaseAction before starting a purchase, so the request
 * and the reply share this field. Afterwards PurchaseSuc records paid purchases and closes any
 * open message box. Other handlers store the channel id, process redeem-code results and handle
 * exit requests, closing BusyWindow where a wait is shown.
 */
using UnityEngine;
using CodeTitans.JSon;
using System;
using System.Collections.Generic;

public class PluginResponse : MonoBehaviour
{
	static PluginResponse _instance;
	public static PluginResponse Instance {
		get { return _instance; }
	}
	
	/// <summary>
	/// This is the pending purchase kind. Left at its default 0, it matches no case in PurchaseSuc,
	/// so no reward is given, but the stats and message box steps still run.
	/// </summary>
	PurchaseAction _purchaseAction;
	public PurchaseAction purchaseAction {
		get {
			return _purchaseAction;
		}
		set {
			_purchaseAction = value;
		}
	}
	
	public enum PurchaseAction
	{
		Action_Purchase			=	1,			//购买
		Action_BuyPlayer		=	2,			//购买角色
		Action_LevelUp			=	3,			//1元角色升级
		Action_LevelUpMax		=	4,			//最大值
		Action_BuyPorp			=	5,			//购买道具
		Action_TreasureBox   	=	6,			//宝箱领取
		Action_Strengthen		=	7,			//金币不足强化
		Action_StarGame			=	8,			//星星不足进入下一关
		Action_BuySkill			=	9,			//购买技能
		Action_Revive			=	10,			//复活
		Action_BuyGiftBag		=	11,			//购买礼包
		Action_BuyFriendShip	=	12,			//友情点数不足的恢复
		Action_TreasureBoxAll	=	13,			//3倍宝箱
		Action_BuyPlayerBag		=	14,			//购买角色礼包
		Action_BuyBagFast		=	15,			//快速购买礼包
		Action_StrengthenAll	=	16,			//载入下一关时金币强化
	}
	
	// Use this for initialization
	void Awake ()
	{
		_instance = this;

		using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
			using (AndroidJavaObject obj = jc.GetStatic<AndroidJavaObject> ("currentActivity")) {
				
			}
		}
	}
	
	public void PurchaseSuc (string responseMsg)
	{
		// The message is split on '#' with the config id first, so "12#x" gives 12; int.Parse
		// throws if that field is not a whole number.
		string[] tempArr = responseMsg.Split (new char[]{'#'});
		int configId = int.Parse (tempArr [0]);
		ConfigPurchaseData m_cpd = ConfigPurchaseDataMgr.Get (configId);
		if (m_cpd != null) {
			// Rewards go only to windows that exist and are open; if none is open, the purchase is
			// still recorded but nothing is granted here.
			switch (purchaseAction) {
			case PurchaseAction.Action_Purchase:
				if (SingletonWindow<ShopWindow>.Instance != null && SingletonWindow<ShopWindow>.Instance.IsOpened){
					SingletonWindow<ShopWindow>.Instance.RewardForPurchase (m_cpd);
				}
				if(SingletonWindow<PurchaseWindow>.Instance != null && SingletonWindow<PurchaseWindow>.Instance.IsOpened){
					SingletonWindow<PurchaseWindow>.Instance.RewardForPurchase (m_cpd);
				}
				break;
			case PurchaseAction.Action_BuyPlayer:
				CharacterWindow.RefreshCreatePlayer (m_cpd);
				break;
			case PurchaseAction.Action_LevelUp:
				CharacterWindow.RefreshLevelUp (m_cpd);
				break;
			case PurchaseAction.Action_LevelUpMax:
				CharacterWindow.RefreshLevelMaxUp (m_cpd);
				break;
			case PurchaseAction.Action_BuyPorp:
				if (SingletonWindow<KupaoShopWindow>.Instance != null && SingletonWindow<KupaoShopWindow>.Instance.IsOpened) {
					SingletonWindow<KupaoShopWindow>.Instance.RewardForPurchase (m_cpd);
				}
				if (SingletonWindow<MapWindow>.Instance != null && SingletonWindow<MapWindow>.Instance.IsOpened) {
					SingletonWindow<MapWindow>.Instance.RewardForPurchase (m_cpd);
				}
				break;
			case PurchaseAction.Action_TreasureBox:
				if (SingletonWindow<KupaoResultWindow>.Instance != null && SingletonWindow<KupaoResultWindow>.Instance.IsOpened) {
					SingletonWindow<KupaoResultWindow>.Instance.RewardForPurchase (m_cpd);
				}
				if (SingletonWindow<LevelResultWindow>.Instance != null && SingletonWindow<LevelResultWindow>.Instance.IsOpened) {
					SingletonWindow<LevelResultWindow>.Instance.RewardForPurchase (m_cpd);
				}
				break;
			case PurchaseAction.Action_Strengthen:
				if (SingletonWindow<StrengthenWindow>.Instance != null && SingletonWindow<StrengthenWindow>.Instance.IsOpened) {
					SingletonWindow<StrengthenWindow>.Instance.RewardForPurchase (m_cpd);
				}
				break;
			case PurchaseAction.Action_StarGame:
				if (SingletonWindow<MapWindow>.Instance != null && SingletonWindow<MapWindow>.Instance.IsOpened) {
					SingletonWindow<MapWindow>.Instance.RewardForPurchase (m_cpd);
				}
				break;
			case PurchaseAction.Action_BuySkill:
				if (SingletonWindow<HUDWindow>.Instance != null && SingletonWindow<HUDWindow>.Instance.IsOpened) {
					SingletonWindow<HUDWindow>.Instance.RewardForPurchase (m_cpd);
				}
				break;
			case PurchaseAction.Action_Revive:
				if (SingletonWindow<HUDWindow>.Instance != null && SingletonWindow<HUDWindow>.Instance.IsOpened) {
					SingletonWindow<HUDWindow>.Instance.ReviveForPurchase (m_cpd);
				}
				break;
			case PurchaseAction.Action_BuyGiftBag:
				if (SingletonWindow<GiftBagWindow>.Instance != null && SingletonWindow<GiftBagWindow>.Instance.IsOpened) {
					// Gift bag purchases are granted through the window, which is then closed.
					SingletonWindow<GiftBagWindow>.Instance.BuyGiftBagSuc ();
					SingletonWindow<GiftBagWindow>.Instance.Close ();
				}
				break;
			case PurchaseAction.Action_BuyFriendShip:
				if (SingletonWindow<HUDWindow>.Instance != null && SingletonWindow<HUDWindow>.Instance.IsOpened) {
					SingletonWindow<HUDWindow>.Instance.ReveiceForFriendShip (m_cpd);
				}
				break;
			case PurchaseAction.Action_TreasureBoxAll:
				if (SingletonWindow<KupaoResultWindow>.Instance != null && SingletonWindow<KupaoResultWindow>.Instance.IsOpened) {
					SingletonWindow<KupaoResultWindow>.Instance.RewardForBoxAll (m_cpd);
				}
				if (SingletonWindow<LevelResultWindow>.Instance != null && SingletonWindow<LevelResultWindow>.Instance.IsOpened) {
					SingletonWindow<LevelResultWindow>.Instance.RewardForBoxAll (m_cpd);
				}
				break;
			case PurchaseAction.Action_BuyPlayerBag:
				if(SingletonWindow<GiftBagWindow>.Instance != null && SingletonWindow<GiftBagWindow>.Instance.IsOpened){
					SingletonWindow<GiftBagWindow>.Instance.ReveiceForBuyPlayerBag(m_cpd);
					SingletonWindow<GiftBagWindow>.Instance.Close();
				}
				break;
			case PurchaseAction.Action_BuyBagFast:
				// These two cases call static methods, so no open-window check is made here.
				MainWindow.FastBuyGiftBagSuc(m_cpd);
				break;
			case PurchaseAction.Action_StrengthenAll:
				StrengthenWindow.RewardForStrengthenAllSuc(m_cpd);
				if(SingletonWindow<LevelResultWindow>.Instance != null && SingletonWindow<LevelResultWindow>.Instance.IsOpened){
					SingletonWindow<LevelResultWindow>.Instance.RefreshStrengthenMax();
				}
				break;
			}
			
			// Only price_type 1 is reported as paid; the clock's seconds serve as the order id and
			// the price is divided by 100, so 600 is reported as 6.0.
			if (m_cpd.price_type == 1) {
				PluginRequest.Instance.paymentSuccess (Singleton<Clock>.Instance.seconds.ToString (), m_cpd.name.ToString (), m_cpd.price / 100f);
			}
			
			if(SingletonWindow<MessageBox>.Instance != null && SingletonWindow<MessageBox>.Instance.IsOpened){
				SingletonWindow<MessageBox>.Instance.Close();
			}
		} else {
			// Unknown config ids are only logged, and no window is touched.
			Logger.Error ("the purchaseId {0} is not pass!", configId);
		}
	}
	
	public void PurchaseFail(string msg)
	{
		Logger.Debug ("msg = " + msg);
		BusyWindow.Instance.Close ();
		ConfigTipsData tips = ConfigTipsDataMgr.Get (10037);
		// The callback reads purchaseAction when the box is answered, not when the failure
		// arrived, and only a pending revive is told that it failed.
		MessageBox.Open (tips.caption, tips.content, MessageBox.Mode.OkCancelMiddle, (Array args) => { 
			if (SingletonWindow<HUDWindow>.Instance != null && SingletonWindow<HUDWindow>.Instance.IsOpened && purchaseAction == PurchaseAction.Action_Revive) {
				SingletonWindow<HUDWindow>.Instance.PurchaseForReviveFail ();
			}
		});
	}
	
	/// <summary>
	/// 解析第三方SDK返回数据
	/// </summary>
	/// <param name="msg">Message.</param>
	public void ClassifyDefaultInfo(string msg)
	{
		Logger.Debug ("ClassifyDefaultInfo " + msg);
		// The raw message is handed unparsed to ConfigGiftDefaultDataMgr.
		ConfigGiftDefaultDataMgr.ClassifySystemConfig(msg);
	}
	
	public void ExitGame (string msg)
	{
		Logger.Debug ("ExitGame");
		Application.Quit ();
	}
	
	public void SetExitFlag (string msg)
	{
		Logger.Debug ("SetExitFlag");
		// This only sets the flag; no exit happens here.
		GameDef.HasExitOwnFlag = true;
	}

	/// <summary>
	/// 渠道号返回
	/// </summary>
	/// <param name="msg">Message.</param>
	public void ClassifyChannelId (string msg)
	{
		Logger.Debug ("ClassifyChannelId " + msg);
		// The channel id is stored first because the analytics agent is set up with it right
		// after.
		GameDef.ChannelId = msg;
		DCAgent.getInstance ().initWithAppIdAndChannelId ("YOUR_DATAEYE_APP_ID", GameDef.ChannelId);
	}
	
	/// <summary>
	/// 兑换码兑换返回
	/// </summary>
	/// <param name="responseMsg">Message.</param>
	public void ExchangeResult (string responseMsg)
	{
		Logger.Debug ("ExchangeResult = " + responseMsg);
		
		ConfigTipsData tips = ConfigTipsDataMgr.Get (10002);
		
		// Expected shape is a code number and, on success, an items object mapping item id strings
		// to count strings; for example {"code":10000,"items":{"1001":"5"}} adds 5 of item 1001.
		CodeTitans.JSon.IJSonObject JsonMsg = new CodeTitans.JSon.JSonReader ().ReadAsJSonObject (responseMsg); 
		if (JsonMsg.Contains ("code")) {
			Logger.Debug ("code == " + JsonMsg ["code"].Int32Value);
			int code = JsonMsg ["code"].Int32Value;
			if (code == 10000) {
				if (JsonMsg.Contains ("items")) {
					int tmp_base_id = 0;
					int count = 0;
					List<ItemData> rewardItems = new List<ItemData> ();
					// The items value is turned back into text and parsed again as its own object.
					CodeTitans.JSon.IJSonObject itemsJson = new CodeTitans.JSon.JSonReader ().ReadAsJSonObject (JsonMsg ["items"].ToString ());
					foreach (string item in itemsJson.Names) {
						tmp_base_id = int.Parse (item);
						count = int.Parse (itemsJson [item].StringValue);
						rewardItems.Add (new ItemData (tmp_base_id, count));
						GameData.AddItem (tmp_base_id, count);
						Logger.Debug ("tmp_base_id = " + tmp_base_id + " num = " + count);						
					}
					// All granted items are shown together in one reward window after GameData has
					// been updated.
					SingletonWindow<RewardWindow>.Instance.OpenByType (1, rewardItems, ConfigMultilingualDataMgr.Get ((int)TextForMatType.TextForMat_GetReward).value);
				}
			} else {
				string msg = string.Empty;
				if (JsonMsg.Contains ("msg")) {
					msg = JsonMsg ["msg"].StringValue;
				}
				// Codes 10001, 10002 and 10004 show the server's msg; any other failure code shows
				// nothing, though the busy window still closes.
				if (code == 10001) {
					MessageBox.Open (tips.caption, msg, MessageBox.Mode.Ok);
				} else if (code == 10002) {
					MessageBox.Open (tips.caption, msg, MessageBox.Mode.Ok);
				} else if (code == 10004) {
					MessageBox.Open (tips.caption, msg, MessageBox.Mode.Ok);
				}
			}
		} else {
			// A reply with no code falls back to the generic tip text.
			MessageBox.Open (tips.caption, tips.content, MessageBox.Mode.Ok);
		}
		// This runs after every branch above, so the busy indicator clears for any parsed reply.
		BusyWindow.Instance.Close ();
	}
	
	/// <summary>
	/// 兑换码兑换错误
	/// </summary>
	/// <param name="responseMsg">Message.</param>
	public void ExchangeError (string responseMsg)
	{
		// Errors skip parsing and show the same tip, id 10002, that is used for replies without a
		// code.
		BusyWindow.Instance.Close ();
		ConfigTipsData tips = ConfigTipsDataMgr.Get (10002);
		MessageBox.Open (tips.caption, tips.content, MessageBox.Mode.Ok);
	}
	
	/// <summary>
	/// SDK退出界面没有的情况下调用退出游戏
	/// </summary>
	/// <param name="msg">Message.</param>
	public void OnExit (string msg)
	{
		// Like ExitGame, this quits at once and ignores msg.
		Application.Quit ();
	}
}
