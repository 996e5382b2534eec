/*
 * Base for components needing the required Resource component, found lazily through GetComponent
 * and then cached.
 */
using UnityEngine;

/// <summary>
/// 使用Resource机制的类
/// </summary>
[RequireComponent(typeof(Resource))]
public abstract class ResourceHandler : MonoBehaviour {
	[SerializeField]private Resource _resource;
	
	public Resource resource {
		get {
			if (_resource == null) _resource = GetComponent<Resource>();
			return _resource;
		}
	}
}
