using System.Collections.Generic;
using System.Reflection;

/*
 * The charm-title table (Data/Charm): a CSV text, first line the header, one row a charm level
 * and the sprite of its title. Read the way AvatarInformationManager reads its text.
 */
public class TitleInfoManager : Singleton<TitleInfoManager>
{
    public class TitleInformation
    {
        public int charmLevel;
        public string word;
    }

    private Dictionary<int, TitleInformation> _titleInformations = new Dictionary<int, TitleInformation>();

    public string streamReader
    {
        set
        {
            _titleInformations.Clear();

            string[] strs = value.Replace("\r\n", "\n").Split('\n');
            FieldInfo[] fieldInfos = typeof(TitleInformation).GetFields();
            for (int i = 1; i < strs.Length; i++)
            {
                if (strs[i].Trim() == string.Empty || strs[i].StartsWith("//"))
                    continue;
                TitleInformation information = new TitleInformation();
                string[] fields = strs[i].Split(',');
                try
                {
                    for (int j = 0; j < fieldInfos.Length && j < fields.Length; j++)
                        fieldInfos[j].SetValue(information, System.Convert.ChangeType(fields[j].Trim(), fieldInfos[j].FieldType));
                }
                catch (System.Exception)
                {
                    Singleton<LogManager>.instance.DebugLogError(strs[i]);
                    continue;
                }
                _titleInformations[information.charmLevel] = information;
            }
        }
    }

    // The title sprite of a charm level; "Empty" (the blank sprite) when the level has none.
    public string GetCurCharmLvWordData(int charmLevel)
    {
        return _titleInformations.ContainsKey(charmLevel) ? _titleInformations[charmLevel].word : "Empty";
    }
}
