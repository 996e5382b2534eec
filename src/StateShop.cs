using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The shop screen (State.StateShop, scene "Shopping Mall"). The tabs show the Shop table's products of the normal,
/// VIP or rift shop (ModelLocator.ShopType picks the first); a tap puts a product into ShoppingCartManager's cart;
/// the cart shows each product with its days/times choice and coupon deduction, and the totals, all from the cart's
/// own members; Buy sends SH_BUYITEM_REQ for the selected products with their deductions.
/// </summary>
public class StateShop : EventBehaviour
{
    public GridIntContents productContents;     // item codes of the tab's products
    public GridIntContents cartContents;        // item codes in the cart
    public GameObject PanelCart;
    public UILabel LabelGold;
    public UILabel LabelDiamond;
    public UILabel LabelTotalG;
    public UILabel LabelTotalM;
    public UILabel LabelDeduction;

    ShoppingCartManager cart { get { return Singleton<ShoppingCartManager>.instance; } }

    void Start()
    {
        Singleton<ShopManager>.instance.state = gameObject;
        ModelLocator.getInstance.isStrength = false;                    // the bag's answer, not the star-force's
        Singleton<BackpackManager>.instance.OnHoWardrobeItemReq();     // the coupons the cart may use
        ShowShop(ModelLocator.getInstance.ShopType);
    }

    void OnNormalTab() { ShowShop(0); }
    void OnVIPTab() { ShowShop(1); }
    void OnRiftTab() { ShowShop(2); }

    void ShowShop(int shopType)
    {
        ModelLocator.getInstance.ShopType = (byte)shopType;
        List<int> items = new List<int>();
        foreach (int id in Singleton<ShopInformationManager>.instance.keys)
        {
            ShopInformationManager.ShopInformation info = Singleton<ShopInformationManager>.instance[id];
            if (info.shopType == shopType && !items.Contains(info.itemCode)) items.Add(info.itemCode);
        }
        productContents.intContents = items;
        Refresh(productContents);
    }

    static void Refresh(GridIntContents contents)
    {
        contents.resourceGrid.refreshCount = 0;
        contents.resourceGrid.refreshCount = contents.intContents.Count;
    }

    /// <summary>A product's tap: the item goes into the cart with its default product.</summary>
    void OnProductClick(GameObject go)
    {
        int itemCode = (int)productContents[productContents.resourceGrid.IndexOf(go.transform)];
        ShopInformationManager.ShopInformation info = Singleton<ShopInformationManager>.instance[Singleton<ItemInformationManager>.instance[itemCode].defaultProductID];
        cart.AddProduct(itemCode, (short)info.timesLimit, (short)info.dayLimit);
    }

    void OpenCart()
    {
        PanelCart.SetActive(true);
        cart.initCart();
        cartContents.intContents = cart.itemCodes;
        Refresh(cartContents);
    }

    void CloseCart()
    {
        cart.ClearDeductionInfo();
        PanelCart.SetActive(false);
    }

    /// <summary>A cart row's days/times button: the item's next product (its limits and price).</summary>
    void OnLimitClick(GameObject go)
    {
        ShoppingCartManager.CartInformation row = cart[(int)cartContents[cartContents.resourceGrid.IndexOf(go.transform)]];
        row.selectedFlag = (row.selectedFlag + 1) % row.productIDs.Count;
    }

    void Buy()
    {
        List<int> products = cart.selectedProductIDsWithDeduction;
        if (products.Count == 0)
        {
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.STATE_SHOP_CART_PURCHASE_SELECTED_TIP], new Vector3(0, 90, -250), gameObject, 0, 0, null);
            return;
        }
        List<object> request = new List<object>();
        request.Add(products.Count / 3);
        foreach (int value in products) request.Add(value);
        Singleton<ClientSocket>.instance.SendMessage((int)Major.SH_BASE, (int)SH_BASE.SH_BUYITEM_REQ, request.ToArray());
    }

    /// <summary>SH_BUYITEM_ACK: i32 result, i32 gold, i32 diamonds. A purchase leaves the cart and the coupons are asked for again.</summary>
    void MSG_SH_BUYITEM_ACK(Message msg)
    {
        msg.Clear();
        int result = 0, gold = 0, diamonds = 0;
        msg.Pop(ref result).Pop(ref gold).Pop(ref diamonds);
        UserMgr.getInstance.GCash = gold;
        UserMgr.getInstance.MCash = diamonds;
        PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.STATE_SHOP_SH_BUY_ITEM_ACK_TIP1 + Mathf.Clamp(result, 0, 15)], new Vector3(0, 90, -250), gameObject, 0, 0, null);
        if (result != 0) return;
        cart.RemoveSelected();
        cartContents.intContents = cart.itemCodes;
        Refresh(cartContents);
        Singleton<BackpackManager>.instance.OnHoWardrobeItemReq();
    }

    void MSG_HO_WARDROBEITEM_ACK(Message msg)
    {
        Singleton<BackpackManager>.instance.OnHoWardrobeItemAck(msg);
    }

    // The cells show what the grids hold: a product's name and price; a cart row's name, limit, deduction and cost.
    void LateUpdate()
    {
        LabelGold.text = UserMgr.getInstance.GCash.ToString();
        LabelDiamond.text = UserMgr.getInstance.MCash.ToString();
        for (int i = 0; i < productContents.intContents.Count; i++)
        {
            GameObject cell = productContents.resourceGrid[i];
            if (cell == null) continue;
            int itemCode = productContents.intContents[i];
            cell.GetComponentInChildren<UILabel>().text = Singleton<ItemInformationManager>.instance[itemCode].itemName + " "
                + Singleton<ShopInformationManager>.instance[Singleton<ItemInformationManager>.instance[itemCode].defaultProductID].costShow;
        }
        if (!PanelCart.activeSelf) return;
        for (int i = 0; i < cartContents.intContents.Count; i++)
        {
            GameObject cell = cartContents.resourceGrid[i];
            ShoppingCartManager.CartInformation row = cart[cartContents.intContents[i]];
            if (cell == null || row == null) continue;
            List<string> deductions = row.selectedDeductions;
            cell.GetComponentInChildren<UILabel>().text = Singleton<ItemInformationManager>.instance[row.itemCode].itemName + " "
                + row.products[row.selectedFlag] + " " + row.costWithType
                + (deductions.Count > 0 ? " (" + deductions[Mathf.Clamp(row.selectedDeductionFlag, 0, deductions.Count - 1)] + ")" : string.Empty);
        }
        LabelTotalG.text = cart.allMoneyG_String;
        LabelTotalM.text = cart.allMoneyM_String;
        LabelDeduction.text = cart.allMoneyM_DeductionString;
    }
}
