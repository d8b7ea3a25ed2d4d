/*
 * Timed player buffs built from config rows. Create picks a subclass from the id's hundreds. Start
 * sets the timer and loads sound, voice and effect, OnUpdate counts down, and Destroy ends the
 * buff and returns its effect to CachePools. Subclasses hook OnStart and OnEnd to push a value
 * onto the player or KupaoData and put it back, or they override DurationAdd to lengthen the timer
 * from player level data, or do per-frame work on scene items. Overlap layers chain further full
 * durations and scale value. The asset callbacks check isEnd, so a buff that ended before its
 * assets arrived shows nothing.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class Buff
{
	/// <summary>
	/// Each value is a buff id divided by 100, so ids 12000 to 12099 are all Shield, and the last
	/// two digits are the level.
	/// </summary>
	public enum Types
	{
		None				= 0,
		Propeller			= 100,		// 螺旋桨
		Magnet				= 110,		// 磁力磁铁
		Shield				= 120,		// 盾牌
		Stealth				= 130,		// 无敌隐身
		Accel				= 140,		// 加速
		Zoom				= 150,		// 缩小（变小无碰撞）
		God					= 160,		// 无敌
		ScoreAdd			= 170,		// 加倍分数
		GoldCoinAdd			= 180,		// 加倍金币
		ScenePropConverter	= 190,		// 道具按钮
		ObstacleConverter	= 200,		// 障碍物按钮
		ThrowCoins			= 210,		// 金币雨
		WaterWall			= 220,		// 定时吃金币
		Revive				= 230,		// 复活
		HpExtra				= 240,		// 自动额外血
		EnergyFill			= 250,		// 能量填充
		ScoreAdd2			= 260,		// 加倍分数2
		HpAdd				= 270,		// 加血
		GoldCoinAdd2		= 280,		// 加倍金币2
		ScoreAdd3			= 290,		// 加倍分数3
	}

	/// <summary>
	/// Cast from the config overlap field by overlapFlags; nothing in Buff itself branches on it.
	/// </summary>
	public enum OverlapFlags
	{
		Alone						= 0,
		Replace						= 1,
		Overlap						= 2,
	}

	/// <summary>
	/// Picks the player transform that Start parents the effect to; unknown values fall back to
	/// CenterPoint, like RoleCenter.
	/// </summary>
	public enum EffectPosTypes
	{
		RoleCenter					= 1,
		TransCenter					= 2,
		BoneHead					= 3,
	}

    protected int				m_buffId;
    protected ConfigBuffData	m_data;
	protected float				m_remainSeconds;	// 剩余秒数
    protected int				m_overlapLayers;	// 多重叠加层数，对应 Duration_Base 的倍数
    protected float				m_overlapTimes;		// 额外重叠时间
	/// <summary>
	/// Pooled effect instance, set when the effect load completes; Destroy frees it back to
	/// CachePools.
	/// </summary>
	protected GameObject        m_effect;
	protected Player			m_player;
	/// <summary>
	/// Looping sound source, created by the load callback in Start and registered in
	/// s_buff_audio_source_list.
	/// </summary>
	protected AudioSource		m_audioSource;

	/// <summary>
	/// Only looks up config and the player; nothing plays or counts down until Start.
	/// </summary>
	public Buff(int buffId)
	{
		m_buffId = buffId;
		m_data = ConfigBuffDataMgr.Get(buffId);
		m_player = Player.Instance;
	}

	public int buffId { get { return m_buffId; } }
	/// <summary>
	/// Integer division: id 12003 gives 120 (Shield), and level gives 3.
	/// </summary>
	public Types type { get { return (Types)(m_buffId / 100); } }
	public int level { get { return m_buffId % 100; } }
	public OverlapFlags overlapFlags { get { return (OverlapFlags)m_data.overlap; } }
	/// <summary>
	/// Scaled by one more than the layer count: config value 1.5 with 2 layers gives 4.5.
	/// </summary>
	public float value { get { return m_data.value * (m_overlapLayers+1); } }
    public ConfigBuffData data { get { return m_data; } }
    public float remainSeconds { get { return m_remainSeconds; } }
	public int overlapLayers { get { return m_overlapLayers; } set { m_overlapLayers = value; } }
	public float overlapTimes
	{
		get
		{
			return m_overlapTimes;
		}
		// While running, the remaining time moves by the change: with 3 s left and overlapTimes 0,
		// setting 5 gives 8 s left. A buff that is not started or has ended only stores the value,
		// which Duration adds at the next Start or layer restart.
		set
		{
			if(m_remainSeconds > 0)
                m_remainSeconds += value - m_overlapTimes;
            m_overlapTimes = value;
		}
	}
    /// <summary>
    /// Also true before Start, since m_remainSeconds starts at zero.
    /// </summary>
    public bool isEnd { get { return m_remainSeconds <= 0; } }

	/// <summary>
	/// Shared by all buffs so ClearBuffAudio can stop every buff sound in one pass.
	/// </summary>
	protected static List<AudioSource> s_buff_audio_source_list = new List<AudioSource>();
	/// <summary>
	/// Stops each listed source that still exists and empties the list; the GameObjects themselves
	/// are left in place.
	/// </summary>
	public static void ClearBuffAudio()
	{
		for(int i = 0; i < s_buff_audio_source_list.Count; ++i)
		{
			AudioSource audioSrc = s_buff_audio_source_list[i];
			if(audioSrc != null)
			{
				s_buff_audio_source_list[i].Stop();
			}
		}

		s_buff_audio_source_list.Clear();
	}

	/// <summary>
	/// Config duration plus the subclass bonus plus overlap time; OnUpdate reads it again for each
	/// new layer.
	/// </summary>
	public float Duration
	{
		get
		{
			return m_data.duration + DurationAdd() + m_overlapTimes;
		}
	}

	/// <summary>
	/// Subclasses call this first, then apply their own change; the sound only plays if its source
	/// has already loaded.
	/// </summary>
	protected virtual void OnStart()
	{
		if (isEnd)
            return;

		SetCameraEffect(true);
		SetSndEffect(true);
	}

	/// <summary>
	/// Subclasses call this before undoing their own change; it stops the effect, pops the camera
	/// state, and stops and destroys the sound object.
	/// </summary>
	protected virtual void OnEnd()
	{
		Utils.PlayEffect(m_effect, false);
		SetCameraEffect(false);
		SetSndEffect(false);
	}

	/// <summary>
	/// Extra seconds from a subclass; zero here.
	/// </summary>
	protected virtual float DurationAdd()
	{
		return 0;
	}

	/// <summary>
	/// Returns null when this buff is not a T.
	/// </summary>
	public T To<T>() where T : Buff
	{
		return this as T;
	}

    public void Start()
    {
        m_remainSeconds = Duration;
        // Clamping to 0.1 s keeps a zero-length config buff from counting as ended, so OnStart
        // still applies it and a later OnUpdate ends it.
        m_remainSeconds = System.Math.Max(m_remainSeconds, 0.1f);

        // The sound loads asynchronously; if the clip arrives after OnStart has already called
        // SetSndEffect, the source exists but is not played for this run. A clip that arrives
        // after the buff has ended makes no source, since Destroy would not release it.
        if(!string.IsNullOrEmpty(m_data.snd) && m_audioSource == null)
        {
            Singleton<AssetMgr>.Instance.LoadSound(m_data.snd, (clip) =>
            {
                if (isEnd)
                    return;
                GameObject go = new GameObject(m_data.snd);
                m_audioSource = go.AddComponent<AudioSource>();
                m_audioSource.transform.parent = SoundManager.Instance.transform;
                m_audioSource.transform.localPosition = Vector3.zero;
                m_audioSource.playOnAwake = false;
                // Loops until SetSndEffect(false) or Destroy stops it.
                m_audioSource.loop = true;
                m_audioSource.clip = clip;
                s_buff_audio_source_list.Add(m_audioSource);
            });
        }

		if(!string.IsNullOrEmpty(m_data.voice))
		{
			// Joins the player's lower-case English name and the config voice with an underscore:
			// eng_name "Hero" and voice "shield" play "hero_shield".
			SoundManager.PlayVoice(string.Format("{0}_{1}", Player.Instance.data.eng_name.ToLower(), m_data.voice));
		}

		if(!string.IsNullOrEmpty(m_data.effect))
		{
			// The effect arrives asynchronously; a buff that ended first gets none, and a null
			// prefab is skipped.
			Singleton<AssetMgr>.Instance.LoadEffect(m_data.effect, (prefab) =>
			{
				if (isEnd)
					return;

				if (prefab != null)
				{
					switch ((EffectPosTypes)m_data.effect_pos)
					{
					case EffectPosTypes.TransCenter:
                        m_effect = Singleton<CachePools>.Instance.Alloc(prefab, m_player.cachedTr);
						break;
					case EffectPosTypes.BoneHead:
                        m_effect = Singleton<CachePools>.Instance.Alloc(prefab, m_player.HeadPoint);
						break;
					case EffectPosTypes.RoleCenter:
					default:
                        m_effect = Singleton<CachePools>.Instance.Alloc(prefab, m_player.CenterPoint);
						break;
					}
					// Resets the local transform so a reused pool instance sits exactly on the
					// chosen anchor, whatever it held when it was freed.
					m_effect.transform.localPosition = Vector3.zero;
					m_effect.transform.localRotation = Quaternion.identity;
					m_effect.transform.localScale = Vector3.one;
					Utils.PlayEffect(m_effect, true);
				}
			}, false);
		}

        // Runs after the loads are only requested; whether sound and effect are ready by now
        // depends on when their callbacks fire.
        OnStart();
    }

	/// <summary>
	/// Zeroing the timer makes isEnd true, so Destroy and Shield's OnUpdate do not call End a
	/// second time; each end_buffs id is then queued on the player.
	/// </summary>
	protected void End()
	{
		OnEnd();

		m_remainSeconds = 0;
		for(int i = 0; i < m_data.end_buffs.Length; ++i)
		{
			m_player.AddLateBuff(m_data.end_buffs[i]);
		}
	}

	/// <summary>
	/// A still-running buff goes through End first, so its OnEnd and end_buffs happen before the
	/// effect is pooled and the sound is removed and destroyed.
	/// </summary>
	public void Destroy()
	{
		if (!isEnd)
        {
			End();
        }

		if(m_effect != null)
		{
            Singleton<CachePools>.Instance.Free(m_effect);
			m_effect = null;
		}

		if(m_audioSource != null)
		{
			s_buff_audio_source_list.Remove(m_audioSource);
			m_audioSource.Stop();
			GameObject.Destroy(m_audioSource.gameObject);
			m_audioSource = null;
		}
	}

	/// <summary>
	/// Playing respects SoundManager.AudioEnable; stopping also destroys the source's GameObject.
	/// </summary>
	protected void SetSndEffect(bool active)
	{
		if(m_audioSource != null)
		{
			if(active)
			{
				if(SoundManager.AudioEnable)
				{
					m_audioSource.Play();
				}
			}
			else
			{
				m_audioSource.Stop();
				GameObject.Destroy(m_audioSource.gameObject);
			}
		}
	}

	/// <summary>
	/// Pushes the config camera state on start and pops the same name on end; does nothing when the
	/// buff has no camera effect.
	/// </summary>
	protected void SetCameraEffect(bool change)
	{
		if(string.IsNullOrEmpty(m_data.camera_effect))
			return;
		if(change)
		{
			CameraController.Instance.PushState(m_data.camera_effect, false);
		}
		else
		{
			CameraController.Instance.PopState(m_data.camera_effect);
		}
	}

    /// <summary>
    /// Keyed on id / 100 like the type property; an id whose type has no case is logged and yields
    /// null.
    /// </summary>
    public static Buff Create(int buffId)
    {
        Buff buff = null;

        switch((Types)(buffId / 100))
        {
        case Types.Propeller:
            buff = new Buff_Propeller(buffId);
            break;
        case Types.Magnet:
            buff = new Buff_Magnet(buffId);
            break;
        case Types.Shield:
            buff = new Buff_Shield(buffId);
            break;
        case Types.Stealth:
            buff = new Buff_Stealth(buffId);
            break;
        case Types.Accel:
            buff = new Buff_Accel(buffId);
            break;
        case Types.Zoom:
            buff = new Buff_Zoom(buffId);
            break;
        case Types.God:
            buff = new Buff_God(buffId);
            break;
        case Types.ScoreAdd:
            buff = new Buff_ScoreAdd(buffId);
            break;
        case Types.GoldCoinAdd:
            buff = new Buff_GoldCoinAdd(buffId);
            break;
        case Types.ScenePropConverter:
            buff = new Buff_ScenePropConverter(buffId);
            break;
        case Types.ObstacleConverter:
            buff = new Buff_ObstacleConverter(buffId);
            break;
        case Types.ThrowCoins:
            buff = new Buff_ThrowCoins(buffId);
            break;
        case Types.WaterWall:
            buff = new Buff_WaterWall(buffId);
            break;
        case Types.Revive:
            buff = new Buff_Revive(buffId);
            break;
        case Types.HpExtra:
            buff = new Buff_HpExtra(buffId);
            break;
        case Types.EnergyFill:
            buff = new Buff_EnergyFill(buffId);
            break;
        case Types.ScoreAdd2:
            buff = new Buff_ScoreAdd2(buffId);
            break;
        case Types.HpAdd:
            buff = new Buff_HpAdd(buffId);
            break;
        case Types.GoldCoinAdd2:
            buff = new Buff_GoldCoinAdd2(buffId);
            break;
        case Types.ScoreAdd3:
            buff = new Buff_ScoreAdd3(buffId);
            break;
        default:
            Logger.Error("Unknown buff type by id {0}", buffId);
            break;
        }

        return buff;
    }

    /// <summary>
    /// Counts down by frame time, clamped at zero. When time runs out with layers left, one layer
    /// is spent and a fresh Duration starts, so 5 s with 2 layers lasts 15 s. Otherwise End runs. A
    /// buff already at zero is left alone.
    /// </summary>
    public virtual void OnUpdate()
    {
        if(m_remainSeconds > 0)
        {
            m_remainSeconds -= Time.deltaTime;
            m_remainSeconds = System.Math.Max(m_remainSeconds, 0f);

            if(m_remainSeconds <= 0)
            {
                if (m_overlapLayers > 0)
                {
                    --m_overlapLayers;
                    m_remainSeconds = Duration;
                }
                else
                {
					End();
                }
            }
        }
    }
}

public class Buff_Propeller : Buff
{
    public Buff_Propeller(int buffId) : base(buffId) { }

    /// <summary>
    /// While active, speedRatio1 holds the layer-scaled value; OnEnd sets it back to 1.
    /// </summary>
    protected override void OnStart()
    {
		base.OnStart();

        m_player.speedRatio1 = value;
    }

	protected override void OnEnd()
    {
		base.OnEnd();

        m_player.speedRatio1 = 1;
    }

	/// <summary>
	/// Config flag bit 1 adds the player-level jet_time; without the flag there is no bonus.
	/// </summary>
	protected override float DurationAdd()
	{
		if((m_data.flags & 1) == 0)
			return base.DurationAdd();
		return ConfigPlayerLvDataMgr.GetData(m_player.baseId, m_player.playerInfo.level).jet_time;
	}
}

public class Buff_Magnet : Buff
{
    public Buff_Magnet(int buffId) : base(buffId) { }

    /// <summary>
    /// Each frame, marks items as attracted when they accept this buff's flags and lie ahead of the
    /// player by at most 20 units on z.
    /// </summary>
    public override void OnUpdate()
    {
        base.OnUpdate();

        Item[] allItems = LayerDefine.Instance.AllItems();
        for(int i = 0; i < allItems.Length; ++i)
        {
            if(!allItems[i].IsAttract(m_data.flags) || allItems[i].isAttracted)
                continue;

            Vector3 pos1 = allItems[i].transform.position;
            Vector3 pos2 = m_player.cachedTr.position;

            // 背后忽略
			if (pos1.z < pos2.z)
				continue;

            // Player at z 100: an item at 115 is taken, one at 121 waits until the gap closes.
            if(Mathf.Abs(pos1.z - pos2.z) <= 20f)
            {
                allItems[i].isAttracted = true;
            }
        }
    }

	protected override float DurationAdd()
	{
		if((m_data.flags & 1) == 0)
			return base.DurationAdd();
		return ConfigPlayerLvDataMgr.GetData(m_player.baseId, m_player.playerInfo.level).magnet;
	}
}

public class Buff_Shield : Buff
{
    public Buff_Shield(int buffId) : base(buffId) { }

    /// <summary>
    /// Adds one shield to the player and takes one away in OnEnd.
    /// </summary>
    protected override void OnStart()
    {
		base.OnStart();

        m_player.AddShield(1);
    }

    protected override void OnEnd()
    {
		base.OnEnd();

        m_player.AddShield((-1));
    }

    /// <summary>
    /// Ends early once the player has no shield; the isEnd check stops End from running twice when
    /// the timer also ran out this frame.
    /// </summary>
    public override void OnUpdate()
    {
        base.OnUpdate();

        if(!m_player.hasShield && !isEnd)
            End();
    }
}

public class Buff_Stealth : Buff
{
    public Buff_Stealth(int buffId) : base(buffId) { }

    protected override void OnStart()
    {
		base.OnStart();

        // Alpha 0.2 while active, fully opaque again on end.
        m_player.SetTransparent(0.2f);
    }
    protected override void OnEnd()
    {
		base.OnEnd();

        m_player.SetTransparent(1f);
    }
}

public class Buff_Accel : Buff
{
    public Buff_Accel(int buffId) : base(buffId) { }

    protected override void OnStart()
    {
		base.OnStart();

        m_player.speedRatio2 = value;
    }

    protected override void OnEnd()
    {
		base.OnEnd();

        m_player.speedRatio2 = 1;
    }
}

public class Buff_Zoom : Buff
{
    public Buff_Zoom(int buffId) : base(buffId) { }

    protected override void OnStart()
    {
		base.OnStart();

        // Uses the raw config value, not the layer-scaled value.
        m_player.SetScale(m_data.value);
    }

    protected override void OnEnd()
    {
		base.OnEnd();

        m_player.SetScale(1);
    }
}

public class Buff_God : Buff
{
    public Buff_God(int buffId) : base(buffId) { }

	/// <summary>
	/// Leaves transparency to a running Stealth buff instead of forcing full opacity.
	/// </summary>
	protected override void OnEnd()
	{
		base.OnEnd();

        if (!m_player.HasBuffs(Types.Stealth))
		    m_player.SetTransparent(1f);
	}

	public override void OnUpdate()
    {
		base.OnUpdate();

		// Stops once ended so the pulse does not overwrite the opacity OnEnd restored.
		if (isEnd) return;

        // Pulses once per second: sin from -1 to 1 gives alpha from 1.0 down to 0.2, e.g.
        // Time.time 0.25 gives sin 1 and alpha 0.2.
        float alpha = 0.2f + (1f - Mathf.Sin(Time.time * Mathf.PI * 2)) / 2.5f;
        if (!m_player.HasBuffs(Types.Stealth))
            m_player.SetTransparent(alpha);
    }
}

public class Buff_ScoreAdd : Buff
{
    public Buff_ScoreAdd(int buffId) : base(buffId) { }

    protected override void OnStart()
    {
		base.OnStart();

		// Score multiplier in the shared KupaoData, reset to 1 in OnEnd.
		Singleton<KupaoData>.Instance.buffParms.scoreRatio = value;
    }

	protected override void OnEnd()
    {
		base.OnEnd();

		Singleton<KupaoData>.Instance.buffParms.scoreRatio = 1;
	}

	protected override float DurationAdd()
	{
		if((m_data.flags & 1) == 0)
			return base.DurationAdd();
		return ConfigPlayerLvDataMgr.GetData(m_player.baseId, m_player.playerInfo.level).double_score_time;
	}
}

public class Buff_GoldCoinAdd : Buff
{
    public Buff_GoldCoinAdd(int buffId) : base(buffId) { }

    protected override void OnStart()
    {
		base.OnStart();

		// Coin multiplier in the shared KupaoData, reset to 1 in OnEnd.
		Singleton<KupaoData>.Instance.buffParms.coinsRatio = value;
    }

	protected override void OnEnd()
    {
		base.OnEnd();

		Singleton<KupaoData>.Instance.buffParms.coinsRatio = 1;
	}

	protected override float DurationAdd()
	{
		if((m_data.flags & 1) == 0)
			return base.DurationAdd();
		return ConfigPlayerLvDataMgr.GetData(m_player.baseId, m_player.playerInfo.level).double_gold_time;
	}
}

public class Buff_ScenePropConverter : Buff
{
    public Buff_ScenePropConverter(int buffId) : base(buffId) { }

    // 捡贵金
    protected virtual bool IsConvert(Item item)
    {
		if (item.type != ItemDef.Types.SceneProp)
            return false;

        if (item.data.conv_id == 0)
            return false;

        // 特殊检测
        if(item.data.conv_id == 17 || item.data.conv_id == 18)
        if (item.data.conv_id != (int)m_data.value)
            return false;

        return true;
    }

    /// <summary>
    /// Each frame converts matching items within 20 units on z, ahead of or behind the player.
    /// </summary>
    public override void OnUpdate()
    {
        base.OnUpdate();

        Item[] allItems = LayerDefine.Instance.AllItems();
        for (int i = 0; i < allItems.Length; ++i)
        {
            if (!IsConvert(allItems[i])) continue;

            Vector3 pos1 = allItems[i].transform.position;
            Vector3 pos2 = m_player.cachedTr.position;

			if(Mathf.Abs(pos1.z - pos2.z) <= 20f)
			{
				allItems[i].SetGoldCoinConvert();
			}
        }
    }

	/// <summary>
	/// With flag bit 1, a buff for value 17 gets no bonus unless the level row has
	/// double_gold_time, and one for 18 needs double_score_time; otherwise conv_time is added.
	/// </summary>
	protected override float DurationAdd()
	{
		if((m_data.flags & 1) == 0)
			return base.DurationAdd();
		
		ConfigPlayerLvData cfg = ConfigPlayerLvDataMgr.GetData(m_player.baseId, m_player.playerInfo.level);
        if ((int)m_data.value == 17 && cfg.double_gold_time == 0)
            return base.DurationAdd();
        if ((int)m_data.value == 18 && cfg.double_score_time == 0)
            return base.DurationAdd();

		return cfg.conv_time;
	}
}

public class Buff_ObstacleConverter : Buff_ScenePropConverter
{
    public Buff_ObstacleConverter(int buffId) : base(buffId) { }

    // 捡贵金
    protected override bool IsConvert(Item item)
    {
		if (item.type != ItemDef.Types.Obstacle)
            return false;

		if (item.data.conv_id == 0)
            return false;

		return true;
	}
}

public class Buff_ThrowCoins : Buff
{
	Thrower m_thrower = new Thrower();

    public Buff_ThrowCoins(int buffId) : base(buffId)
    {
		m_thrower.SetType(ItemDef.Types.SceneProp, ItemDef.SubTypes.GoldCoin);
		// Coins rise 10 to 15 units above the midpoint of their flight.
		m_thrower.SetHeight(10, 15);
    }

    protected override void OnStart()
    {
		base.OnStart();

		Vector3 pos = m_player.cachedTr.position;
		float floor = Singleton<SceneHelper>.Instance.GetFloorHeight(pos) + 2.5f;
		// Throws (int)value coins, truncated, so 4.9 throws 4. Each lands at a random x across the
		// track, 50 to 80 units ahead and 2.5 above the floor under the player, after 0.3 to 0.7
		// s.
		for (int i = 0; i < (int)value; ++i)
        {
			float x = Utils.Rnd(-Singleton<SceneHelper>.Instance.trackWidth, Singleton<SceneHelper>.Instance.trackWidth);
			float z = Utils.Rnd(pos.z + 50, pos.z + 80);
			float duration = Utils.Rnd(0.3f, 0.7f);
            
			m_thrower.Throw(pos, new Vector3(x, floor, z), duration);
        }
    }

	/// <summary>
	/// Creates the item at its landing point through Item.Create, then flies it there from start
	/// along a curve.
	/// </summary>
	public class Thrower
	{
		float m_heightMin;
		float m_heightMax;
		Bezier m_path = new Bezier();
        ItemDef.Types m_type = ItemDef.Types.SceneProp;
        ItemDef.SubTypes m_subType = ItemDef.SubTypes.GoldCoin;

		public void SetType(ItemDef.Types type,  ItemDef.SubTypes subType)
        {
            m_type = type;
            m_subType = subType;
        }

		public void SetHeight(float min, float max)
		{
			m_heightMin = min;
			m_heightMax = max;
		}

		public void Throw(Vector3 start, Vector3 end, float duration)
		{
			SceneController scene = Singleton<SceneHelper>.Instance.scene;
            
			Item.Create(m_type, m_subType, scene.dynamicObjectsTransform, end, Quaternion.identity, Vector3.one, (item) =>
			{
				// Both Bezier control points are the raised midpoint, which gives one symmetric
				// arc.
				Vector3 middle = start + (end - start) * 0.5f;
				middle.y += Utils.Rnd(m_heightMin, m_heightMax);
				m_path.SetBezier(start, middle, middle, end);
                
                // Six samples at t = 0, 0.2, ..., 1, taken right away into a new array, so the
                // next throw can reset m_path.
                Vector3[] path = new Vector3[6];
				int count = path.Length - 1;
				for (int i = 0; i <= count; ++i)
				{
					ref Vector3 p = ref path[i];
					p = m_path.GetPoint((float)i / count);
				}
                
                item.transform.position = start;
				// Item scripts stay off during the flight and are switched back on when the tween
				// completes.
				item.enabledScripts = false;

				item.transform.DOPath(path, duration, DG.Tweening.PathType.Linear).SetAs(new DG.Tweening.TweenParams().OnComplete(() =>
				{
					item.enabledScripts = true;
				}));
            });
		}
	}
}

public class Buff_WaterWall : Buff
{
    public Buff_WaterWall(int buffId) : base(buffId) { }

    /// <summary>
    /// Each frame the effect is moved into the Effects layer, kept at x 0 on the floor 5 units
    /// ahead of the player, and any item with a nonzero conv_id within 4 units of it on z is
    /// converted, whatever its type.
    /// </summary>
    public override void OnUpdate()
    {
		base.OnUpdate();

		// Nothing happens until the effect has loaded.
		if (m_effect == null)
            return;

        if(m_effect.transform.parent != LayerDefine.Instance.Effects)
        {
            m_effect.transform.parent = LayerDefine.Instance.Effects;
            m_effect.transform.localRotation = Quaternion.identity;
        }

        Vector3 pos = m_effect.transform.position;
        pos.x = 0;
		pos.y = Singleton<SceneHelper>.Instance.GetFloorHeight(m_effect.transform.position);
		pos.z = m_player.cachedTr.position.z + 5;
        m_effect.transform.position = pos;

        Item[] allItems = LayerDefine.Instance.AllItems();
        for(int i = 0; i < allItems.Length; ++i)
        {
            if (allItems[i].data.conv_id == 0)
                continue;
            Vector3 pos2 = allItems[i].moveTrans.position;
            if (Mathf.Abs(pos2.z - m_effect.transform.position.z) > 4)
                continue;
            allItems[i].SetGoldCoinConvert();
        }
    }
}

public class Buff_Revive : Buff
{
    public Buff_Revive(int buffId) : base(buffId) { }

	protected override void OnStart()
	{
		base.OnStart();

		KupaoModeInfinite infinite = Module<KupaoModeMgr>.Instance.To<KupaoModeInfinite>();
		// Sets the count to 1 rather than adding to it.
		infinite.reviveCount = 1;
	}
}

public class Buff_HpExtra : Buff
{
	public Buff_HpExtra(int buffId) : base(buffId) { }

    protected override void OnStart()
    {
		base.OnStart();

        // Added on start and not taken back on end.
        m_player.playerInfo.hpEx += value;
    }
}

public class Buff_EnergyFill : Buff
{
    public Buff_EnergyFill(int buffId) : base(buffId) { }

    protected override void OnStart()
    {
		base.OnStart();
		// Sets energy to value rather than adding to it.
		m_player.playerInfo.energy = value;
    }
}

public class Buff_ScoreAdd2 : Buff
{
    public Buff_ScoreAdd2(int buffId) : base(buffId) { }

    protected override void OnStart()
    {
		base.OnStart();

        // Set on start only; OnEnd leaves scoreRatio2 as it is.
        Singleton<KupaoData>.Instance.buffParms.scoreRatio2 = value;
    }
}

public class Buff_HpAdd : Buff
{
    public Buff_HpAdd(int buffId) : base(buffId) { }

    protected override void OnStart()
    {
		base.OnStart();

        // Stores the negated value, e.g. config 0.5 gives -0.5; OnEnd sets 1.
        Singleton<KupaoData>.Instance.buffParms.hpRatio = -value;
    }

	protected override void OnEnd()
    {
		base.OnEnd();

		Singleton<KupaoData>.Instance.buffParms.hpRatio = 1;
	}
}

public class Buff_GoldCoinAdd2 : Buff
{
    public Buff_GoldCoinAdd2(int buffId) : base(buffId) { }

    protected override void OnStart()
    {
		base.OnStart();

		// Set on start only; OnEnd leaves coinsRatio2 as it is.
		Singleton<KupaoData>.Instance.buffParms.coinsRatio2 = value;
    }
}

public class Buff_ScoreAdd3 : Buff
{
    public Buff_ScoreAdd3(int buffId) : base(buffId) { }

    protected override void OnStart()
    {
		base.OnStart();

		// Set on start only; OnEnd leaves scoreRatio3 as it is.
		Singleton<KupaoData>.Instance.buffParms.scoreRatio3 = value;
    }
}
