/*
 * NGUI busy overlay that sets Instance, puts its panel at depth 8 and starts hidden; Open and
 * Close toggle it along with the static isOpened flag.
 */
using UnityEngine;

public class BusyWindow : MonoBehaviour 
{
	public static BusyWindow Instance;

	public static bool isOpened = false;

	// Use this for initialization
	void Start () 
	{
		Instance = this;
		Utils.SetNGUIPanelDepth(gameObject, 8);
		Close();
	}

	public void Open()
	{
		gameObject.SetActive(true);
		isOpened = true;
	}

	public void Close()
	{
		gameObject.SetActive(false);
		isOpened = false;
	}
}
