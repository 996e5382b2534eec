using System.Collections.Generic;

/*
 * The item table, keyed by item code. Read from the Item table stream (BytesReader format);
 * the columns are the public fields of ItemInformation in declaration order.
 */
public class ItemInformationManager : CollectionSingleton<ItemInformationManager, ItemInformationManager.ItemInformation, int>
{
    public class ItemInformation
    {
        public int itemCode;
        public string itemName;
        public byte bigType;
        public int smallType;
        public byte quality;
        public int star;
        public string icon;
        public int hasEffect;
        public int conjoined;
        // ';'-separated lists: stars per quality 1..n, item codes per quality 1..n, effect names per effect level 1..n
        public string stars;
        public string qualityItems;
        public string effects;

        // the item code shown for a quality (0-based)
        public int this[int index]
        {
            get { return ListValue(qualityItems, index); }
        }

        public int starArray(int quality)
        {
            return ListValue(stars, quality - 1);
        }

        public List<int> productIDs
        {
            get { return Singleton<ShopInformationManager>.instance.ProductIDsOf(itemCode); }
        }

        public int defaultProductID
        {
            get
            {
                List<int> ids = productIDs;
                return ids.Count == 0 ? 0 : ids[0];
            }
        }

        private static int ListValue(string list, int index)
        {
            string[] values = string.IsNullOrEmpty(list) ? new string[0] : list.Split(';');
            int value;
            return index >= 0 && index < values.Length && int.TryParse(values[index], out value) ? value : 0;
        }
    }

    protected override int indexerFieldID
    {
        get { return 1; }
    }

    // The effect name of an item at an effect level (1-based); empty when it has none.
    public string Eft(int itemCode, int level)
    {
        ItemInformation information = this[itemCode];
        if (information == null || string.IsNullOrEmpty(information.effects) || level < 1)
            return string.Empty;
        string[] names = information.effects.Split(';');
        return level <= names.Length ? names[level - 1] : string.Empty;
    }
}
