using System.Collections.Generic;

/*
 * The shop table, keyed by product ID. One item can be sold as several products (times or days
 * limits); the products of an item are kept in table order, the first being its default.
 */
public class ShopInformationManager : CollectionSingleton<ShopInformationManager, ShopInformationManager.ShopInformation, int>
{
    public class ShopInformation
    {
        public int productID;
        public int itemCode;
        public int costType;
        public int cost;
        public int timesLimit;
        public int dayLimit;
        public string costShow;
        public string costShowIcon;
        public int canDeductionValue;
        // ';'-separated deduction type ids; empty means none (0)
        public string deductionTypes;
        // the shop that sells it (ModelLocator.ShopType): 0 normal, 1 VIP, 2 rift
        public int shopType;

        public int[] deductionTypeID
        {
            get
            {
                if (string.IsNullOrEmpty(deductionTypes))
                    return new int[] { 0 };
                return System.Array.ConvertAll(deductionTypes.Split(';'), int.Parse);
            }
        }
    }

    private Dictionary<int, List<int>> _itemProducts = new Dictionary<int, List<int>>();

    protected override int indexerFieldID
    {
        get { return 1; }
    }

    protected override bool OnInformationHanlder(ShopInformation information)
    {
        if (!_itemProducts.ContainsKey(information.itemCode))
            _itemProducts[information.itemCode] = new List<int>();
        if (!_itemProducts[information.itemCode].Contains(information.productID))
            _itemProducts[information.itemCode].Add(information.productID);
        return base.OnInformationHanlder(information);
    }

    public List<int> ProductIDsOf(int itemCode)
    {
        return _itemProducts.ContainsKey(itemCode) ? _itemProducts[itemCode] : new List<int>();
    }

    public override void Clear()
    {
        base.Clear();
        _itemProducts.Clear();
    }
}
