using UnityEngine;

/// <summary>
/// The wardrobe (backpack) panel. OnStart asks the server for the items and shows those of the
/// chosen quality (ModelLocator.cabineQuality); a double click equips or uses the selected item.
/// </summary>
public class CabinetDlg : EventBehaviour
{
    public GridIntContents backpackContents;    // item codes shown in the grid
    public PanelStarForce starForce;            // in strengthen mode (StateRoom.OpenForceDlg): forces the selected item

    UIResourceGrid backpackGrid
    {
        get { return backpackContents == null ? null : backpackContents.GetComponent<UIResourceGrid>(); }
    }

    /// <summary>Opens the panel; requestItems asks the server for the wardrobe again.</summary>
    public void OnStart(bool requestItems)
    {
        Singleton<BackpackManager>.instance.state = gameObject;
        Singleton<BackpackManager>.instance.IsOpenBackpack = true;
        if (requestItems)
        {
            Singleton<BackpackManager>.instance.OnHoWardrobeItemReq();
            // in strengthen mode the item answer only counts the materials: the items come with the wardrobe's
            if (ModelLocator.getInstance.isStrength) Singleton<BackpackManager>.instance.OnHoWardrobeReq();
        }
        SelectType();
    }

    /// <summary>Opened as the room's tools panel (StateRoom.OpenToolDlg sends OnStart without a value): asks for the items.</summary>
    void OnStart()
    {
        OnStart(true);
    }

    /// <summary>HO_WARDROBE_ITEM_ACK: store the items and show them.</summary>
    void OnHoWardrobeItemAck(Message msg)
    {
        Singleton<BackpackManager>.instance.OnHoWardrobeItemAck(msg);
        SelectType();
    }

    /// <summary>HO_WARDROBE_ACK: the items the star-force may take.</summary>
    void OnHoWardrobeAck(Message msg)
    {
        Singleton<BackpackManager>.instance.OnHoWardrobeAck(msg);
        SelectType();
    }

    /// <summary>The grid's selection changed: in strengthen mode the star-force panel takes the item.</summary>
    void OnSelectionChange(GameObject grid)
    {
        if (ModelLocator.getInstance.isStrength && backpackContents.selectedItem != null)
        {
            starForce.setItemCode = (int)backpackContents.selectedItem;
        }
    }

    /// <summary>Shows the items of the quality picked in CabinetAndToolsCheck (0 = all).</summary>
    void SelectType()
    {
        if (backpackContents == null) return;
        backpackContents.intContents = Singleton<BackpackManager>.instance.ToolsGetParts(ModelLocator.getInstance.cabineQuality);
        backpackGrid.refreshCount = 0;
        backpackGrid.refreshCount = backpackContents.intContents.Count;
    }

    void OnItemDoubleClick()
    {
        object item = backpackContents.selectedItem;
        if (item != null)
        {
            Singleton<BackpackManager>.instance.OnHoDblClickReq((int)item);
        }
    }

    public void CloseCabinetDlg()
    {
        Singleton<BackpackManager>.instance.IsOpenBackpack = false;
        if (backpackGrid != null) backpackGrid.refreshCount = 0;
        gameObject.SetActive(false);
        if (transform.parent != null) transform.parent.gameObject.SetActive(false);
    }
}
