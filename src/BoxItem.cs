/*
 * Drives one reward chest on a result screen. It looks up the chest's closed and open child
 * objects, reward icon and labels under a panel, and hooks a click on the closed chest. A click
 * checks whether a KupaoResultWindow or LevelResultWindow singleton is open with ClickTime 0; if
 * so it stores this chest's index there and opens the chest when item 1's balance covers the
 * configured cost, and otherwise it starts a plugin purchase. Opening draws a reward, fills the
 * labels, updates GameData, reports through PluginRequest and records the reward on the open
 * window, while isOpen blocks a second open. The tween methods play position and rotation
 * animations, and the rotation's finish callback swaps the closed chest for the open one.
 */
using UnityEngine;

public class BoxItem
{
	
	/// <summary>
	/// Root object under which every child path in Init is resolved, and which carries the
	/// TweenPosition components used by StartAni and ResetAni.
	/// </summary>
	GameObject m_panel;

	GameObject m_box_close;//箱子未打开状态
	GameObject m_box_open;//箱子打开状态

	UISprite icon;
	UISprite iconBg;
	UILabel name;//奖励物品的名字
	UILabel lb_num;//奖励物品的数量

	ItemData m_data;
	/// <summary>
	/// Written into the open window's clickBoxIndex when this chest is clicked.
	/// </summary>
	int m_index;//箱子的索引

	GameObject _effectForOpenBox;//开宝箱特效
	GameObject _effectForShouZhi;// 手指特效

	GameObject _mBoxBg;//宝箱背景光圈

	/// <summary>
	/// Set by both OpenTreasureBox overloads before their work, so a later call on the same chest
	/// returns at once; ShowLastAllBox checks it but does not set it.
	/// </summary>
	private bool isOpen =false;

	public bool IsOpen {
		get {
			return isOpen;
		}
		set {
			isOpen = value;
		}
	}

	public BoxItem(GameObject panel,  ItemData data, int index)
	{
		m_panel = panel;
		m_data = data;
		m_index = index;

		// Init must run first, because ChangeState uses the objects Init finds. ChangeState(false)
		// hides the closed chest, shows the open one and turns off clicks.
		Init();
		ChangeState(false);
		isOpen = false;
	}

	/// <summary>
	/// 初始控件
	/// </summary>
	void Init()
	{
		m_box_close = Utils.Find(m_panel, "box_close");
		m_box_open = Utils.Find(m_panel, "box_open");

		// The icon, its background and the count label sit under box_open, so they are only seen
		// while the open chest is active.
		icon = Utils.Find<UISprite>(m_panel, "box_open/sp/icon");
		iconBg = Utils.Find<UISprite>(m_panel, "box_open/sp/icon/iconbg");
		name = Utils.Find<UILabel>(m_panel, "box_open/sp/lb_name");
		lb_num = Utils.Find<UILabel>(m_panel, "box_open/sp/icon/lb_num");

		_mBoxBg = Utils.Find(m_panel, "quan");
		
		// Clicks arrive through the collider on box_close, which ChangeClickState switches on and
		// off.
		UIEventListener.Get(m_box_close).onClick = OnClickBox;
	}

	/// <summary>
	/// 改变显示状态
	/// </summary>
	/// <param name="isShow">If set to <c>true</c> shows the closed box.</param>
	public void ChangeState(bool isShow)
	{
		// The two chest objects are always set to opposite states, so exactly one of them is shown
		// after this call.
		m_box_close.SetActive(isShow);
		m_box_open.SetActive(!isShow);

		// Every state change turns clicks off; a caller must call ChangeClickState(true)
		// afterwards to make the chest clickable.
		ChangeClickState(false);

		//设置宝箱中的物品
		ConfigItemData config = ConfigItemDataMgr.Get(m_data.id);
		// Fills the labels from m_data's config entry, so m_data.id needs an entry in
		// ConfigItemDataMgr.
		icon.spriteName = config.icon;
		name.text = string.Format("{0}", config.name);
		lb_num.text = string.Format("{0}", m_data.num);

	}

	public void ShowOpenBox(bool isShow)
	{
		m_box_open.SetActive (isShow);
	}

	/// <summary>
	/// 改变开箱状态
	/// </summary>
	/// <param name="isClick">If set to <c>true</c> is click.</param>
	public void ChangeClickState(bool isClick)
	{
		// Needs a BoxCollider on box_close.
		m_box_close.GetComponent<BoxCollider>().enabled = isClick;
	}

	/// <summary>
	/// 开始播放动画
	/// </summary>
	public void StartAni()
	{
		// Hides the reward icon and name while the panel tweens; ShowIcon and ShowLastAllBox turn
		// the icon back on after their rotation ends.
		icon.gameObject.SetActive(false);
		name.gameObject.SetActive(false);

		// Every TweenPosition on the panel is rewound and then played, so each run starts from the
		// tween's start position.
		TweenPosition[] posArr = m_panel.GetComponents<TweenPosition>();
		for (int i = 0; i < posArr.Length; i++)
		{
			posArr[i].ResetToBeginning();
			posArr[i].PlayForward();
		}
	}


	/// <summary>
	/// 初始化动画
	/// </summary>
	public void ResetAni()
	{
		// Only disables the tweens without rewinding them, so they stay where they stopped until
		// StartAni resets them.
		TweenPosition[] posArr = m_panel.GetComponents<TweenPosition>();
		foreach (var item in posArr)
		{
			item.enabled = false;
		}
	}

	public void ShowIcon()
	{
		//箱子开始震动并显示
		TweenRotation rot = m_box_close.GetComponent<TweenRotation>();
		// Rewinding first makes the shake replay from its start on each call.
		rot.ResetToBeginning();
		rot.PlayForward();
		// The swap from closed to open chest happens only when the shake tween ends, not when this
		// method returns.
		rot.SetOnFinished (()=>{
			
			this.icon.gameObject.SetActive (true);
			this.icon.color = Color.white;

			m_box_close.gameObject.SetActive(false);
			m_box_open.gameObject.SetActive(true);

			// Resets the open chest's rotation after the shake.
			m_box_open.transform.localRotation=Quaternion.identity;

		});
	}

	/// <summary>
	/// 点击宝箱事件
	/// </summary>
	/// <param name="go">Go.</param>
	void OnClickBox(GameObject go)
	{
		SoundManager.PlayAudio("kaibaoxiang");

		int boxCost=0;

		// The Kupao window is checked before the Level window. A paid draw is offered only on the
		// first click (ClickTime 0).
		if(SingletonWindow<KupaoResultWindow>.Instance!=null&&SingletonWindow<KupaoResultWindow>.Instance.IsOpened&&SingletonWindow<KupaoResultWindow>.Instance.ClickTime==0){
			
			// The cost key comes from ClickTime+1; with ClickTime 0 it reads "box_cost_1".
			boxCost = ConfigConstantDataMgr.GetInt(string.Format("box_cost_{0}",(SingletonWindow<KupaoResultWindow>.Instance.ClickTime+1)));
			
			//记录点击当前点击宝箱的索引
			SingletonWindow<KupaoResultWindow>.Instance.clickBoxIndex=m_index;
			
			// When item 1's balance is below the cost, nothing more happens apart from the stored
			// index and the sound.
			if(GameData.GetItemNum(1)>=boxCost){
				
				OpenTreasureBox();
			}
		}else if(SingletonWindow<LevelResultWindow>.Instance!=null&&SingletonWindow<LevelResultWindow>.Instance.IsOpened&&SingletonWindow<LevelResultWindow>.Instance.ClickTime==0){
			
			boxCost = ConfigConstantDataMgr.GetInt(string.Format("box_cost_{0}",(SingletonWindow<LevelResultWindow>.Instance.ClickTime+1)));
			
			//记录点击当前点击宝箱的索引
			SingletonWindow<LevelResultWindow>.Instance.clickBoxIndex=m_index;
			
			if(GameData.GetItemNum(1)>=boxCost){
				
				OpenTreasureBox();
			}
		}else{ //点击全部领取宝箱

			Logger.Debug("点击第2个箱子");
			
			// When neither result window takes the click, this chest starts a purchase through the
			// plugin and tags the response so the reply is handled as opening all chests.
			ConfigPurchaseData config = ConfigPurchaseDataMgr.Get(40060314);
			ConfigPurchaseDataMgr.CurPurchaseData = config;
			PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_TreasureBoxAll;
			PluginRequest.Instance.Purchase(config,string.Empty);

		}
	}


	/// <summary>
	/// 开启宝箱
	/// </summary>
	public void OpenTreasureBox() {
		
		// Guard against opening the same chest twice.
		if (isOpen) {
			return;
		}

		isOpen = true;

		int boxCost = 0;

		// The cost is read again here using the same ClickTime+1 key as OnClickBox, so it matches
		// the amount checked there.
		if(SingletonWindow<KupaoResultWindow>.Instance!=null&&SingletonWindow<KupaoResultWindow>.Instance.IsOpened){
			boxCost = ConfigConstantDataMgr.GetInt(string.Format("box_cost_{0}",(SingletonWindow<KupaoResultWindow>.Instance.ClickTime+1)));
		}else if(SingletonWindow<LevelResultWindow>.Instance!=null&&SingletonWindow<LevelResultWindow>.Instance.IsOpened){
			boxCost = ConfigConstantDataMgr.GetInt(string.Format("box_cost_{0}",(SingletonWindow<LevelResultWindow>.Instance.ClickTime+1)));
		}

		ConfigItemData configData = null;
		ItemData boxData = new ItemData ();

		// With ClickTime 0 the reward is drawn from ConfigTreasureboxDataMgr, and the drawn entry
		// is passed to RemoveData.
		if(SingletonWindow<KupaoResultWindow>.Instance!=null&&SingletonWindow<KupaoResultWindow>.Instance.IsOpened&&SingletonWindow<KupaoResultWindow>.Instance.ClickTime==0){

			ConfigTreasureboxData data=ConfigTreasureboxDataMgr.GetDataByIndex();

			Logger.Debug("boxData.id == "+data.item_id+" num = "+data.num);

			ConfigTreasureboxDataMgr.RemoveData(data);
			configData=ConfigItemDataMgr.Get(data.item_id);
			boxData.id=data.item_id;
			boxData.num=data.num;

			//记录下免费宝箱的奖励
			SingletonWindow<KupaoResultWindow>.Instance.AddFreeBoxReward(boxData.id,boxData.num);
			
		}else if(SingletonWindow<LevelResultWindow>.Instance!=null&&SingletonWindow<LevelResultWindow>.Instance.IsOpened&&SingletonWindow<LevelResultWindow>.Instance.ClickTime==0){
			
			ConfigTreasureboxData data=ConfigTreasureboxDataMgr.GetDataByIndex();
			
			Logger.Debug("boxData.id == "+data.item_id+" num = "+data.num);
			
			ConfigTreasureboxDataMgr.RemoveData(data);
			configData=ConfigItemDataMgr.Get(data.item_id);
			boxData.id=data.item_id;
			boxData.num=data.num;
			
			//记录下免费宝箱的奖励
			SingletonWindow<LevelResultWindow>.Instance.AddFreeBoxReward(boxData.id,boxData.num);
		}

		//设置宝箱中的物品
		icon.spriteName = configData.icon;
		name.text = string.Format("{0}", configData.name);
		lb_num.text = string.Format("{0}", boxData.num);
		
		//打开宝箱后扣除钻石数
		GameData.SetItemNum(1, GameData.GetItemNum(1) - boxCost);
		GameData.AddItem(boxData.id, boxData.num);
		GameData.AddSpeedDiamond(boxCost);
		
		// Reports the gain and the spend through the plugin, labelled as a chest reward and a
		// chest draw.
		PluginRequest.Instance.GetItem(boxData.id.ToString(), configData.name, boxData.num, "宝箱获得");
		PluginRequest.Instance.ConsumeItem("1", "钻石", boxCost, "抽取宝箱");
		
		// AddBoxReward is called only when the open window's ClickTime is not 0.
		if(SingletonWindow<LevelResultWindow>.Instance!=null&&SingletonWindow<LevelResultWindow>.Instance.IsOpened&&SingletonWindow<LevelResultWindow>.Instance.ClickTime!=0){
			SingletonWindow<LevelResultWindow>.Instance.AddBoxReward(boxData.id,boxData.num);
		}else if(SingletonWindow<KupaoResultWindow>.Instance!=null&&SingletonWindow<KupaoResultWindow>.Instance.IsOpened&&SingletonWindow<KupaoResultWindow>.Instance.ClickTime!=0){
			SingletonWindow<KupaoResultWindow>.Instance.AddBoxReward(boxData.id,boxData.num);
		}

		// Tells whichever result window is open that a chest was opened; here the Level window is
		// checked before the Kupao window.
		if(SingletonWindow<LevelResultWindow>.Instance!=null&&SingletonWindow<LevelResultWindow>.Instance.IsOpened){
			SingletonWindow<LevelResultWindow>.Instance.OnClickBox();
		}else if(SingletonWindow<KupaoResultWindow>.Instance!=null&&SingletonWindow<KupaoResultWindow>.Instance.IsOpened){
			SingletonWindow<KupaoResultWindow>.Instance.OnClickBox();
		}

	}


	/// <summary>
	/// 开启宝箱
	/// </summary>
	public void OpenTreasureBox(ItemData iData) {
		
		if (isOpen) {
			return;
		}
		
		isOpen = true;
		
		ConfigItemData configData=ConfigItemDataMgr.Get(iData.id);
		
		GameData.AddItem(iData.id, iData.num);
		PluginRequest.Instance.GetItem(iData.id.ToString(), configData.name, iData.num, "宝箱获得");
		
		// Sends the reward to the open window: AddBoxReward when ClickTime is not 0, and
		// AddFreeBoxReward when it is 0.
		if(SingletonWindow<LevelResultWindow>.Instance!=null&&SingletonWindow<LevelResultWindow>.Instance.IsOpened&&SingletonWindow<LevelResultWindow>.Instance.ClickTime!=0){
			SingletonWindow<LevelResultWindow>.Instance.AddBoxReward(iData.id,iData.num);
		}else if(SingletonWindow<LevelResultWindow>.Instance!=null&&SingletonWindow<LevelResultWindow>.Instance.IsOpened&&SingletonWindow<LevelResultWindow>.Instance.ClickTime==0){
			SingletonWindow<LevelResultWindow>.Instance.AddFreeBoxReward(iData.id,iData.num);
		}else if(SingletonWindow<KupaoResultWindow>.Instance!=null&&SingletonWindow<KupaoResultWindow>.Instance.IsOpened&&SingletonWindow<KupaoResultWindow>.Instance.ClickTime!=0){
			SingletonWindow<KupaoResultWindow>.Instance.AddBoxReward(iData.id,iData.num);
		}else if(SingletonWindow<KupaoResultWindow>.Instance!=null&&SingletonWindow<KupaoResultWindow>.Instance.IsOpened&&SingletonWindow<KupaoResultWindow>.Instance.ClickTime==0){
			SingletonWindow<KupaoResultWindow>.Instance.AddFreeBoxReward(iData.id,iData.num);
		}
	}
	
		
	//显示最后一个宝箱
	public void ShowLastAllBox(ItemData iData) {
		
		if (isOpen) {
			return;
		}

		ConfigItemData configData=ConfigItemDataMgr.Get(iData.id);

		//设置宝箱中的物品
		icon.spriteName = configData.icon;
		name.text = string.Format("{0}", configData.name);
		lb_num.text = string.Format("{0}", iData.num);

		TweenRotation rot = m_box_close.GetComponent<TweenRotation>();
		rot.ResetToBeginning();
		rot.PlayForward();
		rot.SetOnFinished (()=>{
			
			this.icon.gameObject.SetActive (true);
			this.icon.color = Color.white;
			
			m_box_close.gameObject.SetActive(false);
			m_box_open.gameObject.SetActive(true);
			
			m_box_open.transform.localRotation=Quaternion.identity;

			// After the reveal, turns on the open result window's buttons through
			// ChangeBtnState(true).
			if(SingletonWindow<KupaoResultWindow>.Instance!=null&&SingletonWindow<KupaoResultWindow>.Instance.IsOpened){
				
				SingletonWindow<KupaoResultWindow>.Instance.ChangeBtnState(true);
				
			}else if(SingletonWindow<LevelResultWindow>.Instance!=null&&SingletonWindow<LevelResultWindow>.Instance.IsOpened){
				
				SingletonWindow<LevelResultWindow>.Instance.ChangeBtnState(true);
				
			}
			
		});
}
}
