/*
 * Keeps a table of avatar motion and part-override records keyed by item code, filled by assigning
 * CSV-like text to streamReader, which replaces every earlier record. Each record splits its
 * semicolon-separated parts and itemCodes strings into lists that line up by position. It also
 * splits its motion strings into male and female names, and reads other managers' singletons for
 * item types. The query methods take an array of equipped item codes and return the first record,
 * in dictionary enumeration order, that matches one of them. That order therefore decides which
 * motion wins when several equipped items carry one.
 */
using System.Collections.Generic;
using System.Reflection;

public class AvatarInformationManager : Singleton<AvatarInformationManager>
{
    private Dictionary<int, AvatarInformation> _avatarInformations = new Dictionary<int, AvatarInformation>();


    public AvatarInformation this[int itemCode]
    {
        get
        {
            // Returns null rather than throwing when the code was not loaded.
            return this._avatarInformations.ContainsKey(itemCode) ? this._avatarInformations[itemCode] : null;
        }
    }

    public string streamReader
    {
        set
        {
            // Each assignment replaces the whole table, so records from a previous text are not
            // kept.
            this._avatarInformations.Clear();

            string[] strs = value.Split('\n');
            // Starts at 1 so the first line, treated as a header, is never parsed; blank lines are
            // skipped below.
            for (int i = 1; i < strs.Length; i++)
            {
                string str = strs[i];
                if (str.Trim().Length == 0)
                    continue;
                AvatarInformation avatarInformation = new AvatarInformation();
                bool isFail = false;
                int j = 0;
                // Columns map by position to the public fields of AvatarInformation in the order
                // GetFields returns them. A row with fewer columns leaves the remaining fields at
                // their defaults. A row with more columns indexes past the field array and fails
                // the same way as a bad conversion.
                foreach (string field in str.Split(','))
                {
                    FieldInfo[] fieldInfos = typeof(AvatarInformation).GetFields();

                    try
                    {
                        // Convert.ChangeType turns the text into the field's type, so a
                        // non-numeric value in a numeric column throws and is caught below.
                        fieldInfos[j].SetValue(avatarInformation, System.Convert.ChangeType(field, fieldInfos[j].FieldType));
                    }
                    catch (System.Exception)
                    {
                        Singleton<LogManager>.instance.DebugLogError(str);
                        // The loop keeps going after a failure, but this flag makes the whole row
                        // be skipped once every column has been tried.
                        isFail = true;
                    }

                    j++;
                }
                if (isFail) 
                    continue;
                // A later row with the same item code overwrites an earlier one.
                this._avatarInformations[avatarInformation.itemCode] = avatarInformation;
            }
        }
    }

    public class AvatarInformation
    {
        public int itemCode;
        public string parts;
        public string itemCodes;
        public string motion;
        public string doubleMotion;
        public float offset;

        /// <summary>
        /// Caches for partList and itemCodeList, filled on first read.
        /// </summary>
        private List<int> _partList = new List<int>();
        private List<int> _itemCodeList = new List<int>();


        public bool isAvatarWing
        {
            get
            {
                // Wing records are excluded from MotionAvatar and GetMotionName.
                return this.motion == "m_flystay" || this.motion == "w_flystay";
            }
        }

        public bool isDoubleMotion
        {
            get
            {
                // Requires a ';' so that maleMotion and femaleMotion can split into at least two
                // segments. Read those only when this is true, since femaleMotion indexes the
                // second segment.
                return !string.IsNullOrEmpty(this.doubleMotion) && this.doubleMotion.Contains(";");
            }
        }

        public string maleMotion
        {
            get
            {
                // A segment of "0" means no motion, so for doubleMotion "a;0" this gives "a" and
                // femaleMotion gives an empty string.
                return this.doubleMotion.Split(';')[0] == "0" ? string.Empty : this.doubleMotion.Split(';')[0];
            }
        }

        public string femaleMotion
        {
            get
            {
                return this.doubleMotion.Split(';')[1] == "0" ? string.Empty : this.doubleMotion.Split(';')[1];
            }
        }

        public string maleFullMotionName
        {
            get
            {
                // Repeats the name around a slash, so "a" becomes "a/a"; the result is empty when
                // there is no male motion.
                return string.IsNullOrEmpty(this.maleMotion) ? string.Empty : this.maleMotion + "/" + this.maleMotion;
            }
        }

        public string femaleFullMotionName
        {
            get
            {
                return string.IsNullOrEmpty(this.femaleMotion) ? string.Empty : this.femaleMotion + "/" + this.femaleMotion;
            }
        }

        public int priority
        {
            get
            {
                // Position of this item code in the manager's key enumeration, or -1 if the code
                // is not loaded; a new key list is built on each read.
                return new List<int>(Singleton<AvatarInformationManager>.instance._avatarInformations.Keys).IndexOf(this.itemCode);
            }
        }

        public int part
        {
            get
            {
                // Last two digits of the item's smallType from ItemInformationManager (203 gives
                // 3), or -1 when the item is unknown. ChangeAvatar compares it with slot numbers.
                return Singleton<ItemInformationManager>.instance[this.itemCode] == null ? -1 : Singleton<ItemInformationManager>.instance[this.itemCode].smallType % 100;
            }
        }

        public string motionName
        {
            get
            {
                return this.motion == "0" ? string.Empty : this.motion;
            }
        }

        public string motionFullName
        {
            get
            {
                // Same "x/x" form as the male and female names, built from motion once motionName
                // shows it is not "0".
                return string.IsNullOrEmpty(this.motionName) ? string.Empty : this.motion + "/" + this.motion;
            }
        }

        public List<int> partList
        {
            get
            {
                // Parses only while the cache is empty, so a parts string with no positive numbers
                // is parsed again on every read.
                if (this._partList.Count == 0)
                {
                    foreach (string part in this.parts.Split(';'))
                    {
                        int value = -1;
                        // Keeps only positive slot numbers, so "3;0;5" yields [3, 5].
                        if (int.TryParse(part, out value) && value > 0)
                        {
                            this._partList.Add(value);
                        }
                    }
                }
                return this._partList;
            }
        }

        public List<int> itemCodeList
        {
            get
            {
                if (this._itemCodeList.Count == 0)
                {
                    string[] partStrs = this.parts.Split(';');
                    int k = 0;
                    foreach (string itemCode in this.itemCodes.Split(';'))
                    {
                        int value = -1;
                        int partValue = -1;
                        // Pairs each item code with the parts entry at the same position and keeps
                        // it only when that part is positive. Parts "3;0;5" with itemCodes
                        // "101;102;103" gives [101, 103], which lines up with partList as long as
                        // every kept code parses.
                        bool validPart = k < partStrs.Length && int.TryParse(partStrs[k], out partValue) && partValue > 0;
                        k++;
                        if (validPart && int.TryParse(itemCode, out value))
                        {
                            this._itemCodeList.Add(value);
                        }
                    }
                }
                return this._itemCodeList;
            }
        }


        public int[] ChangeAvatar(int[] parts, bool normal)
        {
            // Uses partList entries as indexes into parts and reads itemCodeList at the same
            // position. The parts array must therefore be longer than the largest slot number, and
            // both lists must have equal length.
            for (int i = 0; i != this.partList.Count; i++)
            {
                if (normal)
                {
                    // Writes the record's item codes into their slots.
                    parts[this.partList[i]] = this.itemCodeList[i];
                }
                else if (this.partList[i] != this.part)
                {
                    // Otherwise empties every listed slot except the record's own slot, given by
                    // part.
                    parts[this.partList[i]] = 0;
                }
            }
            // Returns the same array it modified, not a copy.
            return parts;
        }
    }

    public AvatarInformation MotionAvatar(int[] parts)
    {
        List<int> partList = new List<int>(parts);
        foreach (AvatarInformation avatarInformation in this._avatarInformations.Values)
        {
            // Returns the first non-wing record whose item code is among the equipped codes, in
            // dictionary enumeration order.
            if (!avatarInformation.isAvatarWing && partList.Contains(avatarInformation.itemCode))
            {
                return avatarInformation;
            }
        }
        return null;
    }

    public AvatarInformation DoubleMotionAvatar(int[] parts)
    {
        List<int> partList = new List<int>(parts);
        foreach (AvatarInformation avatarInformation in this._avatarInformations.Values)
        {
            // Unlike MotionAvatar, wing records are eligible here.
            if (partList.Contains(avatarInformation.itemCode)&& avatarInformation.isDoubleMotion)
            {
                return avatarInformation;
            }
        }
        return null;
    }

    public string GetMotionName(int[] parts)
    {
        List<int> partList = new List<int>(parts);
        foreach (AvatarInformation avatarInformation in this._avatarInformations.Values)
        {
            if (!avatarInformation.isAvatarWing && partList.Contains(avatarInformation.itemCode))
            {
                // Same match as MotionAvatar, but returns the "x/x" motion name, or an empty
                // string when nothing matches.
                return avatarInformation.motionFullName;
            }
        }
        return string.Empty;
    }

    public bool isDoubleMotion(string motionName)
    {
        foreach (AvatarInformation avatarInformation in this._avatarInformations.Values)
        {
            // Prefix match: "a/a" matches a record whose motion is "a".
            if (!string.IsNullOrEmpty(avatarInformation.motionName) && motionName.StartsWith(avatarInformation.motionName) && avatarInformation.isDoubleMotion)
            {
                return true;
            }
        }
        return false;
    }
}
