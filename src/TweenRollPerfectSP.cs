/*
 * Animates a number from one value to another and draws it as a row of digit sprites taken from an
 * atlas, followed by a multiplier sprite and a grade sprite. The atlas is either assigned directly
 * or loaded by path when the component is enabled. Whenever the atlas or the prefix changes,
 * RebuildSpriteList refills the sorted list of digit names. Each tween step in OnUpdate breaks the
 * current value into digits and reuses or appends child sprites through AddSprite, which lays each
 * new sprite out to the left of the last one. It then shifts the whole row to match the chosen
 * pivot.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("NGUI/Tween/Extend/Roll")]
public class TweenRollPerfectSP : UITweener
{
    /// <summary>
    /// Which edge of the row is kept at the x position recorded in Start: Right leaves the row
    /// where the sprites were laid out, while Left and Center move the row so its left edge or its
    /// middle lands on that x.
    /// </summary>
    public enum Pivot
    {
        Left,
        Center,
        Right,
    }

    [SerializeField] string mAtlasName = null;
    [SerializeField] UIAtlas mAtlas = null;
    [SerializeField] string mPrefix = string.Empty;
    [SerializeField] int mFrom = 0;
    [SerializeField] int mTo = 0;
    /// <summary>
    /// Number of digits between two delimiter sprites; 0 turns delimiters off.
    /// </summary>
    [SerializeField] int mDelimterDigit = 3;

    /// <summary>
    /// Minimum count of digits drawn, so smaller values are padded with the sprite at index 0.
    /// </summary>
    [SerializeField] int mWeight = 1;

    /// <summary>
    /// Matching sprite names in sorted order; a digit's value is used as an index into this list,
    /// and its count is the number base.
    /// </summary>
    [SerializeField] List<string> mSpriteNames = new List<string>();

    /// <summary>
    /// Slot width used when hasPadding is set; it is computed as the widest matching sprite only
    /// when it is still 0 at rebuild.
    /// </summary>
    [SerializeField] float mMaxWidth = 0;

    /// <summary>
    /// Child sprites in creation order: index 0 is the lowest digit, followed by delimiters, higher
    /// digits, the multiplier and the grade. Slots are reused across updates and only ever
    /// appended.
    /// </summary>
    List<UISprite> mSprites = new List<UISprite>();
    
    public string delimterName = null;
    public int depth = 0;
    public bool hasPadding;
    public bool needOppose;
    public Pivot pivot = Pivot.Right;
    /// <summary>
    /// Index into the five grade sprite names in OnUpdate, so it must be 0 to 4.
    /// </summary>
    public int grade;
    
    /// <summary>
    /// Atlas used to source the sprites.
    /// </summary>
    public string atlasName
    {
        get { return mAtlasName; }
        set { mAtlasName = value; }
    }

    /// <summary>
    /// Atlas used to source the sprites.
    /// </summary>
    public UIAtlas atlas
    {
        get
        {
            return mAtlas;
        }
        set
        {
            if (mAtlas != value)
            {
                mAtlas = value;
                RebuildSpriteList();
            }
        }
    }

    /// <summary>
    /// Starting value for the roll.
    /// </summary>
    public int from
    {
        get
        {
            return mFrom;
        }
        set
        {
            // Negative values are stored as 0, and OnUpdate draws digits only while from is above
            // 0.
            mFrom = value < 0 ? 0 : value;
        }
    }

    /// <summary>
    /// Ending value for the roll.
    /// </summary>
    public int to
    {
        get
        {
            return mTo;
        }
        set
        {
            mTo = value < 0 ? 0 : value;
        }
    }

    /// <summary>
    /// String prefix that will be used by the sprites.
    /// For example, the value of "exp" will force sprites such as "exp0", "exp1", "exp2", and so on.
    /// </summary>

    public string namePrefix
    {
        get
        {
            return mPrefix;
        }
        set
        {
            if (mPrefix != value)
            {
                mPrefix = value;
                RebuildSpriteList();
            }
        }
    }

    /// <summary>
    /// Desired delimter digit.
    /// </summary>
    public int delimterDigit
    {
        get
        {
            return mDelimterDigit;
        }
        set
        {
            mDelimterDigit = value < 0 ? 0 : value;
            mDigitToSprite = 0;
        }
    }

    public int weight
    {
        get
        {
            return mWeight;
        }
        set
        {
            mWeight = value < 1 ? 1 : value;
        }
    }

    float mCenter;
    void Start()
    {
        // This starting x is the anchor that the Left and Center pivots align to in OnUpdate.
        mCenter = transform.localPosition.x;

        // With no atlas path, names come from the assigned atlas right away; with a path, they
        // come when OnAtlasLoadFinish runs.
        if (string.IsNullOrEmpty(mAtlasName)) RebuildSpriteList();
    }
    bool mDisabled;

    protected override void OnEnable()
    {
        base.OnEnable();

        if (!string.IsNullOrEmpty(mAtlasName))
        {
            // The asset name is the part after the last slash, so "UI/Numbers" loads "Numbers"; a
            // path with no slash is used whole because LastIndexOf returns -1.
            string AtlasNameFile = mAtlasName.Substring(mAtlasName.LastIndexOf("/") + 1);
            AssetManager<UIAtlas>.instance.folder = "Atlas";
            AssetManager<UIAtlas>.instance.LoadAsset(this, mAtlasName, AtlasNameFile, OnAtlasLoadFinish);
        }
    }

    void OnDisable()
    {
        if (!string.IsNullOrEmpty(mAtlasName))
        {
            string AtlasNameFile = mAtlasName.Substring(mAtlasName.LastIndexOf("/") + 1);
            // Unloads with the same path, name and callback that OnEnable used to load.
            AssetManager<UIAtlas>.instance.Unload(mAtlasName, AtlasNameFile, OnAtlasLoadFinish);
        }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        // Nothing is drawn until the atlas has supplied digit names, which also keeps the modulo
        // below from dividing by zero.
        if (mSpriteNames.Count == 0)
        {
            return;
        }

        string[] aweard_sprite = { "perfect", "great", "cool", "bad", "miss" };

        int displayIndex = 0;

        if (mFrom > 0)
        {
            // Linear blend of from and to by the tween factor, truncated toward zero.
            int number = (int)(from * (1d - factor) + to * (double)factor);
            int newDigit = 0;

            // Each pass takes the lowest remaining digit in base mSpriteNames.Count. Digit n goes
            // to slot floor(n * digitToSprite), which leaves a gap before every delimterDigit-th
            // digit for the delimiter: with delimterDigit 3, digits 0, 1 and 2 use slots 0, 1 and
            // 2, slot 3 holds the delimiter and digit 3 uses slot 4.
            do
            {
                int nameIndex = number % mSpriteNames.Count;
                int spriteIndex = Mathf.FloorToInt(newDigit * digitToSprite);

                if (delimterDigit != 0 && newDigit != 0 && newDigit % delimterDigit == 0)
                {
                    // A slot is appended only when the list has reached exactly the needed index,
                    // because the loop fills slots in increasing order.
                    if(mSprites.Count == spriteIndex - 1)
                    {
                        AddSprite(delimterName);
                    }
                    mSprites[spriteIndex - 1].spriteName = delimterName;
                    mSprites[spriteIndex - 1].gameObject.SetActive(true);
                }

                if (mSprites.Count == spriteIndex)
                {
                    AddSprite(mSpriteNames[nameIndex]);
                }

                mSprites[spriteIndex].spriteName = mSpriteNames[nameIndex];
                mSprites[spriteIndex].gameObject.SetActive(true);

                number /= mSpriteNames.Count;
                newDigit += 1;
            } while (number != 0 || newDigit < weight);

            // Slot of the highest digit drawn. For example, 1200 with 10 names and delimterDigit 3
            // gives digits 0, 0, 2, 1 in slots 0, 1, 2, 4, so xIndex is 4, the multiplier takes
            // slot 5 and the grade takes slot 6.
            int xIndex = Mathf.FloorToInt((newDigit - 1) * digitToSprite);

            if (mSprites.Count == xIndex + 1)
            {
                AddSprite("x_yellow");
            }
            else
            {
                mSprites[xIndex + 1].spriteName = "x_yellow";
                mSprites[xIndex + 1].gameObject.SetActive(true);
            }

            displayIndex = xIndex + 2;

            // Hides slots left over from an earlier, longer value; the grade slot at xIndex + 2
            // stays visible.
            for (int i = xIndex + 3; i < mSprites.Count; ++i)
            {
                mSprites[i].gameObject.SetActive(false);
            }
        }

        // When from is 0 no digits or multiplier are drawn and the grade takes slot 0.
        if (mSprites.Count == displayIndex)
        {
            AddSprite(aweard_sprite[grade]);
        }
        else
        {
            mSprites[displayIndex].spriteName = aweard_sprite[grade];
            mSprites[displayIndex].gameObject.SetActive(true);
        }

        for (int i = displayIndex + 1; i < mSprites.Count; ++i)
        {
            mSprites[i].gameObject.SetActive(false);
        }

        if (pivot != Pivot.Right)
        {
            // Bounds of the whole row in the parent's space, used to move the row so its left edge
            // or centre sits at mCenter.
            Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(transform.parent, transform);

            if (pivot == Pivot.Left)
            {
                transform.localPosition += new Vector3(mCenter - bounds.min.x, 0);
            }
            else
            {
                transform.localPosition += new Vector3(mCenter - bounds.center.x, 0);
            }
        }
    }

    void AddSprite(string spriteName)
    {
        // New sprites sit under this object at the shared depth and start transparent, fading in
        // over two seconds; reused slots are not faded again.
        UISprite s = NGUITools.AddChild<UISprite>(gameObject);
        s.depth = depth;
        s.name = "Sprite " + (mSprites.Count + 1) + ":" + spriteName;

        // Without a path the sprite shares the loaded atlas; with a path it is marked to load by
        // mAtlasName instead.
        if (string.IsNullOrEmpty(mAtlasName))
        {
            s.atlas = atlas;
        }
        else
        {
            s.needLoaded = true;
            s.isInternal = false;
            s.Special = true;
            s.atlasFullName = mAtlasName;
        }

        s.spriteName = spriteName;
        s.alpha = 0f;

        TweenAlpha freezeAlpha = s.gameObject.AddComponent<TweenAlpha>();
        freezeAlpha.duration = 2f;
        freezeAlpha.delay = 0f;
        freezeAlpha.from = 0f;
        freezeAlpha.to = 1f;

        // Adding the sprite to the list first makes it the last entry, which is the one
        // ConstrainToBounds positions.
        mSprites.Add(s);
        ConstrainToBounds();
    }

    void ConstrainToBounds()
    {
        if (mSprites.Count == 0)
        {
            return;
        }

        // Only the newest sprite is moved; the others keep their earlier positions.
        UISprite lastSlots = mSprites[mSprites.Count - 1];

        if(mSprites.Count > 1)
        {
            UISprite preLastSprite = mSprites[mSprites.Count - 2];

            Bounds newBounds = NGUIMath.CalculateRelativeInnerBounds(this.transform, lastSlots);
            Bounds preBounds = NGUIMath.CalculateRelativeInnerBounds(this.transform, preLastSprite);

            if (hasPadding)
            {
                // Sets x to 2x − (n−1)·mMaxWidth for n sprites, so a sprite added at x 0 ends at
                // −(n−1)·mMaxWidth, giving fixed-width slots that run leftward.
                lastSlots.transform.localPosition -= new Vector3((mSprites.Count - 1) * mMaxWidth - lastSlots.transform.localPosition.x, 0);
            }
            else
            {
                // Without padding, the new sprite's right edge is placed against the left edge of
                // the previous sprite.
                lastSlots.transform.localPosition += new Vector3(preBounds.min.x - newBounds.max.x, 0, 0);
            }
        }

        lastSlots.MakePixelPerfect();
    }

    void OnAtlasLoadFinish(UIAtlas asset, object[] args)
    {
        mAtlas = asset;
        RebuildSpriteList();
    }

    void RebuildSpriteList()
    {
        mSpriteNames.Clear();

        if (atlas == null)
        {
            return;
        }

        // Width is measured only if none was set, and it stays fixed after the first rebuild that
        // finds a sprite.
        bool isCompute = mMaxWidth == 0;

        List<UIAtlas.Sprite> sprites = atlas.spriteList;

        foreach (UIAtlas.Sprite s in sprites)
        {
            // An empty prefix accepts every sprite in the atlas.
            if (string.IsNullOrEmpty(namePrefix) || s.name.StartsWith(namePrefix))
            {
                mSpriteNames.Add(s.name);

                if (isCompute)
                    mMaxWidth = Mathf.Max(mMaxWidth, s.outer.width);
            }
        }

        if (mSpriteNames.Count == 0)
        {
            return;
        }

        // Sorting makes each list index match its digit, as with "exp0" to "exp9".
        mSpriteNames.Sort();
    }

    /// <summary>
    /// How many times the provided digit translates to one sprite.
    /// </summary>
    float mDigitToSprite = 0;
    public float digitToSprite
    {
        get
        {
            // Computed on first read and kept until delimterDigit is set. A delimterDigit of 3 gives 4/3, so every third
            // digit skips one slot; a delimterDigit of 0 gives 1, with no gaps.
            if (Mathf.Approximately(mDigitToSprite, 0))
            {
                mDigitToSprite = delimterDigit == 0 ? 1 : (delimterDigit + 1) / (float)delimterDigit;
            }

            return mDigitToSprite;
        }
    }

    public int changeTo
    {
        set
        {
            if (to == value)
                return;
            // Because from and to are set to the same value, the replayed tween shows that value
            // at once instead of rolling to it.
            to = from = value;
            Play(true);
        }
    }

    /// <summary>
    /// Start the tweening operation.
    /// </summary>

    static public TweenRollPerfectSP Begin(GameObject go, float duration, UIAtlas atlas, int from, int to,
        string namePrefix, string delimterName, int delimterDigit)
    {
        // Each setter below rebuilds or clamps as its property defines; atlas and namePrefix both
        // refill the name list when their value changes.
        TweenRollPerfectSP comp = UITweener.Begin<TweenRollPerfectSP>(go, duration);
        comp.atlas = atlas;
        comp.from = from;
        comp.to = to;
        comp.namePrefix = namePrefix;
        comp.delimterName = delimterName;
        comp.delimterDigit = delimterDigit;

        return comp;
    }
}
