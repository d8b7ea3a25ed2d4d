/*
 * Runs one infinite-mode game for KupaoModeMgr. Enter builds the scene, publishes it through the
 * SceneHelper singleton, adds a camera and the player, applies the start buffs and starts play.
 * Update counts time only while playing and turns zero hp into the revive dialog. Exit tears
 * everything down and restores the time scale. Subclasses change the scene type, bless buff and
 * start-item set through the virtual properties. m_playing is the one flag that Pause, Play,
 * OnDead and DisableSceneObjects all switch.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 无尽模式（也是关卡模式的基类）：建立场景、镜头和主角，开局加上祝福和开局道具的 buff；
/// 游戏进行时累计时间，主角生命为 0 时暂停并打开 HUD 的复活对话框。
/// </summary>
public class KupaoModeInfinite : IKupaoMode
{
	protected float m_elapsedTime;
	protected bool m_playing;
	protected SceneController m_scene;
	int m_reviveCount;
	int m_activeRoleId;

	public virtual IKupaoMode.Types type { get { return IKupaoMode.Types.Infinite; } }
	public float elapsedTime { get { return m_elapsedTime; } }
	public bool playing { get { return m_playing; } }
	public int reviveCount { get { return m_reviveCount; } set { m_reviveCount = value; } }
	public int activeRoleId { get { return m_activeRoleId; } }

	/// <summary>
	/// 本模式的祝福 buff id（0 为没有）。
	/// </summary>
	protected virtual int blessBuffId { get { return GameData.globalData.bless_infinite; } }

	/// <summary>
	/// 开局道具：物品 id → 是否选用。
	/// </summary>
	protected virtual Dictionary<int, bool> startItems { get { return ItemShopDataMgr.InfiniteStartUsingItemDict; } }

	protected virtual SceneController.Types sceneType { get { return SceneController.Types.Normal; } }

	public virtual void Enter()
	{
		m_elapsedTime = 0f;
		// Seeded from globalData.everyGameCanReFullLife on every Enter; this class only stores the
		// value, and others read or change it through reviveCount.
		m_reviveCount = GameData.globalData.everyGameCanReFullLife;
		m_activeRoleId = GameData.globalData.curPlayerId;
		m_scene = SceneController.Create(sceneType);
		SetSceneHelper(m_scene);
		GameObject camera = new GameObject("KupaoCamera");
		camera.transform.parent = m_scene.transform;
		camera.AddComponent<CameraController>();
		// The player must exist before StartBuffs, which adds buffs through Player.Instance.
		Player.Create(m_activeRoleId, m_scene.transform);
		StartBuffs();
		Play();
	}

	public virtual void Exit()
	{
		m_playing = false;
		if (Player.Instance != null)
			Player.Instance.ClearBuffs();
		Buff.ClearBuffAudio();
		if (m_scene != null)
		{
			// 先停用，本帧余下的 Update 不再跑（KupaoData 随后释放）
			m_scene.gameObject.SetActive(false);
			Object.Destroy(m_scene.gameObject);
			// SceneHelper is cleared only while it still points at this scene, so a scene
			// published since then is left alone.
			if (Singleton<SceneHelper>.Instance.scene == m_scene)
				SetSceneHelper(null);
			m_scene = null;
		}
		// OnDead and Pause may have set the time scale to 0; without this reset the next state
		// would start frozen.
		Time.timeScale = 1f;
	}

	static void SetSceneHelper(SceneController scene)
	{
		SceneHelper helper = Singleton<SceneHelper>.Instance;
		helper.scene = scene;
		helper.type = scene != null ? scene.type : SceneController.Types.Normal;
		// A null scene publishes as Normal, so bossType is false.
		helper.bossType = helper.type == SceneController.Types.Boss;
	}

	public virtual void Update()
	{
		if (!m_playing)
			return;
		m_elapsedTime += Time.deltaTime;
		Player player = Player.Instance;
		// The isDead check makes OnDead run once per death; Pause has also cleared m_playing.
		if (player != null && !player.isDead && player.playerInfo.hp <= 0f)
			OnDead();
	}

	/// <summary>
	/// 祝福 buff，以及选用且持有的开局道具（消耗一个，加上物品表 buff_id 的 buff；祝福卡在商店里已经用掉）。
	/// </summary>
	void StartBuffs()
	{
		Player player = Player.Instance;
		if (blessBuffId != 0)
			player.AddBuff(blessBuffId);
		Dictionary<int, bool> items = startItems;
		if (items == null)
			return;
		foreach (KeyValuePair<int, bool> pair in items)
		{
			// Example: with {A: true, B: false} and 2 of item A held, A drops to 1 and its buff is
			// added, while B is skipped. An item with no config row or a buff_id of 0 is not
			// consumed.
			if (!pair.Value || GameData.GetItemNum(pair.Key) <= 0)
				continue;
			int buffId = StartItemBuffId(pair.Key);
			if (buffId == 0)
				continue;
			GameData.SetItemNum(pair.Key, GameData.GetItemNum(pair.Key) - 1);
			player.AddBuff(buffId);
		}
	}

	static int StartItemBuffId(int itemId)
	{
		ConfigItemData itemData = ConfigItemDataMgr.Get(itemId);
		return itemData != null ? itemData.buff_id : 0;
	}

	protected virtual void OnDead()
	{
		Player.Instance.isDead = true;
		// Play returns early while isDead is set, which is why ReviveContinuePlay calls
		// Player.Revive before Play.
		Pause(true, true);
		SingletonWindow<HUDWindow>.Instance.OpenReviveDialog();
	}

	/// <summary>
	/// 暂停（时间停止）。
	/// </summary>
	public void Pause(bool stopTime, bool stopScene)
	{
		m_playing = false;
		if (stopTime)
			Time.timeScale = 0f;
	}

	/// <summary>
	/// 继续；主角死亡（等待复活）时不继续。
	/// </summary>
	public void Play()
	{
		if (Player.Instance != null && Player.Instance.isDead)
			return;
		m_playing = true;
		Time.timeScale = 1f;
	}

	/// <summary>
	/// 复活：关闭复活对话框，生命回满继续跑。
	/// </summary>
	public void ReviveContinuePlay()
	{
		SingletonWindow<HUDWindow>.Instance.OpenReviveDialog(false);
		if (Player.Instance != null)
			Player.Instance.Revive();
		Play();
	}

	/// <summary>
	/// 结算前冻结并隐藏场景（主角、道具）。
	/// </summary>
	public static void DisableSceneObjects(bool disable)
	{
		// Does nothing when the mode manager returns no KupaoModeInfinite.
		KupaoModeInfinite mode = Module<KupaoModeMgr>.Instance.To<KupaoModeInfinite>();
		if (mode == null)
			return;
		if (disable)
			mode.m_playing = false;
		if (mode.m_scene != null)
			mode.m_scene.gameObject.SetActive(!disable);
	}
}
