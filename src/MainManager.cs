using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 主城管理: the character models of the city screen (one per player id, loaded once and
/// reused) and their level-up effect.
/// </summary>
public class MainManager : Module<MainManager>
{
    private Dictionary<int, GameObject> m_players = new Dictionary<int, GameObject>();
    private GameObject m_levelupEffect;

    /// <summary>
    /// Gives the model of that player, inactive, with its CityPlayer.
    /// </summary>
    public void LoadPlayer(int playerId, Action<GameObject> onLoaded)
    {
        GameObject go;
        if (!m_players.TryGetValue(playerId, out go) || go == null)
        {
            go = Utils.Instantiate(Singleton<AssetMgr>.Instance.LoadPrefab(string.Format("CityPlayer_{0}", playerId)), null);
            go.SetActive(false);
            if (go.GetComponent<CityPlayer>() == null)
            {
                go.AddComponent<CityPlayer>();
            }
            m_players[playerId] = go;
        }
        go.SetActive(false);
        if (onLoaded != null)
        {
            onLoaded(go);
        }
    }

    public void HideAllPlayer()
    {
        foreach (GameObject go in m_players.Values)
        {
            if (go != null)
            {
                go.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Gives the level-up effect (one object, reused), inactive.
    /// </summary>
    public void LoadLevelupEffect(Action<GameObject> onLoaded)
    {
        if (m_levelupEffect == null)
        {
            m_levelupEffect = Utils.Instantiate(Singleton<AssetMgr>.Instance.LoadPrefab("role_huluwalvup_effect01"), null);
        }
        if (m_levelupEffect == null)
            return;
        m_levelupEffect.SetActive(false);
        if (onLoaded != null)
        {
            onLoaded(m_levelupEffect);
        }
    }
}
