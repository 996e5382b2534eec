// NGUI replacement (NGUI 2.x as the project modified it): NGUITools (object helpers) and NGUIMath (widget bounds, constraining).
using UnityEngine;

public static class NGUITools
{
	/// <summary>The first enabled camera that draws the layer.</summary>
	public static Camera FindCameraForLayer(int layer)
	{
		int mask = 1 << layer;
		foreach (Object o in Object.FindObjectsOfType(typeof(Camera)))
		{
			Camera cam = (Camera)o;
			if (cam.enabled && cam.gameObject.activeInHierarchy && (cam.cullingMask & mask) != 0) return cam;
		}
		return null;
	}

	/// <summary>The nearest T on go or above it.</summary>
	public static T FindInParents<T>(GameObject go) where T : Component
	{
		if (go == null) return null;
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			T comp = t.GetComponent<T>();
			if (comp != null) return comp;
		}
		return null;
	}

	/// <summary>A new empty child on the parent's layer, at the parent's origin.</summary>
	public static GameObject AddChild(GameObject parent)
	{
		return Attach(parent, new GameObject());
	}

	/// <summary>A copy of prefab as a child of parent, at the parent's origin.</summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		return Attach(parent, (GameObject)Object.Instantiate(prefab));
	}

	/// <summary>A new child object carrying a T, named after the type.</summary>
	public static T AddChild<T>(GameObject parent) where T : Component
	{
		GameObject go = AddChild(parent);
		go.name = typeof(T).Name;
		return go.AddComponent<T>();
	}

	static GameObject Attach(GameObject parent, GameObject go)
	{
		if (parent != null)
		{
			Transform t = go.transform;
			t.parent = parent.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}

	public static bool GetActive(GameObject go) { return go != null && go.activeInHierarchy; }

	public static void SetActive(GameObject go, bool state) { if (go != null) go.SetActive(state); }

	/// <summary>Whether child is parent or lies below it.</summary>
	public static bool IsChild(Transform parent, Transform child)
	{
		if (parent == null || child == null) return false;
		for (Transform t = child; t != null; t = t.parent) if (t == parent) return true;
		return false;
	}

	/// <summary>One more than the highest widget depth under go.</summary>
	public static int CalculateNextDepth(GameObject go)
	{
		int depth = -1;
		foreach (UIWidget w in go.GetComponentsInChildren<UIWidget>(true)) depth = Mathf.Max(depth, w.depth);
		return depth + 1;
	}

	/// <summary>Gives go a box collider (made or reused) that covers its widgets, so taps can hit it.</summary>
	public static BoxCollider AddWidgetCollider(GameObject go)
	{
		if (go == null) return null;
		BoxCollider box = go.GetComponent<BoxCollider>();
		if (box == null) box = go.AddComponent<BoxCollider>();
		Bounds b = NGUIMath.CalculateRelativeWidgetBounds(go.transform, go.transform);
		box.center = b.center;
		box.size = new Vector3(b.size.x, b.size.y, 0f);
		return box;
	}
}

public static class NGUIMath
{
	public static float Lerp(float from, float to, float factor) { return from * (1f - factor) + to * factor; }

	/// <summary>The bounds of the widgets of trans and its children, in trans's own space.</summary>
	public static Bounds CalculateRelativeWidgetBounds(Transform trans) { return CalculateRelativeWidgetBounds(trans, trans, false, true); }

	public static Bounds CalculateRelativeWidgetBounds(Transform relativeTo, Transform content) { return CalculateRelativeWidgetBounds(relativeTo, content, false, true); }

	public static Bounds CalculateRelativeWidgetBounds(Transform relativeTo, Transform content, bool considerInactive) { return CalculateRelativeWidgetBounds(relativeTo, content, considerInactive, true); }

	/// <summary>
	/// The box around the widgets of content (and, with considerChildren, of everything below it) in relativeTo's
	/// space; inactive or disabled widgets count only with considerInactive. A zero box at the origin when none.
	/// </summary>
	public static Bounds CalculateRelativeWidgetBounds(Transform relativeTo, Transform content, bool considerInactive, bool considerChildren)
	{
		bool any = false;
		Bounds b = new Bounds(Vector3.zero, Vector3.zero);
		if (relativeTo == null || content == null) return b;
		UIWidget[] widgets = considerChildren ? content.GetComponentsInChildren<UIWidget>(considerInactive)
			: content.GetComponents<UIWidget>();
		foreach (UIWidget w in widgets)
		{
			if (!considerInactive && (!w.enabled || !w.gameObject.activeInHierarchy)) continue;
			Vector2 min, max;
			w.GetLocalRect(out min, out max);
			for (int i = 0; i < 4; i++)
			{
				Vector3 corner = new Vector3(i % 2 == 0 ? min.x : max.x, i < 2 ? min.y : max.y, 0f);
				Vector3 p = relativeTo.InverseTransformPoint(w.transform.TransformPoint(corner));
				if (!any) { b = new Bounds(p, Vector3.zero); any = true; }
				else b.Encapsulate(p);
			}
		}
		return b;
	}

	/// <summary>The same box in world space.</summary>
	public static Bounds CalculateAbsoluteWidgetBounds(Transform trans) { return CalculateAbsoluteWidgetBounds(trans, false, true); }

	public static Bounds CalculateAbsoluteWidgetBounds(Transform trans, bool considerInactive) { return CalculateAbsoluteWidgetBounds(trans, considerInactive, true); }

	public static Bounds CalculateAbsoluteWidgetBounds(Transform trans, bool considerInactive, bool considerChildren)
	{
		if (trans == null) return new Bounds(Vector3.zero, Vector3.zero);
		Bounds local = CalculateRelativeWidgetBounds(trans, trans, considerInactive, considerChildren);
		Bounds b = new Bounds(trans.TransformPoint(local.min), Vector3.zero);
		b.Encapsulate(trans.TransformPoint(local.max));
		b.Encapsulate(trans.TransformPoint(new Vector3(local.min.x, local.max.y, local.min.z)));
		b.Encapsulate(trans.TransformPoint(new Vector3(local.max.x, local.min.y, local.max.z)));
		return b;
	}

	/// <summary>The bounds of the sprite's inner (unstretched-border-free) area, in relativeTo's space.</summary>
	public static Bounds CalculateRelativeInnerBounds(Transform relativeTo, UISprite sprite)
	{
		if (relativeTo == null || sprite == null) return new Bounds(Vector3.zero, Vector3.zero);
		Vector2 min, max;
		sprite.GetLocalRect(out min, out max);
		Vector4 border = sprite.border;
		Vector3 scale = sprite.transform.localScale;
		float sx = scale.x != 0f ? 1f / scale.x : 0f, sy = scale.y != 0f ? 1f / scale.y : 0f;
		Vector3 a = new Vector3(min.x + border.x * sx, min.y + border.y * sy, 0f);
		Vector3 c = new Vector3(max.x - border.z * sx, max.y - border.w * sy, 0f);
		Bounds b = new Bounds(relativeTo.InverseTransformPoint(sprite.transform.TransformPoint(a)), Vector3.zero);
		b.Encapsulate(relativeTo.InverseTransformPoint(sprite.transform.TransformPoint(c)));
		return b;
	}

	/// <summary>
	/// The offset that brings the rect (minRect..maxRect) inside the area (minArea..maxArea) on each axis. A rect larger
	/// than the area is moved only so that it leaves no gap at either side.
	/// </summary>
	public static Vector2 ConstrainRect(Vector2 minRect, Vector2 maxRect, Vector2 minArea, Vector2 maxArea)
	{
		return new Vector2(Constrain(minRect.x, maxRect.x, minArea.x, maxArea.x), Constrain(minRect.y, maxRect.y, minArea.y, maxArea.y));
	}

	static float Constrain(float lo, float hi, float areaLo, float areaHi)
	{
		bool larger = hi - lo > areaHi - areaLo;
		if (larger ? lo > areaLo : lo < areaLo) return areaLo - lo;
		if (larger ? hi < areaHi : hi > areaHi) return areaHi - hi;
		return 0f;
	}
}
