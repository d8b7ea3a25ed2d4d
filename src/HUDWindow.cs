/*
 * The in-run heads-up display: a singleton window whose OnStart wraps child objects of its bundle
 * in small helper classes (health bar, quest stars, buff slots, skill button, combo text) and
 * dialogs (revive, pause, ready countdown, purchase, fade transition, friendship rescue, boss
 * health), then drives them all from OnUpdate each frame. No game state is copied in; each frame
 * reads it from Player.Instance, KupaoData, the KupaoModeMgr modes and GameData. Paid flows hand
 * off to PluginRequest.Purchase and resume through the public RewardForPurchase,
 * ReviveForPurchase, ReveiceForFriendShip and PurchaseForReviveFail methods. Most public entry
 * points return early until Done is set, because the wrappers only exist after OnStart. Daily task
 * completion is polled about once per clock second and announced one task at a time through a
 * queued sliding tip.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class HUDWindow : SingletonWindow<HUDWindow>
{
	/// <summary>
	/// Wraps the top-left health panel: each frame it fills the bar from the player's hp, prints
	/// the hp text, blinks the warning sprite when hp is low or a forced warning timer runs, and
	/// slides a loaded effect to the bar's filled edge.
	/// </summary>
	private class HpBar
	{
		/// <summary>
		/// Hp threshold for the low-health warning; the bar blinks below it while hp is above zero,
		/// and HUDWindow.OnUpdate compares hp against it for the hp tip label.
		/// </summary>
		public const float WarningVal = 30f;

		private GameObject m_panel;

		private UISprite m_sprBar;

		private UILabel m_labHp;

		private UISprite m_sprWarning;

		private GameObject m_effect;

		private UISprite m_icon;

		/// <summary>
		/// Seconds of forced warning blinking left; HUDWindow.warningTime sets it, and OnUpdate
		/// counts it down by frame time and clamps it at zero.
		/// </summary>
		private float m_warningTime;

		public float warningTime
		{
			get
			{
				return m_warningTime;
			}
			set
			{
				m_warningTime = value;
			}
		}

		/// <summary>
		/// Current alpha of the blinking warning sprite, read by HUDWindow so the hp tip label
		/// pulses in step with the bar.
		/// </summary>
		public float warningTransparent
		{
			get
			{
				return m_sprWarning.alpha;
			}
		}

		public UISprite hpIcon
		{
			get
			{
				return m_icon;
			}
		}

		public HpBar(GameObject go)
		{
			m_panel = go;
			m_sprBar = Utils.Find<UISprite>(m_panel, "spr_bar");
			m_labHp = Utils.Find<UILabel>(m_panel, "lab_hp");
			m_sprWarning = Utils.Find<UISprite>(m_panel, "spr_warning");
			m_icon = Utils.Find<UISprite>(m_panel, "Sprite");
			// The effect loads through a callback, so m_effect stays null until it arrives;
			// OnUpdate checks for null before moving it.
			Singleton<AssetMgr>.Instance.LoadEffect("ui_tilixiaoshi_effect01", (GameObject prefab) =>
			{
				m_effect = Utils.Instantiate(prefab, m_panel.transform);
			}, false);
		}

		public void OnUpdate()
		{
			// Nothing is drawn while no player exists, so the bar keeps its last values.
			if (Player.Instance == null)
			{
				return;
			}
			KupaoData.PlayerInfo info = Player.Instance.playerInfo;
			// Fill uses hp over hpMax only, while the label adds hpEx: hp 45, hpEx 10, hpMax 100
			// gives fill 0.45 and the text "55/100".
			float percent = info.hp / info.hpMax;
			m_sprBar.fillAmount = percent;
			m_labHp.text = string.Format("{0}/{1}", (int)(info.hp + info.hpEx), (int)info.hpMax);
			m_warningTime -= Time.deltaTime;
			m_warningTime = Mathf.Max(m_warningTime, 0f);
			// Blinks while the forced timer is positive, or while hp lies strictly between 0 and
			// WarningVal; at exactly 0 hp only the timer can make it blink.
			if (m_warningTime > 0f || (info.hp < WarningVal && info.hp > 0f))
			{
				// Alpha follows a sine of Time.time with one full period per second.
				m_sprWarning.alpha = Mathf.Sin(Time.time * Mathf.PI * 2f);
			}
			else
			{
				m_sprWarning.alpha = 0f;
			}
			if (m_effect != null && m_effect.activeSelf)
			{
				Vector3 pos = m_effect.transform.localPosition;
				UISpriteData spriteData = m_sprBar.GetAtlasSprite();
				// Offset of the filled edge inside the sprite's padded area: paddingLeft 4,
				// paddingRight 6, width 200, percent 0.5 gives 4 + 190 × 0.5 = 99, added to the
				// bar's local x below.
				float offset = spriteData.paddingLeft + (m_sprBar.width - spriteData.paddingLeft - spriteData.paddingRight) * percent;
				pos.x = m_sprBar.transform.localPosition.x + offset;
				m_effect.transform.localPosition = pos;
			}
		}
	}

	/// <summary>
	/// Quest star progress, built only in task mode; it creates one Quest per star from
	/// KupaoModeTask.StarsMax, bound to children named Quest1, Quest2 and so on. In other modes the
	/// list and labels stay empty and OnUpdate returns at once.
	/// </summary>
	private class QuestStatus
	{
		/// <summary>
		/// One star's progress bar and star icon, compared each frame against the task mode's
		/// current star index.
		/// </summary>
		private class Quest
		{
			private int m_star;

			private ConfigDungeonData m_cdd;

			private ConfigDungeonData.Condition m_cond;

			private GameObject m_panel;

			private UISprite m_sprBar;

			private UISprite m_sprStar;

			private GameObject m_effect;

			public GameObject panel
			{
				get
				{
					return m_panel;
				}
			}

			/// <summary>
			/// The star sprite starts gray, so the first OnUpdate that finds the objective met
			/// turns it white and fires the completion effect exactly once.
			/// </summary>
			public Quest(int star, GameObject panel)
			{
				m_star = star;
				m_cdd = Module<KupaoModeMgr>.Instance.To<KupaoModeTask>().dungeonData;
				m_cond = m_cdd.GetConditionByStar(star);
				m_panel = panel;
				m_sprBar = Utils.Find<UISprite>(m_panel, "spr_bar");
				m_sprStar = Utils.Find<UISprite>(m_panel, "spr_star");
				Singleton<AssetMgr>.Instance.LoadEffect("ui_wanchengmubiao_effect01", (GameObject prefab) =>
				{
					m_effect = Utils.Instantiate(prefab, m_panel.transform);
					m_effect.transform.localPosition = m_sprStar.transform.localPosition;
					Utils.PlayEffect(m_effect, false);
				}, false);
				m_sprStar.color = Color.gray;
			}

			public void OnUpdate()
			{
				KupaoModeTask mode = Module<KupaoModeMgr>.Instance.To<KupaoModeTask>();
				// Three cases against the current star index numStars: stars after it are empty,
				// stars before it are full, and the current star shows partial progress.
				if (m_star > mode.numStars)
				{
					m_sprBar.fillAmount = 0f;
				}
				else if (m_star < mode.numStars)
				{
					m_sprBar.fillAmount = 1f;
				}
				else
				{
					// Partial fill measures progress from the previous star's target: previous
					// target 10, completeValue 30 and objective count 20 give (20 − 10) / (30 −
					// 10) = 0.5. Star 0 keeps the previous target at 0.
					int prevTarget = 0;
					if (m_star >= 1)
					{
						prevTarget = m_cdd.GetTargetNum(m_star - 1);
					}
					m_sprBar.fillAmount = (float)(mode.GetObjectiveNum(m_star) - prevTarget) / (float)(m_cond.completeValue - prevTarget);
				}
				// The old color is kept so the effects below fire only on the gray-to-white
				// change, not on every frame the star stays complete.
				Color oldColor = m_sprStar.color;
				if (mode.CheckObjectiveStatus(m_star))
				{
					m_sprStar.color = Color.white;
				}
				else
				{
					m_sprStar.color = Color.gray;
				}
				if (m_sprStar.color != oldColor && m_sprStar.color == Color.white)
				{
					Utils.PlayEffect(m_effect, true);
					string effectName = string.Empty;
					// Only star indexes 0 and 1 have an extra one-shot effect; for others the name
					// stays empty and the load is skipped.
					if (m_star == 0)
					{
						effectName = "ui_yixingdacheng_effect001";
					}
					else if (m_star == 1)
					{
						effectName = "ui_erxingdacheng_effect001";
					}
					if (!string.IsNullOrEmpty(effectName))
					{
						Singleton<AssetMgr>.Instance.LoadEffect(effectName, (GameObject prefab) =>
						{
							// The pooled instance is allocated on the Effects layer and bound to
							// be freed after 1.5 seconds.
							Utils.BindAutoFreePools(Singleton<CachePools>.Instance.Alloc(prefab, LayerDefine.Instance.Effects), 1.5f, null);
						}, false);
					}
				}
			}
		}

		private GameObject m_panel;

		private UILabel m_labDesc;

		private UILabel m_labTips;

		private List<Quest> m_quests = new List<Quest>();

		public bool show
		{
			get
			{
				return m_panel.activeSelf;
			}
			set
			{
				m_panel.SetActive(value);
			}
		}

		public QuestStatus(GameObject go)
		{
			m_panel = go;
			if (Module<KupaoModeMgr>.Instance.taskMode)
			{
				for (int i = 0; i < KupaoModeTask.StarsMax; i++)
				{
					m_quests.Add(new Quest(i, Utils.Find(m_panel, "Quest" + (i + 1))));
				}
				m_labDesc = Utils.Find<UILabel>(m_panel, "lab_desc");
				m_labTips = Utils.Find<UILabel>(m_panel, "Tips/lab_tips");
				Utils.Find<UISprite>(m_panel, "goal/spr_star").spriteName = Module<KupaoModeMgr>.Instance.To<KupaoModeTask>().dungeonData.goalicon;
			}
		}

		/// <summary>
		/// Updates every Quest, then shows the description and objective count for the current star
		/// and moves the tips container under that star's panel; m_quests[numStars] needs numStars
		/// below the number of stars built.
		/// </summary>
		public void OnUpdate()
		{
			if (!Module<KupaoModeMgr>.Instance.taskMode)
			{
				return;
			}
			for (int i = 0; i < m_quests.Count; i++)
			{
				m_quests[i].OnUpdate();
			}
			KupaoModeTask mode = Module<KupaoModeMgr>.Instance.To<KupaoModeTask>();
			m_labDesc.text = mode.dungeonData.GetDesc2(mode.numStars);
			m_labTips.text = mode.GetObjectiveNum(mode.numStars).ToString();
			// Only x is copied from the star panel, so the tips keep their own height and depth.
			Vector3 pos = m_labTips.transform.parent.position;
			pos.x = m_quests[mode.numStars].panel.transform.position.x;
			m_labTips.transform.parent.position = pos;
		}
	}

	/// <summary>
	/// One buff slot showing the buff's icon and remaining seconds; assigning buff refreshes the
	/// slot and hides it when given null.
	/// </summary>
	private class Status
	{
		private GameObject m_panel;

		private UISprite m_sprIcon;

		private UILabel m_labTime;

		private Buff m_buff;

		public Buff buff
		{
			get
			{
				return m_buff;
			}
			set
			{
				m_buff = value;
				Refresh();
			}
		}

		public Status(GameObject go)
		{
			m_panel = go;
			m_sprIcon = Utils.Find<UISprite>(m_panel, "spr_icon");
			m_labTime = Utils.Find<UILabel>(m_panel, "lab_time");
		}

		public void OnUpdate()
		{
			if (m_buff == null)
			{
				return;
			}
			// The time label shows the buff's remaining whole seconds, refreshed every frame.
			m_labTime.text = Mathf.CeilToInt(m_buff.remainSeconds).ToString();
		}

		/// <summary>
		/// Called only from the buff setter; the panel is shown only while a buff is assigned.
		/// </summary>
		private void Refresh()
		{
			if (m_buff != null)
			{
				m_sprIcon.spriteName = m_buff.data.icon;
				m_labTime.text = Mathf.CeilToInt(m_buff.remainSeconds).ToString();
				m_panel.SetActive(true);
			}
			else
			{
				m_panel.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Base for HUD buttons: hooks an NGUI press listener on the panel that dispatches to the
	/// virtual OnPress, and runs the OnEnable hook after each change of the button's enabled state.
	/// </summary>
	public class BaseButton
	{
		protected GameObject m_panel;

		protected UIButton m_button;

		public bool enable
		{
			get
			{
				return m_button.isEnabled;
			}
			set
			{
				m_button.isEnabled = value;
				OnEnable(value);
			}
		}

		public bool show
		{
			get
			{
				return m_panel.activeSelf;
			}
			set
			{
				m_panel.SetActive(value);
			}
		}

		public BaseButton(GameObject go)
		{
			m_panel = go;
			m_button = m_panel.GetComponent<UIButton>();
			UIEventListener.Get(m_panel).onPress = OnPress;
		}

		protected virtual void OnPress(GameObject go, bool press)
		{
		}

		protected virtual void OnEnable(bool enable)
		{
		}
	}

	/// <summary>
	/// The skill button: icon fill shows energy, an overlay shows cooldown, a ready animation and
	/// looping effect play while the skill can be cast, and pressing it pays with full energy or a
	/// skill drug item before casting.
	/// </summary>
	public class SkillButton : BaseButton
	{
		private UISprite m_sprIcon;

		private UISprite m_sprIconBg;

		private UISprite m_sprEnergy;

		private UILabel m_labCd;

		private Skill m_skill;

		private GameObject m_effect;

		private UILabel m_labNum;

		private Animation m_ani;

		/// <summary>
		/// Latch so the ready animation starts once each time the skill becomes castable, and is
		/// reset once it no longer is.
		/// </summary>
		private bool m_playingAni;

		public Skill skill
		{
			get
			{
				return m_skill;
			}
			set
			{
				m_skill = value;
				Refresh();
			}
		}

		public SkillButton(GameObject go)
			: base(go)
		{
			m_panel = go;
			m_sprIcon = Utils.Find<UISprite>(m_panel, "spr_icon");
			m_sprIconBg = Utils.Find<UISprite>(m_panel, "spr_icon_bg");
			m_sprEnergy = Utils.Find<UISprite>(m_panel, "spr_energy");
			m_labCd = Utils.Find<UILabel>(m_panel, "lab_cd");
			m_labNum = Utils.Find<UILabel>(m_panel, "lab_num");
			m_ani = m_panel.GetComponent<Animation>();
			Singleton<AssetMgr>.Instance.LoadEffect("ui_yuanquan_effect002", (GameObject prefab) =>
			{
				m_effect = Utils.Instantiate(prefab, m_panel.transform);
				Utils.PlayEffect(m_effect, false);
			}, false);
		}

		/// <summary>
		/// Icon fill is the player's energy percent; the overlay fill is the cooldown ratio, for
		/// example 3 remaining seconds of a 10 second cooldown gives 0.3.
		/// </summary>
		public void OnUpdate()
		{
			if (m_skill == null || Player.Instance == null)
			{
				return;
			}
			float energy = Player.Instance.playerInfo.energyPercent;
			m_sprIcon.fillAmount = energy;
			float cooldown = m_skill.cdSeconds / m_skill.data.cooldown;
			m_sprEnergy.fillAmount = cooldown;
			// The effect is switched on 0.15 seconds after the animation starts, and the delayed
			// call checks CanPlayAni again so it stays off if the state changed meanwhile.
			if (CanPlayAni())
			{
				if (!m_playingAni)
				{
					m_ani.Play();
					Scheduler.RegisterEvent(0.15f, () =>
					{
						Utils.PlayEffect(m_effect, CanPlayAni());
					});
					m_playingAni = true;
				}
			}
			else if (m_playingAni)
			{
				if (m_effect != null && m_effect.activeSelf)
				{
					Utils.PlayEffect(m_effect, false);
				}
				m_playingAni = false;
			}
		}

		/// <summary>
		/// Castable for display means a skill is assigned, its effect has loaded, it is not cooling
		/// down and the player's energy is full.
		/// </summary>
		private bool CanPlayAni()
		{
			return m_skill != null && m_effect != null && !m_skill.isCD && Player.Instance.playerInfo.energyFull;
		}

		/// <summary>
		/// Acts only on press-down; the click sound plays even when the cast is refused. It refuses
		/// while the skill is casting or cooling down, or while the player is dead, jumping or
		/// rolling.
		/// </summary>
		protected override void OnPress(GameObject go, bool press)
		{
			if (!press)
			{
				return;
			}
			SoundManager.PlayBtnClickSnd();
			if (m_skill == null || m_skill.isCasting || m_skill.isCD)
			{
				return;
			}
			if (Player.Instance.isDead || Player.Instance.isJump || Player.Instance.isRoll)
			{
				return;
			}
			// Without full energy the cost is a skill drug item; if ItemDef.Use reports failure,
			// the purchase dialog opens for item 21005 and no cast happens.
			if (!Player.Instance.playerInfo.energyFull)
			{
				if (!ItemDef.Use(ItemDef.Types.SceneProp, ItemDef.SubTypes.SkillDrug, true, true))
				{
					SingletonWindow<HUDWindow>.Instance.m_purchaseDlg.itemId = 21005;
					SingletonWindow<HUDWindow>.Instance.m_purchaseDlg.Open();
					return;
				}
				ConfigItemData itemData = ConfigItemDataMgr.Get(ItemDef.ItemIdSkillDrug);
				PluginRequest.Instance.ConsumeItem("21005", itemData.name, 1, "游戏中使用");
			}
			else
			{
				// With full energy the cast costs 100 energy and no item is used.
				Player.Instance.playerInfo.AddEnergy(-100f);
			}
			m_skill.Cast();
			SoundManager.PlayAudio("jineng");
			// RefreshSkills re-assigns the skill, which also refreshes the drug count label after
			// an item was used.
			SingletonWindow<HUDWindow>.Instance.RefreshSkills();
			Scheduler.RegisterEvent(0.5f, () =>
			{
				// The voice clip name takes the last digit of the player id: id 10003 gives
				// "wa3_1".
				SoundManager.PlayVoice("wa" + (Player.Instance.playerInfo.id % 10).ToString() + "_1");
			});
		}

		protected override void OnEnable(bool enable)
		{
			base.OnEnable(enable);
		}

		/// <summary>
		/// Simulates a press and a release, so guide code casts through the same checks as a
		/// player's tap.
		/// </summary>
		public void OnClick()
		{
			OnPress(null, true);
			OnPress(null, false);
		}

		/// <summary>
		/// Reads m_skill.data, so it needs a non-null skill; the count label shows how many skill
		/// drug items are held.
		/// </summary>
		private void Refresh()
		{
			m_sprIcon.spriteName = m_skill.data.icon;
			m_sprIconBg.spriteName = m_skill.data.icon;
			m_labNum.text = string.Format("{0}", GameData.GetItemNum(ItemDef.ItemIdSkillDrug));
		}

		public Vector3 GetPosition()
		{
			return m_panel.transform.position;
		}
	}

	/// <summary>
	/// Dialog shown on death: a 4.9 second real-time countdown during which the player may revive
	/// for free, with diamonds or by purchase; tapping the background skips a second, and when it
	/// runs out the exit button appears.
	/// </summary>
	public class ReviveDialog : DialogBase
	{
		/// <summary>
		/// Countdown length in real seconds; the progress slider divides by 5, so it starts just
		/// below full.
		/// </summary>
		private const float TimeMax = 4.9f;

		private UILabel m_labTime;

		private UISprite m_sprTime;

		private UILabel m_labContent;

		private GameObject m_btnFreeRevive;

		private GameObject m_btnDiamondRevive;

		private GameObject m_btnTehuiRevive;

		private GameObject m_btnExit;

		private UILabel m_tehui_label;

		private UILabel m_fuhuo_price;

		private GameObject libaogugu_effect;

		private GameObject goumai_shouzhi_effect;

		/// <summary>
		/// Real time the countdown started from; zero stops OnUpdate. Purchase flows zero it while
		/// a store or message is in front and later rebuild it from diff_Time so the countdown
		/// resumes where it stopped.
		/// </summary>
		private float m_lastTime;

		/// <summary>
		/// Seconds skipped by background taps, added to elapsed time.
		/// </summary>
		private float m_advanceTime;

		/// <summary>
		/// Fractional seconds remaining, used for the progress slider.
		/// </summary>
		private float m_tick;

		/// <summary>
		/// Whole seconds remaining shown on the label; each change plays the tick sound.
		/// </summary>
		private int m_tick_2;

		private int m_diamondReviveCount;

		/// <summary>
		/// Real seconds that had elapsed when the countdown was suspended for a purchase.
		/// </summary>
		private float diff_Time;

		private UISlider m_progress;

		public ReviveDialog(GameObject go)
			: base(go)
		{
			Register("BackgroundMask").onClick = OnClickMask;
			Register("btn_free").onClick = OnClickFree;
			Register("btn_revive").onClick = OnClickRevive;
			Register("btn_tehui").onClick = OnClickTehui;
			Register("btn_exit").onClick = OnClickExit;
			m_labTime = this.Find<UILabel>("lab_time");
			m_sprTime = this.Find<UISprite>("spr_time");
			m_labContent = this.Find<UILabel>("lab_content");
			m_btnFreeRevive = Find("btn_free");
			m_btnDiamondRevive = Find("btn_revive");
			m_btnTehuiRevive = Find("btn_tehui");
			m_btnExit = Find("btn_exit");
			m_progress = this.Find<UISlider>("ProgressBar");
			m_tehui_label = this.Find<UILabel>("btn_tehui/fuhuo");
			m_fuhuo_price = this.Find<UILabel>("btn_tehui/revive_diamond/lb_price");
			libaogugu_effect = Find("btn_tehui/ui_libaogugu_effect01");
			goumai_shouzhi_effect = Find("btn_tehui/ui_goumaishouzhi_effect01");
		}

		/// <summary>
		/// Resets the countdown from real time, so it keeps running even when the game's time scale
		/// is zero, and configures the content before base.Open shows the dialog.
		/// </summary>
		public override void Open()
		{
			m_tick = TimeMax;
			m_tick_2 = Mathf.FloorToInt(TimeMax);
			m_advanceTime = 0f;
			m_labTime.text = m_tick.ToString();
			m_lastTime = Time.realtimeSinceStartup;
			m_btnExit.SetActive(false);
			// The gift pattern setting chooses the offer button's text, its effects, the exit
			// button's side and the price label; values other than 0, 1 and 2 leave these as they
			// were.
			if (ConfigGiftDefaultDataMgr.pattern == 0)
			{
				// The price is integer-divided by 100 for display, so both 600 and 650 show as 6.
				m_tehui_label.text = string.Format("{0}元 购买", ConfigPurchaseDataMgr.Get(40060401).price / 100);
				libaogugu_effect.SetActive(false);
				goumai_shouzhi_effect.SetActive(false);
				m_btnExit.transform.localPosition = new Vector3(272f, 249f, 0f);
				m_fuhuo_price.alpha = 1f;
				m_fuhuo_price.gameObject.SetActive(false);
			}
			else if (ConfigGiftDefaultDataMgr.pattern == 1)
			{
				m_tehui_label.text = "确定";
				libaogugu_effect.SetActive(true);
				goumai_shouzhi_effect.SetActive(true);
				m_fuhuo_price.alpha = 1f;
				m_btnExit.transform.localPosition = new Vector3(272f, 249f, 0f);
				m_fuhuo_price.gameObject.SetActive(true);
			}
			else if (ConfigGiftDefaultDataMgr.pattern == 2)
			{
				m_tehui_label.text = "领取";
				libaogugu_effect.SetActive(true);
				goumai_shouzhi_effect.SetActive(true);
				m_fuhuo_price.alpha = 0.7058824f;
				m_btnExit.transform.localPosition = new Vector3(-272f, 249f, 0f);
				m_fuhuo_price.gameObject.SetActive(true);
			}
			if (m_progress != null)
			{
				// Slider value is remaining over 5: at open 4.9 / 5 = 0.98.
				m_progress.value = m_tick * 1f / 5f;
			}
			m_progress.gameObject.SetActive(true);
			if (Module<KupaoModeMgr>.Instance.taskMode)
			{
				KupaoModeTask taskMode = Module<KupaoModeMgr>.Instance.To<KupaoModeTask>();
				m_labContent.text = taskMode.dungeonData.GetReviveDesc(taskMode.numStars, taskMode.GetObjectiveNum(taskMode.numStars));
			}
			else
			{
				// A positive gap is the points still missing to beat the best score; zero or
				// negative shows how far it has been exceeded, using the negated gap.
				int scoreGap = GameData.resultData.LastKuapoHighScore - Singleton<KupaoData>.Instance.GetTotalScore(true);
				if (scoreGap > 0)
				{
					m_labContent.text = string.Format("差{0}分可超越历史最佳", scoreGap);
				}
				else
				{
					m_labContent.text = string.Format("已超越历史最佳{0}分", -scoreGap);
				}
			}
			// With revives left in infinite mode only the free button shows; otherwise only the
			// offer button. The diamond button is hidden in both cases.
			if (Module<KupaoModeMgr>.Instance.To<KupaoModeInfinite>().reviveCount > 0)
			{
				m_btnFreeRevive.SetActive(true);
				m_btnDiamondRevive.SetActive(false);
				m_btnTehuiRevive.SetActive(false);
			}
			else
			{
				m_btnFreeRevive.SetActive(false);
				m_btnDiamondRevive.SetActive(false);
				m_btnTehuiRevive.SetActive(true);
			}
			base.Open();
		}

		/// <summary>
		/// Elapsed is real time since start plus skipped seconds, capped at TimeMax: 2.3 real
		/// seconds and one tap give 3.3, so remain is 1.6, the label shows 1 and the sprite fill is
		/// 1.6 / 4.9 ≈ 0.33.
		/// </summary>
		public void OnUpdate()
		{
			if (m_lastTime > 0f)
			{
				float elapsed = Time.realtimeSinceStartup - m_lastTime + m_advanceTime;
				elapsed = Mathf.Min(elapsed, TimeMax);
				if (elapsed < TimeMax)
				{
					float remain = TimeMax - elapsed;
					int remainSeconds = Mathf.FloorToInt(remain);
					if (m_tick != remain)
					{
						m_tick = remain;
					}
					// Open stores floor(4.9) = 4, so the first tick sound plays when the remaining
					// time drops below 4.
					if (m_tick_2 != remainSeconds)
					{
						m_tick_2 = remainSeconds;
						OnTickSound();
					}
					m_labTime.text = m_tick_2.ToString();
					m_sprTime.fillAmount = remain / TimeMax;
					if (m_progress != null)
					{
						m_progress.value = m_tick * 1f / 5f;
					}
				}
				else
				{
					m_labTime.text = "0";
					m_sprTime.fillAmount = 0f;
					m_btnExit.SetActive(true);
					if (m_progress != null)
					{
						m_progress.gameObject.SetActive(false);
					}
				}
			}
		}

		/// <summary>
		/// Returns true when no purchase time is stored for this device, or when today's date from
		/// Clock is later than the stored purchase's date; ReviveForPurchase writes this key after
		/// the offer purchase.
		/// </summary>
		public bool IsShowPurchaseTimestamp()
		{
			string key = string.Format("purchase_timestamp_{0}", SystemInfo.deviceUniqueIdentifier);
			if (PlayerPrefs.HasKey(key))
			{
				Logger.Debug("key == " + key);
				int purchaseSeconds = PlayerPrefs.GetInt(key);
				DateTime purchaseTime = Singleton<Clock>.Instance.GetTime(purchaseSeconds);
				int nowSeconds = Utils.UnixNowTicksInSecond();
				DateTime now = Singleton<Clock>.Instance.GetTime(nowSeconds);
				return now.Date > purchaseTime.Date;
			}
			return true;
		}

		/// <summary>
		/// Each background tap moves the countdown one second closer to zero.
		/// </summary>
		private void OnClickMask(GameObject go)
		{
			m_advanceTime++;
		}

		/// <summary>
		/// Spends one of infinite mode's free revives and continues the run; does nothing with none
		/// left.
		/// </summary>
		private void OnClickFree(GameObject go)
		{
			KupaoModeInfinite infiniteMode = Module<KupaoModeMgr>.Instance.To<KupaoModeInfinite>();
			if (infiniteMode.reviveCount <= 0)
			{
				return;
			}
			infiniteMode.reviveCount -= 1;
			infiniteMode.ReviveContinuePlay();
		}

		/// <summary>
		/// Diamond revive: with enough diamonds it stops the countdown, revives and spends the
		/// cost. Otherwise it suspends the countdown, looks for a bound purchase covering the
		/// shortfall and either offers it or sends the player to the diamond shop; the last
		/// MessageBox callback restores the countdown.
		/// </summary>
		private void OnClickRevive(GameObject go)
		{
			int cost = GetDiamondReviveCost();
			if (cost <= GameData.diamond)
			{
				m_lastTime = 0f;
				Module<KupaoModeMgr>.Instance.To<KupaoModeInfinite>().ReviveContinuePlay();
				GameData.diamond -= cost;
				GameData.AddSpeedDiamond(cost);
				PluginRequest.Instance.ConsumeItem("1", "钻石", cost, "游戏中复活");
				return;
			}
			diff_Time = Time.realtimeSinceStartup - m_lastTime;
			m_lastTime = 0f;
			// The bound purchase is looked up by currency 1 and the shortfall: cost 40 with 15
			// diamonds held asks for 25.
			int purchaseId = ConfigPurchaseBindInfoDataMgr.GetPurchaseId(1, cost - GameData.diamond);
			ConfigPurchaseData data = ConfigPurchaseDataMgr.Get(purchaseId);
			if (ConfigConstantDataMgr.IsInPurchaseBindTime((int)Singleton<Clock>.Instance.seconds) && purchaseId != 0 && data != null)
			{
				ConfigTipsData tips = ConfigTipsDataMgr.Get(10024);
				if (ConfigGiftDefaultDataMgr.sdk_logic == 0)
				{
					// sdk_logic 0 replaces literal backslash-n sequences in the tip text with line
					// breaks; sdk_logic 1 passes the text unchanged, and sdk_logic 2 buys without
					// a prompt.
					MessageBox.Open(tips.caption, string.Format(tips.content, data.name, data.name, data.GetFirstItemNum()).Replace("\\n", "\n"), string.Format("￥ {0}元", data.price / 100), null, MessageBox.Mode.Ok, (Array arr) =>
					{
						ConfigPurchaseDataMgr.CurPurchaseData = data;
						PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_Revive;
						PluginRequest.Instance.Purchase(data, string.Empty);
					}, null, () =>
					{
						m_lastTime = Time.realtimeSinceStartup - diff_Time;
					}, 0);
				}
				else if (ConfigGiftDefaultDataMgr.sdk_logic == 1)
				{
					MessageBox.Open(tips.caption, string.Format(tips.content, data.name, data.name, data.GetFirstItemNum()), string.Format("￥ {0}元", data.price / 100), null, MessageBox.Mode.Ok, (Array arr) =>
					{
						ConfigPurchaseDataMgr.CurPurchaseData = data;
						PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_Revive;
						PluginRequest.Instance.Purchase(data, string.Empty);
					}, null, () =>
					{
						m_lastTime = Time.realtimeSinceStartup - diff_Time;
					}, 0);
				}
				else if (ConfigGiftDefaultDataMgr.sdk_logic == 2)
				{
					ConfigPurchaseDataMgr.CurPurchaseData = data;
					PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_Revive;
					PluginRequest.Instance.Purchase(data, string.Empty);
				}
			}
			else
			{
				ConfigTipsData tips = ConfigTipsDataMgr.Get(10013);
				MessageBox.Open(tips.caption, tips.content.Replace("\\n", "\n"), ConfigMultilingualDataMgr.Get(52).value, null, MessageBox.Mode.Ok, (Array args) =>
				{
					// Closing the shop through its callback also restores the countdown from the
					// saved elapsed time.
					SingletonWindow<ShopWindow>.Instance.OpenByType(ConfigPurchaseDataMgr.PurchaseType.Diamond, () =>
					{
						m_lastTime = Time.realtimeSinceStartup - diff_Time;
					}, false);
				}, null, () =>
				{
					m_lastTime = Time.realtimeSinceStartup - diff_Time;
				}, 0);
			}
		}

		/// <summary>
		/// Suspends the countdown and buys the fixed offer with the revive action;
		/// PurchaseForReviveFail later rebuilds the countdown from diff_Time through
		/// RefreshReviveCountTime.
		/// </summary>
		private void OnClickTehui(GameObject go)
		{
			diff_Time = Time.realtimeSinceStartup - m_lastTime;
			m_lastTime = 0f;
			ConfigPurchaseData data = ConfigPurchaseDataMgr.Get(40060401);
			ConfigPurchaseDataMgr.CurPurchaseData = data;
			PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_Revive;
			PluginRequest.Instance.Purchase(data, string.Empty);
		}

		/// <summary>
		/// Ends the run: closes this dialog and the HUD, restores normal time scale and opens the
		/// result window that matches the current mode.
		/// </summary>
		private void OnClickExit(GameObject go)
		{
			Close();
			SingletonWindow<HUDWindow>.Instance.Close();
			KupaoModeInfinite.DisableSceneObjects(true);
			Time.timeScale = 1f;
			if (Module<KupaoModeMgr>.Instance.infiniteMode)
			{
				SingletonWindow<KupaoResultWindow>.Instance.Open();
			}
			else if (Module<KupaoModeMgr>.Instance.taskMode)
			{
				SingletonWindow<LevelResultWindow>.Instance.Open();
			}
		}

		/// <summary>
		/// Twenty diamonds per counted revive, capped at 100: a count of 3 costs 60 and a count of
		/// 6 costs 100.
		/// </summary>
		public int GetDiamondReviveCost()
		{
			int cost = 20 * m_diamondReviveCount;
			cost = Mathf.Min(cost, 100);
			return cost;
		}

		/// <summary>
		/// The tick sound plays only while the dialog is open.
		/// </summary>
		private void OnTickSound()
		{
			if (opened)
			{
				SoundManager.PlayAudio("jishi");
			}
		}

		/// <summary>
		/// Rebuilds the start time so elapsed resumes at diff_Time: suspended after 2 seconds,
		/// m_lastTime becomes now − 2.
		/// </summary>
		public void RefreshReviveCountTime()
		{
			m_lastTime = Time.realtimeSinceStartup - diff_Time;
		}
	}

	/// <summary>
	/// Pause menu listing up to three daily tasks with progress; opening it silences audio, and
	/// resuming goes through the ready countdown.
	/// </summary>
	public class PauseDialog : DialogBase
	{
		public PauseDialog(GameObject go)
			: base(go)
		{
			Register("btn_resume").onClick = OnClickResume;
			Register("btn_quit").onClick = OnClickQuit;
		}

		/// <summary>
		/// Slots without a task are hidden, and the empty message is shown only when there are no
		/// tasks at all.
		/// </summary>
		private void Init()
		{
			this.Find<UILabel>("Title").text = ConfigMultilingualDataMgr.Get(14).value;
			GameObject item1 = Find("QuestInfos/GiftItem1");
			GameObject item2 = Find("QuestInfos/GiftItem2");
			GameObject item3 = Find("QuestInfos/GiftItem3");
			RefleshItem(item1, GameData.GetTaskNum() <= 0 ? null : GameData.GetTask(0));
			RefleshItem(item2, GameData.GetTaskNum() <= 1 ? null : GameData.GetTask(1));
			RefleshItem(item3, GameData.GetTaskNum() <= 2 ? null : GameData.GetTask(2));
			Find("Bg/None").SetActive(GameData.GetTaskNum() <= 0);
			Find("Bg/None").GetComponent<UILabel>().text = ConfigTipsDataMgr.Get(10002).content;
		}

		/// <summary>
		/// The progress label is capped at max while the done flag shows once progress reaches it:
		/// progress 7 with max 5 shows "5/5" and the flag.
		/// </summary>
		private void RefleshItem(GameObject giftItem, TaskItemData taskItemData)
		{
			giftItem.SetActive(taskItemData != null);
			if (taskItemData == null)
			{
				return;
			}
			int progress = taskItemData.GetTemporaryNum();
			giftItem.transform.Find("desc").GetComponent<UILabel>().text = ConfigDailyQuestDataMgr.Get(taskItemData.id).desc;
			giftItem.transform.Find("Slider/Sprite").GetComponent<UISlider>().value = progress * 1f / taskItemData.max;
			giftItem.transform.Find("Slider/num").GetComponent<UILabel>().text = string.Format("{0}/{1}", progress <= taskItemData.max ? progress : taskItemData.max, taskItemData.max);
			giftItem.transform.Find("flag").gameObject.SetActive(progress >= taskItemData.max);
		}

		/// <summary>
		/// Audio is silenced from here until ReadyDialog.Close or the quit confirmation sets the
		/// listener volume back to 1.
		/// </summary>
		public override void Open()
		{
			base.Open();
			Init();
			AudioListener.volume = 0f;
			PluginRequest.KupaoPauseState = true;
		}

		/// <summary>
		/// The game is not resumed here; the ready countdown opens and its Close resumes play.
		/// </summary>
		private void OnClickResume(GameObject go)
		{
			SoundManager.PlayBtnClickSnd();
			SingletonWindow<HUDWindow>.Instance.m_readyDlg.Open();
			Close();
			PluginRequest.KupaoPauseState = false;
		}

		/// <summary>
		/// Asks for confirmation: the first MessageBox callback behaves like resume, the last one
		/// quits to the main state after clearing the mode's bless value, restoring volume and time
		/// scale, and setting the result windows' return flags.
		/// </summary>
		private void OnClickQuit(GameObject go)
		{
			SoundManager.PlayBtnClickSnd();
			ConfigTipsData tips = ConfigTipsDataMgr.Get(10030);
			MessageBox.Open(tips.caption, tips.content.Replace("\\n", "\n"), ConfigMultilingualDataMgr.Get(21).value, ConfigMultilingualDataMgr.Get(81).value, MessageBox.Mode.OkCancel, (Array args) =>
			{
				SingletonWindow<HUDWindow>.Instance.m_readyDlg.Open();
				Close();
				PluginRequest.KupaoPauseState = false;
			}, null, () =>
			{
				Close();
				PluginRequest.KupaoPauseState = false;
				if (Module<KupaoModeMgr>.Instance.infiniteMode)
				{
					GameData.globalData.bless_infinite = 0;
					PluginRequest.Instance.OnEvent("无尽模式退出");
				}
				else if (Module<KupaoModeMgr>.Instance.taskMode)
				{
					GameData.globalData.bless_task = 0;
					PluginRequest.Instance.CancelLevel(Module<KupaoModeMgr>.Instance.To<KupaoModeTask>().dungeonData.id.ToString());
				}
				AudioListener.volume = 1f;
				Time.timeScale = 1f;
				LevelResultWindow.ReturnToMap = false;
				LevelResultWindow.HasReturnToMap = false;
				LevelResultWindow.HasReturnToMain = true;
				KupaoResultWindow.ReturnToMain = false;
				KupaoResultWindow.HasReturnToMainShop = false;
				KupaoResultWindow.HasReturnToMain = true;
				Singleton<GameStateMgr>.Instance.ChangeState("GameState_Main");
				GuideWindow.CheckPauseQuit();
			}, 0);
		}
	}

	/// <summary>
	/// Short "3, 2, 1" countdown before play resumes, timed in real seconds sped up by 1.5, so it
	/// lasts 2 real seconds; closing it resumes infinite mode.
	/// </summary>
	public class ReadyDialog : DialogBase
	{
		private const float TimeMax = 3f;

		private UILabel m_labTime;

		private float m_lastTime;

		public ReadyDialog(GameObject go)
			: base(go)
		{
			m_labTime = this.Find<UILabel>("lab_num");
		}

		public override void Open()
		{
			m_labTime.text = Mathf.CeilToInt(TimeMax).ToString();
			m_lastTime = Time.realtimeSinceStartup;
			base.Open();
		}

		/// <summary>
		/// Every Close resumes play, including the automatic one at timeout; zeroing m_lastTime
		/// stops OnUpdate.
		/// </summary>
		public override void Close()
		{
			Module<KupaoModeMgr>.Instance.To<KupaoModeInfinite>().Play();
			m_lastTime = 0f;
			base.Close();
			AudioListener.volume = 1f;
		}

		public void OnUpdate()
		{
			if (m_lastTime > 0f)
			{
				// After 1 real second elapsed is 1.5 and the label shows ceil(1.5) = 2; elapsed
				// reaches 3 at 2 real seconds and closes the dialog.
				float elapsed = (Time.realtimeSinceStartup - m_lastTime) * 1.5f;
				elapsed = Mathf.Min(elapsed, TimeMax);
				if (elapsed < TimeMax)
				{
					m_labTime.text = Mathf.CeilToInt(TimeMax - elapsed).ToString();
				}
				else
				{
					Close();
				}
			}
		}
	}

	/// <summary>
	/// Buys an in-game shop item with diamonds; the run pauses while it is open and resumes when it
	/// closes. Only item 21005 has a purchase path.
	/// </summary>
	public class PurchaseDialog : DialogBase
	{
		private int m_itemId;

		private bool m_sync = true;

		private float m_advanceTime;

		public int itemId
		{
			get
			{
				return m_itemId;
			}
			set
			{
				m_itemId = value;
				Refresh();
			}
		}

		public PurchaseDialog(GameObject go)
			: base(go)
		{
			Register("btn_close").onClick = OnClickClose;
			Register("btn_purchase").onClick = OnClickPurchase;
		}

		private void OnClickClose(GameObject go)
		{
			Close();
		}

		/// <summary>
		/// The cost is the shop price divided by 100 in diamonds. When short, it offers a bound
		/// purchase for the shortfall or opens the diamond shop; otherwise it spends the diamonds,
		/// adds the item, closes and clicks the skill button so the cast goes ahead.
		/// </summary>
		private void OnClickPurchase(GameObject go)
		{
			SoundManager.PlayBtnClickSnd();
			if (m_itemId == 21005)
			{
				int diamonds = GameData.GetItemNum(1);
				ConfigTipsData tips = null;
				ConfigPurchaseData shopData = ConfigPurchaseDataMgr.GetInGameShopItemData(m_itemId);
				if (diamonds < shopData.price / 100)
				{
					int purchaseId = ConfigPurchaseBindInfoDataMgr.GetPurchaseId(1, shopData.price / 100 - diamonds);
					ConfigPurchaseData data = ConfigPurchaseDataMgr.Get(purchaseId);
					if (ConfigConstantDataMgr.IsInPurchaseBindTime((int)Singleton<Clock>.Instance.seconds) && purchaseId != 0 && data != null)
					{
						tips = ConfigTipsDataMgr.Get(10024);
						// Here sdk_logic 0 and 1 share one prompt that always replaces the
						// backslash-n sequences.
						if (ConfigGiftDefaultDataMgr.sdk_logic == 0 || ConfigGiftDefaultDataMgr.sdk_logic == 1)
						{
							MessageBox.Open(tips.caption, string.Format(tips.content, data.name, data.name, data.GetFirstItemNum()).Replace("\\n", "\n"), string.Format("￥ {0}元", data.price / 100), null, MessageBox.Mode.Ok, (Array arr) =>
							{
								ConfigPurchaseDataMgr.CurPurchaseData = data;
								PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_BuySkill;
								PluginRequest.Instance.Purchase(data, string.Empty);
							}, null, null, 0);
						}
						else if (ConfigGiftDefaultDataMgr.sdk_logic == 2)
						{
							ConfigPurchaseDataMgr.CurPurchaseData = data;
							PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_BuySkill;
							PluginRequest.Instance.Purchase(data, string.Empty);
						}
						return;
					}
					tips = ConfigTipsDataMgr.Get(10013);
					MessageBox.Open(tips.caption, tips.content.Replace("\\n", "\n"), ConfigMultilingualDataMgr.Get(52).value, null, MessageBox.Mode.Ok, (Array args) =>
					{
						// Switches tabs when the shop is already open, opens it on the diamond tab
						// otherwise, and does nothing when no shop instance exists.
						if (SingletonWindow<ShopWindow>.Instance != null && SingletonWindow<ShopWindow>.Instance.IsOpened)
						{
							SingletonWindow<ShopWindow>.Instance.SwitchToType(ConfigPurchaseDataMgr.PurchaseType.Diamond);
						}
						else if (SingletonWindow<ShopWindow>.Instance != null)
						{
							SingletonWindow<ShopWindow>.Instance.OpenByType(ConfigPurchaseDataMgr.PurchaseType.Diamond, null, false);
						}
					}, null, null, 0);
					return;
				}
				TipsWindow.Open("购买成功", 0f, 0f);
				ConfigItemData itemData = ConfigItemDataMgr.Get(m_itemId);
				PluginRequest.Instance.BuyItem(m_itemId.ToString(), itemData.name, 5, shopData.price / 100, "钻石", "游戏中");
				PluginRequest.Instance.ConsumeItem("1", "钻石", shopData.price / 100, "购买技能丹");
				GameData.SetItemNum(1, GameData.GetItemNum(1) - shopData.price / 100);
				GameData.AddSpeedDiamond(shopData.price / 100);
				// The item and amount granted come from the shop entry's first item, not from
				// m_itemId.
				GameData.AddItem(shopData.GetFirstItemId(), shopData.GetFirstItemNum());
				SingletonWindow<HUDWindow>.Instance.RefreshSkills();
				Close();
				// Close has already resumed play, and the simulated click then uses the new item
				// if energy is not full.
				SingletonWindow<HUDWindow>.Instance.GuideClickSkill();
			}
		}

		public override void Open()
		{
			m_sync = true;
			// Pauses the run before the dialog shows; Close resumes it whether or not anything was
			// bought.
			Module<KupaoModeMgr>.Instance.To<KupaoModeInfinite>().Pause(true, true);
			base.Open();
		}

		public override void Close()
		{
			base.Close();
			Module<KupaoModeMgr>.Instance.To<KupaoModeInfinite>().Play();
		}

		/// <summary>
		/// Runs from the itemId setter, so setting itemId before Open fills icon, name, count,
		/// description and cost and hides the tips.
		/// </summary>
		protected override void Refresh()
		{
			ConfigPurchaseData shopData = ConfigPurchaseDataMgr.GetInGameShopItemData(m_itemId);
			ConfigItemData itemData = ConfigItemDataMgr.Get(m_itemId);
			UISprite sprItem = this.Find<UISprite>("spr_item");
			sprItem.spriteName = itemData.icon;
			UILabel labName = this.Find<UILabel>("lab_name");
			labName.text = itemData.name;
			UILabel labCount = this.Find<UILabel>("lab_count");
			labCount.text = string.Format("{0}", shopData.GetFirstItemNum());
			UILabel labDesc = this.Find<UILabel>("lab_desc");
			labDesc.text = shopData.desc;
			UILabel labCost = this.Find<UILabel>("btn_purchase/lab_cost");
			Find("Tips").SetActive(false);
			labCost.text = string.Format("{0}", shopData.price / 100);
		}

		/// <summary>
		/// Both tweens restart from their beginnings before the tips object is shown, so each call
		/// replays the whole animation.
		/// </summary>
		public void ShowTips()
		{
			GameObject tips = Find("Tips");
			TweenAlpha tweenAlpha = tips.GetComponent<TweenAlpha>();
			tweenAlpha.ResetToBeginning();
			tweenAlpha.PlayForward();
			TweenPosition tweenPosition = tips.GetComponent<TweenPosition>();
			tweenPosition.ResetToBeginning();
			tweenPosition.PlayForward();
			tips.SetActive(true);
		}
	}

	/// <summary>
	/// Full-screen fade run by coroutines on the HUD: it fades in, calls the stored handler at full
	/// opacity, then finishes; handler exceptions are logged so the fade still completes and
	/// closes.
	/// </summary>
	private class Transition : DialogBase
	{
		/// <summary>
		/// The fade starts and ends at this alpha floor rather than at zero.
		/// </summary>
		private const float AlphaValMin = 0.01f;

		private UISprite m_sprTransition;

		private Utils.VoidHandle m_handle;

		public Utils.VoidHandle handle
		{
			set
			{
				m_handle = value;
			}
		}

		public Transition(GameObject go)
			: base(go)
		{
			m_sprTransition = this.Find<UISprite>("spr_transition");
		}

		public override void Open()
		{
			base.Open();
			SingletonWindow<HUDWindow>.Instance.StartCoroutine(Job());
		}

		public void Open2()
		{
			base.Open();
			SingletonWindow<HUDWindow>.Instance.StartCoroutine(Job2());
		}

		/// <summary>
		/// Fades in at 1 alpha per second (about 0.99 seconds from the floor), runs the handler,
		/// fades out at 2 per second (about half a second), then closes.
		/// </summary>
		private IEnumerator Job()
		{
			m_sprTransition.alpha = AlphaValMin;
			while (m_sprTransition.alpha < 1f)
			{
				m_sprTransition.alpha += Time.deltaTime;
				m_sprTransition.alpha = Mathf.Min(m_sprTransition.alpha, 1f);
				yield return null;
			}
			try
			{
				if (m_handle != null)
				{
					m_handle();
				}
			}
			catch (Exception e)
			{
				Logger.Error("Transition exception {0}", e.Message);
			}
			while (m_sprTransition.alpha > AlphaValMin)
			{
				m_sprTransition.alpha -= Time.deltaTime * 2f;
				m_sprTransition.alpha = Mathf.Max(m_sprTransition.alpha, AlphaValMin);
				yield return null;
			}
			Close();
		}

		/// <summary>
		/// Fades in twice as slowly (about 2 seconds), runs the handler, then drops straight to the
		/// floor and closes with no fade-out; the finally block does this even when the handler
		/// throws.
		/// </summary>
		private IEnumerator Job2()
		{
			m_sprTransition.alpha = AlphaValMin;
			while (m_sprTransition.alpha < 1f)
			{
				m_sprTransition.alpha += Time.deltaTime * 0.5f;
				m_sprTransition.alpha = Mathf.Min(m_sprTransition.alpha, 1f);
				yield return null;
			}
			try
			{
				if (m_handle != null)
				{
					m_handle();
				}
			}
			catch (Exception e)
			{
				Logger.Error("Transition exception {0}", e.Message);
			}
			finally
			{
				m_sprTransition.alpha = AlphaValMin;
				Close();
			}
		}
	}

	/// <summary>
	/// Offers to unlock the character PlayerId during a run, with in-game currency or a real-money
	/// purchase, or to try it through HUDWindow.action; closing it resumes play.
	/// </summary>
	public class FriendShipDialog : DialogBase
	{
		private int playerId;

		private int itemId;

		/// <summary>
		/// True when the player already owns a character from gift pack 40060310; this is only
		/// checked for ids 10002 to 10005, and it switches pricing from save_cost to cost. Exposed
		/// as hasPay.
		/// </summary>
		private bool result;

		public int PlayerId
		{
			get
			{
				return playerId;
			}
			set
			{
				playerId = value;
			}
		}

		public int ItemId
		{
			get
			{
				return itemId;
			}
			set
			{
				itemId = value;
			}
		}

		public bool hasPay
		{
			get
			{
				return result;
			}
		}

		public FriendShipDialog(GameObject go)
			: base(go)
		{
			Register("btn_save").onClick = OnClickSave;
			Register("btn_close").onClick = OnClickQuit;
			Register("btn_try").onClick = OnClickQuit;
		}

		private void Init()
		{
			ConfigConstantData constant = ConfigConstantDataMgr.Get("save_info");
			if (constant != null)
			{
				this.Find<UILabel>("sp/Label").text = constant.value;
			}
			// The first skill configured for this character's job supplies the icon and name.
			ConfigSkillData skillData = ConfigSkillDataMgr.GetByJob(PlayerId)[0];
			this.Find<UISprite>("skill/skillicon").spriteName = skillData.icon;
			this.Find<UILabel>("skill/lb_name").text = skillData.name;
			constant = ConfigConstantDataMgr.Get("save_skill_info");
			if (constant != null)
			{
				(this.Find<UILabel>("skill/lb_tips") as TextPicture_UILabel).srcText = string.Format(constant.value, ConfigItemDataMgr.Get(ItemId).gold_add, ConfigItemDataMgr.Get(ItemId).hp_add);
			}
			ConfigPlayerData playerData = ConfigPlayerDataMgr.Get(PlayerId);
			result = false;
			if (PlayerId >= 10002 && PlayerId <= 10005)
			{
				ConfigPurchaseData pack = ConfigPurchaseDataMgr.Get(40060310);
				for (int i = 0; i < pack.GetGiftItems().Count; i++)
				{
					ConfigPurchaseData.GiftData gift = pack.GetGiftItems()[i];
					if (ConfigPlayerDataMgr.IsPlayer(gift.base_id) && GameData.GetPlayerLevel(gift.base_id) > 0)
					{
						result = true;
						break;
					}
				}
			}
			UISprite priceIcon = this.Find<UISprite>("sp_price");
			UILabel priceLabel = this.Find<UILabel>("sp_price/lb_price");
			// Three pricing cases: hasPay uses cost as [currency item, amount]; save_cost[0] == 1
			// uses save_cost[1] as currency and save_cost[2] as amount; anything else treats
			// save_cost[1] as a purchase id with a real-money price, hides the icon and moves the
			// label left.
			if (result)
			{
				priceIcon.spriteName = ConfigItemDataMgr.Get(playerData.cost[0]).icon;
				priceLabel.text = string.Format("{0}", playerData.cost[1]);
				priceIcon.gameObject.SetActive(true);
				priceIcon.enabled = true;
				priceLabel.transform.localPosition = new Vector3(24f, 0f, 0f);
			}
			else if (playerData.save_cost[0] == 1)
			{
				priceIcon.spriteName = ConfigItemDataMgr.Get(playerData.save_cost[1]).icon;
				priceLabel.text = string.Format("{0}", playerData.save_cost[2]);
				priceIcon.gameObject.SetActive(true);
				priceIcon.enabled = true;
				priceLabel.transform.localPosition = new Vector3(24f, 0f, 0f);
			}
			else
			{
				ConfigPurchaseData purchaseData = ConfigPurchaseDataMgr.Get(playerData.save_cost[1]);
				ConfigMultilingualData currency = ConfigMultilingualDataMgr.Get(19);
				priceIcon.enabled = false;
				priceLabel.text = string.Format("价格：{0}{1}", purchaseData.price / 100, currency.value);
				priceLabel.transform.localPosition = new Vector3(-30f, 0f, 0f);
			}
			Utils.SetUITexture(this.Find<UITexture>("PlayerIcon"), playerData.save_icon, false);
			PluginRequest.Instance.OnEvent("友情_" + playerData.name + "弹出");
		}

		/// <summary>
		/// Init runs after base.Open; a pending newbie guide that is not already running starts on
		/// this window's bundle.
		/// </summary>
		public override void Open()
		{
			base.Open();
			Init();
			if (GuideWindow.HasNewbieGuide && !GuideWindow.isActive)
			{
				GuideWindow.DoGuiGuide(SingletonWindow<HUDWindow>.Instance.Bundle);
			}
		}

		public override void Close()
		{
			base.Close();
			Logger.Debug("Close");
			Module<KupaoModeMgr>.Instance.To<KupaoModeInfinite>().Play();
		}

		/// <summary>
		/// Picks currency and price with the same three cases as Init; the real-money case starts a
		/// purchase and completes in ReveiceForFriendShip. When short, it offers a bound purchase
		/// for the shortfall or opens the matching shop.
		/// </summary>
		private void OnClickSave(GameObject go)
		{
			SoundManager.PlayBtnClickSnd();
			ConfigPlayerData playerData = ConfigPlayerDataMgr.Get(PlayerId);
			int currencyId;
			int price;
			if (!result)
			{
				if (playerData.save_cost[0] != 1)
				{
					ConfigPurchaseData purchaseData = ConfigPurchaseDataMgr.Get(playerData.save_cost[1]);
					ConfigPurchaseDataMgr.CurPurchaseData = purchaseData;
					PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_BuyFriendShip;
					PluginRequest.Instance.Purchase(purchaseData, string.Empty);
					return;
				}
				currencyId = playerData.save_cost[1];
				price = playerData.save_cost[2];
			}
			else
			{
				currencyId = playerData.cost[0];
				price = playerData.cost[1];
			}
			// Enough currency is already held: the price is deducted from that currency here, as
			// ReveiceForFriendShip does after a paid purchase, and the character is granted.
			int owned = GameData.GetItemNum(currencyId);
			if (owned >= price)
			{
				if (currencyId == 1)
				{
					GameData.diamond -= price;
					GameData.AddSpeedDiamond(price);
					PluginRequest.Instance.ConsumeItem("1", "钻石", price, "友情解救");
				}
				else
				{
					GameData.gold -= price;
					GameData.AddSpeedGold(price);
					PluginRequest.Instance.ConsumeItem("2", "金币", price, "友情解救");
				}
				BuySuc();
				return;
			}
			bool isDiamond = currencyId == 1;
			// Tip 10024 is used for diamonds and 10025 for other currencies, and the shop tab
			// follows the same choice.
			ConfigTipsData tips = ConfigTipsDataMgr.Get(isDiamond ? 10024 : 10025);
			int purchaseId = ConfigPurchaseBindInfoDataMgr.GetPurchaseId(currencyId, price - owned);
			if (isDiamond)
			{
				Logger.Debug("num == " + (price - owned) + " purchaseid == " + purchaseId);
			}
			ConfigPurchaseData data = ConfigPurchaseDataMgr.Get(purchaseId);
			if (ConfigConstantDataMgr.IsInPurchaseBindTime((int)Singleton<Clock>.Instance.seconds) && purchaseId != 0 && data != null)
			{
				ConfigMultilingualData currency = ConfigMultilingualDataMgr.Get(19);
				if (ConfigGiftDefaultDataMgr.sdk_logic == 0 || ConfigGiftDefaultDataMgr.sdk_logic == 1)
				{
					MessageBox.Open(tips.caption, string.Format(tips.content, data.name, data.name, data.GetFirstItemNum()).Replace("\\n", "\n"), string.Format("￥ {0}{1}", data.price / 100, currency.value), null, MessageBox.Mode.Ok, (Array arr) =>
					{
						ConfigPurchaseDataMgr.CurPurchaseData = data;
						PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_BuyFriendShip;
						PluginRequest.Instance.Purchase(data, string.Empty);
					}, null, null, 0);
				}
				else if (ConfigGiftDefaultDataMgr.sdk_logic == 2)
				{
					ConfigPurchaseDataMgr.CurPurchaseData = data;
					PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_BuyFriendShip;
					PluginRequest.Instance.Purchase(data, string.Empty);
				}
			}
			else
			{
				ConfigPurchaseDataMgr.PurchaseType shopType = isDiamond ? ConfigPurchaseDataMgr.PurchaseType.Diamond : ConfigPurchaseDataMgr.PurchaseType.Gold;
				MessageBox.Open(tips.caption, tips.content.Replace("\\n", "\n"), ConfigMultilingualDataMgr.Get(52).value, null, MessageBox.Mode.Ok, (Array args) =>
				{
					if (SingletonWindow<ShopWindow>.Instance != null && SingletonWindow<ShopWindow>.Instance.IsOpened)
					{
						SingletonWindow<ShopWindow>.Instance.SwitchToType(shopType);
					}
					else if (SingletonWindow<ShopWindow>.Instance != null)
					{
						SingletonWindow<ShopWindow>.Instance.OpenByType(shopType, null, false);
					}
				}, null, null, 0);
			}
		}

		/// <summary>
		/// The close and try buttons both land here; the stored action runs first when set, and
		/// Close then resumes play.
		/// </summary>
		public void OnClickQuit(GameObject go)
		{
			SoundManager.PlayBtnClickSnd();
			if (SingletonWindow<HUDWindow>.Instance.action != null)
			{
				SingletonWindow<HUDWindow>.Instance.action();
				ConfigPlayerData playerData = ConfigPlayerDataMgr.Get(PlayerId);
				PluginRequest.Instance.OnEvent("友情_" + playerData.name + "试用");
			}
			Close();
		}

		/// <summary>
		/// Grants the character at level 1 if not owned. For real-money saves with a quota it
		/// updates the purchase record: same day increments the count, another day restarts it at 1
		/// with the current time, and no record creates one.
		/// </summary>
		public void BuySuc()
		{
			if (GameData.GetPlayerLevel(PlayerId) <= 0)
			{
				GameData.SetPlayerLevel(PlayerId, 1);
			}
			ConfigPlayerData playerData = ConfigPlayerDataMgr.Get(PlayerId);
			PluginRequest.Instance.OnEvent("角色购买", "购买" + playerData.name + "成功");
			if (!result && playerData.save_cost[0] == 2)
			{
				ConfigPurchaseData purchaseData = ConfigPurchaseDataMgr.Get(playerData.save_cost[1]);
				if (purchaseData.quota != 0)
				{
					PurchaseData record = GameData.GetPurchaseDataById(purchaseData.id);
					if (record != null)
					{
						if (GameMgr.DiffDay(record.buy_timestamp) == 0)
						{
							record.buy_num = record.buy_num + 1;
							GameData.SetPurchaseData(record.purchase_id, record.buy_num);
						}
						else
						{
							GameData.SetPurchaseData(record.purchase_id, (int)Singleton<Clock>.Instance.seconds, 1);
						}
					}
					else
					{
						GameData.SetPurchaseData(purchaseData.id, (int)Singleton<Clock>.Instance.seconds, 1);
					}
				}
			}
			Close();
		}
	}

	/// <summary>
	/// Boss health shown in HitsMax segments: each drop in the boss's hp percent starts a 1-second
	/// drain of one segment, a front bar sliding smoothly and a background bar following in whole
	/// steps.
	/// </summary>
	private class BossBloodDialog : DialogBase
	{
		private UISlider progress_blood_bg;

		private UISlider progress_blood;

		private UISprite spr_time;

		private UILabel lb_blood_percent;

		private float m_lastTime;

		private float m_advanceTime;

		private float TimeMax = 1f;

		private float m_tick;

		private int m_tick_2;

		private float cur_blood;

		/// <summary>
		/// Lowest boss hp percent seen so far; a value below it counts as a new hit.
		/// </summary>
		private float m_init_bloodpresent = 1f;

		/// <summary>
		/// Segment count; cur_blood holds the segments left and starts here in Init.
		/// </summary>
		private float max_blood = BossController.HitsMax;

		public BossBloodDialog(GameObject go)
			: base(go)
		{
			progress_blood_bg = this.Find<UISlider>("progress_blood_bg");
			progress_blood = this.Find<UISlider>("progress_blood");
			spr_time = this.Find<UISprite>("progress_blood/spr_time");
			lb_blood_percent = this.Find<UILabel>("progress_blood_bg/Progress");
		}

		public override void Open()
		{
			base.Open();
			Init();
		}

		private void Init()
		{
			m_tick = TimeMax;
			m_tick_2 = Mathf.FloorToInt(TimeMax);
			m_init_bloodpresent = 1f;
			cur_blood = max_blood;
			m_advanceTime = 0f;
			progress_blood.gameObject.SetActive(false);
			if (progress_blood_bg != null)
			{
				progress_blood_bg.value = 1f;
			}
			lb_blood_percent.text = "100%";
		}

		/// <summary>
		/// Runs only in boss scenes; any drop in bossHpPercent below the lowest seen starts a new
		/// drain through Hit.
		/// </summary>
		public void OnUpdate()
		{
			if (!Singleton<SceneHelper>.Instance.bossType)
			{
				return;
			}
			float hpPercent = BossController.Instance.bossHpPercent;
			if (m_init_bloodpresent > hpPercent)
			{
				m_init_bloodpresent = hpPercent;
				Hit();
			}
			if (m_lastTime > 0f)
			{
				float elapsed = Time.realtimeSinceStartup - m_lastTime + m_advanceTime;
				elapsed = Mathf.Min(elapsed, TimeMax);
				if (elapsed < TimeMax)
				{
					float remain = TimeMax - elapsed;
					int remainSeconds = Mathf.FloorToInt(remain);
					if (m_tick != remain)
					{
						m_tick = remain;
						if (progress_blood != null)
						{
							// The front bar slides from cur/max to (cur − 1)/max: with max 5, cur
							// 5 and tick 0.4 it shows 4.4 / 5 = 0.88.
							progress_blood.value = (cur_blood - 1f + m_tick) / max_blood;
						}
					}
					// Hit sets the whole-second value to 1 and the remaining time is below 1 on
					// the first frame, so the background drops to (cur − 1)/max once and then
					// stays.
					if (m_tick_2 != remainSeconds)
					{
						m_tick_2 = remainSeconds;
						if (progress_blood_bg != null)
						{
							progress_blood_bg.value = (cur_blood - 1f + m_tick_2) / max_blood;
						}
					}
				}
				else
				{
					// When the drain ends the timer stops and a segment is removed; 4 of 5 left
					// shows "80%", and at 0 both bars empty.
					m_lastTime = 0f;
					cur_blood--;
					if (cur_blood == 0f)
					{
						if (progress_blood_bg != null)
						{
							progress_blood_bg.value = 0f;
						}
						if (progress_blood != null)
						{
							progress_blood.value = 0f;
						}
					}
					lb_blood_percent.text = string.Format("{0}%", (int)(cur_blood * 100f / max_blood));
				}
			}
		}

		/// <summary>
		/// Restarts the one-second drain from now and shows the front bar.
		/// </summary>
		public void Hit()
		{
			m_lastTime = Time.realtimeSinceStartup;
			m_tick_2 = Mathf.FloorToInt(TimeMax);
			if (progress_blood != null)
			{
				progress_blood.gameObject.SetActive(true);
			}
		}

		public override void Close()
		{
			base.Close();
		}
	}

	/// <summary>
	/// Combo counter near the bottom-left: shows the combo number, and after a short delay spawns
	/// floating score text and hides itself.
	/// </summary>
	private class ComboText
	{
		private GameObject m_panel;

		private UILabel m_labCombo;

		private UILabel m_labNum;

		public Vector3 position
		{
			get
			{
				return m_labCombo.transform.position;
			}
		}

		public ComboText(GameObject panel)
		{
			m_panel = panel;
			m_panel.SetActive(false);
			m_labCombo = Utils.Find<UILabel>(m_panel, "lab_combo");
			m_labNum = Utils.Find<UILabel>(m_panel, "lab_num");
		}

		public void OnUpdate()
		{
		}

		/// <summary>
		/// The score comes from Item.GetComboScore. The scale-to-1 tween from scale one only waits
		/// 0.2 seconds and the move to the current position waits 0.1 more; DOKill(false) drops the
		/// previous chain without completing it, so fast combos spawn score text only for the last
		/// one.
		/// </summary>
		public void ShowCombo(int combo)
		{
			int score = Item.GetComboScore(combo);
			if (!m_panel.activeSelf)
			{
				m_panel.SetActive(true);
				m_labCombo.transform.DOKill(false);
				m_labCombo.transform.localScale = Vector3.one;
				m_labCombo.transform.DOScale(1f, 0.2f);
			}
			m_labNum.text = string.Format("{0}", combo);
			m_labNum.transform.DOKill(false);
			m_labNum.transform.localScale = Vector3.one;
			m_labNum.transform.DOScale(1f, 0.2f).OnComplete(() =>
			{
				Vector3 pos = m_labNum.transform.position;
				m_labNum.transform.DOMove(pos, 0.1f, false).OnComplete(() =>
				{
					// The score text appears 0.2 units above the number label's world position.
					Utils.CreateHUDTextNGUI(new Vector3(pos.x, pos.y + 0.2f, pos.z), score, Color.white, 0f);
					m_panel.SetActive(false);
				});
			});
		}
	}

	private HpBar m_hpBar;

	private QuestStatus m_questStatus;

	private List<Status> m_statuses;

	private List<SkillButton> m_skillButtons;

	private ReviveDialog m_reviveDlg;

	private PauseDialog m_pauseDlg;

	private ReadyDialog m_readyDlg;

	private PurchaseDialog m_purchaseDlg;

	private Transition m_transition;

	private BossBloodDialog m_bossBloodDlg;

	private UILabel m_labScore;

	private UILabel m_labGold;

	private UISprite m_sprGold;

	private UILabel m_labRatio;

	private UILabel m_labRatio2;

	private UILabel m_labTreasure;

	private UISprite m_iconTreasure;

	private UILabel m_labSpeed;

	private UILabel m_labInfo;

	private UITable m_buffStatus;

	private ComboText m_comboText;

	private float m_speedRefreshTicks;

	private GameObject m_taskTip;

	private GameObject m_QTEArrow;

	private GameObject m_QTEOk;

	private GameObject m_QTEError;

	/// <summary>
	/// True while the task tip is sliding, so queued tasks wait until TaskTipTweenEnd.
	/// </summary>
	private bool isTaskTipMoving;

	private FriendShipDialog m_friendDlg;

	private UILabel m_first_level_tip;

	private UISprite m_goal_icon;

	private GameObject m_level_tip;

	private GameObject m_skill_tip;

	private bool isTryOut;

	private int playerId;

	/// <summary>
	/// Try-out callback stored by OpenFriendShipDialog and run when the friendship dialog is left
	/// without buying.
	/// </summary>
	public Action action;

	private UILabel m_hp_tip;

	/// <summary>
	/// One flag per daily task slot, true once the task is complete or missing, so each completion
	/// is announced only once.
	/// </summary>
	private List<bool> taskDatas;

	/// <summary>
	/// Queue of task slot indexes waiting for the sliding tip, oldest first.
	/// </summary>
	private List<int> finishTaskDatas;

	/// <summary>
	/// Clock seconds at the last task check, which throttles CheckTask.
	/// </summary>
	private long lastTaskRefleshTime;

	public override string Bundle
	{
		get
		{
			return "HUDWindow";
		}
	}

	public Vector3 comboPosition
	{
		get
		{
			return m_comboText.position;
		}
	}

	public Vector3 goldCoinPosition
	{
		get
		{
			return m_sprGold.transform.position;
		}
	}

	public Vector3 hpIconPosition
	{
		get
		{
			return m_hpBar.hpIcon.transform.position;
		}
	}

	public Vector3 scorePosition
	{
		get
		{
			return m_labScore.transform.position;
		}
	}

	public Vector3 skillBtnPosition
	{
		get
		{
			return m_skillButtons[0].GetPosition();
		}
	}

	public ReviveDialog reviveDlg
	{
		get
		{
			return m_reviveDlg;
		}
		set
		{
			m_reviveDlg = value;
		}
	}

	public PauseDialog pauseDlg
	{
		get
		{
			return m_pauseDlg;
		}
		set
		{
			m_pauseDlg = value;
		}
	}

	public ReadyDialog readyDlg
	{
		get
		{
			return m_readyDlg;
		}
		set
		{
			m_readyDlg = value;
		}
	}

	public PurchaseDialog purchaseDlg
	{
		get
		{
			return m_purchaseDlg;
		}
		set
		{
			m_purchaseDlg = value;
		}
	}

	public FriendShipDialog friendDlg
	{
		get
		{
			return m_friendDlg;
		}
		set
		{
			m_friendDlg = value;
		}
	}

	public float warningTime
	{
		set
		{
			m_hpBar.warningTime = value;
		}
	}

	public bool IsTryOut
	{
		get
		{
			return isTryOut;
		}
	}

	public int PlayerId
	{
		get
		{
			return playerId;
		}
	}

	/// <summary>
	/// False before OnStart has built the dialogs, otherwise whether the fade is running.
	/// </summary>
	public bool isTransition
	{
		get
		{
			if (!Done)
			{
				return false;
			}
			return m_transition.opened;
		}
	}

	public int diamondReviveCost
	{
		get
		{
			return m_reviveDlg.GetDiamondReviveCost();
		}
	}

	/// <summary>
	/// Subscribes to the static task event so task completion is tracked; OnDestroy removes the
	/// subscription.
	/// </summary>
	public HUDWindow()
		: base(WindowDef.LayerType.Menu1)
	{
		m_statuses = new List<Status>();
		m_skillButtons = new List<SkillButton>();
		taskDatas = new List<bool> { false, false, false };
		finishTaskDatas = new List<int>();
		GameAction.taskComputeAction += ComputeTaskDatas;
	}

	/// <summary>
	/// Builds every wrapper from fixed child paths; the skill loop adds one button. The three QTE
	/// effects load through callbacks and stay null until they arrive. Quest status shows only in
	/// task mode, and the task flags are set for the tasks that are already done.
	/// </summary>
	protected override void OnStart()
	{
		base.OnStart();
		Register("Panel_BottomLeft/btn_pause").onClick = OnClickPause;
		m_hpBar = new HpBar(Find("Panel_TopLeft/HpBar"));
		m_questStatus = new QuestStatus(Find("Panel_Bottom/Quests"));
		for (int i = 1; i <= 4; i++)
		{
			m_statuses.Add(new Status(Find("Panel_TopLeft/BuffStatus/buff" + i)));
		}
		for (int i = 0; i < 1; i++)
		{
			m_skillButtons.Add(new SkillButton(Find("Panel_BottomRight/Buttons/btn_skill")));
		}
		m_reviveDlg = new ReviveDialog(Find("Panel_Center/ReviveDialog"));
		m_pauseDlg = new PauseDialog(Find("Panel_Center/PauseDialog"));
		m_readyDlg = new ReadyDialog(Find("Panel_Center/ReadyDialog"));
		m_purchaseDlg = new PurchaseDialog(Find("Panel_Center/PurchaseDialog"));
		m_transition = new Transition(Find("Panel_Center/Transition"));
		m_comboText = new ComboText(Find("Panel_BottomLeft/Combo"));
		m_friendDlg = new FriendShipDialog(Find("Panel_Center/FriendshipDialog"));
		m_bossBloodDlg = new BossBloodDialog(Find("Panel_Bottom/BossBloodDialog"));
		m_labScore = this.Find<UILabel>("Panel_TopRight/lab_score");
		m_labGold = this.Find<UILabel>("Panel_TopRight/lab_gold");
		m_sprGold = this.Find<UISprite>("Panel_TopRight/spr_gold");
		m_labRatio = this.Find<UILabel>("Panel_TopRight/lab_ratio");
		m_labRatio2 = this.Find<UILabel>("Panel_TopRight/lab_ratio2");
		m_labInfo = this.Find<UILabel>("Panel_Top/lab_info");
		m_first_level_tip = this.Find<UILabel>("Panel_Top/level_tip/lab_tips");
		m_goal_icon = this.Find<UISprite>("Panel_Top/level_tip/start");
		m_level_tip = Find("Panel_Top/level_tip");
		m_buffStatus = this.Find<UITable>("Panel_TopLeft/BuffStatus");
		m_taskTip = Find("Panel_TopLeft/TaskTip");
		// The first tween slides the tip in and its finish starts the second; the second's finish
		// frees the tip for the next queued task.
		m_taskTip.GetComponents<TweenPosition>()[0].onFinished.Add(new EventDelegate(TaskTipTweenStart));
		m_taskTip.GetComponents<TweenPosition>()[1].onFinished.Add(new EventDelegate(TaskTipTweenEnd));
		m_skill_tip = Find("Panel_Top/skill_tip");
		m_hp_tip = this.Find<UILabel>("Panel_Top/life_tip/lab_tips");
		Singleton<AssetMgr>.Instance.LoadEffect("ui_jiantou01_effect01", (GameObject prefab) =>
		{
			m_QTEArrow = Utils.Instantiate(prefab, Find("Panel_Center").transform);
			m_QTEArrow.transform.localPosition = Vector3.zero;
			m_QTEArrow.transform.localRotation = Quaternion.identity;
			m_QTEArrow.transform.localScale = Vector3.one;
			Utils.PlayEffect(m_QTEArrow, false);
		}, false);
		Singleton<AssetMgr>.Instance.LoadEffect("ui_jiantou01_effect02", (GameObject prefab) =>
		{
			m_QTEOk = Utils.Instantiate(prefab, Find("Panel_Center").transform);
			m_QTEOk.transform.localPosition = Vector3.zero;
			m_QTEOk.transform.localRotation = Quaternion.identity;
			m_QTEOk.transform.localScale = Vector3.one;
			Utils.PlayEffect(m_QTEOk, false);
		}, false);
		Singleton<AssetMgr>.Instance.LoadEffect("ui_jiantou01_effect03", (GameObject prefab) =>
		{
			m_QTEError = Utils.Instantiate(prefab, Find("Panel_Center").transform);
			m_QTEError.transform.localPosition = Vector3.zero;
			m_QTEError.transform.localRotation = Quaternion.identity;
			m_QTEError.transform.localScale = Vector3.one;
			Utils.PlayEffect(m_QTEError, false);
		}, false);
		m_labInfo.gameObject.SetActive(false);
		if (Module<KupaoModeMgr>.Instance.infiniteMode)
		{
			m_questStatus.show = false;
		}
		else if (Module<KupaoModeMgr>.Instance.taskMode)
		{
			m_questStatus.show = true;
		}
		// Tasks already complete or missing at start are marked done, so they are never announced.
		RefleshTaskDatas(0);
		RefleshTaskDatas(1);
		RefleshTaskDatas(2);
	}

	/// <summary>
	/// Per-frame pass: updates each wrapper and open dialog, then score, coins, multipliers, the
	/// skill-ending tip, the hp tip and the hidden debug label, and last runs the task check.
	/// </summary>
	protected override void OnUpdate()
	{
		base.OnUpdate();
		m_hpBar.OnUpdate();
		if (m_questStatus.show)
		{
			m_questStatus.OnUpdate();
		}
		for (int i = 0; i < m_statuses.Count; i++)
		{
			m_statuses[i].OnUpdate();
		}
		for (int i = 0; i < m_skillButtons.Count; i++)
		{
			m_skillButtons[i].OnUpdate();
		}
		if (m_reviveDlg.opened)
		{
			m_reviveDlg.OnUpdate();
		}
		if (m_readyDlg.opened)
		{
			m_readyDlg.OnUpdate();
		}
		if (m_bossBloodDlg.opened)
		{
			m_bossBloodDlg.OnUpdate();
		}
		m_labScore.text = Singleton<KupaoData>.Instance.GetTotalScore(true).ToString();
		m_labGold.text = Singleton<KupaoData>.Instance.GetTotalCoins(false).ToString();
		// Multipliers are truncated to whole numbers and shown only from 2 up, so 2.7 shows as 2
		// and 1.9 shows nothing.
		int ratio = (int)Singleton<KupaoData>.Instance.totalScoreRatio;
		if (ratio >= 2)
		{
			m_labRatio.text = string.Format("{0}倍", ratio);
		}
		else
		{
			m_labRatio.text = string.Empty;
		}
		ratio = (int)Singleton<KupaoData>.Instance.totalCoinsRatio;
		if (ratio >= 2)
		{
			m_labRatio2.text = string.Format("{0}倍", ratio);
		}
		else
		{
			m_labRatio2.text = string.Empty;
		}
		// The skill tip counts down the last 3 seconds of a casting skill, except for job 10003
		// and in boss scenes; 2.2 seconds left shows 3.
		if (m_skillButtons.Count > 0 && m_skillButtons[0].skill != null && m_skillButtons[0].skill.data.job != 10003 && m_skillButtons[0].skill.isCasting && m_skillButtons[0].skill.remainSeconds < 3f && Singleton<SceneHelper>.Instance.type != SceneController.Types.Boss)
		{
			if (!m_skill_tip.activeSelf)
			{
				m_skill_tip.SetActive(true);
			}
			Utils.Find<UILabel>(m_skill_tip, "num").text = Mathf.CeilToInt(m_skillButtons[0].skill.remainSeconds).ToString();
		}
		else if (m_skill_tip.activeSelf)
		{
			m_skill_tip.SetActive(false);
		}
		// The hp tip pulses with the bar's warning alpha whenever hp is under the warning value,
		// and is hidden otherwise.
		if (Player.Instance != null && Player.Instance.playerInfo.hp < HpBar.WarningVal)
		{
			m_hp_tip.alpha = m_hpBar.warningTransparent;
		}
		else
		{
			m_hp_tip.alpha = 0f;
		}
		KupaoModeInfinite infiniteMode = Module<KupaoModeMgr>.Instance.To<KupaoModeInfinite>();
		float distance = Singleton<KupaoData>.Instance.GetTotalDistance();
		int score = Singleton<KupaoData>.Instance.GetTotalScore(true);
		// Time, distance, score and speed are formatted here every frame even though OnStart hides
		// this label.
		m_labInfo.text = string.Format("{0}, {1}, {2}, {3}", Utils.FormatTime((int)infiniteMode.elapsedTime, Utils.FormatTimeFlags.All), (int)distance, score, (int)(Player.Instance != null ? Player.Instance.speed : 0f));
		CheckTask();
	}

	/// <summary>
	/// Runs at most once per clock second and invokes the whole static event, so every subscriber
	/// runs, not just this window's ComputeTaskDatas.
	/// </summary>
	private void CheckTask()
	{
		if (Singleton<Clock>.Instance.seconds - lastTaskRefleshTime < 1L)
		{
			return;
		}
		lastTaskRefleshTime = Singleton<Clock>.Instance.seconds;
		if (GameAction.taskComputeAction != null)
		{
			GameAction.taskComputeAction();
		}
	}

	protected override void OnDestroy()
	{
		GameAction.taskComputeAction -= ComputeTaskDatas;
	}

	private void OnClickPause(GameObject go)
	{
		SoundManager.PlayBtnClickSnd();
		SetPause();
	}

	/// <summary>
	/// The first four player buffs fill the four slots in order, extra buffs get no slot, and the
	/// table repositions so the visible slots pack together.
	/// </summary>
	public void RefreshBuffs()
	{
		if (!Done)
		{
			return;
		}
		for (int i = 0; i < m_statuses.Count; i++)
		{
			if (i < Player.Instance.buffs.Count)
			{
				m_statuses[i].buff = Player.Instance.buffs[i];
			}
			else
			{
				m_statuses[i].buff = null;
			}
		}
		m_buffStatus.Reposition();
	}

	/// <summary>
	/// Gives each button the highest-level skill for its UI position.
	/// </summary>
	public void RefreshSkills()
	{
		if (!Done)
		{
			return;
		}
		for (int i = 0; i < m_skillButtons.Count; i++)
		{
			m_skillButtons[i].skill = Player.Instance.FindSkillByUIPosMaxLv(i);
		}
	}

	public void Refresh()
	{
		if (!Done)
		{
			return;
		}
		RefreshSkills();
		RefreshBuffs();
	}

	/// <summary>
	/// Completion of a skill item purchase: gift base id 12 sets the double-gold flag, otherwise
	/// the diamond price is spent and the item added as in the diamond path; closing the reward
	/// window closes the purchase dialog and clicks the skill button.
	/// </summary>
	public void RewardForPurchase(ConfigPurchaseData data)
	{
		SingletonWindow<RewardWindow>.Instance.Open(3, null, ConfigMultilingualDataMgr.Get(89).value, string.Empty);
		ConfigPurchaseData shopData = ConfigPurchaseDataMgr.GetInGameShopItemData(m_purchaseDlg.itemId);
		if (shopData.GetGiftItems() != null && shopData.GetGiftItems()[0].base_id == 12)
		{
			GameData.globalData.doublegold_infinite = 2;
		}
		else
		{
			GameData.SetItemNum(1, GameData.GetItemNum(1) - shopData.price / 100);
			GameData.AddSpeedDiamond(shopData.price / 100);
			GameData.AddItem(shopData.GetFirstItemId(), shopData.GetFirstItemNum());
		}
		RefreshSkills();
		SingletonWindow<RewardWindow>.Instance.AddCloseHandle(() =>
		{
			if (m_purchaseDlg.opened)
			{
				m_purchaseDlg.Close();
				SingletonWindow<HUDWindow>.Instance.GuideClickSkill();
			}
		});
	}

	/// <summary>
	/// Completion of a revive purchase: when the current purchase has gifts, each is granted and
	/// reported and the diamond revive cost is spent; with no gifts and the offer id, the purchase
	/// time is saved for IsShowPurchaseTimestamp. The run continues in either case.
	/// </summary>
	public void ReviveForPurchase(ConfigPurchaseData data)
	{
		int cost = diamondReviveCost;
		List<ConfigPurchaseData.GiftData> gifts = ConfigPurchaseDataMgr.CurPurchaseData.GetGiftItems();
		if (gifts != null)
		{
			for (int i = 0; i < gifts.Count; i++)
			{
				ConfigPurchaseData.GiftData gift = gifts[i];
				GameData.AddItem(gift.base_id, gift.num);
				ConfigItemData itemData = ConfigItemDataMgr.Get(gift.base_id);
				if (itemData != null)
				{
					PluginRequest.Instance.GetItem(gift.base_id.ToString(), itemData.name, gift.num, "充值获得");
				}
			}
			GameData.diamond -= cost;
			GameData.AddSpeedDiamond(cost);
			PluginRequest.Instance.ConsumeItem("1", "钻石", cost, "游戏中复活");
		}
		else if (data.id == 40060401)
		{
			Time.timeScale = 1f;
			PlayerPrefs.SetInt(string.Format("purchase_timestamp_{0}", SystemInfo.deviceUniqueIdentifier), Utils.UnixNowTicksInSecond());
			PlayerPrefs.Save();
		}
		Module<KupaoModeMgr>.Instance.To<KupaoModeInfinite>().ReviveContinuePlay();
	}

	/// <summary>
	/// Completion of a friendship purchase: grants the purchase's gifts, then deducts the
	/// character's price with the same three cases as FriendShipDialog, where the real-money case
	/// deducts nothing, and finishes through BuySuc.
	/// </summary>
	public void ReveiceForFriendShip(ConfigPurchaseData data)
	{
		Logger.Debug("data.id == " + data.id + " ConfigPurchaseDataMgr.CurPurchaseData.id == " + ConfigPurchaseDataMgr.CurPurchaseData.id);
		List<ConfigPurchaseData.GiftData> gifts = ConfigPurchaseDataMgr.CurPurchaseData.GetGiftItems();
		if (gifts != null)
		{
			for (int i = 0; i < gifts.Count; i++)
			{
				ConfigPurchaseData.GiftData gift = gifts[i];
				GameData.AddItem(gift.base_id, gift.num);
				ConfigItemData itemData = ConfigItemDataMgr.Get(gift.base_id);
				if (itemData != null)
				{
					PluginRequest.Instance.GetItem(gift.base_id.ToString(), itemData.name, gift.num, "充值获得");
				}
			}
		}
		ConfigPlayerData playerData = ConfigPlayerDataMgr.Get(m_friendDlg.PlayerId);
		if (m_friendDlg.hasPay)
		{
			if (playerData.cost[0] == 1)
			{
				GameData.diamond -= playerData.cost[1];
				GameData.AddSpeedDiamond(playerData.cost[1]);
				PluginRequest.Instance.ConsumeItem("1", "钻石", playerData.cost[1], "友情解救");
			}
			else
			{
				GameData.gold -= playerData.cost[1];
				GameData.AddSpeedGold(playerData.cost[1]);
				PluginRequest.Instance.ConsumeItem("2", "金币", playerData.cost[1], "友情解救");
			}
		}
		else if (playerData.save_cost[0] == 1)
		{
			if (playerData.save_cost[1] == 1)
			{
				GameData.diamond -= playerData.save_cost[2];
				GameData.AddSpeedDiamond(playerData.save_cost[2]);
				PluginRequest.Instance.ConsumeItem("1", "钻石", playerData.save_cost[2], "友情解救");
			}
			else
			{
				GameData.gold -= playerData.save_cost[2];
				GameData.AddSpeedGold(playerData.save_cost[2]);
				PluginRequest.Instance.ConsumeItem("2", "金币", playerData.save_cost[2], "友情解救");
			}
		}
		m_friendDlg.BuySuc();
	}

	/// <summary>
	/// Called when a revive purchase does not complete; resumes the revive countdown from where it
	/// stopped.
	/// </summary>
	public void PurchaseForReviveFail()
	{
		Logger.Debug("PurchaseForReviveFail");
		m_reviveDlg.RefreshReviveCountTime();
	}

	/// <summary>
	/// Pauses the infinite mode, opens the pause menu and notifies the plugin.
	/// </summary>
	private void SetPause()
	{
		Module<KupaoModeMgr>.Instance.To<KupaoModeInfinite>().Pause(true, true);
		m_pauseDlg.Open();
		PluginRequest.Instance.OnGamePause();
	}

	public void GuideClickSkill()
	{
		if (!Done)
		{
			return;
		}
		if (m_skillButtons.Count <= 0)
		{
			return;
		}
		m_skillButtons[0].OnClick();
	}

	public void GuideClickTryFriendship()
	{
		m_friendDlg.OnClickQuit(null);
		SingletonWindow<GuideWindow>.Instance.CheckGuideClickSkill();
	}

	public void OpenReviveDialog(bool open = true)
	{
		if (!Done)
		{
			return;
		}
		if (open)
		{
			m_reviveDlg.Open();
		}
		else
		{
			m_reviveDlg.Close();
		}
	}

	public void StartTransition(Utils.VoidHandle handle)
	{
		if (!Done)
		{
			return;
		}
		m_transition.handle = handle;
		m_transition.Open();
	}

	public void StartTransition2(Utils.VoidHandle handle)
	{
		if (!Done)
		{
			return;
		}
		m_transition.handle = handle;
		m_transition.Open2();
	}

	public void OpenControlButton(bool open = true)
	{
		if (!Done)
		{
			return;
		}
		Find("Panel_BottomRight/Buttons/btn_skill").SetActive(open);
	}

	public void SetLockedButtons(bool locked)
	{
		if (!Done)
		{
			return;
		}
		for (int i = 0; i < m_skillButtons.Count; i++)
		{
			m_skillButtons[i].show = !locked;
		}
	}

	/// <summary>
	/// When the app goes to background during a run the game pauses, unless the ready countdown is
	/// open or the time scale is already zero.
	/// </summary>
	public static new void OnApplicationPause(bool pause)
	{
		HUDWindow hud = SingletonWindow<HUDWindow>.Instance;
		if (hud == null || !hud.Done || !hud.IsOpened)
		{
			return;
		}
		if (pause && !hud.m_readyDlg.opened && Time.timeScale != 0f)
		{
			hud.SetPause();
		}
	}

	public void ShowCombo(int combo)
	{
		if (!Done)
		{
			return;
		}
		m_comboText.ShowCombo(combo);
	}

	/// <summary>
	/// A slot beyond the task count has no task and is marked done, so it is never announced.
	/// </summary>
	private void RefleshTaskDatas(int index)
	{
		TaskItemData task = GameData.GetTaskNum() > index ? GameData.GetTask(index) : null;
		if (task != null)
		{
			taskDatas[index] = task.num >= task.max;
		}
		else
		{
			taskDatas[index] = true;
		}
	}

	/// <summary>
	/// For each slot not yet done, temporary progress reaching max marks it done, queues its index
	/// and tries to show the tip.
	/// </summary>
	private void ComputeTaskDatas()
	{
		for (int i = 0; i < taskDatas.Count; i++)
		{
			if (taskDatas[i])
			{
				continue;
			}
			TaskItemData task = GameData.GetTask(i);
			if (task != null && task.GetTemporaryNum() >= task.max)
			{
				taskDatas[i] = true;
				finishTaskDatas.Add(i);
				RefleshTaskTip();
			}
		}
	}

	/// <summary>
	/// After slide-in the mask hides and the flag shows, then the slide-out tween restarts from its
	/// beginning.
	/// </summary>
	private void TaskTipTweenStart()
	{
		Utils.Find(m_taskTip, "mask").SetActive(false);
		Utils.Find(m_taskTip, "flag").SetActive(true);
		TweenPosition[] tweens = m_taskTip.GetComponents<TweenPosition>();
		tweens[1].ResetToBeginning();
		tweens[1].enabled = true;
	}

	private void TaskTipTweenEnd()
	{
		isTaskTipMoving = false;
		RefleshTaskTip();
	}

	/// <summary>
	/// Shows at most one tip at a time: takes the oldest queued slot, restarts the slide-in and
	/// fills a finished progress line; slot index 0 uses sprite "lab-rwh001".
	/// </summary>
	private void RefleshTaskTip()
	{
		if (isTaskTipMoving || finishTaskDatas.Count <= 0)
		{
			return;
		}
		isTaskTipMoving = true;
		int index = finishTaskDatas[0];
		finishTaskDatas.RemoveAt(0);
		TaskItemData task = GameData.GetTask(index);
		TweenPosition[] tweens = m_taskTip.GetComponents<TweenPosition>();
		tweens[0].ResetToBeginning();
		tweens[0].enabled = true;
		Utils.Find<UILabel>(m_taskTip, "desc").text = ConfigDailyQuestDataMgr.Get(task.id).desc;
		Utils.Find<UISlider>(m_taskTip, "Slider/Sprite").value = 1f;
		Utils.Find<UILabel>(m_taskTip, "Slider/num").text = string.Format("{0}/{1}", task.max, task.max);
		Utils.Find(m_taskTip, "flag").SetActive(false);
		Utils.Find(m_taskTip, "mask").SetActive(true);
		Utils.Find<UISprite>(m_taskTip, "sprite").spriteName = string.Format("lab-rwh00{0}", index + 1);
	}

	/// <summary>
	/// Types.Max hides the arrow. Otherwise the arrow turns about z: Right 0, Up 90, Left 180, Down
	/// −90 degrees.
	/// </summary>
	public void ShowQTE(QTE.Types type)
	{
		if (type == QTE.Types.Max)
		{
			Utils.PlayEffect(m_QTEArrow, false);
			return;
		}
		float angle = 0f;
		switch (type)
		{
		case QTE.Types.Up:
			angle = 90f;
			break;
		case QTE.Types.Down:
			angle = -90f;
			break;
		case QTE.Types.Left:
			angle = 180f;
			break;
		case QTE.Types.Right:
			angle = 0f;
			break;
		}
		m_QTEArrow.transform.localRotation = Quaternion.Euler(0f, 0f, angle);
		Utils.PlayEffect(m_QTEArrow, true);
	}

	/// <summary>
	/// Uses the same angles as ShowQTE and shows the success effect when status is true, the error
	/// effect otherwise.
	/// </summary>
	public void ShowQTEStatus(QTE.Types type, bool status)
	{
		float angle = 0f;
		switch (type)
		{
		case QTE.Types.Up:
			angle = 90f;
			break;
		case QTE.Types.Down:
			angle = -90f;
			break;
		case QTE.Types.Left:
			angle = 180f;
			break;
		case QTE.Types.Right:
			angle = 0f;
			break;
		}
		if (status)
		{
			m_QTEOk.transform.localRotation = Quaternion.Euler(0f, 0f, angle);
			Utils.PlayEffect(m_QTEOk, true);
		}
		else
		{
			m_QTEError.transform.localRotation = Quaternion.Euler(0f, 0f, angle);
			Utils.PlayEffect(m_QTEError, true);
		}
	}

	/// <summary>
	/// Ids are stored before Open because the dialog's Init reads them; the try-out action is
	/// stored after.
	/// </summary>
	public void OpenFriendShipDialog(int playerId, int itemId, Action m_action)
	{
		SingletonWindow<HUDWindow>.Instance.playerId = playerId;
		SingletonWindow<HUDWindow>.Instance.m_friendDlg.PlayerId = playerId;
		SingletonWindow<HUDWindow>.Instance.m_friendDlg.ItemId = itemId;
		SingletonWindow<HUDWindow>.Instance.m_friendDlg.Open();
		SingletonWindow<HUDWindow>.Instance.action = m_action;
	}

	/// <summary>
	/// In task mode the quest status hides while the boss bar shows, and CloseBossBloodDialog shows
	/// it again.
	/// </summary>
	public void OpenBossBloodDialog()
	{
		SingletonWindow<HUDWindow>.Instance.m_bossBloodDlg.Open();
		if (Module<KupaoModeMgr>.Instance.taskMode)
		{
			m_questStatus.show = false;
		}
	}

	public void CloseBossBloodDialog()
	{
		SingletonWindow<HUDWindow>.Instance.m_bossBloodDlg.Close();
		if (Module<KupaoModeMgr>.Instance.taskMode)
		{
			m_questStatus.show = true;
		}
	}

	/// <summary>
	/// On activation in task mode the level tip shows the current star's description and goal icon
	/// for 1.6 seconds; infinite mode hides it.
	/// </summary>
	protected override void OnActive(bool active)
	{
		base.OnActive(active);
		if (!active)
		{
			return;
		}
		if (Module<KupaoModeMgr>.Instance.taskMode)
		{
			m_level_tip.SetActive(true);
			KupaoModeTask taskMode = Module<KupaoModeMgr>.Instance.To<KupaoModeTask>();
			m_first_level_tip.text = taskMode.dungeonData.GetDesc2(taskMode.numStars);
			m_goal_icon.spriteName = taskMode.dungeonData.goalicon;
			StartCoroutine(DisShowLevelTips());
		}
		else if (Module<KupaoModeMgr>.Instance.infiniteMode)
		{
			m_level_tip.SetActive(false);
		}
	}

	private IEnumerator DisShowLevelTips()
	{
		yield return new WaitForSeconds(1.6f);
		m_level_tip.SetActive(false);
	}
}
