/*
 * Builds two static tables, keyed by item id, that mark which fly-away shop items start selected
 * when a task or infinite run begins. Both init methods use the same rule. Once the level set by
 * use_item_when_level_pass has a star, one random roll decides every item together. Otherwise an
 * item is selected only if the player owns at least one.
 */
using System.Collections.Generic;
using UnityEngine;

public class ItemShopDataMgr {
	public static Dictionary<int, bool> TaskStartUsingItemDict;
	public static Dictionary<int, bool> InfiniteStartUsingItemDict;

	public static void InitTaskStartUsingItemDict() {
		if (TaskStartUsingItemDict == null) {
			TaskStartUsingItemDict = new Dictionary<int, bool> ();
		} else {
			TaskStartUsingItemDict.Clear ();
		}
		int maxTaskLevel = ConfigConstantDataMgr.GetInt("use_item_when_level_pass");
		bool isPassTaskLevel = GameData.GetDungeonStar(maxTaskLevel) > 0;
		bool isAutoUsingItem = false;
		if (isPassTaskLevel) {
			// Random.Range on ints gives 0 to 99, so a configured 30 selects items on 30 of 100
			// rolls, and only when auto_choose_prop is nonzero.
			isAutoUsingItem = Random.Range (0, 100) < ConfigConstantDataMgr.GetInt("use_item_pencent") && ConfigGiftDefaultDataMgr.auto_choose_prop != 0;
		}
		List<ConfigItemShopData> flyAwayItemsList = ConfigItemShopDataMgr.GetFlyAwayItemsList (IKupaoMode.Types.Task);
		for (int i = 0; i < flyAwayItemsList.Count; i++) {
			if (flyAwayItemsList [i] != null) {
				// Add throws if the list holds two entries with the same item id.
				TaskStartUsingItemDict.Add (flyAwayItemsList [i].GetItemId(), isPassTaskLevel ? isAutoUsingItem : GameData.GetItemNum (flyAwayItemsList [i].GetItemId ()) > 0);
			}
		}
	}

	public static void InitInfiniteStartUsingItemDict() {
		if (InfiniteStartUsingItemDict == null) {
			InfiniteStartUsingItemDict = new Dictionary<int, bool> ();
		} else {
			InfiniteStartUsingItemDict.Clear ();
		}
		int maxTaskLevel = ConfigConstantDataMgr.GetInt("use_item_when_level_pass");
		bool isPassTaskLevel = GameData.GetDungeonStar(maxTaskLevel) > 0;
		bool isAutoUsingItem = false;
		if (isPassTaskLevel) {
			isAutoUsingItem = Random.Range (0, 100) < ConfigConstantDataMgr.GetInt("use_item_pencent") && ConfigGiftDefaultDataMgr.auto_choose_prop != 0;
		}
		List<ConfigItemShopData> flyAwayItemsList = ConfigItemShopDataMgr.GetFlyAwayItemsList (IKupaoMode.Types.Infinite);
		for (int i = 0; i < flyAwayItemsList.Count; i++) {
			if (flyAwayItemsList [i] != null) {
				InfiniteStartUsingItemDict.Add (flyAwayItemsList [i].GetItemId(), isPassTaskLevel ? isAutoUsingItem : GameData.GetItemNum (flyAwayItemsList [i].GetItemId ()) > 0);
			}
		}
	}

}
