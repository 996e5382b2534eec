/*
 * Keeps its starting local rotation and, each LateUpdate, sets its world rotation to the layer's
 * camera rotation times that offset, so it stays facing the camera.
 */
using UnityEngine;

public class Billboard : MonoBehaviour 
{
	private	Quaternion		_direction;
	
	private	void			Awake () 
	{
		_direction.x = transform.localRotation.x;
		_direction.y = transform.localRotation.y;
		_direction.z = transform.localRotation.z;
		_direction.w = transform.localRotation.w;
	}
	
	// Update is called once per frame
	private void LateUpdate() 
	{
		transform.rotation = NGUITools.FindCameraForLayer(gameObject.layer).transform.rotation * _direction;
	}
}
