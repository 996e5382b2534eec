/// <summary>
/// Keeps achievement records and, as each record is handled, adds derived data before passing it to
/// the base handler. Collection-mode records have their ';'-separated item codes sorted into male
/// and female item lists. A record stops being a tail once some record names it as previousID,
/// whichever of the two arrives first; IDs named before their own record is present wait in
/// _preIDs. Each record ID is also grouped under its type byte, and the byte indexer reads those
/// groups.
/// </summary>
public class AchieveInformationManager : CollectionSingleton<AchieveInformationManager, AchieveInformationManager.AchieveInformation, int>
{
    public class AchieveInformation
    {
        public int ID;
        public byte gender;
        public byte type;
        public int previousID;
        public string param01;
        public string param02;
        public string param03;
        public string items;
        public string param10;
        public string param11;
        public string param12;
        public string param13;
        public string param14;
        public string param15;
        public int rewardKey;
        public int rewardValue;
        public string content;
        public int levelLimit;

        private bool _tail = true;
        private System.Collections.Generic.List<int> _maleItems = new System.Collections.Generic.List<int>();
        private System.Collections.Generic.List<int> _femaleItems = new System.Collections.Generic.List<int>();

        public Mode mode
        {
            get
            {
                // Collection mode needs both param01 "36" and param03 "4"; any other pair, null
                // included, gives TaskType.
                return param01 == "36" && param03 == "4" ? Mode.CollectionType : Mode.TaskType;
            }
        }
        public bool tail
        {
            get
            {
                return _tail;
            }
            set
            {
                _tail = value;
            }
        }
        public System.Collections.Generic.List<int> maleItems
        {
            get
            {
                return _maleItems;
            }
        }
        public System.Collections.Generic.List<int> femaleItems
        {
            get
            {
                return _femaleItems;
            }
        }
    }

    public enum Mode : byte
    {
        TaskType = 0,
        CollectionType = 1,
    }

    /// <summary>
    /// Previous IDs that have been named but were not yet found in _informations; each is removed
    /// once it is found.
    /// </summary>
    protected System.Collections.Generic.List<int> _preIDs = new System.Collections.Generic.List<int>();

    /// <summary>
    /// Maps each type byte to the IDs of records with that type, in the order they were handled.
    /// </summary>
    protected System.Collections.Generic.Dictionary<byte, System.Collections.Generic.List<int>> _typeInformations = new System.Collections.Generic.Dictionary<byte, System.Collections.Generic.List<int>>();

    public AchieveInformationManager()
    {

    }

    protected override int indexerFieldID
    {
        get
        {
            return 1;
        }
    }

    public System.Collections.Generic.List<int> this[byte type]
    {
        get
        {
            // Gives null, not an empty list, for a type that no record has used.
            return _typeInformations.ContainsKey(type) ? _typeInformations[type] : null;
        }
    }

    protected override bool OnInformationHanlder(AchieveInformationManager.AchieveInformation information)
    {
        if (information.mode == Mode.CollectionType)
        {
            // Empty entries such as a trailing ';' fail TryParse and are logged like unknown
            // codes.
            string[] codes = information.items.Split(';');
            int itemID;
            for (int i = 0; i < codes.Length; ++i)
            {
                if(int.TryParse(codes[i], out itemID) && Singleton<ItemInformationManager>.instance[itemID] != null)
                {
                    ItemInformationManager.ItemInformation item = Singleton<ItemInformationManager>.instance[itemID];
                    // With bigType 0, a smallType below 100 goes to the male list and anything
                    // else to the female list; any other bigType goes to both. A code that repeats
                    // is added again.
                    if(item.bigType == 0)
                    {
                        if (item.smallType < 100)
                            information.maleItems.Add(itemID);
                        else
                            information.femaleItems.Add(itemID);
                    }
                    else
                    {
                        information.maleItems.Add(itemID);
                        information.femaleItems.Add(itemID);
                    }
                }
                else
                {
                    Singleton<LogManager>.instance.DebugLogError("Achieve Error(4300): ID " + information.ID + ", itemCode " + codes[i] + " DONT EXIST");
                }
            }
        }

        // Every record starts as a tail; only a record naming it as previousID sets this to false.
        information.tail = true;
        if (information.previousID != 0 && !_preIDs.Contains(information.previousID))
            _preIDs.Add(information.previousID);

        // Walking backwards lets RemoveAt drop entries without skipping the next one. Each handler
        // call retries every pending ID, so a link is resolved on the first call after the named
        // record is present.
        for (int i = _preIDs.Count - 1; i >= 0; --i )
        {
            if (_informations.ContainsKey(_preIDs[i]))
            {
                _informations[_preIDs[i]].tail = false;
                _preIDs.RemoveAt(i);
            }
        }

        byte type = information.type;
        if (!_typeInformations.ContainsKey(type))
            _typeInformations[type] = new System.Collections.Generic.List<int>();
        // A repeated ID is stored once per type.
        if(!_typeInformations[type].Contains(information.ID))
            _typeInformations[type].Add(information.ID);

        return base.OnInformationHanlder(information);
    }


}
