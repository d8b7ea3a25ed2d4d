/*
 * Runs a carousel for choosing the current player character. playerLists holds every configured
 * player id, and curIndex points into it. Buttons, horizontal drags and indicator dots change
 * curIndex, write the id to GameData.globalData.curPlayerId, and call Reflesh, which loads the
 * model through MainManager and plays the transition. Reflesh ends by raising switchPlayerAction,
 * which this window also listens to in order to redraw the dots. A SwitchWin component replays the
 * arrow animations every two seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SwitchWindow : SingletonWindow<SwitchWindow>
{
	int curIndex = 0;
	GameObject BtnLeft = null;
	GameObject BtnRight = null;
	GameObject Grid = null;
	GameObject Tmphl = null;
	GameObject playerModel = null;
	GameObject levelupEffect = null;

	private Vector3 _dragStartPos;
	List<int> playerLists = new List<int>();
	/// <summary>
	/// Clicks are ignored while either flag is false. Reflesh clears LoadDone when it starts a
	/// model load.
	/// </summary>
	bool loadDone = true;
	bool loadDone2 = true;
	GameObject drag = null;
	/// <summary>
	/// Static, so it carries a result over to the next ChangePlayer call, which resets it to true
	/// after reading it.
	/// </summary>
	private static bool succeed = true;
	
	public SwitchWindow() : base(WindowDef.LayerType.Panel1){

	}

	public static bool Succeed
	{
		get
		{
			return succeed;
		}
		set
		{
			succeed = value;
		}
	}

	public bool LoadDone
	{
		get 
		{
			return loadDone;
		}
		set 
		{
			this.loadDone = value;
		}
	}

    public bool LoadDone2
    {
        get
        {
            return loadDone2;
        }
        set
        {
            this.loadDone2 = value;
        }
    }

	public override string Bundle {
		get {
			return "SwitchWindow";
		}
	}

	protected override void OnStart ()
	{
		base.OnStart ();
        // ChangePlayer runs only when neither result window's return flag is set, and before
        // playerLists is filled.
        if (!KupaoResultWindow.HasReturnToMainShop && !LevelResultWindow.HasReturnToMap)
        {
            ChangePlayer();
        }
		BtnLeft = Find("AnchorC/BTN-Left");
		BtnRight = Find("AnchorC/BTN-Right");
		Grid = Find ("AnchorC/grid");
		Tmphl = Find ("AnchorC/tmphl");
		drag = Find ("AnchorC/drag");

		Register (BtnLeft).onClick = OnClickLeft;
		Register (BtnRight).onClick = OnClickRight;
		Register (drag).onDragStart = OnDragStart;
		Register (drag).onDragEnd = OnDragEnd;

		List<ConfigPlayerData> playerConfigs = ConfigPlayerDataMgr.PlayerLists;
		for(int i = 0;i < playerConfigs.Count;i++)
		{
			playerLists.Add(playerConfigs[i].id);
		}

		RefleshCurIndex ();
		Tmphl.SetActive (false);
		for(int i = 0;i < playerLists.Count;i++)
		{
			GameObject go = Utils.Instantiate(Tmphl,Grid.transform);
			go.SetActive(false);
			// Dots are named by index so OnClick can parse them back. RefleshHulu assumes dot i is
			// Grid's child i.
			go.name = i.ToString();
			Register (go).onClick = OnClick;


			UISprite sprite = go.GetComponent<UISprite>();
		}
		Wnd.AddComponent<SwitchWin> ();
		GameAction.switchPlayerAction += SwitchPlayerCb;
		GameAction.playerChangeAction += PlayerChangeCb;
	}

	protected override void OnDestroy ()
	{
		base.OnDestroy();
		GameAction.switchPlayerAction -= SwitchPlayerCb;
		GameAction.playerChangeAction -= PlayerChangeCb;
	}

	public void OnDragClick(GameObject go)
	{
		SoundManager.PlayBtnClickSnd ();
		if (!SingletonWindow<CharacterWindow>.Instance.IsOpened) {
			SingletonWindow<CharacterWindow>.Instance.Open();
		}
	}

	void OnClick(GameObject go)
	{
		if(!LoadDone || !LoadDone2)return;
		SoundManager.PlayBtnClickSnd ();
		int index = int.Parse(go.name);
		if(index != curIndex)
		{
			curIndex = index;
			GameData.globalData.curPlayerId = playerLists[curIndex];
			Reflesh();
		}
	}

	void OnClickRight(GameObject go)
	{
		if(!LoadDone || !LoadDone2)return;
		SoundManager.PlayBtnClickSnd ();
		curIndex++;
		// With four players, curIndex 3 wraps to 4 % 4 = 0.
		curIndex %= playerLists.Count;
		GameData.globalData.curPlayerId = playerLists[curIndex];
		Reflesh (false);
	}
	
	void OnClickLeft(GameObject go)
	{
		if(!LoadDone || !LoadDone2)return;
		SoundManager.PlayBtnClickSnd ();
		curIndex--;
		if(curIndex < 0)
		{
			// With four players, 0 becomes -1 and then 3.
			curIndex += playerLists.Count;
		}
		curIndex %= playerLists.Count;
		GameData.globalData.curPlayerId = playerLists[curIndex];
		Reflesh ();
	}

	void OnDragStart(GameObject go)
	{
		_dragStartPos = Input.mousePosition;
	}
	void OnDragEnd(GameObject go)
	{
		float offset = Input.mousePosition.x - _dragStartPos.x;
		// Drags of 20 pixels or less along x do nothing. A leftward drag acts as the left button
		// and a rightward drag as the right; null is passed because the handlers ignore their
		// argument.
		if (Mathf.Abs (offset) > 20f) {
			if (offset < 0f) {
				OnClickLeft(null);
			} else {
				OnClickRight(null);
			}
		}
	}

	protected override void OnActive (bool active)
	{
		base.OnActive (active);
		if(active)
		{
			Reflesh (true);
			if (levelupEffect != null) {
				levelupEffect.SetActive(false);
			}
			// Stopping first leaves one button loop running. The coroutine is started by name, so
			// it must exist on SwitchWin.
			Wnd.GetComponent<SwitchWin>().StopAllCoroutines();
			Wnd.GetComponent<SwitchWin>().StartCoroutine("PlayButtonEffect");
		}
	}

	void ChangePlayer()
	{
		if (ConfigGiftDefaultDataMgr.player_change_flag == 1) {
			List<int> notOwnedPlayers = ConfigPlayerDataMgr.GetNotOwnPlayers();
			if(notOwnedPlayers.Count > 0)
			{
				if (Succeed) {
					if(GameData.GetDungeonStar(ConfigConstantDataMgr.GetInt("succeed_change_player_level")) > 0)
					{
						// Integer Random.Range excludes its upper bound, so ran is 0 to 99 and a
						// chance of 30 switches in about 30 of 100 calls. After a success, the
						// roll happens only if the configured level has at least one star.
						int ran = UnityEngine.Random.Range(0,100);
						if (ran < ConfigConstantDataMgr.GetInt("succeed_change_player_chance")) {
							GameData.globalData.curPlayerId = notOwnedPlayers[UnityEngine.Random.Range(0,notOwnedPlayers.Count)];
						}
					}
				} else {
					int ran = UnityEngine.Random.Range(0,100);
					if (ran < ConfigConstantDataMgr.GetInt("fail_change_player_chance")) {
						GameData.globalData.curPlayerId = notOwnedPlayers[UnityEngine.Random.Range(0,notOwnedPlayers.Count)];
					}
				}
			}

		}
		// A failed result thus affects only one call.
		Succeed = true;
	}

	
	/// <summary>
	/// The model loaded is always playerLists[curIndex], so curIndex must be set before calling.
	/// </summary>
	public void Reflesh(bool left = true)
	{
		LoadDone = false;
		Module<MainManager>.Instance.LoadPlayer (playerLists [curIndex], (GameObject go) => {
			// With no current model, as on first show or after Close, every player is hidden and
			// the new one plays its entry.
			if(playerModel == null)
			{
				Module<MainManager>.Instance.HideAllPlayer ();
				playerModel = go;
				playerModel.SetActive (true);
				playerModel.GetComponent<CityPlayer> ().PlayIn ();
			}else{
				// The outgoing model is handed its successor before playing out, then playerModel is
				// pointed at the new one.
				playerModel.GetComponent<CityPlayer> ().nextCityPlayer = go.GetComponent<CityPlayer>();
				if(left)
				{
					playerModel.GetComponent<CityPlayer> ().PlayOut ();
				}else{
					playerModel.GetComponent<CityPlayer> ().PlayOut2 ();
				}
				playerModel = go;
			}
			// Reached from both branches; SwitchPlayerCb then redraws the dots.
			GameAction.switchPlayerAction (playerLists [curIndex]);
		});		
	}

	public void RefleshHulu()
	{
		for(int i = 0;i < playerLists.Count;i++)
		{
			UISprite sprite = Grid.transform.GetChild(i).gameObject.GetComponent<UISprite>();
			sprite.gameObject.SetActive(true);
			if (curIndex == i) {
				sprite.spriteName = "bg-fy001";
			} else {
				sprite.spriteName = "bg-fy002";
			}
		}
	}

	void SwitchPlayerCb ( int playerId ){
		RefleshHulu ();
	}

	void PlayerChangeCb ( int playerId, int level ){
		RefleshHulu ();
	}

	public override void Close ()
	{
		base.Close ();
		playerModel = null;
		Module<MainManager>.Instance.HideAllPlayer ();
	}

    public void PlayButtonEffect()
    {
        this.BtnLeft.animation.Play();
        this.BtnRight.animation.Play();
    }

    public void ShowLevelupEffect()
    {
		if (playerModel == null) {
			return;
		}
		Module<MainManager>.Instance.LoadLevelupEffect ((GameObject go) => {
			go.transform.parent = playerModel.transform;
			go.transform.localPosition = Vector3.zero;
			go.SetActive (true);
		});
		// A cached effect is toggled off and on to restart it. The first call instead loads it
		// under the window and caches it. The model effect above is loaded on every call.
		if (levelupEffect != null) {
			levelupEffect.SetActive(false);
			levelupEffect.SetActive(true);
		} else {
            Singleton<AssetMgr>.Instance.LoadEffect("ui_huluwalvupui_effect001", (o) =>
			{
                GameObject go = Utils.Instantiate(o, null);
				go.SetActive(true);
				go.transform.parent = Wnd.transform;
				go.transform.localPosition = Vector3.zero;
				go.transform.localScale = Vector3.one;
				levelupEffect = go;
			},false);
		}
    }
	
	public void RefleshCurIndex()
	{
		for(int i = 0;i < playerLists.Count;i++)
		{
			// With no break, the last match wins. A missing id leaves curIndex unchanged.
			if(playerLists[i] == GameData.globalData.curPlayerId)
			{
				curIndex = i;
			}
		}
	}


    public void RealChangePlayer()
    {
        int curPlayerId = GameData.globalData.curPlayerId;
		SingletonWindow<SwitchWindow>.Instance.ChangePlayer ();
		// Only a changed id moves the carousel and reloads the model.
		if(curPlayerId != GameData.globalData.curPlayerId)
		{
			SingletonWindow<SwitchWindow>.Instance.RefleshCurIndex ();
			SingletonWindow<SwitchWindow>.Instance.Reflesh ();
		}
    }
}

public class SwitchWin : MonoBehaviour
{
    /// <summary>
    /// Loops until stopped, calling PlayButtonEffect every two seconds. OnActive restarts it.
    /// </summary>
    IEnumerator PlayButtonEffect()
    {
        while (true)
        {
            yield return new WaitForSeconds(2.0f);

            if (SingletonWindow<SwitchWindow>.Instance != null)
            {
                SingletonWindow<SwitchWindow>.Instance.PlayButtonEffect();
            }
        }
    }
}
