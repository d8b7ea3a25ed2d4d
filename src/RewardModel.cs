/// <summary>
/// 奖励界面的显示类型（RewardWindow 的 type 参数）。
/// </summary>
public class RewardModel
{
    public static class RewardType
    {
        public const int Type3 = 3;
        public const int Type6 = 6;
    }
}
