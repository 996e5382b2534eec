/*
 * Stores compose recipes keyed by their first field, with each record enriched as it loads. Each
 * recipe has six condition groups. Groups 0 to 3 come from the table, and groups 4 and 5 are fixed
 * at zero. OnInformationHanlder turns each group into a "COMPOSE_" key string and collects the
 * group's first param into Params. GetNewOpenProductIDs resolves each recipe's product through the
 * shop and item tables to pick the recipes newly reached between two levels for the current user's
 * gender.
 */
using System.Collections.Generic;

public class ComposeInformationManager : CollectionSingleton<ComposeInformationManager, ComposeInformationManager.ComposeInformation, int>
{

    public class ComposeInformation
    {
        public int productID;
        public int level;
        public int weight;
        public int costKey;
        public int costValue;

        /// <summary>
        /// Group g holds typeg0/paramg0 plus two further type/param pairs.
        /// </summary>
        public int type00;
        public int param00;
        public int type01;
        public int param01;
        public int type02;
        public int param02;

        public int type10;
        public int param10;
        public int type11;
        public int param11;
        public int type12;
        public int param12;

        public int type20;
        public int param20;
        public int type21;
        public int param21;
        public int type22;
        public int param22;

        public int type30;
        public int param30;
        public int type31;
        public int param31;
        public int type32;
        public int param32;

        public int price;

        /// <summary>
        /// Groups 4 and 5 are read-only and always 0, and GetFields does not see properties, so
        /// they are never read from data.
        /// </summary>
        public int type40
        {
            get { return 0; }
        }

        public int param40
        {
            get { return 0; }
        }

        public int type41
        {
            get { return 0; }
        }

        public int param41
        {
            get { return 0; }
        }

        public int type42
        {
            get { return 0; }
        }

        public int param42
        {
            get { return 0; }
        }

        public int type50
        {
            get { return 0; }
        }

        public int param50
        {
            get { return 0; }
        }

        public int type51
        {
            get { return 0; }
        }

        public int param51
        {
            get { return 0; }
        }

        public int type52
        {
            get { return 0; }
        }

        public int param52
        {
            get { return 0; }
        }

        /// <summary>
        /// Resolves the product through ShopInformationManager, and productName resolves further
        /// through ItemInformationManager.
        /// </summary>
        public int itemCode
        {
            get { return ShopInformationManager.instance[productID].itemCode; }
        }

        public string productName
        {
            get { return ItemInformationManager.instance[itemCode].itemName; }
        }

        private List<int> _params = new List<int>();
        public List<int> Params
        {
            get { return _params; }
        }

        private List<int> _prices = new List<int>();
        public List<int> prices
        {
            get { return _prices; }
        }

        private List<string> _conditions = new List<string>();
        public List<string> conditions
        {
            get { return _conditions; }
        }
    }

    protected override int indexerFieldID
    {
        // Keys records by the value of the first field GetFields returns.
        get { return 1; }
    }

    protected override bool OnInformationHanlder(ComposeInformation information)
    {
        // Each condition is "COMPOSE_" followed by type0, type1, param1, type2 and param2 of the
        // group, joined by "_". For example, 1, 2, 5, 0, 0 gives "COMPOSE_1_2_5_0_0". Groups 4 and
        // 5 always give "COMPOSE_0_0_0_0_0". param0 goes into Params instead.
        information.conditions.Clear();

        const string prefix = "COMPOSE_";
        information.conditions.Add(prefix + information.type00 + "_" + information.type01 + "_" + information.param01 + "_" + information.type02 + "_" + information.param02);
        information.conditions.Add(prefix + information.type10 + "_" + information.type11 + "_" + information.param11 + "_" + information.type12 + "_" + information.param12);
        information.conditions.Add(prefix + information.type20 + "_" + information.type21 + "_" + information.param21 + "_" + information.type22 + "_" + information.param22);
        information.conditions.Add(prefix + information.type30 + "_" + information.type31 + "_" + information.param31 + "_" + information.type32 + "_" + information.param32);
        information.conditions.Add(prefix + information.type40 + "_" + information.type41 + "_" + information.param41 + "_" + information.type42 + "_" + information.param42);
        information.conditions.Add(prefix + information.type50 + "_" + information.type51 + "_" + information.param51 + "_" + information.type52 + "_" + information.param52);

        information.Params.Clear();
        information.Params.Add(information.param00);
        information.Params.Add(information.param10);
        information.Params.Add(information.param20);
        information.Params.Add(information.param30);
        information.Params.Add(information.param40);
        information.Params.Add(information.param50);
        
        // prices gets six zero entries, one per group. Unlike conditions and Params, it is not
        // cleared first.
        information.prices.Add(0);
        information.prices.Add(0);
        information.prices.Add(0);
        information.prices.Add(0);
        information.prices.Add(0);
        information.prices.Add(0);

        return base.OnInformationHanlder(information);
    }

    public List<int> GetNewOpenProductIDs(int minLevel, int maxLevel)
    {
        List<KeyValuePair<int, ComposeInformation>> filteredList = new List<KeyValuePair<int, ComposeInformation>>(_informations);
        // Recipes whose product or item is missing are logged and excluded. The level range
        // excludes minLevel and includes maxLevel, so 3 and 5 select levels 4 and 5.
        return filteredList.FindAll(obj =>
        {
            ShopInformationManager.ShopInformation shopInfo = ShopInformationManager.instance[obj.Value.productID];
            if (shopInfo == null)
            {
                LogManager.instance.DebugLogError("Compose Error: Opening PID["+obj.Value.productID+"] Not Existed.");
                return false;
            }

            ItemInformationManager.ItemInformation info = ItemInformationManager.instance[shopInfo.itemCode];
            if (info == null)
            {
                LogManager.instance.DebugLogError("Compose Error: Opening ItemCode[" + shopInfo.itemCode + "] Not Existed.");
                return false;
            }
            // An item smallType below 100 counts as male, and any other value as female. The
            // result must equal the user's gender byte.
            byte productGender = (byte)(info.smallType < 100 ? SEX.MALE : SEX.FEMALE);
            return obj.Value.level > minLevel && obj.Value.level <= maxLevel && productGender == UserMgr.getInstance.Gender;
        }).ConvertAll<int>(input =>
        {
            // Returns recipe keys, not productIDs.
            return input.Key;
        });
    }
}
