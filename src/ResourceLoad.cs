/*
 * Instantiates basePath + name as a child of this object. The asset comes directly from Resources,
 * or asynchronously through AssetManager when dynamic (folder "Data") or when basePath is
 * "Avatar2D/" (empty folder, with numeric names mapped to item icons). Changing resourceName runs
 * Refresh, which destroys the old child and unloads the old async asset before loading the new
 * one; OnLoadFinish matches each result to the current name.
 */
using UnityEngine;

[AddComponentMenu("UI/Resource/Resource Load")]
public class ResourceLoad : MonoBehaviour {
	public string basePath;
	public bool adjustDepth;
	public bool dynamic;
	
	public string resourceName {
		get {
			return _resourceName;
		}
		set {
			if (_resourceName != value) Refresh(value);
		}
	}
	
	private string _resourceName;
	private GameObject _child;
	
	void OnDestroy() {
		if (!string.IsNullOrEmpty(_resourceName) && (basePath == "Avatar2D/" || dynamic)) {
			if (_child != null) DestroyImmediate(_child);
			AssetManager<GameObject>.instance.Unload(basePath + _resourceName, _resourceName, OnLoadFinish);
		}
	}
	
	void OnLoadFinish(GameObject asset, object[] args) {
		// args[0] is the name passed to LoadAsset; a result for an older name is unloaded instead
		// of shown, with the same "Avatar2D/" scale change an unload in Refresh makes.
		string name = (string)args[0];
		if (name != _resourceName){
			if (basePath == "Avatar2D/") {
				Vector3 v = transform.localScale;
				v *= 1.2075472f;
				v.z = 1;
				transform.localScale = v;
			}
			AssetManager<GameObject>.instance.Unload(basePath + name, name, OnLoadFinish);
		} else {
			_child = Resource.LoadGameObject(asset, gameObject, adjustDepth);
		}
	}
	
	public void Refresh(string name) {
		string actualName = name;
		if (!string.IsNullOrEmpty(name) && basePath == "Avatar2D/") {
			int id = 0;
			// A numeric name is an item id; with the backpack open and an entry found, the id is
			// replaced by info[quality - 1], e.g. quality 1 reads index 0, and the name becomes
			// the icon text before its first '_', e.g. "abc_2" gives "abc".
			if (int.TryParse(name, out id)) {
				ItemInformationManager.ItemInformation info = ItemInformationManager.instance[id];
				if (info == null) return;
				if (BackpackManager.instance.IsOpenBackpack) {
					BackpackManager.BackpackInformation bpInfo = BackpackManager.instance[id];
					if (bpInfo != null) {
						id = info[bpInfo.quality - 1];
						info = ItemInformationManager.instance[id];
						if (info == null) return;
					}
				}
				actualName = info.icon.Split('_')[0];
			}
			if (_resourceName == actualName) return;
		}
		if (!string.IsNullOrEmpty(_resourceName)) {
			if (_child != null) DestroyImmediate(_child);
			if (basePath == "Avatar2D/" || dynamic) {
				if (basePath == "Avatar2D/") {
					Vector3 v = transform.localScale;
					v *= 1.2075472f;
					v.z = 1;
					transform.localScale = v;
				}
				AssetManager<GameObject>.instance.Unload(basePath + _resourceName, _resourceName, OnLoadFinish);
			}
		}
		
		// Stored before loading starts so OnLoadFinish can tell current results from stale ones.
		_resourceName = actualName;
		
		if (string.IsNullOrEmpty(actualName)) return;
		if (basePath == "Avatar2D/") {
			Vector3 v = transform.localScale;
			v *= 0.828125f;
			v.z = 1;
			transform.localScale = v;
			AssetManager<GameObject>.instance.folder = string.Empty;
			AssetManager<GameObject>.instance.LoadAsset(this, basePath + actualName, actualName, OnLoadFinish, actualName);
		} else if (dynamic) {
			AssetManager<GameObject>.instance.folder = "Data";
			AssetManager<GameObject>.instance.LoadAsset(this, basePath + actualName, actualName, OnLoadFinish, actualName);
		} else {
			_child = Resource.LoadGameObject(basePath + actualName, gameObject, adjustDepth);
		}
	}
}
