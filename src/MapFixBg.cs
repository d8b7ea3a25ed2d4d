/*
 * Keeps the target's local Y at the offset from this object's local Y that was taken in Awake, and
 * holds the target's local X and Z at their starting values.
 */
using UnityEngine;

public class MapFixBg : MonoBehaviour {

	public Transform target;
	private float myposY;
	private float targetposY;
    private float DistanceY;
    private float targetposX;
    private float targetposZ;
    
    void Awake(){
		myposY = this.transform.localPosition.y;//背景图
		targetposY = target.localPosition.y;//游戏地图
        DistanceY = myposY - targetposY;
        targetposX = target.localPosition.x;
        targetposZ = target.localPosition.z;

	}

	// Update is called once per frame
	void Update () {
        target.localPosition = new Vector3(targetposX, this.transform.localPosition.y - DistanceY, targetposZ);
	}
}
