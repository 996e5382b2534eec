/*
 * Frames an item icon. On every LateUpdate it picks the quality sprite and decides whether to show
 * a star count, reading the item catalog when isDefault is set and the player's backpack
 * otherwise. The item code comes from nItemCode or is parsed from a ResourceLoad's resource name.
 * Stars appear only when the count is non-zero and the item counts as permanent, judged by whether
 * a label or the backpack date contains a localized text. Disabling shrinks the frame to zero
 * scale, and enabling restores the scale saved in data.
 */
using UnityEngine;

public class PropsBorder : MonoBehaviour {
#region 数据结构
	public class PropsBorderData
	{
		public byte quality;
		public byte permissions;
		/// <summary>
		/// Zero means the real scale has not yet been captured.
		/// </summary>
		public Vector3 localScale = Vector3.zero;
	}

	private enum PropsBorderGameObjectFlag
	{
		ITEM_TIME
	}	

	public PropsBorderData data = new PropsBorderData();
    /// <summary>
    /// Element 0, when it holds a UILabel, is the label isPermanent inspects.
    /// </summary>
    public GameObject[] PropsBorderGameObject;
	public UISlicedSprite SpriteQuality;
	
#endregion
#region 组件
    public int nItemCode;//道具代码
    public ResourceLoad resourceLoad;
    /// <summary>
    /// None stops LateUpdate; ItemCode uses nItemCode as set; ResourceLoad re-parses nItemCode from
    /// resourceLoad every frame.
    /// </summary>
    public enum ItemCodeType
    {
        None,
        ResourceLoad,
        ItemCode,
    }
    public ItemCodeType itemCodeType = ItemCodeType.ResourceLoad;
    public Transform GameObjectStar;
    public Transform GameObjectStarBack;
    /// <summary>
    /// Position the star returns to each time its roll tween restarts.
    /// </summary>
    public Vector3 starVector3 = new Vector3(42.3f,51.01f,-2);

    private TweenRoll tweenRollStar;

#endregion

#region 方法
	/// <summary>
	/// True when there is no slot 0 or it has no UILabel; otherwise true only if the label text
	/// contains the localized PANEL_VIP_NEW_INFO_TIP1 text.
	/// </summary>
	private bool isPermanent
	{
        get
        {
            if (PropsBorderGameObject.Length > 0 && PropsBorderGameObject[0].GetComponent<UILabel>() != null)
            {
                return PropsBorderGameObject[0].GetComponent<UILabel>().text.Contains(UserMgr.getInstance.languageReader[LanguageKey.PANEL_VIP_NEW_INFO_TIP1]);
            }
            return true;
        }
	}

    public bool isDefault = true;
	
	void Start()
	{
        GameObjectStar.gameObject.SetActive(false);
        GameObjectStarBack.gameObject.SetActive(false);
        // GameObjectStar must carry a TweenRoll, since PlayScoreAnim uses it without a check.
        tweenRollStar = GameObjectStar.gameObject.GetComponent <TweenRoll>();
        GameObjectStar.localPosition = starVector3;
	}

    /// <summary>
    /// The first enable records the authored scale; later enables restore it after OnDisable zeroed
    /// it.
    /// </summary>
    void OnEnable()
    {
        if (data.localScale == Vector3.zero)
        {
            data.localScale = transform.localScale;
        }
        else
        {
            transform.localScale = data.localScale;
        }
    }

    void OnDisable()
    {
        // Captures the scale first if OnEnable has not yet done so, so zeroing it below does not
        // lose it.
        if (data.localScale == Vector3.zero)
        {
            data.localScale = transform.localScale;
        }
        transform.localScale = Vector3.zero;
    }	

	void LateUpdate()
	{
        if (itemCodeType == ItemCodeType.None) return;
        if (itemCodeType == ItemCodeType.ItemCode)
        {
            if (isDefault)
            {
                // Catalog path: quality and star count come from the item definition.
                if (Singleton<ItemInformationManager>.instance[nItemCode] != null)
                {
                    SpriteQuality.spriteName = "Quality" + Singleton<ItemInformationManager>.instance[nItemCode].quality;
                    if (Singleton<ItemInformationManager>.instance[nItemCode].star == 0 || !isPermanent)
                    {
                        GameObjectStar.gameObject.SetActive(false);
                        GameObjectStarBack.gameObject.SetActive(false);
                    }
                    else
                    {
                        PlayScoreAnim(Singleton<ItemInformationManager>.instance[nItemCode].star);
                    }
                }
            }
            else
            {
                // Backpack path: the quality is the owned item's, the star count is looked up in
                // the catalog by that quality, and permanence is read from the item's date text
                // rather than the label.
                if (Singleton<BackpackManager>.instance[nItemCode] != null)
                {
                    SpriteQuality.spriteName = "Quality" + Singleton<BackpackManager>.instance[nItemCode].quality;
                    if (Singleton<ItemInformationManager>.instance[nItemCode].starArray((int)Singleton<BackpackManager>.instance[nItemCode].quality) == 0
                         || !Singleton<BackpackManager>.instance[nItemCode].date.Contains(UserMgr.getInstance.languageReader[LanguageKey.PANEL_VIP_NEW_INFO_TIP1]))
                    {
                        GameObjectStar.gameObject.SetActive(false);
                        GameObjectStarBack.gameObject.SetActive(false);
                    }
                    else
                    {
                        PlayScoreAnim(Singleton<ItemInformationManager>.instance[nItemCode].starArray(Singleton<BackpackManager>.instance[nItemCode].quality));
                    }
                }
            }
        }
        else if (itemCodeType == ItemCodeType.ResourceLoad)
        {
            if (resourceLoad != null && resourceLoad.resourceName != null)
            {
                // resourceName must be a decimal integer string, since int.Parse throws otherwise.
                nItemCode = int.Parse(resourceLoad.resourceName);
                if (Singleton<ItemInformationManager>.instance[nItemCode] != null)
                {
                    if (isDefault)
                    {
                        SpriteQuality.spriteName = "Quality" + Singleton<ItemInformationManager>.instance[nItemCode].quality;
                        if (Singleton<ItemInformationManager>.instance[nItemCode].star == 0 || !isPermanent)
                        {
                            GameObjectStar.gameObject.SetActive(false);
                            GameObjectStarBack.gameObject.SetActive(false);
                        }
                        else
                        {
                            PlayScoreAnim(Singleton<ItemInformationManager>.instance[nItemCode].star);
                        }
                    }
                    else
                    {
                        if (Singleton<BackpackManager>.instance[nItemCode] != null)
                        {
                            SpriteQuality.spriteName = "Quality" + Singleton<BackpackManager>.instance[nItemCode].quality;
                            if (Singleton<ItemInformationManager>.instance[nItemCode].starArray((int)Singleton<BackpackManager>.instance[nItemCode].quality) == 0
                            || !Singleton<BackpackManager>.instance[nItemCode].date.Contains(UserMgr.getInstance.languageReader[LanguageKey.PANEL_VIP_NEW_INFO_TIP1])
                            )
                            {
                                GameObjectStar.gameObject.SetActive(false);
                                GameObjectStarBack.gameObject.SetActive(false);
                            }
                            else
                            {
                                PlayScoreAnim(Singleton<ItemInformationManager>.instance[nItemCode].starArray(Singleton<BackpackManager>.instance[nItemCode].quality));
                            }
                        }
                    }
                }
            }
            else
            {
                // Without a resource name the frame shows Quality0 and no stars.
                SpriteQuality.spriteName = "Quality0";
                GameObjectStar.gameObject.SetActive(false);
                GameObjectStarBack.gameObject.SetActive(false);
            }
        }
	}

    /// <summary>
    /// Called every frame while stars are shown, so the roll restarts only when the score differs
    /// from its current target: with to already 3, a score of 3 does nothing, while 4 sets from and
    /// to to 4, resets the tween, moves the star back and plays.
    /// </summary>
    private void PlayScoreAnim(int score)
    {
        GameObjectStar.gameObject.SetActive(true);
        GameObjectStarBack.gameObject.SetActive(true);
        if (score != tweenRollStar.to)
        {
            tweenRollStar.from = score;
            tweenRollStar.to = score;
            tweenRollStar.Reset();
            GameObjectStar.localPosition = starVector3;
            tweenRollStar.Play(true);
        }
    }
#endregion
}
