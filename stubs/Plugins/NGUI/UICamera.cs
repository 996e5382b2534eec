// NGUI replacement (NGUI 2.x): UICamera, the event sender of the UI cameras (taps, selection, raycasts into the UI).
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class UICamera : MonoBehaviour
{
	/// <summary>One finger or the mouse, as the events see it.</summary>
	public class MouseOrTouch
	{
		public Vector2 pos;
		public Vector2 delta;
		public Vector2 totalDelta;
		public GameObject current;
		public GameObject pressed;
	}

	static readonly List<UICamera> mList = new List<UICamera>();
	static GameObject mSel;
	static GameObject mLastTap;
	static float mLastTapTime;

	/// <summary>Layers whose colliders this camera sends events to (and'ed with the camera's culling mask).</summary>
	public LayerMask eventReceiverMask = -1;

	public static Camera currentCamera;
	public static MouseOrTouch currentTouch;
	public static RaycastHit lastHit;
	public static Vector2 lastTouchPosition = Vector2.zero;
	public static GameObject hoveredObject;

	public Camera cachedCamera { get { return GetComponent<Camera>(); } }

	/// <summary>The object that has the focus; changing it sends OnSelect(false) to the old one and OnSelect(true) to the new.</summary>
	public static GameObject selectedObject
	{
		get { return mSel; }
		set
		{
			if (mSel == value) return;
			GameObject old = mSel;
			mSel = value;
			if (old != null) old.SendMessage("OnSelect", false, SendMessageOptions.DontRequireReceiver);
			if (mSel != null) mSel.SendMessage("OnSelect", true, SendMessageOptions.DontRequireReceiver);
		}
	}

	void Awake() { if (!mList.Contains(this)) mList.Add(this); }
	void OnDestroy() { mList.Remove(this); }

	/// <summary>Finds the nearest enabled collider under a screen point, over every active UI camera.</summary>
	public static bool Raycast(Vector3 inPos, ref RaycastHit hit)
	{
		foreach (UICamera uc in mList)
		{
			if (uc == null || !uc.enabled || !uc.gameObject.activeInHierarchy) continue;
			Camera cam = uc.cachedCamera;
			if (cam == null || !cam.enabled || !cam.pixelRect.Contains(inPos)) continue;
			Ray ray = cam.ScreenPointToRay(inPos);
			int mask = cam.cullingMask & uc.eventReceiverMask;
			float best = float.MaxValue;
			Collider found = null;
			foreach (Object o in Object.FindObjectsOfType(typeof(Collider)))
			{
				Collider c = (Collider)o;
				float d;
				if (!c.enabled || !c.gameObject.activeInHierarchy || (mask & (1 << c.gameObject.layer)) == 0) continue;
				if (HitBox(ray, c.bounds, out d) && d < best) { best = d; found = c; }
			}
			if (found == null) continue;
			hit = new RaycastHit { point = ray.GetPoint(best), distance = best, collider = found };
			currentCamera = cam;
			return true;
		}
		return false;
	}

	/// <summary>Slab test of a ray against a box; gives the distance to the entry point.</summary>
	static bool HitBox(Ray ray, Bounds b, out float dist)
	{
		float near = float.MinValue, far = float.MaxValue;
		Vector3 o = ray.origin, d = ray.direction, lo = b.min, hi = b.max;
		for (int i = 0; i < 3; i++)
		{
			float oi = i == 0 ? o.x : i == 1 ? o.y : o.z, di = i == 0 ? d.x : i == 1 ? d.y : d.z;
			float li = i == 0 ? lo.x : i == 1 ? lo.y : lo.z, hi2 = i == 0 ? hi.x : i == 1 ? hi.y : hi.z;
			if (Mathf.Abs(di) < 1e-8f) { if (oi < li || oi > hi2) { dist = 0f; return false; } continue; }
			float t1 = (li - oi) / di, t2 = (hi2 - oi) / di;
			near = Mathf.Max(near, Mathf.Min(t1, t2));
			far = Mathf.Min(far, Mathf.Max(t1, t2));
		}
		dist = Mathf.Max(near, 0f);
		return near <= far && far >= 0f;
	}

	/// <summary>
	/// Not NGUI API: how the host (the Player's `click` command) and tests deliver a tap on one object. Like a press and
	/// release on it, it sends OnPress(true), selects it, then sends OnPress(false) and OnClick. An inactive object, or
	/// one whose collider or UIButton is switched off, gets nothing, as it could not be hit. A second tap on the same
	/// object within 0.25 s (the clock of Time.realtimeSinceStartup) also sends OnDoubleClick, as NGUI does.
	/// </summary>
	/// <summary>Not NGUI API: the host's press (true) or release (false) of one object alone, as a finger held on it
	/// between the two does; what Tap could not hit gets nothing.</summary>
	public static void Press(GameObject go, bool pressed)
	{
		if (go == null || !go.activeInHierarchy) return;
		Collider col = go.GetComponent<Collider>();
		if (col != null && !col.enabled) return;
		go.SendMessage("OnPress", pressed, SendMessageOptions.DontRequireReceiver);
	}

	public static void Tap(GameObject go)
	{
		if (go == null || !go.activeInHierarchy) return;
		Collider col = go.GetComponent<Collider>();
		UIButton button = go.GetComponent<UIButton>();
		if ((col != null && !col.enabled) || (button != null && !button.isEnabled)) return;

		currentCamera = NGUITools.FindCameraForLayer(go.layer);
		Vector3 point = col != null ? col.bounds.center : go.transform.position;
		lastTouchPosition = currentCamera != null ? (Vector2)currentCamera.WorldToScreenPoint(point) : Vector2.zero;
		lastHit = new RaycastHit { point = point, collider = col };
		currentTouch = new MouseOrTouch { pos = lastTouchPosition, current = go, pressed = go };
		hoveredObject = go;

		go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		selectedObject = go;
		go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
		go.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
		float now = Time.realtimeSinceStartup;
		if (mLastTap == go && now - mLastTapTime < 0.25f) go.SendMessage("OnDoubleClick", null, SendMessageOptions.DontRequireReceiver);
		mLastTap = go;
		mLastTapTime = now;
		currentTouch = null;
	}

	/// <summary>
	/// Not NGUI API: how the host delivers a drag of one object by a distance (in the UI's units): OnPress(true), OnDrag
	/// in ten steps, then OnPress(false), with no click, as a finger that moved.
	/// </summary>
	public static void Drag(GameObject go, Vector2 delta)
	{
		if (go == null || !go.activeInHierarchy) return;
		currentTouch = new MouseOrTouch { current = go, pressed = go, totalDelta = delta };
		go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		for (int i = 0; i < 10; i++)
		{
			currentTouch.delta = delta / 10f;
			go.SendMessage("OnDrag", delta / 10f, SendMessageOptions.DontRequireReceiver);
		}
		go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
		currentTouch = null;
	}
}
