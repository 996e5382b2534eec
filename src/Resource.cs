/*
 * Describes one asset by resourcePath and loads it either synchronously from Resources (resource)
 * or asynchronously through the shared AssetManager (bundle, completed by OnBundleLoadFinish),
 * stripping an extension only when the last dot follows the last slash. The static LoadGameObject
 * overloads instantiate a prefab under a parent and keep the prefab's own local transform. They
 * can shift its widget depths above those already under the parent's panel, and they copy the
 * parent's layer down the hierarchy.
 */
using UnityEngine;

/// <summary>
/// 处理资源加载
/// </summary>
[AddComponentMenu("UI/Resource/Resource")]
public class Resource : MonoBehaviour {
	
	/// <summary>
	/// 动态加载 正常的Bundle资源
	/// </summary>
	public bool dynamicLoading;
	
	/// <summary>
	/// 在Resource文件夹下的加载路径
	/// </summary>
	public string resourcePath;
	
	/// <summary>
	/// 资源类型
	/// </summary>
	public System.Type resourceType = typeof(GameObject);
	
	/// <summary>
	/// Resource.Load方法加载的Object
	/// </summary>
	public Object resource {
		// A cached object is kept only while its name matches the file part of resourcePath: for
		// "UI/Mask.prefab" slash 2 and dot 7 give Substring(3, 4) = "Mask"; a mismatch reloads,
		// and a failed load leaves null so the next read retries.
		get {
			if (_resource != null) {
				int lastSlash = resourcePath.LastIndexOf("/");
				int lastDot = resourcePath.LastIndexOf(".");
				lastDot = lastDot == -1 ? resourcePath.Length : lastDot;
				if (_resource.name != resourcePath.Substring(lastSlash + 1, lastDot - lastSlash - 1)) {
					_resource = null;
				}
			}
			if (_resource == null) {
				int lastSlash = resourcePath.LastIndexOf("/");
				int lastDot = resourcePath.LastIndexOf(".");
				_resource = Resources.Load(lastDot > lastSlash ? resourcePath.Substring(0, lastDot) : resourcePath, resourceType);
			}
			return _resource;
		}
	}
	
	/// <summary>
	/// Bundle方式读取的资源
	/// </summary>
	public Bundle bundle {
		// Each read with the same path returns the same Bundle; a different path unloads the old
		// one first, and a new Bundle stays isDone false until OnBundleLoadFinish fills it.
		get {
			int lastSlash = resourcePath.LastIndexOf("/");
			int lastDot = resourcePath.LastIndexOf(".");
			string path = lastDot > lastSlash ? resourcePath.Substring(0, lastDot) : resourcePath;
			string name = path.Substring(path.LastIndexOf("/") + 1);
			if (_bundle != null && _bundle.name != path) {
				UnloadBundle();
			}
			if (_bundle == null) {
				_bundle = new Bundle();
				_bundle.name = path;
				AssetManager<GameObject>.instance.folder = "Data";
				AssetManager<GameObject>.instance.LoadAsset(this, path, name, OnBundleLoadFinish);
			}
			return _bundle;
		}
	}
	
	/// <summary>
	/// 当时资源是否正在加载
	/// </summary>
	public bool isLoading {
		get {
			return _bundle != null && !_bundle.isDone;
		}
	}
	
	private Object _resource;
	private Bundle _bundle;
	
	void OnDestroy() {
		
	}
	
	void OnBundleLoadFinish(GameObject asset, object[] args) {
		_bundle.resource = asset;
		_bundle.isDone = true;
	}
	
	/// <summary>
	/// 卸载Bundle资源
	/// </summary>
	public void UnloadBundle() {
		// Unload is called with the same path, name and callback as the load; clearing _bundle
		// makes the next bundle read start a new load.
		if (_bundle != null) {
			string name = _bundle.name.Substring(_bundle.name.LastIndexOf("/") + 1);
			AssetManager<GameObject>.instance.Unload(_bundle.name, name, OnBundleLoadFinish);
			_bundle = null;
		}
	}
	
	public static GameObject LoadGameObject(string resourcePath, GameObject parent, bool adjustDepth) {
		int lastSlash = resourcePath.LastIndexOf("/");
		int lastDot = resourcePath.LastIndexOf(".");
		Object resource = Resources.Load(lastDot > lastSlash ? resourcePath.Substring(0, lastDot) : resourcePath, typeof(GameObject));
		return resource == null ? null : LoadGameObject(resource, parent, adjustDepth);
	}
	public static GameObject LoadGameObject(Resource resource, GameObject parent, bool adjustDepth) {
		return resource.resource == null ? null : LoadGameObject(resource.resource, parent, adjustDepth);
	}
	public static GameObject LoadGameObject(Object resource, GameObject parent, bool adjustDepth) {
		UIPanel panel = UIPanel.Find(parent.transform);
		int depth = NGUITools.CalculateNextDepth(panel == null ? parent : panel.gameObject);
		GameObject go = resource as GameObject;
		UISprite spr = go.GetComponent<UISprite>();
		if (spr != null) {
			spr.MakePixelPerfect();
		}
		// NGUITools.AddChild resets the new child's local transform, so the prefab's own position,
		// rotation and scale are saved here and reapplied.
		Vector3 localPos = go.transform.localPosition;
		Quaternion localRot = go.transform.localRotation;
		Vector3 localScale = go.transform.localScale;
		GameObject child = NGUITools.AddChild(parent, resource as GameObject);
		child.transform.localPosition = localPos;
		child.transform.localRotation = localRot;
		child.transform.localScale = localScale;
		child.name = go.name;
		if (adjustDepth) {
			UIWidget[] ws = child.GetComponentsInChildren<UIWidget>();
			// Widgets are sorted by depth and shifted so the lowest sits at the next free depth
			// and gaps are kept, e.g. next depth 10 and depths 3, 5 become 10, 12.
			System.Array.Sort(ws, delegate(UIWidget x, UIWidget y){
				return x.depth < y.depth ? -1 : x.depth > y.depth ? 1 : 0;
			});
			int from = ws == null || ws.Length == 0 ? 0 : ws[0].depth;
			foreach (UIWidget w in ws) w.depth = depth + w.depth - from;
		}
		if (parent != null){
			Traversal(parent.transform);
		}
		return child;
	}
	/// <summary>
	/// Each child is activated briefly, given the root's layer and then restored to its active
	/// state; recursion stops below objects with FashionShow, which still get the layer themselves.
	/// </summary>
	private static void Traversal(Transform root){
		for (int i = 0;i != root.childCount;i++){
			Transform trans = root.GetChild(i);
			bool preActive = trans.gameObject.activeSelf;
			trans.gameObject.SetActive(true);
			trans.gameObject.layer = root.gameObject.layer;
			FashionShow c = trans.GetComponent<FashionShow>();
			if (c == null) Traversal(trans);
			trans.gameObject.SetActive(preActive);
		}
	}
	
	/// <summary>
	/// Bundle资源的容器
	/// </summary>
	public class Bundle {
		public GameObject resource;
		public string name;
		public bool isDone;
	}
}
