/*
 * A UITweener that shows an integer as a row of digit sprites and rolls it from one value to
 * another. The digit images are the atlas sprites whose names start with namePrefix, sorted, so
 * their count sets the number base. The atlas is either assigned directly, or loaded by name
 * through AssetManager on enable and released on disable. Each OnUpdate interpolates a value and
 * splits it into digits from the least significant up. It creates child sprites on demand, puts a
 * delimiter sprite after every delimterDigit digits, hides leftover sprites and aligns the row by
 * pivot.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("NGUI/Tween/Extend/Roll")]
public class TweenRoll : UITweener
{
	public enum Pivot
	{
		Left,
		Center,
		Right
	}

	[SerializeField]
	private string mAtlasName;

	[SerializeField]
	private UIAtlas mAtlas;

	[SerializeField]
	private int mFrom;

	[SerializeField]
	private int mTo;

	[SerializeField]
	private string mPrefix = string.Empty;

	/// <summary>
	/// Digits per group between delimiter sprites. Zero means no delimiters.
	/// </summary>
	[SerializeField]
	private int mDelimterDigit = 3;

	/// <summary>
	/// Minimum digits drawn. Shorter values are padded with mSpriteNames[0].
	/// </summary>
	[SerializeField]
	private int mWeight = 1;

	/// <summary>
	/// Step per sprite when hasPadding is on. If it is zero during a rebuild, it becomes the widest
	/// matching sprite's outer width.
	/// </summary>
	[SerializeField]
	private float mMaxWidth;

	[SerializeField]
	private List<string> mSpriteNames = new List<string>();

	public string delimterName;

	public int depth;

	public TweenRoll.Pivot pivot = TweenRoll.Pivot.Right;

	public bool hasPadding;

	public bool needOppose;

	/// <summary>
	/// Child sprites in slot order, rightmost digit first, with delimiters in their own slots. This
	/// class creates them on demand and hides them, but never removes them.
	/// </summary>
	private List<UISprite> mSprites = new List<UISprite>();

	/// <summary>
	/// Local x taken in Start. Non-right pivots reset x to it before realigning, so shifts do not
	/// pile up.
	/// </summary>
	private float mCenter;

	private bool mDisabled;

	/// <summary>
	/// Cached digit-to-slot ratio, where 0 means not yet computed.
	/// </summary>
	private float mDigitToSprite;

	public string atlasName
	{
		get
		{
			return this.mAtlasName;
		}
		set
		{
			this.mAtlasName = value;
		}
	}

	public UIAtlas atlas
	{
		get
		{
			return this.mAtlas;
		}
		set
		{
			if (this.mAtlas != value)
			{
				this.mAtlas = value;
				this.RebuildSpriteList();
			}
		}
	}

	public int from
	{
		get
		{
			return this.mFrom;
		}
		set
		{
			this.mFrom = ((value >= 0) ? value : 0);
		}
	}

	public int to
	{
		get
		{
			return this.mTo;
		}
		set
		{
			this.mTo = ((value >= 0) ? value : 0);
		}
	}

	public string namePrefix
	{
		get
		{
			return this.mPrefix;
		}
		set
		{
			if (this.mPrefix != value)
			{
				this.mPrefix = value;
				this.RebuildSpriteList();
			}
		}
	}

	public int delimterDigit
	{
		get
		{
			return this.mDelimterDigit;
		}
		set
		{
			this.mDelimterDigit = ((value >= 0) ? value : 0);
			this.mDigitToSprite = 0f;
		}
	}

	public int weight
	{
		get
		{
			return this.mWeight;
		}
		set
		{
			this.mWeight = ((value >= 1) ? value : 1);
		}
	}

	public float maxWidth
	{
		get
		{
			return this.mMaxWidth;
		}
		set
		{
			this.mMaxWidth = ((value >= 0f) ? value : 0f);
		}
	}

	public float digitToSprite
	{
		get
		{
			if (Mathf.Approximately(this.mDigitToSprite, 0f))
			{
				// With a delimiter after every group, digit i goes to slot floor(i·(n+1)/n). For n
				// = 3 the ratio is 4/3, so digit 3 goes to slot 4 and slot 3 holds the delimiter.
				// n = 0 gives 1.
				this.mDigitToSprite = ((this.delimterDigit != 0) ? (((float)this.delimterDigit + 1f) / (float)this.delimterDigit) : 1f);
			}
			return this.mDigitToSprite;
		}
	}

	public int changeTo
	{
		set
		{
			if (this.to == value)
			{
				return;
			}
			// Setting both ends to the target shows the final value without a roll. Nothing
			// happens when to already equals it.
			this.to = (this.from = value);
			this.Play(true);
		}
	}

	private void Start()
	{
		this.mCenter = base.transform.localPosition.x;
		// Without an atlas name the serialized atlas is used directly. A named atlas builds its
		// list when loading reports back in OnAtlasLoadFinish.
		if (string.IsNullOrEmpty(this.mAtlasName))
		{
			this.RebuildSpriteList();
		}
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		if (!string.IsNullOrEmpty(this.mAtlasName))
		{
			// The asset name is the part after the last slash, e.g. UI/Digits gives Digits. With
			// no slash the whole string is used.
			string text = this.mAtlasName.Substring(this.mAtlasName.LastIndexOf("/") + 1);
			Singleton<AssetManager<UIAtlas>>.instance.folder = "Atlas";
			Singleton<AssetManager<UIAtlas>>.instance.LoadAsset(this, this.mAtlasName, text, new AssetManager<UIAtlas>.OnLoadFinish(this.OnAtlasLoadFinish), new object[0]);
		}
	}

	private void OnDisable()
	{
		if (!string.IsNullOrEmpty(this.mAtlasName))
		{
			string text = this.mAtlasName.Substring(this.mAtlasName.LastIndexOf("/") + 1);
			// Passes the same path, name and callback as the load in OnEnable.
			Singleton<AssetManager<UIAtlas>>.instance.Unload(this.mAtlasName, text, new AssetManager<UIAtlas>.OnLoadFinish(this.OnAtlasLoadFinish));
		}
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		if (this.mSpriteNames.Count == 0)
		{
			return;
		}
		// Linear interpolation truncated toward zero: from 0 to 1000 at factor 0.5 shows 500.
		int num = (int)((double)this.from * (1.0 - (double)factor) + (double)this.to * (double)factor);
		int num2 = 0;
		do
		{
			// With ten sprite names, 1234 yields name indices 4, 3, 2, 1 from right to left.
			int index = num % this.mSpriteNames.Count;
			int num3 = Mathf.FloorToInt((float)num2 * this.digitToSprite);
			// After each full group, the slot just before this digit holds the delimiter. It is
			// created when the list ends exactly there, and reactivated because an earlier,
			// shorter value may have hidden it.
			if (this.delimterDigit != 0 && num2 != 0 && num2 % this.delimterDigit == 0)
			{
				if (this.mSprites.Count == num3 - 1)
				{
					this.AddSprite(this.delimterName);
				}
				this.mSprites[num3 - 1].gameObject.SetActive(true);
			}
			// A sprite is appended only when the list ends at the needed slot, so later updates
			// reuse existing sprites.
			if (this.mSprites.Count == num3)
			{
				this.AddSprite(this.mSpriteNames[index]);
			}
			this.mSprites[num3].spriteName = this.mSpriteNames[index];
			this.mSprites[num3].gameObject.SetActive(true);
			num /= this.mSpriteNames.Count;
			num2++;
		}
		while (num != 0 || num2 < this.weight);
		// Hides every slot after the last digit's slot, including delimiters a shorter value no
		// longer needs.
		for (int i = Mathf.FloorToInt((float)(num2 - 1) * this.digitToSprite) + 1; i != this.mSprites.Count; i++)
		{
			this.mSprites[i].gameObject.SetActive(false);
		}
		// Right pivot keeps ConstrainToBounds' layout, which places each new sprite left of the
		// previous one unless needOppose is set.
		if (this.pivot == TweenRoll.Pivot.Right)
		{
			return;
		}
		// x is first reset to mCenter, then the row's world bounds decide the shift. Left moves
		// the bounds' left edge onto the origin, and Center moves their centre there.
		base.transform.localPosition += new Vector3(this.mCenter - base.transform.localPosition.x, 0f);
		Bounds bounds = NGUIMath.CalculateAbsoluteWidgetBounds(base.transform, false, false);
		if (this.pivot == TweenRoll.Pivot.Left)
		{
			base.transform.position -= new Vector3(bounds.min.x - base.transform.position.x, 0f);
		}
		else
		{
			base.transform.position -= new Vector3(bounds.center.x - base.transform.position.x, 0f);
		}
	}

	private void AddSprite(string spriteName)
	{
		UISprite uISprite = NGUITools.AddChild<UISprite>(base.gameObject);
		uISprite.depth = this.depth;
		uISprite.name = "Sprite " + (this.mSprites.Count + 1);
		// A directly assigned atlas is shared by all sprites. With an atlas name, each sprite
		// instead gets the full name and these flags.
		if (string.IsNullOrEmpty(this.mAtlasName))
		{
			uISprite.atlas = this.atlas;
		}
		else
		{
			uISprite.needLoaded = true;
			uISprite.isInternal = false;
			uISprite.Special = true;
			uISprite.atlasFullName = this.mAtlasName;
		}
		uISprite.spriteName = spriteName;
		this.mSprites.Add(uISprite);
		this.ConstrainToBounds();
	}

	private void ConstrainToBounds()
	{
		if (this.mSprites.Count == 0)
		{
			return;
		}
		Transform transform = this.mSprites[this.mSprites.Count - 1].transform;
		if (this.hasPadding)
		{
			// From a zero start, slot n ends at x = −n·mMaxWidth, so with a width of 30 the third
			// sprite sits at −60.
			transform.localPosition -= new Vector3((float)(this.mSprites.Count - 1) * this.mMaxWidth - transform.localPosition.x, 0f);
		}
		else if (this.mSprites.Count > 1)
		{
			// Without padding, the new sprite moves by the distance from its right edge to the
			// previous sprite's left edge: leftward, or rightward when needOppose is set.
			Bounds bounds = NGUIMath.CalculateAbsoluteWidgetBounds(transform, false, false);
			Bounds bounds2 = NGUIMath.CalculateAbsoluteWidgetBounds(this.mSprites[this.mSprites.Count - 2].transform, false, false);
			if (this.needOppose)
			{
				transform.position += new Vector3(bounds.max.x - bounds2.min.x, 0f, 0f);
			}
			else
			{
				transform.position -= new Vector3(bounds.max.x - bounds2.min.x, 0f, 0f);
			}
		}
		this.mSprites[this.mSprites.Count - 1].MakePixelPerfect();
	}

	private void OnAtlasLoadFinish(UIAtlas asset, params object[] args)
	{
		this.mAtlas = asset;
		this.RebuildSpriteList();
	}

	private void RebuildSpriteList()
	{
		// Clearing first means a missing atlas leaves no names, and OnUpdate then draws nothing.
		this.mSpriteNames.Clear();
		if (this.atlas == null)
		{
			return;
		}
		// mMaxWidth is measured only when it is zero, so a width that is already set is kept.
		bool flag = this.mMaxWidth == 0f;
		List<UIAtlas.Sprite> spriteList = this.atlas.spriteList;
		for (int i = 0; i < spriteList.Count; i++)
		{
			UIAtlas.Sprite sprite = spriteList[i];
			if (string.IsNullOrEmpty(this.namePrefix) || sprite.name.StartsWith(this.namePrefix))
			{
				this.mSpriteNames.Add(sprite.name);
				if (flag)
				{
					this.mMaxWidth = Mathf.Max(this.mMaxWidth, (float)sprite.outer.width);
				}
			}
		}
		if (this.mSpriteNames.Count == 0)
		{
			return;
		}
		// Sorting fixes which sprite stands for each digit: index i of this list is drawn for
		// digit value i.
		this.mSpriteNames.Sort();
	}

	/// <summary>
	/// The atlas and namePrefix setters rebuild the name list when their value changes, and the
	/// delimterDigit setter clears the cached ratio.
	/// </summary>
	public static TweenRoll Begin(GameObject go, float duration, UIAtlas atlas, int from, int to, string namePrefix, string delimterName, int delimterDigit)
	{
		TweenRoll tweenRoll = UITweener.Begin<TweenRoll>(go, duration);
		tweenRoll.atlas = atlas;
		tweenRoll.from = from;
		tweenRoll.to = to;
		tweenRoll.namePrefix = namePrefix;
		tweenRoll.delimterName = delimterName;
		tweenRoll.delimterDigit = delimterDigit;
		return tweenRoll;
	}
}
