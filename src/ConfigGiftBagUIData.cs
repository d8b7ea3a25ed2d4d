/// <summary>
/// 礼包界面表：礼包的显示样式与对应的计费点。
/// </summary>
public class ConfigGiftBagUIData : ConfigBase
{
    public int id;
    public int purchase_id;
    public int cost_type;           // 0 人民币，1 钻石
    public int content_type;        // 1 角色
    public int[] item;              // 角色 id
    public string price;            // 钻石价格 ×100
    public string gift_name;
    public string tip1_list;        // 标题图
    public int tip2_list;           // 非 0 显示标题底
    public string tip3_list;        // 图片
    public string tip4_list;        // 角标
    public string bg_flag;
    public string btn_tr;           // 按钮位置 "x,y"，空为默认
    public string tip1_tr;          // 位置 "x,y"
    public string tip3_tr;
    public string tip4_tr;

    /// <summary>
    /// Each getter returns a new two-element array; a missing or empty position gives (0, 0).
    /// </summary>
    public float[] GetTipPosition1() { return ParsePosition(tip1_tr); }
    public float[] GetTipPosition3() { return ParsePosition(tip3_tr); }
    public float[] GetTipPosition4() { return ParsePosition(tip4_tr); }
    public float[] GetBtnPosition() { return ParsePosition(btn_tr); }

    /// <summary>
    /// Parses "x,y" with the invariant culture, so the decimal separator is always a dot whatever
    /// the device locale; "12.5,-3" gives {12.5, -3}.
    /// </summary>
    private static float[] ParsePosition(string pos)
    {
        float[] xy = new float[2];
        if (string.IsNullOrEmpty(pos))
            return xy;
        string[] parts = pos.Split(',');
        // Extra parts are ignored, and a missing or unparsable part leaves 0 because TryParse
        // writes 0 on failure; "7" alone gives {7, 0}.
        for (int i = 0; i < 2 && i < parts.Length; i++)
            float.TryParse(parts[i], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out xy[i]);
        return xy;
    }
}
