/// <summary>
/// 快速反应事件：HUD 按方向显示提示箭头（Max 表示隐藏提示）。
/// </summary>
public class QTE
{
	public enum Types
	{
		Up,
		Down,
		Left,
		Right,
		Max,
	}
}
