/*
 * Keeps a shopping cart with one entry per item code, holding that entry's chosen product variant
 * and its day or use limit. It also lets the player spend balances stored under keys 900006 and
 * 900007 against an item's cost. The manager owns three shared tables: the cart entries,
 * _deductionCurUse (a working copy of UserMgr.DeductionInformations that entries draw down as they
 * claim amounts) and _curCartDeduction (the claim each item currently holds). Each entry's
 * selectedDeductions getter rebuilds its option lists and claims from _deductionCurUse. Its
 * selectedDeductionFlag setter returns the held claim through CurCartDeductionChange and sets
 * markers so that later getter calls rebuild. initCart, ResetProduct or initdeductionCurUse must
 * fill the working copy before the getters index it; the totals and
 * selectedProductIDsWithDeduction then read what the getters produced.
 */
using System.Collections.Generic;

using LitJson;
using ClientNetwork;

using UnityEngine;

/// <summary>
/// Entries reach the shared tables through Singleton&lt;ShoppingCartManager&gt;.instance rather
/// than through a stored reference, so every entry reads and writes the same balances and markers.
/// </summary>
public class ShoppingCartManager : Singleton<ShoppingCartManager>, ICollectionSingleton
{
    /// <summary>
    /// The claim one cart item currently holds. deductionType is 0 for none, or 900006/900007
    /// (allTypeNum + 1 or + 2). deductionValue is counted in that key's own units, not in cost.
    /// RemoveSelectedByKey and CurCartDeductionChange add deductionValue back to _deductionCurUse.
    /// </summary>
    public class CartDeduction
    {
        public int deductionType;
        public int deductionValue;
    }

	/// <summary>
	/// One cart entry. It stores the chosen product (_selectedFlag indexes productIDs), the limits,
	/// and three parallel lists built by selectedDeductions: itemValue holds labels,
	/// selectedDeductionValue holds cost amounts and selectedDeductionType holds keys. Index i in
	/// each list describes option i, and _selectedDeductionFlag picks one of those indexes.
	/// </summary>
	public class CartInformation
    {
        public int itemCode;
        /// <summary>
        /// The cost amount taken off this entry. initCart sets it from canDeductionValue, and
        /// selectedDeductionCost overwrites it on every read, zeroing it first. allMoneyM_String
        /// and allMoneyM_DeductionString sum it across selected entries.
        /// </summary>
        public int deductionValue;
        //用于判断用户是否修改折扣类型而使用
        public bool isChangeDeductionType = false;
        /// <summary>
        /// Units of key 900006 this entry last claimed. The rebuild path compares canDeduction / 10
        /// against it so that only an increase is taken from the working balance.
        /// </summary>
        public int lastChangeDeductionValue = 0;
        //用于清除购物车抵扣信息标志
        public bool isSelectTypeFlag = false;

        //点击有抵扣的产品数量
        public int curCount = 0;
        // 解决最后一次选择可用抵扣时刷新两次的问题
        private int RunSelectedDeductionsCount = 0;

        /// <summary>
        /// Set by selectedDeductions when at least one usable option was built.
        /// selectedDeductionCost returns an empty string while this is false.
        /// </summary>
        private bool _isHaveDeduction = false;

        /// <summary>
        /// Set true only on the two early paths of selectedDeductions, where the product takes no
        /// deduction and a single zero option is built.
        /// </summary>
        private bool _isCanDeduction = false;

        /// <summary>
        /// True when the last type change left this item on type 0 or without a held record. The
        /// getter then returns its cached lists instead of rebuilding on the calls that follow
        /// another item's change.
        /// </summary>
        private bool isSelectNoUse = false;

        /// <summary>
        /// Counts getter calls on the item that was just changed. At 2 the getter clears
        /// lastChangeSelectItemCode, so the other entries stop treating the change as fresh.
        /// </summary>
        public int isUpdateCount = 0;

        /// <summary>
        /// Set by the getter while another item's change is being processed. The next flag
        /// assignment then stores the index without returning or recording claims, and clears this
        /// marker.
        /// </summary>
        private bool isOtherChange = false;
        

		/// <summary>
		/// -1 means no limit of this kind. productID uses the times limit whenever timesLimit is
		/// not -1, and otherwise uses the day limit.
		/// </summary>
		public short timesLimit = -1;
		public short dayLimit = -1;

		/// <summary>
		/// Only selected entries count toward the totals, selectedProductIDs,
		/// selectedProductIDsWithDeduction and RemoveSelected.
		/// </summary>
		public bool selected = true;

		/// <summary>
		/// Keys of each option: 0 for "no deduction", or 900006/900007.
		/// </summary>
		public List<int> selectedDeductionType = new List<int>();	
		/// <summary>
		/// Cost amount of each option, e.g. 250 for a 900006 option of 25 units, since one unit is
		/// worth 10 of cost.
		/// </summary>
		public List<int> selectedDeductionValue = new List<int>();
		/// <summary>
		/// Labels shown for each option. On the no-option paths this list can hold an explanatory
		/// label while the value and type lists hold a single 0.
		/// </summary>
		public List<string> itemValue = new List<string>();

        /// <summary>
        /// Index of the chosen option in the three lists. It is never left negative: the setter
        /// maps negatives to the last index, or to 0.
        /// </summary>
        private int _selectedDeductionFlag = 0;

        /// <summary>
        /// Index into productIDs for the chosen product. selectedProductID clamps it into range
        /// when it is set by product ID.
        /// </summary>
        private int _selectedFlag = 0; 

		/// <summary>
		/// Read live from ItemInformationManager on each access, so it reflects the current item
		/// data rather than a copy taken when the item was added.
		/// </summary>
		public List<int> productIDs
		{
			get {return Singleton<ItemInformationManager>.instance[itemCode].productIDs;}			
		}
		
		/// <summary>
		/// Builds one limit label per product in productIDs order. With no limits it uses the
		/// LIMIT_1 text; with a day limit only it uses the number followed by the LIMIT_2 text;
		/// with a times limit it uses the number followed by the LIMIT_3 text. For example,
		/// timesLimit -1 and dayLimit 7 gives "7" followed by the LIMIT_2 text.
		/// </summary>
		public List<string> products
		{
			get
			{
				List<string> _s = new List<string>();
				foreach (int id in this.productIDs)
				{					
					ShopInformationManager.ShopInformation info = Singleton<ShopInformationManager>.instance[id];
					_s.Add(info.timesLimit == -1 ? (info.dayLimit == -1 ? UserMgr.getInstance.languageReader[LanguageKey.SHOP_MANAGER_LIMIT_1] : info.dayLimit + UserMgr.getInstance.languageReader[LanguageKey.SHOP_MANAGER_LIMIT_2]) : info.timesLimit + UserMgr.getInstance.languageReader[LanguageKey.SHOP_MANAGER_LIMIT_3]);					
				}
				return _s;
			}
		}

        public bool isHaveDeduction
        {
            get { return _isHaveDeduction; }
            set { _isHaveDeduction = value; }
        }

        public bool isCanDeduction
        {
            get { return _isCanDeduction; }
            set { _isCanDeduction = value;  }
        }

        /// <summary>
        /// Chooses an option by index. When the index really changes, it returns the amount the
        /// item held to _deductionCurUse, records the new option's type in _curCartDeduction and
        /// sets the manager's change markers, so the next selectedDeductions calls across the cart
        /// rebuild. A negative value means "pick the last option".
        /// </summary>
        public int selectedDeductionFlag
        {
            get { return _selectedDeductionFlag; }
            set
            {
                #region
                // Only a real change to a non-negative index does the bookkeeping. Re-setting the
                // same index, or setting a negative one, goes straight to the storing code below.
                if (_selectedDeductionFlag != value && value >= 0)
                {
                    // While another item's change is in progress, the index is stored without
                    // touching the shared tables, and the marker is used up.
                    if (isOtherChange)
                    {
                        _selectedDeductionFlag = value;
                        isOtherChange = false;
                        return;
                    }

                    // If the old index is already past the option list (for example because the
                    // lists were just cleared), it is only reset here. No claim is returned, and
                    // value is still stored below.
                    if (_selectedDeductionFlag >= selectedDeductionType.Count)
                    {
                        _selectedDeductionFlag = 0;
                    }
                    else
                    {
                        // Restarts the two-call count the getter keeps for changes made on other
                        // items.
                        RunSelectedDeductionsCount = 0;

                        //判断是否第一次初始化
                        if (Singleton<ShoppingCartManager>.instance._curCartDeduction.ContainsKey(itemCode))
                        {
                            if (_selectedDeductionFlag > -1)
                            {
                                Singleton<ShoppingCartManager>.instance._curCartDeduction[itemCode].deductionType = selectedDeductionType[_selectedDeductionFlag];
                            }
                            Singleton<ShoppingCartManager>.instance.CurCartDeductionChange(itemCode);
                        }
                        else
                        {
                            // With no record yet, this only makes sure the working balance copy
                            // exists; initdeductionCurUse does nothing if the copy is already
                            // filled.
                            Singleton<ShoppingCartManager>.instance.initdeductionCurUse();
                        }

                        //ShoppingCartManager 中的方法会自动将当前抵扣数据还原到抵扣数据库                
                        isChangeDeductionType = true;

                        // While this is positive, each selectedDeductions call on an entry that
                        // already has a record clears and rebuilds its lists, and every such call
                        // decrements it. A value of 2 therefore covers two such calls across the
                        // cart.
                        Singleton<ShoppingCartManager>.instance.lastChangeSelectCount = 2;

                        if (Singleton<ShoppingCartManager>.instance._curCartDeduction.ContainsKey(itemCode))
                        {
                            // Records the new option's type, so the rebuild knows which key this
                            // item now claims. value must index an existing option here.
                            Singleton<ShoppingCartManager>.instance._curCartDeduction[itemCode].deductionType = selectedDeductionType[value];
                        }

                        Singleton<ShoppingCartManager>.instance.lastChangeSelectItemCode = itemCode;
                        // Raising curCartCount above every entry's curCount makes each entry's
                        // next getter call rebuild instead of returning its cached lists.
                        Singleton<ShoppingCartManager>.instance.curCartCount += 1;


                        // isSelectNoUse becomes true when the new type is 0 or when no record
                        // exists. The getter uses it to skip rebuilding this entry on later calls.
                        if (Singleton<ShoppingCartManager>.instance._curCartDeduction.ContainsKey(itemCode))
                        {
                            if (Singleton<ShoppingCartManager>.instance._curCartDeduction[itemCode].deductionType == 0)
                            {
                                isSelectNoUse = true;
                            }
                            else
                            {
                                isSelectNoUse = false;
                            }
                        }
                        else
                        {
                            isSelectNoUse = true;
                        }
                    }
                }
                #endregion

                // Stores the requested index. Example of a negative value: with 3 labels, -1
                // becomes 2; with no labels it becomes 0.
                _selectedDeductionFlag = value;
                if (value < 0)
                {
                    _selectedDeductionFlag = itemValue.Count - 1;
                    isOtherChange = false;
                    if (_selectedDeductionFlag < 0)
                    {
                        _selectedDeductionFlag = 0;
                    }                    
                }
            }
        }

        /// <summary>
        /// Builds this entry's options and returns the label list; callers read
        /// selectedDeductionValue and selectedDeductionType at the same indexes afterwards.
        /// Building options claims amounts from _deductionCurUse, so reading this property changes
        /// shared balances. The markers set by the flag setter decide whether a call rebuilds or
        /// returns the cached lists.
        /// </summary>
        public List<string> selectedDeductions
        {
            get
            {
                // When the product's first allowed type is 0, the entry gets a single TIP1 option
                // with value 0 and type 0. No claim or record is made.
                if (Singleton<ShopInformationManager>.instance[selectedProductID].deductionTypeID[0] == 0)
                {
                    itemValue.Clear();
                    selectedDeductionValue.Clear();
                    selectedDeductionType.Clear();
                    itemValue.Add(UserMgr.getInstance.languageReader[LanguageKey.SHOP_MANAGER_DEDUCTIONS_TIP1]);
                    selectedDeductionValue.Add(0);
                    selectedDeductionType.Add(0);

                    _isCanDeduction = true;
                    return itemValue;
                }

                // Same single zero option when the product allows no deduction amount at all.
                if (Singleton<ShopInformationManager>.instance[selectedProductID].canDeductionValue == 0)
                {
                    itemValue.Clear();
                    selectedDeductionValue.Clear();
                    selectedDeductionType.Clear();
                    itemValue.Add(UserMgr.getInstance.languageReader[LanguageKey.SHOP_MANAGER_DEDUCTIONS_TIP1]);
                    selectedDeductionValue.Add(0);
                    selectedDeductionType.Add(0);

                    _isCanDeduction = true;
                    return itemValue;
                }

                // curCartCount cannot exceed the number of selected entries, so entries whose
                // curCount reached that number are treated as up to date.
                if (Singleton<ShoppingCartManager>.instance.selectedProductIDs.Count < Singleton<ShoppingCartManager>.instance.curCartCount)
                {
                    Singleton<ShoppingCartManager>.instance.curCartCount = Singleton<ShoppingCartManager>.instance.selectedProductIDs.Count;
                }


                #region 解决购物车第一次不可选抵扣后续不刷新问题

                // Another item was changed last. This entry is forced to rebuild and the next flag
                // assignment is marked as a side effect. On every second call the counter resets,
                // and an entry left on "no deduction" then returns its cached lists.
                if (Singleton<ShoppingCartManager>.instance.lastChangeSelectItemCode != 0 && Singleton<ShoppingCartManager>.instance.lastChangeSelectItemCode != itemCode)
                {
                    isSelectTypeFlag = true;

                    isOtherChange = true;

                    RunSelectedDeductionsCount++;

                    if (RunSelectedDeductionsCount == 2)
                    {
                        if (isSelectNoUse)
                        {
                            RunSelectedDeductionsCount = 0;
                            isSelectTypeFlag = false;
                            isOtherChange = false;
                            return itemValue;                        
                        }
                        RunSelectedDeductionsCount = 0;
                        isOtherChange = false;
                    }
                }
                else if (Singleton<ShoppingCartManager>.instance.lastChangeSelectItemCode != 0 && Singleton<ShoppingCartManager>.instance.lastChangeSelectItemCode == itemCode)
                {
                    // This entry is the item that was changed. Its second call clears the change
                    // marker and returns the cached lists. Its first call rebuilds, unless the new
                    // choice was "no deduction", in which case it returns the cached lists.
                    isUpdateCount++;
                    if (isUpdateCount == 2)
                    {
                        Singleton<ShoppingCartManager>.instance.lastChangeSelectItemCode = 0;
                        isUpdateCount = 0;
                        curCount += 1;
                        return itemValue;
                    }
                    else
                    {
                        if (!isSelectNoUse)
                        {
                            isSelectTypeFlag = true;
                        }
                        else
                        {
                            return itemValue;
                        }
                    }
                }
                // Without a forced rebuild, an entry whose curCount has caught up with
                // curCartCount returns its cached lists. With a forced rebuild, the lists are
                // emptied first.
                if (!isSelectTypeFlag)
                {
                    if (curCount >= Singleton<ShoppingCartManager>.instance.curCartCount)
                    {
                        return itemValue;
                    }
                }
                else
                {
                    itemValue.Clear();
                    selectedDeductionValue.Clear();
                    selectedDeductionType.Clear();
                }
                if (!isSelectTypeFlag && curCount >= Singleton<ShoppingCartManager>.instance.curCartCount)
                {
                    return itemValue;
                }
                #endregion
                //解决购物车第一次不可选抵扣后续不刷新问题

                CartDeduction cartDeduction = new CartDeduction();

                //标识是否已经有抵扣类型被取出
                bool a1 = false;
                // Becomes true once a 900006 option was built in this call. The 900007 branch then
                // shows a figure taken from the player's total balance and claims nothing from the
                // working copy.
                bool s = false;

                // Units of 900006 shown during a rebuild. They are added back to _deductionCurUse
                // at the end when the rebuild produced options.
                int typeNum = 0;
                // allTypeNum + 1 gives 900006 and allTypeNum + 2 gives 900007, the keys used in
                // the balance tables.
                const int allTypeNum = 900005;

                ItemInformationManager.ItemInformation info = Singleton<ItemInformationManager>.instance[itemCode];

                // First build for this item: the options are made from scratch, and the claim is
                // stored as a new record at the end.
                if (!Singleton<ShoppingCartManager>.instance._curCartDeduction.ContainsKey(itemCode))
                {
                    isSelectTypeFlag = false;
                    itemValue.Clear();
                    selectedDeductionValue.Clear();
                    selectedDeductionType.Clear();

                    //获得该物品最大价格
                    int canDeduction = Singleton<ShopInformationManager>.instance[selectedProductID].canDeductionValue;
                    // When the player owns neither key, the only label is TIP2 and no option
                    // claims anything.
                    if (!UserMgr.getInstance.DeductionInformations.ContainsKey(900006) && !UserMgr.getInstance.DeductionInformations.ContainsKey(900007))
                    {
                        itemValue.Add(UserMgr.getInstance.languageReader[LanguageKey.SHOP_MANAGER_DEDUCTIONS_TIP2]);
                        _isHaveDeduction = false;
                    }
                    else
                    {
                        // When both working balances are zero or missing, the only label is TIP5.
                        if (( !Singleton<ShoppingCartManager>.instance._deductionCurUse.ContainsKey(900006) || Singleton<ShoppingCartManager>.instance._deductionCurUse[900006] == 0 ) &&
                            ( !Singleton<ShoppingCartManager>.instance._deductionCurUse.ContainsKey(900007) || Singleton<ShoppingCartManager>.instance._deductionCurUse[900007] == 0))
                        {
                            itemValue.Add(UserMgr.getInstance.languageReader[LanguageKey.SHOP_MANAGER_DEDUCTIONS_TIP5]);
                            _isHaveDeduction = false;
                        }
                        else
                        {
                            // Walks the product's allowed types in order: 7 maps to key 900006 and
                            // 8 maps to key 900007. The order matters because the type-7 branch
                            // sets s, which changes how a later type 8 is handled.
                            foreach (int iTranslateid in Singleton<ShopInformationManager>.instance[selectedProductID].deductionTypeID)
                            {
                                //判断是否可以使用迷你币
                                if (iTranslateid == 7)
                                {
                                    // A type-7 product for a player without key 900006 gets only
                                    // the TIP2 label, and the loop stops.
                                    if (!UserMgr.getInstance.DeductionInformations.ContainsKey(900006))
                                    {
                                        itemValue.Add(UserMgr.getInstance.languageReader[LanguageKey.SHOP_MANAGER_DEDUCTIONS_TIP2]);
                                        _isHaveDeduction = false;
                                        break;
                                    }
                                    if (UserMgr.getInstance.DeductionInformations.ContainsKey(900006) && UserMgr.getInstance.DeductionInformations[900006] != 0)
                                    {
                                        ItemInformationManager.ItemInformation mManager = Singleton<ItemInformationManager>.instance[900006];

                                        // One unit of 900006 covers 10 of cost. With canDeduction
                                        // 250 and 30 units left, 250 < 300, so the option claims
                                        // 25 units, has value 250 and leaves 5. With 20 units
                                        // left, the else branch claims all 20, has value 200 and
                                        // leaves 0. Division truncates: 255 claims 25 units, but
                                        // the option value stays 255.
                                        if (canDeduction < Singleton<ShoppingCartManager>.instance._deductionCurUse[900006] * 10)
                                        {
                                            itemValue.Add(UserMgr.getInstance.languageReader[LanguageKey.SHOP_MANAGER_DEDUCTIONS_TIP3] + canDeduction / 10 + UserMgr.getInstance.languageReader[LanguageKey.SHOP_MANAGER_DEDUCTIONS_TIP4] + mManager.itemName);                                        
                                            selectedDeductionValue.Add(canDeduction);

                                            //剩下迷你币数量
                                            Singleton<ShoppingCartManager>.instance._deductionCurUse[900006] -= canDeduction / 10;
                                            //表识当次抵扣已经被迷你币类型使用,
                                            s = true;

                                            cartDeduction.deductionType = allTypeNum + 1;
                                            cartDeduction.deductionValue = canDeduction / 10;
                                            lastChangeDeductionValue = canDeduction / 10;
                                        }
                                        else
                                        {                                            
                                            cartDeduction.deductionType = allTypeNum + 1;
                                            cartDeduction.deductionValue = Singleton<ShoppingCartManager>.instance._deductionCurUse[900006];
                                            lastChangeDeductionValue = Singleton<ShoppingCartManager>.instance._deductionCurUse[900006];

                                            itemValue.Add(UserMgr.getInstance.languageReader[LanguageKey.SHOP_MANAGER_DEDUCTIONS_TIP3] + Singleton<ShoppingCartManager>.instance._deductionCurUse[900006] + UserMgr.getInstance.languageReader[LanguageKey.SHOP_MANAGER_DEDUCTIONS_TIP4] + mManager.itemName);
                                            selectedDeductionValue.Add(Singleton<ShoppingCartManager>.instance._deductionCurUse[900006] * 10);

                                            Singleton<ShoppingCartManager>.instance._deductionCurUse[900006] = 0;

                                            s = true;
                                        }                                                                                
                                        selectedDeductionType.Add(allTypeNum + 1);
                                        //判断是否存在抵扣选项
                                        _isHaveDeduction = true;
                                    }
                                }
                                //判断是否可以使用白米币
                                else if (iTranslateid == 8)
                                {
                                    if (!UserMgr.getInstance.DeductionInformations.ContainsKey(900007))
                                    {
                                        itemValue.Add(UserMgr.getInstance.languageReader[LanguageKey.SHOP_MANAGER_DEDUCTIONS_TIP2]);
                                        _isHaveDeduction = false;
                                        break;
                                    }
                                    if (UserMgr.getInstance.DeductionInformations.ContainsKey(900007) && UserMgr.getInstance.DeductionInformations[900007] != 0)
                                    {
                                        ItemInformationManager.ItemInformation wManager = Singleton<ItemInformationManager>.instance[900007];
                                        int i1;
                                        // One unit of 900007 covers 1000 of cost. With
                                        // canDeduction 5000, i1 is 5. With 3 units left, the
                                        // option claims 3, has value 3000 and leaves 0. With 8
                                        // units left, it claims 5, has value 5000 and leaves 3.
                                        i1 = canDeduction / 1000;
                                        if (!s)
                                        {
                                            if (i1 > Singleton<ShoppingCartManager>.instance._deductionCurUse[900007])
                                            {
                                                itemValue.Add(UserMgr.getInstance.languageReader[LanguageKey.SHOP_MANAGER_DEDUCTIONS_TIP3] + Singleton<ShoppingCartManager>.instance._deductionCurUse[900007] + UserMgr.getInstance.languageReader[LanguageKey.SHOP_MANAGER_DEDUCTIONS_TIP4] + wManager.itemName);
                                                selectedDeductionValue.Add(1000 * Singleton<ShoppingCartManager>.instance._deductionCurUse[900007]);

                                                cartDeduction.deductionType = allTypeNum + 2;
                                                cartDeduction.deductionValue = Singleton<ShoppingCartManager>.instance._deductionCurUse[900007];

                                                Singleton<ShoppingCartManager>.instance._deductionCurUse[900007] = 0;
                                            }
                                            else
                                            {
                                                itemValue.Add(UserMgr.getInstance.languageReader[LanguageKey.SHOP_MANAGER_DEDUCTIONS_TIP3] + i1 + UserMgr.getInstance.languageReader[LanguageKey.SHOP_MANAGER_DEDUCTIONS_TIP4] + wManager.itemName);
                                                selectedDeductionValue.Add(1000 * i1);

                                                cartDeduction.deductionType = allTypeNum + 2;
                                                cartDeduction.deductionValue = i1;

                                                Singleton<ShoppingCartManager>.instance._deductionCurUse[900007] -= i1;
                                            }
                                        }
                                        else
                                        {
                                            // After a 900006 option has been built, the 900007
                                            // option is sized from the player's total balance.
                                            // Nothing is claimed, and the record keeps type
                                            // 900006.
                                            if (i1 > UserMgr.getInstance.DeductionInformations[900007])
                                            {
                                                itemValue.Add(UserMgr.getInstance.languageReader[LanguageKey.SHOP_MANAGER_DEDUCTIONS_TIP3] + UserMgr.getInstance.DeductionInformations[900007] + UserMgr.getInstance.languageReader[LanguageKey.SHOP_MANAGER_DEDUCTIONS_TIP4] + wManager.itemName);
                                                selectedDeductionValue.Add(1000 * UserMgr.getInstance.DeductionInformations[900007]);
                                            }
                                            else
                                            {
                                                itemValue.Add(UserMgr.getInstance.languageReader[LanguageKey.SHOP_MANAGER_DEDUCTIONS_TIP3] + i1 + UserMgr.getInstance.languageReader[LanguageKey.SHOP_MANAGER_DEDUCTIONS_TIP4] + wManager.itemName);
                                                selectedDeductionValue.Add(1000 * i1);                                                
                                            }                                                                                                                                    
                                        }
                                        selectedDeductionType.Add(allTypeNum + 2);
                                        _isHaveDeduction = true;
                                    }
                                }
                            }
                        }                    
                    }
                    // The record claims the first option built, matching the default index 0. When
                    // options exist, a TIP5 option with value 0 and type 0 is appended as the last
                    // choice. Otherwise only 0 and 0 are added beside the explanatory label, and
                    // the record keeps type 0 and value 0.
                    if (_isHaveDeduction)
                    {
                        itemValue.Add(UserMgr.getInstance.languageReader[LanguageKey.SHOP_MANAGER_DEDUCTIONS_TIP5]);
                        selectedDeductionValue.Add(0);
                        selectedDeductionType.Add(0);
                    }
                    else
                    {
                        selectedDeductionValue.Add(0);
                        selectedDeductionType.Add(0);
                        cartDeduction.deductionType = 0;
                        cartDeduction.deductionValue = 0;                        
                    }
                    // Syncing curCount makes later calls return this cache until curCartCount is
                    // raised again.
                    curCount = Singleton<ShoppingCartManager>.instance.curCartCount;
                    Singleton<ShoppingCartManager>.instance._curCartDeduction.Add(itemCode, cartDeduction);
                }
                else
                {
                    // b marks whether this call rebuilds the lists. It is set when a rebuild was
                    // forced or a type change is still pending.
                    bool b = false;
                    if (isSelectTypeFlag)
                    {
                        b = true;
                    }
                    if (Singleton<ShoppingCartManager>.instance.lastChangeSelectCount > 0)
                    {
                        itemValue.Clear();
                        selectedDeductionValue.Clear();
                        selectedDeductionType.Clear();
                        b = true;
                    }

                    // The pending-change count drops by one per call on an entry with a record,
                    // and never goes below 0.
                    Singleton<ShoppingCartManager>.instance.lastChangeSelectCount -= 1;
                    if (Singleton<ShoppingCartManager>.instance.lastChangeSelectCount < 0)
                    {
                        Singleton<ShoppingCartManager>.instance.lastChangeSelectCount = 0;
                    }

                    int canDeduction = Singleton<ShopInformationManager>.instance[selectedProductID].canDeductionValue;

                    if (!UserMgr.getInstance.DeductionInformations.ContainsKey(900006) && !UserMgr.getInstance.DeductionInformations.ContainsKey(900007))
                    {
                        itemValue.Add(UserMgr.getInstance.languageReader[LanguageKey.SHOP_MANAGER_DEDUCTIONS_TIP2]);
                        _isHaveDeduction = false;
                    }
                    else
                    {
                        if ( (!Singleton<ShoppingCartManager>.instance._deductionCurUse.ContainsKey(900006) || (Singleton<ShoppingCartManager>.instance._deductionCurUse.ContainsKey(900006) && Singleton<ShoppingCartManager>.instance._deductionCurUse[900006] == 0))
                            &&
                            (!Singleton<ShoppingCartManager>.instance._deductionCurUse.ContainsKey(900007) || (Singleton<ShoppingCartManager>.instance._deductionCurUse.ContainsKey(900007) && Singleton<ShoppingCartManager>.instance._deductionCurUse[900007] == 0)))
                        {
                            itemValue.Add(UserMgr.getInstance.languageReader[LanguageKey.SHOP_MANAGER_DEDUCTIONS_TIP5]);
                            _isHaveDeduction = false;

                        }
                        else
                        {
                            foreach (int iTranslateid in Singleton<ShopInformationManager>.instance[selectedProductID].deductionTypeID)
                            {
                                if (iTranslateid == 7)
                                {
                                    if (!UserMgr.getInstance.DeductionInformations.ContainsKey(900006))
                                    {
                                        itemValue.Add(UserMgr.getInstance.languageReader[LanguageKey.SHOP_MANAGER_DEDUCTIONS_TIP2]);
                                        _isHaveDeduction = false;
                                        break;
                                    }
                                    // With a positive working balance, the option may be rebuilt.
                                    // With zero, the branch further down keeps showing what the
                                    // item already holds.
                                    if (Singleton<ShoppingCartManager>.instance._deductionCurUse[900006] > 0)
                                    {
                                        ItemInformationManager.ItemInformation mManager = Singleton<ItemInformationManager>.instance[900006];
                                        // Rebuilds when b is set, or when the item holds 900006
                                        // and its product now allows more units than it last
                                        // claimed.
                                        if (b || (canDeduction / 10 > lastChangeDeductionValue && Singleton<ShoppingCartManager>.instance._curCartDeduction[itemCode].deductionType == allTypeNum + 1))
                                        {
                                            itemValue.Clear();
                                            selectedDeductionValue.Clear();
                                            selectedDeductionType.Clear();
                                            b = true;

                                            // The cost fits within the remaining balance, so the
                                            // option is worth the full canDeduction. For example,
                                            // canDeduction 250 with 30 units left shows 25 units
                                            // and value 250.
                                            if (canDeduction <= Singleton<ShoppingCartManager>.instance._deductionCurUse[900006] * 10)
                                            {
                                                if (b)
                                                {
                                                    //取到剩下的迷你币，如果不加以存储会使用完全部迷你币
                                                    typeNum = canDeduction / 10;
                                                }
                                                itemValue.Add(UserMgr.getInstance.languageReader[LanguageKey.SHOP_MANAGER_DEDUCTIONS_TIP3] + canDeduction / 10 + UserMgr.getInstance.languageReader[LanguageKey.SHOP_MANAGER_DEDUCTIONS_TIP4] + mManager.itemName);
                                                selectedDeductionValue.Add(canDeduction);

                                                //如果选中当前抵扣数量归零，如果不选不做任何处理
                                                if (isSelectTypeFlag)
                                                {
                                                    if (Singleton<ShoppingCartManager>.instance._curCartDeduction[itemCode].deductionType == allTypeNum + 1)
                                                    {
                                                        Singleton<ShoppingCartManager>.instance._deductionCurUse[900006] -= canDeduction / 10;
                                                        Singleton<ShoppingCartManager>.instance._curCartDeduction[itemCode].deductionValue = canDeduction / 10;
                                                        lastChangeDeductionValue = canDeduction / 10;
                                                    }
                                                }
                                                else if (Singleton<ShoppingCartManager>.instance.lastChangeSelectItemCode == itemCode)
                                                {
                                                    if (Singleton<ShoppingCartManager>.instance._curCartDeduction[itemCode].deductionType == allTypeNum + 1)
                                                    {
                                                        Singleton<ShoppingCartManager>.instance._deductionCurUse[900006] -= canDeduction / 10;
                                                        Singleton<ShoppingCartManager>.instance._curCartDeduction[itemCode].deductionValue = canDeduction / 10;
                                                        lastChangeDeductionValue = canDeduction / 10;
                                                    }
                                                }
                                                else
                                                {
                                                    if (Singleton<ShoppingCartManager>.instance._curCartDeduction[itemCode].deductionType == allTypeNum + 1)
                                                    {
                                                        if (lastChangeDeductionValue < canDeduction / 10)
                                                        {
                                                            Singleton<ShoppingCartManager>.instance._deductionCurUse[900006] -= canDeduction / 10 - lastChangeDeductionValue;
                                                        }
                                                        Singleton<ShoppingCartManager>.instance._curCartDeduction[itemCode].deductionValue = canDeduction / 10;
                                                        lastChangeDeductionValue = canDeduction / 10;
                                                    }                                                
                                                }                                                 
                                                s = true;
                                            }
                                            else
                                            {
                                                // The balance is smaller than the cost: the option
                                                // and the record take the whole remaining balance.
                                                // For example, 12 units give value 120 and leave 0.
                                                itemValue.Add(UserMgr.getInstance.languageReader[LanguageKey.SHOP_MANAGER_DEDUCTIONS_TIP3] + Singleton<ShoppingCartManager>.instance._deductionCurUse[900006] + UserMgr.getInstance.languageReader[LanguageKey.SHOP_MANAGER_DEDUCTIONS_TIP4] + mManager.itemName);
                                                selectedDeductionValue.Add(Singleton<ShoppingCartManager>.instance._deductionCurUse[900006] * 10);

                                                lastChangeDeductionValue = Singleton<ShoppingCartManager>.instance._deductionCurUse[900006] ;
                                                
                                                Singleton<ShoppingCartManager>.instance._curCartDeduction[itemCode].deductionValue = Singleton<ShoppingCartManager>.instance._deductionCurUse[900006];
                                                
                                                if (b)
                                                {
                                                    //取到剩下的迷你币，如果不加以存储会使用完全部迷你币
                                                    typeNum = Singleton<ShoppingCartManager>.instance._deductionCurUse[900006];
                                                }
                                                Singleton<ShoppingCartManager>.instance._deductionCurUse[900006] = 0;

                                                s = true;
                                            }                                                                                        
                                            selectedDeductionType.Add(allTypeNum + 1);
                                            _isHaveDeduction = true;
                                        }
                                    }
                                    else
                                    {
                                        #region 选中的抵扣超过已拥有的情况
                                        
                                        // When the working balance is already 0 but the item holds
                                        // 900006 and a rebuild was forced, the full-size option is
                                        // shown again without claiming, since its amount was taken
                                        // earlier.
                                        ItemInformationManager.ItemInformation dManager = Singleton<ItemInformationManager>.instance[900006];

                                        if (b && Singleton<ShoppingCartManager>.instance._curCartDeduction[itemCode].deductionType == allTypeNum + 1)
                                        {
                                            itemValue.Add(UserMgr.getInstance.languageReader[LanguageKey.SHOP_MANAGER_DEDUCTIONS_TIP3] + canDeduction / 10 + UserMgr.getInstance.languageReader[LanguageKey.SHOP_MANAGER_DEDUCTIONS_TIP4] + dManager.itemName);
                                            selectedDeductionValue.Add(canDeduction);

                                            s = true;

                                            selectedDeductionType.Add(allTypeNum + 1);
                                            _isHaveDeduction = true;
                                        }
                                        #endregion
                                    }                                                               
                                }
                                else if (iTranslateid == 8)
                                {
                                    //所需白米币
                                    ItemInformationManager.ItemInformation wManager = Singleton<ItemInformationManager>.instance[900007];
                                    // A 900007 option claims from the working balance only when no
                                    // 900006 option was built in this call.
                                    if (!s)
                                    {
                                        if (!UserMgr.getInstance.DeductionInformations.ContainsKey(900007))
                                        {
                                            itemValue.Add(UserMgr.getInstance.languageReader[LanguageKey.SHOP_MANAGER_DEDUCTIONS_TIP2]);
                                            _isHaveDeduction = false;
                                            break;
                                        }
                                        if (Singleton<ShoppingCartManager>.instance._deductionCurUse[900007] > 0)
                                        {
                                            if (b || (canDeduction / 1000 > lastChangeDeductionValue && deductionValue == 900007))
                                            {
                                                itemValue.Clear();
                                                selectedDeductionValue.Clear();
                                                selectedDeductionType.Clear();
                                                b = true;

                                                int i2;
                                                // i2 is the number of 900007 units the cost allows,
                                                // e.g. 5000 gives 5.
                                                i2 = canDeduction / 1000;

                                                ItemInformationManager.ItemInformation wh2Manager = Singleton<ItemInformationManager>.instance[900007];

                                                // The option is sized against the player's total
                                                // balance. For example, i2 5 with a total of 3 shows
                                                // 3 and value 3000. It claims from the working copy
                                                // only when the item's record holds 900007.
                                                if (!UserMgr.getInstance.DeductionInformations.ContainsKey(900007) || i2 > UserMgr.getInstance.DeductionInformations[900007])
                                                {
                                                    itemValue.Add(UserMgr.getInstance.languageReader[LanguageKey.SHOP_MANAGER_DEDUCTIONS_TIP3] + UserMgr.getInstance.DeductionInformations[900007] + UserMgr.getInstance.languageReader[LanguageKey.SHOP_MANAGER_DEDUCTIONS_TIP4] + wh2Manager.itemName);
                                                    selectedDeductionValue.Add(1000 * UserMgr.getInstance.DeductionInformations[900007]);

                                                    if (Singleton<ShoppingCartManager>.instance._curCartDeduction[itemCode].deductionType == allTypeNum + 2)
                                                    {
                                                        Singleton<ShoppingCartManager>.instance._deductionCurUse[900007] -= UserMgr.getInstance.DeductionInformations[900007];
                                                        Singleton<ShoppingCartManager>.instance._curCartDeduction[itemCode].deductionValue = UserMgr.getInstance.DeductionInformations[900007];
                                                    }
                                                }
                                                else
                                                {
                                                    itemValue.Add(UserMgr.getInstance.languageReader[LanguageKey.SHOP_MANAGER_DEDUCTIONS_TIP3] + i2 + UserMgr.getInstance.languageReader[LanguageKey.SHOP_MANAGER_DEDUCTIONS_TIP4] + wh2Manager.itemName);
                                                    selectedDeductionValue.Add(1000 * i2);

                                                    if (Singleton<ShoppingCartManager>.instance._curCartDeduction[itemCode].deductionType == allTypeNum + 2)
                                                    {
                                                        Singleton<ShoppingCartManager>.instance._deductionCurUse[900007] -= i2;
                                                        Singleton<ShoppingCartManager>.instance._curCartDeduction[itemCode].deductionValue = i2;
                                                    }
                                                                                                        
                                                }                                                                                                
                                                selectedDeductionType.Add(allTypeNum + 2);
                                                _isHaveDeduction = true;
                                            }
                                        }
                                        else
                                        {
                                            #region 当前选中的抵扣大于已拥有的白米币情况
                                            
                                            //白米币当单个物品最大抵扣
                                            if (Singleton<ShoppingCartManager>.instance._curCartDeduction[itemCode].deductionType == allTypeNum + 2)
                                            {
                                                itemValue.Add(UserMgr.getInstance.languageReader[LanguageKey.SHOP_MANAGER_DEDUCTIONS_TIP3] + Singleton<ShoppingCartManager>.instance._curCartDeduction[itemCode].deductionValue + UserMgr.getInstance.languageReader[LanguageKey.SHOP_MANAGER_DEDUCTIONS_TIP4] + wManager.itemName);
                                                selectedDeductionValue.Add(1000 * Singleton<ShoppingCartManager>.instance._curCartDeduction[itemCode].deductionValue);

                                                selectedDeductionType.Add(allTypeNum + 2);
                                                _isHaveDeduction = true;
                                            }
                                            #endregion
                                        }
                                    }
                                    else
                                    {
                                        //点击该物品后选中或者切换折扣类型，下面判断切换了折扣类型选中使用无可用抵扣

                                        if ((b && Singleton<ShoppingCartManager>.instance._deductionCurUse[900007] > 0))
                                        {
                                            int i1 = canDeduction / 1000;

                                            ItemInformationManager.ItemInformation wk3Manager = Singleton<ItemInformationManager>.instance[900007];
                                            if ( (!UserMgr.getInstance.DeductionInformations.ContainsKey(900007) || i1 > UserMgr.getInstance.DeductionInformations[900007]))
                                            {
                                                itemValue.Add(UserMgr.getInstance.languageReader[LanguageKey.SHOP_MANAGER_DEDUCTIONS_TIP3] + UserMgr.getInstance.DeductionInformations[900007] + UserMgr.getInstance.languageReader[LanguageKey.SHOP_MANAGER_DEDUCTIONS_TIP4] + wk3Manager.itemName);
                                                selectedDeductionValue.Add(1000 * UserMgr.getInstance.DeductionInformations[900007]);

                                            }
                                            else
                                            {
                                                itemValue.Add(UserMgr.getInstance.languageReader[LanguageKey.SHOP_MANAGER_DEDUCTIONS_TIP3] + i1 + UserMgr.getInstance.languageReader[LanguageKey.SHOP_MANAGER_DEDUCTIONS_TIP4] + wk3Manager.itemName);
                                                selectedDeductionValue.Add(1000 * i1);
                                            }
                                            selectedDeductionType.Add(allTypeNum + 2);
                                            _isHaveDeduction = true;
                                        }
                                    }
                                }                                                                
                            }
                        }
                        
                    }
 
                    // The forced-rebuild flag is consumed here, so the next call follows the
                    // markers again.
                    isSelectTypeFlag = false;

                    // After a rebuild, typeNum units are put back, and the trailing "no deduction"
                    // option is appended, or only the 0/0 pair when nothing was built.
                    if (b)
                    {
                        if (_isHaveDeduction)
                        {
                            //还原抵扣前，将抵扣之外迷你币加回去
                            if (typeNum > 0)
                            {
                                Singleton<ShoppingCartManager>.instance._deductionCurUse[900006] += typeNum;
                            }
                            itemValue.Add(UserMgr.getInstance.languageReader[LanguageKey.SHOP_MANAGER_DEDUCTIONS_TIP5]);
                            selectedDeductionValue.Add(0);
                            selectedDeductionType.Add(0);
                        }
                        else
                        {
                            selectedDeductionValue.Add(0);
                            selectedDeductionType.Add(0);
                        }
                    }
                    curCount = Singleton<ShoppingCartManager>.instance.curCartCount;
                }

                // The second call on the changed item clears the marker, as in the early branch
                // above.
                if (Singleton<ShoppingCartManager>.instance.lastChangeSelectItemCode == itemCode && isUpdateCount == 2)
                {
                    Singleton<ShoppingCartManager>.instance.lastChangeSelectItemCode = 0;
                    isUpdateCount = 0;
                }

                return itemValue;
            }
        }

        /// <summary>
        /// Returns "-N" for the chosen option's cost value and writes N to deductionValue, which
        /// the manager's totals sum. It returns empty, with deductionValue 0, when there are no
        /// options, the index is past the list, or the value is 0. Example: values [250, 0] with
        /// flag 0 give "-250"; flag 1 gives "-0", which is returned as empty.
        /// </summary>
        public string selectedDeductionCost
        {
            get 
            {
                string selectedDeduction = null;
                // Zeroing first means deductionValue only reflects the current choice after this
                // getter has been read.
                deductionValue = 0;
                if (!_isHaveDeduction)
                {
                    return string.Empty;
                }
                switch (_selectedDeductionFlag)
                {
                    case 0:
                        if (selectedDeductionValue.Count < 1)
                        {
                            return string.Empty;
                        }
                        deductionValue = selectedDeductionValue[0];
                        selectedDeduction = "-" + selectedDeductionValue[0] + string.Empty;
                        break;
                    case 1:
                        if (selectedDeductionValue.Count < 2)
                        {
                            return string.Empty;
                        }
                        deductionValue = selectedDeductionValue[1];
                        selectedDeduction = "-" + selectedDeductionValue[1] + string.Empty;
                        break;
                    case 2:
                        if (selectedDeductionValue.Count < 3)
                        {
                            return string.Empty;
                        }
                        deductionValue = selectedDeductionValue[2];
                        selectedDeduction = "-" + selectedDeductionValue[2] + string.Empty;
                        break;
                    case 3:
                        if (selectedDeductionValue.Count < 4)
                        {
                            return string.Empty;
                        }
                        deductionValue = selectedDeductionValue[3];
                        selectedDeduction = "-" + selectedDeductionValue[3] + string.Empty;
                        break;
                    default:
                        deductionValue = selectedDeductionValue[0];
                        selectedDeduction = "-" + selectedDeductionValue[0] + string.Empty;
                        break;
                }

                if ("-0" == selectedDeduction)
                {
                    return string.Empty;
                }
                                                           
                return selectedDeduction;
            }
        }

        //当前选择的抵扣类型
        public byte GetDeductionType()
        { 
            // Maps the chosen option's key to the type code sent with the order: 900006 gives 7,
            // 900007 gives 8, and anything else, or an index outside the list, gives 0. It is the
            // reverse of the 7/8 mapping used when building options.
            if (_selectedDeductionFlag >= 0 && _selectedDeductionFlag < selectedDeductionValue.Count)
            {
                if (selectedDeductionType[_selectedDeductionFlag] == 900006)
                {
                    return 7;
                }
                else if (selectedDeductionType[_selectedDeductionFlag] == 900007)
                {
                    return 8;
                }
                else
                {
                    return 0;
                }
            }
            return 0;
        }
        //当前选择的抵扣价格
        public int GetDeductionValue()
        { 
            // Converts the chosen option's cost value back into units of its key: 250 for 900006
            // gives 25, and 5000 for 900007 gives 5. The "no deduction" option gives 0.
            if (_selectedDeductionFlag >= 0 && _selectedDeductionFlag < selectedDeductionType.Count)
            {
                int discount = 0;
                if (selectedDeductionType[_selectedDeductionFlag] == 900006)
                { 
                    discount = selectedDeductionValue[_selectedDeductionFlag] / 10; 
                }
                else if (selectedDeductionType[_selectedDeductionFlag] == 900007)
                {
                    discount = selectedDeductionValue[_selectedDeductionFlag] / 1000;
                }
                return discount;
            }
            return 0;
        }

        /// <summary>
        /// Changing the product also sets isSelectTypeFlag, so the next selectedDeductions call
        /// rebuilds the options for the new product's allowance.
        /// </summary>
        public int selectedFlag
        { 
            get {return _selectedFlag;} 
            set 
            {
                _selectedFlag = value;
                isSelectTypeFlag = true;
            }
        }

		/// <summary>
		/// The getter indexes productIDs directly. The setter uses IndexOf, which returns -1 for an
		/// unknown ID, and the clamp then picks the first product. For example, an unknown ID with
		/// 3 products stores 0.
		/// </summary>
		public int selectedProductID
		{
			get {return productIDs[_selectedFlag];}
			set 
            {
                _selectedFlag = productIDs.IndexOf(value);
                _selectedFlag = Mathf.Clamp(_selectedFlag,0, productIDs.Count - 1);
            }
		}

		/// <summary>
		/// The setters here only ever assign. Setting false is ignored, so a dayLimit already set
		/// stays unless another flag replaces it.
		/// </summary>
		public bool day1
		{
			get {return dayLimit == 1;}
			set 
			{
				if (!value) return;
				dayLimit = 1;				
			}
		}
		public bool day7
		{
			get {return dayLimit == 7;}
			set 
			{
				if (!value) return;
				dayLimit = 7;				
			}
		}
		public bool day30
		{
			get {return dayLimit == 30;}
			set 
			{
				if (!value) return;
				dayLimit = 30;				
			}
		}
		/// <summary>
		/// Gives 0, 1 or 2 for 1, 7 or 30 days, and -1 for any other dayLimit. The setter writes
		/// only the matching limit; a value outside 0..2 leaves dayLimit unchanged.
		/// </summary>
		public int dayLimitFlag
		{
			get {return day1 ? 0 : day7 ? 1 : day30 ? 2 : -1;}
			set 
			{
				day1 = value == 0;
				day7 = value == 1;
				day30 = value == 2;
			}
		} 
				
		public bool times1
		{
			get {return timesLimit == 1;}
			set 
			{
				if (!value) return;
				timesLimit = 1;				
			}
		}
		public bool times15
		{
			get {return timesLimit == 15;}
			set 
			{
				if (!value) return;
				timesLimit = 15;
			}
		}
		public bool times30
		{
			get {return timesLimit == 30;}
			set 
			{
				if (!value) return;
				timesLimit = 30;				
			}
		}
		/// <summary>
		/// Same scheme as dayLimitFlag, for use limits of 1, 15 and 30.
		/// </summary>
		public int timesLimitFlag
		{
			get {return times1 ? 0 : times15 ? 1 : times30 ? 2 : -1;}
			set 
			{
				times1 = value == 0;
				times15 = value == 1;
				times30 = value == 2;
			}
		} 		
		/// <summary>
		/// Names the limit popup from whether the product's data has a times limit. It returns
		/// empty when no product exists for productID.
		/// </summary>
		public string productLimit
		{
			get 
			{ 
				return Singleton<ShopInformationManager>.instance[productID] != null ? Singleton<ShopInformationManager>.instance[productID].timesLimit == -1 ? "Day Limit Popup" : "Times Limit Popup" : string.Empty;
			}
		}
        
        /// <summary>
        /// limitType is the flag plus one (1..3), taken from the times limit when it is set and
        /// otherwise from the day limit; 0 means no known limit and gives -1. Example: itemCode
        /// 12345 with dayLimit 7 and timesLimit -1 gives flag 1, limitType 2 and 200012345.
        /// </summary>
        public int productID
        {
            get
            {
                int limitType = (timesLimit == -1 ? dayLimitFlag : timesLimitFlag) + 1;
                if (limitType == 0) return -1;
                
                return itemCode + limitType * 100000000;
            }
        }
				
        /// <summary>
        /// The discount applies only while the shop's charm level is above 0 and the item's bigType
        /// is 0.
        /// </summary>
        public bool isDiscount
        {
            get {
                    return Singleton<ShopManager>.instance.charmLevel > 0 && Singleton<ItemInformationManager>.instance[itemCode].bigType == 0;
                }
        }
        /// <summary>
        /// Integer percentage of cost. For example, cost 300 with charmDiscount 80 gives 240;
        /// without the discount the multiplier is 100, which returns the full cost.
        /// </summary>
        public int discountCost
        {
            get{return Singleton<ShopInformationManager>.instance[selectedProductID].cost * (isDiscount ? Singleton<ShopManager>.instance.charmDiscount : 100) / 100;}
        }

        /// <summary>
        /// The display text, followed by the saved amount when discounted. Cost 300 with
        /// charmDiscount 80 appends "-60" after the tag.
        /// </summary>
        public string cost
		{
			get 
			{             
                int _c = Singleton<ShopInformationManager>.instance[selectedProductID].cost;
                string _s = Singleton<ShopInformationManager>.instance[selectedProductID].costShow;
				return isDiscount ? _s + " [99ff66]-" + (_c-_c*Singleton<ShopManager>.instance.charmDiscount/100) : _s;
			}
        }

        /// <summary>
        /// Appends the deduction text only when the product's costShowIcon is "zuanshi". Reading
        /// selectedDeductionCost here also refreshes deductionValue.
        /// </summary>
        public string costWithType
        {
            get
            {
                int _c = Singleton<ShopInformationManager>.instance[selectedProductID].cost;
                string _s = Singleton<ShopInformationManager>.instance[selectedProductID].costShow;

                if (Singleton<ShopInformationManager>.instance[selectedProductID].costShowIcon == "zuanshi")
                {
                    return isDiscount ? _s + " [99ff66]-" + (_c - _c * Singleton<ShopManager>.instance.charmDiscount / 100) + string.Empty + selectedDeductionCost : _s + string.Empty + selectedDeductionCost; 
                }
                else
                {
                    return isDiscount ? _s + " [99ff66]-" + (_c - _c * Singleton<ShopManager>.instance.charmDiscount / 100) + string.Empty : _s + string.Empty;
                }
            }
        }
	}

    //最近操作的物品itemCode   
    public int lastChangeSelectItemCode = 0;
    /// <summary>
    /// Pending-change counter set to 2 by the flag setter. selectedDeductions decrements it and
    /// rebuilds the lists of entries with a record while it is positive.
    /// </summary>
    public int lastChangeSelectCount = 0;


	/// <summary>
	/// Cart entries keyed by item code. One item code maps to one entry whatever product variant is
	/// chosen.
	/// </summary>
	private Dictionary<int, CartInformation> _cartInformaiton = new Dictionary<int, CartInformation>();
    /// <summary>
    /// Working copy of the player's balances, key to remaining units. Entries subtract what they
    /// claim, and claims are added back on change or removal.
    /// </summary>
    public Dictionary<int, int> _deductionCurUse = new Dictionary<int, int>();
    /// <summary>
    /// Item code to the claim that item currently holds, used to return amounts when its choice
    /// changes or it is removed.
    /// </summary>
    public Dictionary<int, CartDeduction> _curCartDeduction = new Dictionary<int, CartDeduction>();
	
	/// <summary>
	/// Returns null instead of throwing for an item code not in the cart.
	/// </summary>
	public CartInformation this[int itemCode]
	{
		get {return _cartInformaiton.ContainsKey(itemCode)? _cartInformaiton[itemCode] : null;}
	}
	
	/// <summary>
	/// A new list each call, so callers can remove entries while iterating it.
	/// </summary>
	public List<int> itemCodes
	{
		get {return new List<int>(_cartInformaiton.Keys);}
	}
	
	public int productCount
	{
		get {return _cartInformaiton.Count;}
	}

    //构建当前用户抵扣信息表副本
    public void initdeductionCurUse()
    {
        // Returns early once filled, so it never refreshes from the player's balances. initCart
        // and ResetProduct clear the copy first when a fresh copy is needed.
        if (_deductionCurUse.Count > 0)
        {
            return;
        }
        _deductionCurUse.Clear();
        foreach (KeyValuePair<int, int> item in UserMgr.getInstance.DeductionInformations)
        {
            _deductionCurUse.Add(item.Key, item.Value);
        }
    }
	
	/// <summary>
	/// Sums the discounted costs of selected entries whose product costType is 0.
	/// </summary>
	public int allMoneyG
	{
		get
		{
			int sum = 0;
			foreach (KeyValuePair<int, CartInformation> e in _cartInformaiton)
			{
				if (!e.Value.selected) continue;			
				ShopInformationManager.ShopInformation info = Singleton<ShopInformationManager>.instance[e.Value.selectedProductID];
				if (info.costType != 0) continue;
				sum += e.Value.discountCost;
			}
			return sum;
		}
	}
    /// <summary>
    /// The same sum as allMoneyG, returned as text.
    /// </summary>
    public string allMoneyG_String
    {
        get
        {
            int sum = 0;
            foreach (KeyValuePair<int, CartInformation> e in _cartInformaiton)
            {
                if (!e.Value.selected) continue;
                ShopInformationManager.ShopInformation info = Singleton<ShopInformationManager>.instance[e.Value.selectedProductID];
                if (info.costType != 0) continue;
                sum += e.Value.discountCost;
            }
            string _s = sum.ToString() + "";
            return _s;
        }
    }
	/// <summary>
	/// Sums the discounted costs of selected entries whose product costType is 1.
	/// </summary>
	public int allMoneyM
	{
		get
		{
			int sum = 0;
			foreach (KeyValuePair<int, CartInformation> e in _cartInformaiton)
			{
				if (!e.Value.selected) continue;			
				ShopInformationManager.ShopInformation info = Singleton<ShopInformationManager>.instance[e.Value.selectedProductID];
				if (info.costType != 1) continue;
				sum += e.Value.discountCost;
			}
			return sum;
		}
	}
    /// <summary>
    /// The costType 1 total minus each such entry's deductionValue. For example, costs 300 and 240
    /// with deductions 250 and 0 give "290". deductionValue is whatever selectedDeductionCost or
    /// initCart last wrote.
    /// </summary>
    public string allMoneyM_String
    {
        get
        {
            int sum = 0;
            int sumDeduction = 0;
            foreach (KeyValuePair<int, CartInformation> e in _cartInformaiton)
            {
                if (!e.Value.selected) continue;
                ShopInformationManager.ShopInformation info = Singleton<ShopInformationManager>.instance[e.Value.selectedProductID];
                if (info.costType != 1) continue;
                sum += e.Value.discountCost;
            }
            foreach (KeyValuePair<int, CartInformation> e in _cartInformaiton)
            {
                if (!e.Value.selected) continue;
                ShopInformationManager.ShopInformation info = Singleton<ShopInformationManager>.instance[e.Value.selectedProductID];
                if (info.costType != 1) continue;
                sumDeduction += e.Value.deductionValue;
            }
            sum = sum - sumDeduction;
            string _s = sum.ToString() + "";
            return _s;
        }
    }
    /// <summary>
    /// The summed deductions of costType 1 entries as "-N", or empty when the sum is 0.
    /// </summary>
    public string allMoneyM_DeductionString
    {
        get
        {
            int sum = 0;
            foreach (KeyValuePair<int, CartInformation> e in _cartInformaiton)
            {
                if (!e.Value.selected) continue;
                ShopInformationManager.ShopInformation info = Singleton<ShopInformationManager>.instance[e.Value.selectedProductID];
                if (info.costType != 1) continue;
                sum += e.Value.deductionValue;
            }
            string _s = "-" + sum.ToString() + "";
            if (sum == 0)
            {
                return string.Empty;
            }
            return _s;
        }
    }
	
	/// <summary>
	/// Removes only the entry. A held record in _curCartDeduction is left, and its amount is not
	/// returned; RemoveSelectedByKey does both.
	/// </summary>
	public int removeProduct
	{
		set
		{
			_cartInformaiton.Remove(value);
		}
	}
	
	/// <summary>
	/// The chosen product ID of each selected entry, in dictionary enumeration order.
	/// </summary>
	public List<int> selectedProductIDs
	{
		get
		{		 
			List<int> _l = new List<int>();
			foreach (KeyValuePair<int, CartInformation> e in _cartInformaiton)
			{
				if (!e.Value.selected) continue;
				
				_l.Add(e.Value.selectedProductID);
			}
			return _l;
		}
	}

    /// <summary>
    /// Three numbers per selected entry: product ID, type code (0, 7 or 8) and units. For example,
    /// [productID, 7, 25] for a 25-unit 900006 choice.
    /// </summary>
    public List<int> selectedProductIDsWithDeduction
    {
        get
        {
            List<int> _l = new List<int>();
            foreach (KeyValuePair<int, CartInformation> e in _cartInformaiton)
            {
                if (!e.Value.selected) continue;

                _l.Add(e.Value.selectedProductID);
                _l.Add((int)e.Value.GetDeductionType());
                _l.Add(e.Value.GetDeductionValue());
            }
            return _l;
        }
    }

    /// <summary>
    /// True when any selected product has neither limit and the backpack already holds that item.
    /// </summary>
    public bool hasForeverItem
    {
        get
        {            
            foreach (int productID in selectedProductIDs)
            {
                ShopInformationManager.ShopInformation info = Singleton<ShopInformationManager>.instance[productID];
                if (Singleton<BackpackManager>.instance[info.itemCode] != null)
                {
                    if (info.timesLimit == -1 && info.dayLimit == -1)
                    {
                        return true;
                    }
                }
            }            
            return false;
        }
    }	
	/// <summary>
	/// An existing entry is reused, and its deduction state is kept. The product is reset to the
	/// item's default, and then the given limits are stored.
	/// </summary>
	public void AddProduct(int itemcode, short timesLimit, short dayLimit)
	{
		if(!_cartInformaiton.ContainsKey(itemcode)) _cartInformaiton.Add(itemcode, new CartInformation());
		_cartInformaiton[itemcode].itemCode = itemcode;
		_cartInformaiton[itemcode].selectedProductID = Singleton<ItemInformationManager>.instance[itemcode].defaultProductID;
		_cartInformaiton[itemcode].timesLimit = timesLimit;
		_cartInformaiton[itemcode].dayLimit = dayLimit;
	}

    /// <summary>
    /// 构建抵扣初始化方法，判断抵扣设置合理情况下顺序使用
    /// </summary>
    public void initCart()
    {
        // When the player owns neither key, nothing is reset, and the existing tables and entries
        // stay as they were.
        if (!UserMgr.getInstance.DeductionInformations.ContainsKey(900006) && !UserMgr.getInstance.DeductionInformations.ContainsKey(900007))
        {
            return;        
        }

        //玩家拥有迷你币数量
        int mType = 0;
        //玩家拥有白米币数量
        int wType = 0;
        // Clearing both shared tables and then recopying gives the working balances a fresh start
        // from the player's data.
        Singleton<ShoppingCartManager>.instance.lastChangeSelectItemCode = 0;
        //清除购物车使用抵扣信息表
        Singleton<ShoppingCartManager>.instance._curCartDeduction.Clear();
        Singleton<ShoppingCartManager>.instance._deductionCurUse.Clear();
        //构建当前副本抵扣表
        Singleton<ShoppingCartManager>.instance.initdeductionCurUse();

        //如果用户拥有该抵扣方式，消耗定量给
        if (UserMgr.getInstance.DeductionInformations.ContainsKey(900006))
        {
            mType = UserMgr.getInstance.DeductionInformations[900006];
        }
        if (UserMgr.getInstance.DeductionInformations.ContainsKey(900007))
        {
            wType = UserMgr.getInstance.DeductionInformations[900007];
        }

        //物品折扣类型可激活折扣数目
        int canDeduction = 0;

        // Hands the player's balances out greedily in the order the cart dictionary enumerates,
        // skipping products that allow no deduction. When a product allows both 7 and 8, the
        // type-8 pass runs second and overwrites deductionValue, while both counters are drawn
        // down.
        foreach (KeyValuePair<int, CartInformation> e in _cartInformaiton)
        {            
            if (Singleton<ShopInformationManager>.instance[e.Value.selectedProductID].canDeductionValue == 0)
            {
                continue;
            }
            foreach (int iTranslateid in Singleton<ShopInformationManager>.instance[e.Value.selectedProductID].deductionTypeID)
            {
                if (iTranslateid == 7)
                {
                    e.Value.isSelectTypeFlag = false;
                    e.Value.curCount = 0;
                    e.Value.itemValue.Clear();
                    e.Value.selectedDeductionValue.Clear();
                    e.Value.selectedDeductionType.Clear();
                    // The option lists are cleared just before this, so the setter sees the old
                    // index past the empty list, stores 0 and leaves the shared tables alone.
                    e.Value.selectedDeductionFlag = 0;
                    e.Value.isUpdateCount = 0;
                    if (!UserMgr.getInstance.DeductionInformations.ContainsKey(900006))
                    {
                        continue;
                    }
                    canDeduction = Singleton<ShopInformationManager>.instance[e.Value.selectedProductID].canDeductionValue;
                    if (mType > 0)
                    {
                        // 900006 example: 30 units and canDeduction 250 give deductionValue 250
                        // and leave 5; a next item with canDeduction 100 then gets 5 × 10 = 50,
                        // and 0 units are left. Because the test is >, an exact match also goes to
                        // the else branch, which gives the same value.
                        if (mType > (canDeduction / 10))
                        {
                            e.Value.deductionValue = canDeduction;
                            mType -= canDeduction / 10;
                        }
                        else
                        {
                            e.Value.deductionValue = mType * 10;
                            mType = 0;
                        }
                    }                                                                            
                }
                if (iTranslateid == 8)
                {
                    e.Value.isSelectTypeFlag = false;
                    e.Value.curCount = 0;
                    e.Value.itemValue.Clear();
                    e.Value.selectedDeductionValue.Clear();
                    e.Value.selectedDeductionType.Clear();
                    e.Value.selectedDeductionFlag = 0;
                    e.Value.isUpdateCount = 0;
                    if (!UserMgr.getInstance.DeductionInformations.ContainsKey(900007))
                    {
                        continue;
                    }
                    canDeduction = Singleton<ShopInformationManager>.instance[e.Value.selectedProductID].canDeductionValue;
                    if (wType > 0)
                    {
                        // 900007 example: 3 units with canDeduction 5000 fail 3 > 5, so
                        // deductionValue is 3000 and the counter reaches 0.
                        if (wType > (canDeduction / 1000))
                        {
                            e.Value.deductionValue = canDeduction;
                            wType -= canDeduction / 1000;
                        }
                        else
                        {
                            e.Value.deductionValue = wType * 1000;
                            wType = 0;
                        }
                    }   
                }
            }
        }
    }

	/// <summary>
	/// Returns every entry to selected with no options or claims, clears all records, and recopies
	/// the player's balances unconditionally, unlike initdeductionCurUse.
	/// </summary>
	public void ResetProduct()
	{
		foreach(KeyValuePair<int, CartInformation> e in _cartInformaiton)
        {
            e.Value.deductionValue = 0;
            // 设置所有物品为选中
            e.Value.selected = true;
            e.Value.deductionValue = 0;
            e.Value.isChangeDeductionType = false;
            e.Value.lastChangeDeductionValue = 0;
            e.Value.isSelectTypeFlag = false;
            e.Value.curCount = 0;
            e.Value.selectedDeductionType.Clear();
            e.Value.selectedDeductionValue.Clear();
            e.Value.itemValue.Clear();
            e.Value.isHaveDeduction = false;
            e.Value.isCanDeduction = false;
            // The lists were cleared above, so the setter only stores 0 without returning claims,
            // which the recopy below already covers.
            e.Value.selectedDeductionFlag = 0;
        }

        Singleton<ShoppingCartManager>.instance._curCartDeduction.Clear();
        _deductionCurUse.Clear();
        foreach (KeyValuePair<int, int> item in UserMgr.getInstance.DeductionInformations)
        {
            _deductionCurUse.Add(item.Key, item.Value);
        }
	}

	/// <summary>
	/// Keys are collected first because removing from a Dictionary while enumerating it throws
	/// InvalidOperationException. Held records of removed items stay in _curCartDeduction.
	/// </summary>
	public void RemoveSelected()
	{
		List<int> _l = new List<int>();
		
		foreach(KeyValuePair<int, CartInformation> e in _cartInformaiton)
		{
			if (!e.Value.selected) continue;
            _l.Add(e.Key);
		}
		foreach(int k in _l)
		{
			_cartInformaiton.Remove(k);
		}
	}
	
	/// <summary>
	/// Returns the item's held claim to the working balance, then removes both the entry and its
	/// record. A key not in the cart is ignored by both Remove calls.
	/// </summary>
	public void RemoveSelectedByKey(int key)
	{
		List<int> _l = new List<int>();
        _l.Add(key);
		foreach(int k in _l)
		{
            if (_curCartDeduction.ContainsKey(k))
            {
                CartDeduction temp = _curCartDeduction[k];
                if (temp.deductionType == 900006)
                {
                    _deductionCurUse[900006] += temp.deductionValue;
                }
                else if (temp.deductionType == 900007)
                {
                    _deductionCurUse[900007] += temp.deductionValue;
                }
            }
            _cartInformaiton.Remove(k);
            _curCartDeduction.Remove(k);
		}
	}
	
	/// <summary>
	/// Clears the entries and the change markers. The deduction tables are left for initCart or
	/// ResetProduct.
	/// </summary>
	public void RemoveAll()
	{
		_cartInformaiton.Clear();
        lastChangeSelectCount = 0;
        lastChangeSelectItemCode = 0;
	}

    /// <summary>
    /// 清除购物车抵扣信息，关闭购物车界面时调用
    /// </summary>
    public void ClearDeductionInfo()
    {
        // Records are dropped without adding their amounts back, so _deductionCurUse stays reduced
        // until ResetProduct or initCart recopies it.
        foreach (KeyValuePair<int, CartInformation> e in _cartInformaiton)
        {
            //清除数据还原，不进行数据库迷你币加运算
            e.Value.curCount = 0;
            e.Value.itemValue.Clear();
            e.Value.selectedDeductionValue.Clear();
            e.Value.selectedDeductionType.Clear();
            e.Value.lastChangeDeductionValue = 0;
        }
        _curCartDeduction.Clear();
    }

	/// <summary>
	/// Always true for this manager.
	/// </summary>
	public bool isShoppingCart{ get{return true;}}

    /// <summary>
    /// 用于购物车折扣值抵扣
    /// </summary>
    public void CurCartDeductionChange(int iCode)
    {
        // Adds the held amount back to its key's working balance, with a floor of 0. The record
        // itself is left unchanged, so the same amount is added again on each call.
        if (_curCartDeduction.ContainsKey(iCode))
        {
            if (_curCartDeduction[iCode].deductionType == 900006)
            {
                _deductionCurUse[900006] += _curCartDeduction[iCode].deductionValue;
                if (_deductionCurUse[900006] < 0)
                {
                    _deductionCurUse[900006] = 0;

                }
            }
            if (_curCartDeduction[iCode].deductionType == 900007)
            {
                _deductionCurUse[900007] += _curCartDeduction[iCode].deductionValue;
                if (_deductionCurUse[900007] < 0)
                {
                    _deductionCurUse[900007] = 0;

                }
            }
        }
    }

    /// <summary>
    /// Starts at 1, above the curCount of 0 that new entries have, so each entry's first getter
    /// call builds its options.
    /// </summary>
    private int _curCartCount = 1;
    public int curCartCount
    {
        get { return _curCartCount; }
        set { _curCartCount = value; }
    }
}
