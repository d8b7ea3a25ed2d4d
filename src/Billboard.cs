/*
 * Keeps this object turned with the camera each frame: its world rotation becomes the camera's
 * rotation times its starting local rotation, using Camera.main when none is assigned.
 */
using UnityEngine;

public class Billboard : MonoBehaviour
{
	public Camera camera;
	private Quaternion direction=new Quaternion();
	
	void Start ()
	{
		direction.x=transform.localRotation.x;
		direction.y=transform.localRotation.y;
		direction.z=transform.localRotation.z;
		direction.w=transform.localRotation.w;
	}
	
	void Update ()
	{
		Camera cam=null;
		if(camera!=null)
			cam=camera;
		else
		{
			cam = Camera.main;
			if(!cam)
				return;
		}
		
		transform.rotation=cam.transform.rotation*direction;
	}
}
