using UnityEngine;

/// <summary>
/// The community hall (main hub). Its dialogs reach it through the static instance: item tips of
/// the seven-day and monthly gifts, the seven-day gift button, and the player's own avatar icon.
/// </summary>
public class StateCommunityHall : MonoBehaviour
{
    public static StateCommunityHall instance;

    public GameObject PopupMaskPanel;   // dims the hub behind its dialogs (CheckMonthDlg moves its depth)
    public GameObject ButtonSevenGift;  // opens the seven-day gift
    public GameObject SevenGiftEffect;  // glow on that button while a day can be signed
    public GameObject PanelItemTips;    // item tip: icon and name
    public ResourceLoad ItemTipsIcon;
    public UILabel ItemTipsName;
    public PanelInfoDlg PanelInfo;      // the player's header with the avatar icon

    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        if (instance == this) instance = null;
    }

    /// <summary>Shows the tip of a gift item.</summary>
    public void OnSevenGiftItemClick(int itemCode)
    {
        ItemInformationManager.ItemInformation item = Singleton<ItemInformationManager>.instance[itemCode];
        if (item == null || PanelItemTips == null) return;
        if (ItemTipsName != null) ItemTipsName.text = item.itemName;
        if (ItemTipsIcon != null) ItemTipsIcon.resourceName = itemCode.ToString();
        PanelItemTips.SetActive(true);
    }

    /// <summary>Monthly check-in item tips (LiBaoTips and CheckMonthDlg send them up to the hub).</summary>
    void OnMonthTips(int itemCode)
    {
        OnSevenGiftItemClick(itemCode);
    }

    /// <summary>Today's day is signed: the button stops glowing.</summary>
    public void SevenGiftEffectStop()
    {
        if (SevenGiftEffect != null) SevenGiftEffect.SetActive(false);
    }

    /// <summary>The whole gift is claimed: the button goes away.</summary>
    public void SevenGiftHide()
    {
        Singleton<SevenGiftInfoManager>.instance.canSeeGift = false;
        SevenGiftEffectStop();
        if (ButtonSevenGift != null) ButtonSevenGift.SetActive(false);
    }

    /// <summary>The player's avatar changed: reload it from the cache.</summary>
    public void updataIcon()
    {
        if (PanelInfo != null) PanelInfo.updataSelfIcon();
    }
}
