/*
 * Provides localized VIP benefit descriptions for the tier selected by VIPType. strDess is a
 * 5-by-15 table of strings from the language table, with one row per tier and the last row for UC.
 * nCounts says how many entries of each row are in use, and nVIPCount and the indexer both read
 * through the current VIPType. Both tables are field initializers, so they are filled when the
 * singleton is first built. The language reader must therefore be loaded before the first access
 * to the instance, and later language changes are not picked up.
 */
using UnityEngine;

/// <summary>
/// VIP描述工具类
/// </summary>
public class VIPDesMananger : StateManager<VIPDesMananger>,ICollectionSingleton
{
    //标识类型
    public int VIPOldType = 0;
    /// <summary>
    /// Selects the row of strDess and of nCounts. Valid values are 0 to 4, with 4 as the UC row;
    /// any other value makes nVIPCount and the indexer throw IndexOutOfRangeException.
    /// </summary>
    public int VIPType = 0;
    //文字集合
    public string[,] strDess = {{UserMgr.getInstance.languageReader[LanguageKey.VIP_DES_1_01],
            UserMgr.getInstance.languageReader[LanguageKey.VIP_DES_1_02],                  
            UserMgr.getInstance.languageReader[LanguageKey.VIP_DES_1_03],                  
            UserMgr.getInstance.languageReader[LanguageKey.VIP_DES_1_04],                  
            UserMgr.getInstance.languageReader[LanguageKey.VIP_DES_1_05],                  
            UserMgr.getInstance.languageReader[LanguageKey.VIP_DES_1_06],                  
            UserMgr.getInstance.languageReader[LanguageKey.VIP_DES_1_07], 
            UserMgr.getInstance.languageReader[LanguageKey.VIP_DES_1_08], 
            UserMgr.getInstance.languageReader[LanguageKey.VIP_DES_1_09], 
            UserMgr.getInstance.languageReader[LanguageKey.VIP_DES_1_10], 
            UserMgr.getInstance.languageReader[LanguageKey.VIP_DES_1_11], 
            UserMgr.getInstance.languageReader[LanguageKey.VIP_DES_1_12], 
            UserMgr.getInstance.languageReader[LanguageKey.VIP_DES_1_13], 
            UserMgr.getInstance.languageReader[LanguageKey.VIP_DES_1_14], 
            UserMgr.getInstance.languageReader[LanguageKey.VIP_DES_1_15]},
        {UserMgr.getInstance.languageReader[LanguageKey.VIP_DES_2_01],                     
            UserMgr.getInstance.languageReader[LanguageKey.VIP_DES_2_02],                                             
            UserMgr.getInstance.languageReader[LanguageKey.VIP_DES_2_03],                  
            UserMgr.getInstance.languageReader[LanguageKey.VIP_DES_2_04],                  
            UserMgr.getInstance.languageReader[LanguageKey.VIP_DES_2_05],                  
            UserMgr.getInstance.languageReader[LanguageKey.VIP_DES_2_06],                  
            UserMgr.getInstance.languageReader[LanguageKey.VIP_DES_2_07], 
            UserMgr.getInstance.languageReader[LanguageKey.VIP_DES_2_08], 
            UserMgr.getInstance.languageReader[LanguageKey.VIP_DES_2_09], 
            UserMgr.getInstance.languageReader[LanguageKey.VIP_DES_2_10], 
            UserMgr.getInstance.languageReader[LanguageKey.VIP_DES_2_11], 
            UserMgr.getInstance.languageReader[LanguageKey.VIP_DES_2_12], 
            UserMgr.getInstance.languageReader[LanguageKey.VIP_DES_2_13], 
            UserMgr.getInstance.languageReader[LanguageKey.VIP_DES_2_14], 
            UserMgr.getInstance.languageReader[LanguageKey.VIP_DES_2_15]},
        {UserMgr.getInstance.languageReader[LanguageKey.VIP_DES_3_01],                     
            UserMgr.getInstance.languageReader[LanguageKey.VIP_DES_3_02],                  
            UserMgr.getInstance.languageReader[LanguageKey.VIP_DES_3_03],                  
            UserMgr.getInstance.languageReader[LanguageKey.VIP_DES_3_04],                  
            UserMgr.getInstance.languageReader[LanguageKey.VIP_DES_3_05],                  
            UserMgr.getInstance.languageReader[LanguageKey.VIP_DES_3_06],                  
            UserMgr.getInstance.languageReader[LanguageKey.VIP_DES_3_07], 
            UserMgr.getInstance.languageReader[LanguageKey.VIP_DES_3_08], 
            UserMgr.getInstance.languageReader[LanguageKey.VIP_DES_3_09], 
            UserMgr.getInstance.languageReader[LanguageKey.VIP_DES_3_10], 
            UserMgr.getInstance.languageReader[LanguageKey.VIP_DES_3_11], 
            UserMgr.getInstance.languageReader[LanguageKey.VIP_DES_3_12], 
            UserMgr.getInstance.languageReader[LanguageKey.VIP_DES_3_13], 
            UserMgr.getInstance.languageReader[LanguageKey.VIP_DES_3_14], 
            UserMgr.getInstance.languageReader[LanguageKey.VIP_DES_3_15]},
        {UserMgr.getInstance.languageReader[LanguageKey.VIP_DES_4_01],                     
            UserMgr.getInstance.languageReader[LanguageKey.VIP_DES_4_02],                  
            UserMgr.getInstance.languageReader[LanguageKey.VIP_DES_4_03],                  
            UserMgr.getInstance.languageReader[LanguageKey.VIP_DES_4_04],                  
            UserMgr.getInstance.languageReader[LanguageKey.VIP_DES_4_05],                  
            UserMgr.getInstance.languageReader[LanguageKey.VIP_DES_4_06],                  
            UserMgr.getInstance.languageReader[LanguageKey.VIP_DES_4_07], 
            UserMgr.getInstance.languageReader[LanguageKey.VIP_DES_4_08], 
            UserMgr.getInstance.languageReader[LanguageKey.VIP_DES_4_09], 
            UserMgr.getInstance.languageReader[LanguageKey.VIP_DES_4_10], 
            UserMgr.getInstance.languageReader[LanguageKey.VIP_DES_4_11], 
            UserMgr.getInstance.languageReader[LanguageKey.VIP_DES_4_12], 
            UserMgr.getInstance.languageReader[LanguageKey.VIP_DES_4_13], 
            UserMgr.getInstance.languageReader[LanguageKey.VIP_DES_4_14], 
            UserMgr.getInstance.languageReader[LanguageKey.VIP_DES_4_15]},
        {UserMgr.getInstance.languageReader[LanguageKey.VIP_DES_UC_01],                     
            UserMgr.getInstance.languageReader[LanguageKey.VIP_DES_UC_02],                  
            UserMgr.getInstance.languageReader[LanguageKey.VIP_DES_UC_03],                  
            UserMgr.getInstance.languageReader[LanguageKey.VIP_DES_UC_04],                  
            UserMgr.getInstance.languageReader[LanguageKey.VIP_DES_UC_05],                  
            UserMgr.getInstance.languageReader[LanguageKey.VIP_DES_UC_06],                  
            UserMgr.getInstance.languageReader[LanguageKey.VIP_DES_UC_07], 
            UserMgr.getInstance.languageReader[LanguageKey.VIP_DES_UC_08], 
            UserMgr.getInstance.languageReader[LanguageKey.VIP_DES_UC_09], 
            UserMgr.getInstance.languageReader[LanguageKey.VIP_DES_UC_10], 
            UserMgr.getInstance.languageReader[LanguageKey.VIP_DES_UC_11], 
            UserMgr.getInstance.languageReader[LanguageKey.VIP_DES_UC_12], 
            UserMgr.getInstance.languageReader[LanguageKey.VIP_DES_UC_13], 
            UserMgr.getInstance.languageReader[LanguageKey.VIP_DES_UC_14], 
            UserMgr.getInstance.languageReader[LanguageKey.VIP_DES_UC_15]}};

    /// <summary>
    /// Holds one count per row, in the same order as strDess, and each count should be at most 15,
    /// since rows only have columns 0 to 14. For example, if the second entry parses to 9, callers
    /// with VIPType 1 read indices 0 through 8. A count entry that is not an integer makes
    /// int.Parse throw during construction. Because Singleton&lt;T&gt; builds the instance in a
    /// static initializer, that failure then surfaces as TypeInitializationException on every
    /// access to instance.
    /// </summary>
    public int[] nCounts = {int.Parse(UserMgr.getInstance.languageReader[LanguageKey.VIP_DES_NUM_1]), 
                      int.Parse(UserMgr.getInstance.languageReader[LanguageKey.VIP_DES_NUM_2]), 
                      int.Parse(UserMgr.getInstance.languageReader[LanguageKey.VIP_DES_NUM_3]), 
                      int.Parse(UserMgr.getInstance.languageReader[LanguageKey.VIP_DES_NUM_4]), 
                      int.Parse(UserMgr.getInstance.languageReader[LanguageKey.VIP_DES_NUM_UC])};
    //返回VIP文字集合
    public int nVIPCount
    {
        get
        {
            // Gives the number of descriptions for the current tier, which is the bound callers
            // should loop up to with this[index].
            return nCounts[VIPType];
        }
    }
    //返回索引对应的对象
    public string this[int index]
    {
        // Only a getter is defined, so descriptions can't be replaced through the indexer, though
        // strDess itself is a public writable array.
        get
        {
            // Looks up column index in the current tier's row. It does not check nVIPCount, so
            // indices past the count but below 15 still return the localized entries loaded for
            // those columns.
            return strDess[VIPType, index];
        }
    }
}
