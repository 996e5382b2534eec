// NGUI replacement (NGUI 2.x as the project modified it): widgets (UIWidget, UISprite, UISlicedSprite, UILabel, UITexture,
// UISpriteAnimation), atlases and fonts, UIPanel and UIDrawCall. Nothing is drawn; widgets keep their state and sizes.
using System.Collections.Generic;
using UnityEngine;

/// <summary>A drawable rectangle. As in NGUI 2.x its size in its parent is relativeSize times the transform's scale.</summary>
public abstract class UIWidget : MonoBehaviour
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	[SerializeField] Color mColor = Color.white;
	[SerializeField] Pivot mPivot = Pivot.Center;
	[SerializeField] int mDepth;
	Texture mTexture;

	public Color color { get { return mColor; } set { mColor = value; } }
	public float alpha { get { return mColor.a; } set { mColor.a = value; } }
	public int depth { get { return mDepth; } set { mDepth = value; } }
	public Pivot pivot { get { return mPivot; } set { mPivot = value; } }
	public virtual Texture mainTexture { get { return mTexture; } set { mTexture = value; } }

	/// <summary>Size of the widget in its own units (before the transform's scale).</summary>
	public virtual Vector2 relativeSize { get { return Vector2.one; } }
	/// <summary>Left, bottom, right, top insets of a sliced image; zero for others.</summary>
	public virtual Vector4 border { get { return Vector4.zero; } }

	/// <summary>The widget's rectangle in its own units: corner at -pivot * size.</summary>
	public void GetLocalRect(out Vector2 min, out Vector2 max)
	{
		int p = (int)mPivot;
		float fx = (p % 3) * 0.5f, fy = 1f - (p / 3) * 0.5f;
		Vector2 s = relativeSize;
		min = new Vector2(-fx * s.x, -fy * s.y);
		max = new Vector2(min.x + s.x, min.y + s.y);
	}

	/// <summary>Rounds the position to whole pixels; subclasses also size themselves from their art.</summary>
	public virtual void MakePixelPerfect()
	{
		Vector3 p = transform.localPosition;
		transform.localPosition = new Vector3(Mathf.Round(p.x), Mathf.Round(p.y), p.z);
	}
}

public class UISprite : UIWidget
{
	[SerializeField] UIAtlas mAtlas;
	[SerializeField] string mSpriteName = "";

	// Project additions: the sprite may name its atlas by path and have it loaded on start.
	public bool needLoaded;
	public bool isInternal;
	public bool Special;
	public string atlasFullName;

	public UIAtlas atlas { get { return mAtlas; } set { mAtlas = value; } }
	public string spriteName { get { return mSpriteName; } set { mSpriteName = value ?? ""; } }

	/// <summary>The atlas entry for spriteName, or null.</summary>
	public UIAtlas.Sprite sprite { get { return mAtlas != null ? mAtlas.GetSprite(mSpriteName) : null; } }

	void Start()
	{
		if (!needLoaded || string.IsNullOrEmpty(atlasFullName)) return;
		string file = atlasFullName.Substring(atlasFullName.LastIndexOf("/") + 1);
		Singleton<AssetManager<UIAtlas>>.instance.folder = "Atlas";
		Singleton<AssetManager<UIAtlas>>.instance.LoadAsset(this, atlasFullName, file, OnAtlasLoaded);
	}

	void OnAtlasLoaded(UIAtlas asset, params object[] args) { mAtlas = asset; }

	/// <summary>Scales the sprite to its pixel size in the atlas.</summary>
	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		UIAtlas.Sprite s = sprite;
		if (s != null && s.outer.width > 0f && s.outer.height > 0f)
			transform.localScale = new Vector3(s.outer.width, s.outer.height, 1f);
	}
}

/// <summary>A sprite stretched by its centre, keeping its borders.</summary>
public class UISlicedSprite : UISprite
{
	public override Vector4 border
	{
		get
		{
			UIAtlas.Sprite s = sprite;
			if (s == null) return Vector4.zero;
			return new Vector4(s.inner.xMin - s.outer.xMin, s.inner.yMin - s.outer.yMin, s.outer.xMax - s.inner.xMax, s.outer.yMax - s.inner.yMax);
		}
	}

	/// <summary>A sliced sprite keeps the size it was given.</summary>
	public override void MakePixelPerfect()
	{
		Vector3 p = transform.localPosition;
		transform.localPosition = new Vector3(Mathf.Round(p.x), Mathf.Round(p.y), p.z);
	}
}

public class UILabel : UIWidget
{
	[SerializeField] UIFont mFont;
	[SerializeField] string mText = "";
	/// <summary>Width in pixels at which lines wrap (0: no wrapping).</summary>
	public int lineWidth;
	/// <summary>Project addition: a value shown in the text, at "{0}" if the text has one, else after it.</summary>
	public string param;

	public UIFont font { get { return mFont; } set { mFont = value; } }
	public string text { get { return mText; } set { mText = value ?? ""; } }

	/// <summary>The text as shown: param put in, and wrapped at lineWidth.</summary>
	public string processedText
	{
		get
		{
			string s = mText;
			if (param != null) s = s.Contains("{0}") ? s.Replace("{0}", param) : s + param;
			return string.Join("\n", Wrap(s).ToArray());
		}
	}

	/// <summary>Glyphs are taken as half a line high wide, or a full line for wide (CJK) characters.</summary>
	static float GlyphWidth(char c) { return c >= 0x2E80 ? 1f : 0.5f; }

	List<string> Wrap(string s)
	{
		var lines = new List<string>();
		float max = lineWidth > 0 && transform.localScale.x > 0f ? lineWidth / transform.localScale.x : float.MaxValue;
		foreach (string line in s.Split('\n'))
		{
			int start = 0;
			float w = 0f;
			for (int i = 0; i < line.Length; i++)
			{
				float g = GlyphWidth(line[i]);
				if (w + g > max && i > start) { lines.Add(line.Substring(start, i - start)); start = i; w = 0f; }
				w += g;
			}
			lines.Add(line.Substring(start));
		}
		return lines;
	}

	/// <summary>Printed size in lines: widest line by the number of lines.</summary>
	public override Vector2 relativeSize
	{
		get
		{
			List<string> lines = Wrap(processedText);
			float w = 0f;
			foreach (string line in lines)
			{
				float lw = 0f;
				foreach (char c in line) lw += GlyphWidth(c);
				w = Mathf.Max(w, lw);
			}
			return new Vector2(Mathf.Max(w, 1f), lines.Count);
		}
	}
}

public class UITexture : UIWidget
{
	public Rect uvRect = new Rect(0f, 0f, 1f, 1f);

	/// <summary>Scales the widget to the texture's pixel size.</summary>
	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		Texture t = mainTexture;
		if (t != null) transform.localScale = new Vector3(t.width * uvRect.width, t.height * uvRect.height, 1f);
	}
}

/// <summary>The named sprites of one texture.</summary>
public class UIAtlas : MonoBehaviour
{
	[System.Serializable]
	public class Sprite
	{
		public string name = "Unity Bug";
		public Rect outer = new Rect(0f, 0f, 1f, 1f);
		public Rect inner = new Rect(0f, 0f, 1f, 1f);
	}

	[SerializeField] List<Sprite> sprites = new List<Sprite>();

	public List<Sprite> spriteList { get { return sprites; } set { sprites = value; } }

	public Sprite GetSprite(string name)
	{
		if (string.IsNullOrEmpty(name)) return null;
		foreach (Sprite s in sprites) if (s.name == name) return s;
		return null;
	}
}

/// <summary>A bitmap font (its glyphs are art and are not loaded here).</summary>
public class UIFont : MonoBehaviour
{
}

/// <summary>Plays the atlas sprites whose names start with namePrefix, in name order, on the UISprite beside it.</summary>
[RequireComponent(typeof(UISprite))]
public class UISpriteAnimation : MonoBehaviour
{
	[SerializeField] int mFPS = 30;
	[SerializeField] string mPrefix = "";
	[SerializeField] bool mLoop = true;
	/// <summary>Project addition: frames advance only while this is set.</summary>
	public bool isEnabled = true;

	List<string> mNames = new List<string>();
	UIAtlas mBuiltFor;
	string mBuiltPrefix;
	float mDelta;
	int mIndex;
	bool mActive = true;

	public int framesPerSecond { get { return mFPS; } set { mFPS = value; } }
	public string namePrefix { get { return mPrefix; } set { if (mPrefix != value) { mPrefix = value ?? ""; mIndex = 0; } } }
	public bool loop { get { return mLoop; } set { mLoop = value; } }
	public bool isPlaying { get { Rebuild(); return mActive && mNames.Count > 0; } }

	void Rebuild()
	{
		UISprite s = GetComponent<UISprite>();
		UIAtlas atlas = s != null ? s.atlas : null;
		if (atlas == mBuiltFor && mPrefix == mBuiltPrefix) return;
		mBuiltFor = atlas;
		mBuiltPrefix = mPrefix;
		mNames.Clear();
		if (atlas == null) return;
		foreach (UIAtlas.Sprite sp in atlas.spriteList)
			if (string.IsNullOrEmpty(mPrefix) || sp.name.StartsWith(mPrefix)) mNames.Add(sp.name);
		mNames.Sort();
	}

	void Show()
	{
		UISprite s = GetComponent<UISprite>();
		if (s != null && mIndex < mNames.Count) s.spriteName = mNames[mIndex];
	}

	void Update()
	{
		Rebuild();
		if (!isEnabled || !mActive || mNames.Count == 0 || mFPS <= 0) return;
		mDelta += Time.deltaTime;
		float rate = 1f / mFPS;
		while (mDelta >= rate && mActive)
		{
			mDelta -= rate;
			if (++mIndex >= mNames.Count)
			{
				if (mLoop) mIndex = 0;
				else { mIndex = mNames.Count - 1; mActive = false; }
			}
		}
		Show();
	}

	/// <summary>Back to the first frame, playing.</summary>
	public void Reset()
	{
		Rebuild();
		mActive = true;
		mIndex = 0;
		mDelta = 0f;
		Show();
	}

	/// <summary>Project addition: shows the last frame and stops.</summary>
	public void EndFrame()
	{
		Rebuild();
		mActive = false;
		mIndex = Mathf.Max(0, mNames.Count - 1);
		Show();
	}
}

public class UIDrawCall
{
	public enum Clipping { None, HardClip, AlphaClip, SoftClip }
}

/// <summary>Groups the widgets below it; with clipping on, only what lies in clipRange (centre x, y; size z, w) shows.</summary>
public class UIPanel : MonoBehaviour
{
	public UIDrawCall.Clipping clipping = UIDrawCall.Clipping.None;
	public Vector4 clipRange = Vector4.zero;
	public Vector2 clipSoftness = new Vector2(40f, 40f);

	public Transform cachedTransform { get { return transform; } }

	public static UIPanel Find(Transform trans) { return Find(trans, true); }

	/// <summary>The nearest panel at or above trans; when there is none one is made on the top object if asked.</summary>
	public static UIPanel Find(Transform trans, bool createIfMissing)
	{
		for (Transform t = trans; t != null; t = t.parent)
		{
			UIPanel p = t.GetComponent<UIPanel>();
			if (p != null) return p;
			if (t.parent == null && createIfMissing) return t.gameObject.AddComponent<UIPanel>();
		}
		return null;
	}

	/// <summary>Moves target so that its widgets lie inside the clip area: at once, or by a spring.</summary>
	public bool ConstrainTargetToBounds(Transform target, bool immediate)
	{
		if (clipping == UIDrawCall.Clipping.None) return false;
		Bounds b = NGUIMath.CalculateRelativeWidgetBounds(transform, target);
		float hw = clipRange.z * 0.5f, hh = clipRange.w * 0.5f;
		Vector3 offset = NGUIMath.ConstrainRect(new Vector2(b.min.x, b.min.y), new Vector2(b.max.x, b.max.y),
			new Vector2(clipRange.x - hw, clipRange.y - hh), new Vector2(clipRange.x + hw, clipRange.y + hh));
		if (offset.magnitude <= 0f) return false;
		if (immediate) target.localPosition += offset;
		else SpringPosition.Begin(target.gameObject, target.localPosition + offset, 13f).worldSpace = false;
		return true;
	}
}
