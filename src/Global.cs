/*
 * Static game constants and flags, including version numbers, platform and channel ids, the window
 * delay and pickup effect names, plus Unity layer name constants and a helper that turns layer
 * names into a bitmask.
 */
using UnityEngine;


public static class GameDef
{
    public static bool IsRelease = true;

    /// <summary>
    /// Set to true only by Init.
    /// </summary>
    public static bool IsMoblieMM;
    public static bool IsShowMoreGame = false;
    public static bool IsSMSPurchase = false;
    /// <summary>
    /// When true, the back key on the main window asks for confirmation before exiting.
    /// </summary>
    public static bool HasExitOwnFlag = false;

    public static string ChannelId = "0";

    public const int Major = 1;		// 主
    public const int Minor = 4;		// 次
    public const int Revision = 0	;	// 修正
    public const int BuildNumber = 0;	// 构建

    public const int PlatformId = 6;      // 平台id

    public const string DataEyeAppId = "YOUR_DATAEYE_APP_ID";   // 网通sdk用网通的app_id

    public const string APPKEY = "YOUR_APP_KEY";

    // 窗口延迟时间(秒)
    public const float DelayTime = 1.6f;

    /// <summary>
    /// BuildNumber is left out, so these constants produce "1.4.0".
    /// </summary>
    public static string GetVersion()
    {
        return string.Format("{0}.{1}.{2}", Major, Minor, Revision);
    }

    /// <summary>
    /// 初始化游戏
    /// </summary>
    public static void Init()
    {
        IsMoblieMM = true;
    }

    /// <summary>
    /// 触发粒子效果1
    /// </summary>
    public const string Props_pickup_effect1 = "ui_coruscatetrail_001";
    /// <summary>
    /// 触发粒子效果2
    /// </summary>
    public const string Props_pickup_effect2 = "ui_coruscatetrail_002";
    /// <summary>
    /// 触发粒子效果3
    /// </summary>
    public const string Props_pickup_effect3 = "ui_coruscatetrail_003";
}


/// <summary>
/// 层级定义
/// </summary>
public static class LayerDef
{
    public const string Skybox = "Skybox";
    public const string Model = "Model";
    public const string UI_Inner = "UI_Inner";
    public const string Model_Mid = "Model_Mid";
    public const string UI = "UI";
    public const string OverlayUI = "OverlayUI";
    public                                                                                                                                                                                                                    const string Floor = "Floor";

    /// <summary>
    /// 获取遮罩码, 把不同的层屏蔽掉
    /// </summary>
    /// <param name="names">需要屏蔽的层</param>
    /// <returns>遮罩码</returns>
    public static int BitMask(params string[] names)
    {
        // Sets one bit per named layer, and an empty list gives 0. For layers 5 and 8 the mask is
        // 0x120 (288). The 0x1F keeps the shift within 0–31, so an unknown name, which NameToLayer
        // returns as −1, sets bit 31.
        int mask = 0;
        for (int i = 0; i < names.Length; ++i)
        {
            mask |= 1 << (LayerMask.NameToLayer(names[i]) & 0x1F);
        }
        return mask;
    }
}
