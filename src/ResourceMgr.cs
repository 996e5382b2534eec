/*
 * A lazily created singleton; assigning null makes the next read build a new instance.
 */
using UnityEngine;

public class ResourceMgr {
	private static ResourceMgr _instance;

	public static ResourceMgr instance {
		get {
			if(_instance == null){
				_instance = new ResourceMgr();
			}
			return _instance;
		}
		set {
			_instance = value;
		}
	}
}
