/*
 * Holds a reward list that starts empty rather than null.
 */
using System.Collections.Generic;

// 奖励列表
public class pbRewardItemList
{
    public List<pbRewardItem> reward_list = new List<pbRewardItem>();
}
