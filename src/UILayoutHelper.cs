/*
 * Records the screen size into resolution on each OnGUI call and exposes the last awakened
 * instance statically.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UILayoutHelper : MonoBehaviour {
	private Vector2 _resolution = Vector2.zero;
	
	public static UILayoutHelper instance = null;
	
	public Vector2 resolution {
		get {
			return _resolution;
		}
	}
	
	void Awake() {
		instance = this;
	}
	
	void OnGUI() {
		_resolution.x = Screen.width;
		_resolution.y = Screen.height;
	}
}
