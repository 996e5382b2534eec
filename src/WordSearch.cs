/*
 * Masks keywords in text. The constructor splits a '|' separated list and groups the keywords by
 * first character. Filter scans the input once, trying at each position only the keywords starting
 * with that character. The first keyword in list order that matches in full becomes one '*' per
 * character, and scanning resumes after it; with keys "ab" then "abc", "abcd" becomes "**cd".
 */
using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// 关键字搜索操作
/// </summary>
public class WordSearch
{
    //哈希字典
    Dictionary<char, IList<string>> keyDict;
    /// <summary>
    /// 构造方法
    /// </summary>
    /// <param name="keyList"></param>
    public WordSearch(string keyList)
    {
        HandleKeyWords(keyList);
    }

    /// <summary>
    /// 创建字典，初始化关键词，以第一个字符为建
    /// </summary>
    /// <param name="text"></param>
    private void HandleKeyWords(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            keyDict = new Dictionary<char, IList<string>>();
        }
        else
        {
            string[] keys = text.Split('|');
            // keys.Length / 4 is only the starting capacity; the dictionary grows as needed.
            keyDict = new Dictionary<char, IList<string>>(keys.Length / 4);
            foreach (string key in keys)
            {
                //去掉空字符
                if (key == string.Empty)
                    continue;
                //如果已包含
                if (keyDict.ContainsKey(key[0]))
                {
                    // Empty pieces from doubled or trailing separators are skipped above, and
                    // duplicate keywords are kept in the list.
                    keyDict[key[0]].Add(key);
                }
                else
                {
                    keyDict.Add(key[0], new List<string>() { key });
                }
            }
        }
    }

    //将关键字替换为*
    public string Filter(string str)
    {
        // Null or empty input gives an empty string.
        if (string.IsNullOrEmpty(str))
        {
            return string.Empty;
        }
        int strLength = str.Length;
        StringBuilder sb = new StringBuilder(strLength);
        bool success = true;
        for (int i = 0; i < strLength; i++)
        {
            if (keyDict.ContainsKey(str[i]))
            {
                foreach (string keyWord in keyDict[str[i]])
                {
                    success = true;
                    for (int j = 0, k = i; j < keyWord.Length; j++)
                    {
                        // k < strLength keeps a keyword that would run past the end of the input
                        // from matching.
                        if (k < strLength && keyWord[j] == str[k++])
                        {
                            continue;
                        }
                        success = false;
                        break;
                    }
                    if (success)
                    {
                        // Skips the rest of the match; the loop's own i++ then moves past its last
                        // character.
                        i += keyWord.Length - 1; ;
                        sb.Append('*', keyWord.Length);
                        break;
                    }
                }
                // When no candidate matched, the current character is copied unchanged.
                if (!success)
                {
                    sb.Append(str[i]);
                }
            }
            else
            {
                sb.Append(str[i]);
            }
        }
        return sb.ToString();
    }

}
