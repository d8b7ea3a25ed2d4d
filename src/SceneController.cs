/*
 * Builds the root object of a run's scene in code. Create makes a KupaoScene object and a
 * DynamicObjects child, and stores the child's transform for spawned items. Destroying the root
 * therefore also removes everything parented under it.
 */
using UnityEngine;

/// <summary>
/// 当前跑酷场景的根节点：动态物体（道具、金币）挂在 dynamicObjectsTransform 下。
/// </summary>
public class SceneController : MonoBehaviour
{
	public enum Types
	{
		Normal,
		Boss,
	}

	/// <summary>
	/// Stays Normal for a component added without Create.
	/// </summary>
	public Types type = Types.Normal;
	public Transform dynamicObjectsTransform;

	/// <summary>
	/// 建立场景根节点和动态物体节点。
	/// </summary>
	public static SceneController Create(Types type)
	{
		GameObject go = new GameObject("KupaoScene");
		SceneController scene = go.AddComponent<SceneController>();
		scene.type = type;
		GameObject dynamicObjects = new GameObject("DynamicObjects");
		dynamicObjects.transform.parent = go.transform;
		scene.dynamicObjectsTransform = dynamicObjects.transform;
		return scene;
	}
}
