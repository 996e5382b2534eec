/*
 * Keeps one object alive across scenes that tells DCAgent when the app resumes and when it pauses.
 */
using UnityEngine;

public class DataEye : MonoBehaviour {
	static bool instance = false;
	
	bool _start = false;
	
	void Start() {
		// The static flag is set by the first copy, so any later copy is destroyed at once and
		// only the first one reports events.
		if (instance) {
			GameObject.DestroyImmediate(this.gameObject);
			return;
		}
		
		instance = true;
		DCAgent.onResume();
		GameObject.DontDestroyOnLoad(this.gameObject);
		_start = true;
	}

	void OnApplicationPause(bool pauseStatus) {
		// Ignores pause events on a copy whose Start has not finished.
		if (!_start)
		{
			return;			
		}
		if (pauseStatus) {
			DCAgent.onPause();
		} else {
			DCAgent.onResume();
		}
	}

}
