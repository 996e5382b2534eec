/// <summary>
/// Player info manger.選單
/// </summary>
public class PlayerInfoManger : StateManager<PlayerInfoManger>, ICollectionSingleton {
    /// <summary>
    /// Chooses which list nDesCount and the indexer expose. 0 is the province list, 1 is the city
    /// list of the user's current province, and 2 is the twelve-entry zodiac list. Any other value
    /// makes the count 0 and every indexed read return string.Empty. Neither member caches
    /// anything: both read this field on every call. A caller should therefore set nSelect before
    /// reading the count and the items, and must not change it while looping over them, or the two
    /// will describe different lists.
    /// </summary>
    public int nSelect = 0;
    /// <summary>
    /// Gives the number of entries the indexer can return for the current nSelect, so a caller can
    /// loop from 0 to nDesCount - 1 and read this[i]. The value is computed again on each access,
    /// never stored. For nSelect 1 it also depends on UserMgr.getInstance.strProvince at the moment
    /// of the call. Example: with nSelect 2 the result is 12; with nSelect 0 it is 7, the length of
    /// strProvince.
    /// </summary>
    public int nDesCount {get {
            // The branches test nSelect in the order 0, 1, 2. Each one that matches returns
            // straight away, except the city branch when no province matches; that case falls
            // through to the final return 0.
            if(nSelect == 0)
                return strProvince.Length;      
            else if(nSelect == 1){
                // strProvince and strCity are parallel arrays. The province text at position a
                // owns the city list strCity[a], so the loop finds the user's province by text and
                // uses its index. The test is ordinal string equality on the localized names. A
                // province saved in another language, with different spacing, or left empty
                // matches nothing. If two provinces had the same text, the first one would win.
                // Example: when the user's province equals strProvince[3], the count is
                // strCity[3].Length, which is 76 entries.
                for(int a=0 ; a<strProvince.Length ; ++a)
                    if(strProvince[a] ==UserMgr.getInstance.strProvince)
                        return strCity[a].Length;
            }
            else if(nSelect == 2)
                return strZodiac.Length;
            // Reached when nSelect is not 0, 1 or 2, or when nSelect is 1 and the user's province
            // text matches none of the seven provinces. A count of 0 lets a caller's loop run zero
            // times instead of reading a list that does not exist.
            return 0;     
        }
    }

     #region 基礎功能

     /// <summary>
     /// Read-only indexer that returns the text of one entry from the list chosen by nSelect. It
     /// follows the same branches as nDesCount, so index values from 0 to nDesCount - 1 line up
     /// with what the count reports. There is no setter; the lists can only be changed through the
     /// public array fields themselves.
     /// </summary>
     public string this[int index]{
      // Bounds handling differs by branch. For nSelect 0 and 2 the index goes straight into the
      // array, so a negative index or one at least as large as the list throws
      // IndexOutOfRangeException. For nSelect 1, an index past the end of the city list returns
      // string.Empty instead. An unmatched province or an unknown nSelect also returns
      // string.Empty. Example: with nSelect 2, this[11] is the last zodiac entry and this[12]
      // throws.
      get{
        if(nSelect == 0)
          return strProvince[index];
        else if(nSelect == 1){
          // Same linear search by province text as in nDesCount, repeated on every indexed read.
          // Reading a whole city list with a loop does up to seven string comparisons per item.
          // Because both members search independently, the province in UserMgr has to stay the
          // same between reading the count and reading the items, or the index may refer to a
          // different list.
          for(int a=0 ; a<strProvince.Length ; ++a)
            if(strProvince[a] ==UserMgr.getInstance.strProvince){
              // Only the upper bound is checked here, so a negative index still throws. Example:
              // for the province at position 2, whose list has 17 entries, this[16] returns the
              // last city and this[17] returns string.Empty rather than throwing.
              if(strCity[a].Length<= index)
                return string.Empty;
              // Returns the city at the given index within the matched province's own inner array.
              // The outer index a comes from the search and the inner index comes from the caller.
              // The first inner array has a single entry built from the same language key as
              // strProvince[0], so the one "city" it returns has the same text as that province.
              return strCity[a][index];
            }
            // This return runs after the loop finds no province whose text equals
            // UserMgr.getInstance.strProvince. It gives string.Empty in the same cases where
            // nDesCount reports 0 for nSelect 1.
            return string.Empty;  
          }
        else if(nSelect == 2)
          return strZodiac[index];
        else
          return string.Empty;    
        }
      }
     #endregion
     //選項種類.
     public string[] strProvince = {UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_COUNTRY_TIP1],UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_COUNTRY_TIP2],UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_COUNTRY_TIP3],UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_COUNTRY_TIP4],UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_COUNTRY_TIP5],UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_COUNTRY_TIP6],UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_COUNTRY_TIP7]};
     //城市類型.
     public string[][] strCity = new string[][] {
      #region 台灣.
        new string[]{UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_COUNTRY_TIP1]},
      #endregion
      #region 新加坡.
        new string[]{UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_SINGAPORE_CITY_1]},
      #endregion
      #region 馬來西亞.
        new string[]{UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_MALAYSIA_CITY_1],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_MALAYSIA_CITY_2],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_MALAYSIA_CITY_3],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_MALAYSIA_CITY_4],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_MALAYSIA_CITY_5],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_MALAYSIA_CITY_6],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_MALAYSIA_CITY_7],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_MALAYSIA_CITY_8],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_MALAYSIA_CITY_9],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_MALAYSIA_CITY_10],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_MALAYSIA_CITY_11],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_MALAYSIA_CITY_12],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_MALAYSIA_CITY_13],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_MALAYSIA_CITY_14],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_MALAYSIA_CITY_15],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_MALAYSIA_CITY_16],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_MALAYSIA_CITY_17]},
      #endregion
      #region 泰國.
        new string[]{UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_THAILAND_CITY_1],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_THAILAND_CITY_2],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_THAILAND_CITY_3],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_THAILAND_CITY_4],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_THAILAND_CITY_5],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_THAILAND_CITY_6],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_THAILAND_CITY_7],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_THAILAND_CITY_8],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_THAILAND_CITY_9],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_THAILAND_CITY_10],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_THAILAND_CITY_11],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_THAILAND_CITY_12],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_THAILAND_CITY_13],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_THAILAND_CITY_14],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_THAILAND_CITY_15],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_THAILAND_CITY_16],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_THAILAND_CITY_17],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_THAILAND_CITY_18],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_THAILAND_CITY_19],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_THAILAND_CITY_20],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_THAILAND_CITY_21],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_THAILAND_CITY_22],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_THAILAND_CITY_23],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_THAILAND_CITY_24],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_THAILAND_CITY_25],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_THAILAND_CITY_26],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_THAILAND_CITY_27],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_THAILAND_CITY_28],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_THAILAND_CITY_29],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_THAILAND_CITY_30],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_THAILAND_CITY_31],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_THAILAND_CITY_32],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_THAILAND_CITY_33],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_THAILAND_CITY_34],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_THAILAND_CITY_35],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_THAILAND_CITY_36],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_THAILAND_CITY_37],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_THAILAND_CITY_38],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_THAILAND_CITY_39],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_THAILAND_CITY_40],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_THAILAND_CITY_41],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_THAILAND_CITY_42],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_THAILAND_CITY_43],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_THAILAND_CITY_44],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_THAILAND_CITY_45],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_THAILAND_CITY_46],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_THAILAND_CITY_47],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_THAILAND_CITY_48],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_THAILAND_CITY_49],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_THAILAND_CITY_50],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_THAILAND_CITY_51],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_THAILAND_CITY_52],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_THAILAND_CITY_53],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_THAILAND_CITY_54],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_THAILAND_CITY_55],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_THAILAND_CITY_56],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_THAILAND_CITY_57],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_THAILAND_CITY_58],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_THAILAND_CITY_59],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_THAILAND_CITY_60],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_THAILAND_CITY_61],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_THAILAND_CITY_62],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_THAILAND_CITY_63],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_THAILAND_CITY_64],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_THAILAND_CITY_65],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_THAILAND_CITY_66],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_THAILAND_CITY_67],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_THAILAND_CITY_68],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_THAILAND_CITY_69],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_THAILAND_CITY_70],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_THAILAND_CITY_71],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_THAILAND_CITY_72],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_THAILAND_CITY_73],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_THAILAND_CITY_74],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_THAILAND_CITY_75],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_THAILAND_CITY_76]
                    },
      #endregion
      #region 印尼.
        new string[]{UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_INDONESIA_CITY_1],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_INDONESIA_CITY_2],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_INDONESIA_CITY_3],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_INDONESIA_CITY_4],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_INDONESIA_CITY_5],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_INDONESIA_CITY_6],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_INDONESIA_CITY_7],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_INDONESIA_CITY_8],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_INDONESIA_CITY_9],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_INDONESIA_CITY_10],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_INDONESIA_CITY_11],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_INDONESIA_CITY_12],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_INDONESIA_CITY_13],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_INDONESIA_CITY_14],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_INDONESIA_CITY_15],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_INDONESIA_CITY_16],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_INDONESIA_CITY_17],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_INDONESIA_CITY_18],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_INDONESIA_CITY_19],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_INDONESIA_CITY_20],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_INDONESIA_CITY_21],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_INDONESIA_CITY_22],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_INDONESIA_CITY_23],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_INDONESIA_CITY_24],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_INDONESIA_CITY_25],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_INDONESIA_CITY_26],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_INDONESIA_CITY_27],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_INDONESIA_CITY_28],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_INDONESIA_CITY_29],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_INDONESIA_CITY_30],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_INDONESIA_CITY_31],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_INDONESIA_CITY_32],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_INDONESIA_CITY_33],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_INDONESIA_CITY_34]
                    },
      #endregion
      #region 菲律賓.
        new string[]{UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_PHILIPPINES_CITY_1],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_PHILIPPINES_CITY_2],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_PHILIPPINES_CITY_3],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_PHILIPPINES_CITY_4],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_PHILIPPINES_CITY_5],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_PHILIPPINES_CITY_6],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_PHILIPPINES_CITY_7],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_PHILIPPINES_CITY_8],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_PHILIPPINES_CITY_9],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_PHILIPPINES_CITY_10],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_PHILIPPINES_CITY_11],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_PHILIPPINES_CITY_12],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_PHILIPPINES_CITY_13],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_PHILIPPINES_CITY_14],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_PHILIPPINES_CITY_15],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_PHILIPPINES_CITY_16],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_PHILIPPINES_CITY_17]
                    },
      #endregion
      #region 越南.
        new string[]{UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_VIETNAM_CITY_1],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_VIETNAM_CITY_2],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_VIETNAM_CITY_3],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_VIETNAM_CITY_4],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_VIETNAM_CITY_5],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_VIETNAM_CITY_6],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_VIETNAM_CITY_7],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_VIETNAM_CITY_8],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_VIETNAM_CITY_9],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_VIETNAM_CITY_10],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_VIETNAM_CITY_11],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_VIETNAM_CITY_12],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_VIETNAM_CITY_13],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_VIETNAM_CITY_14],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_VIETNAM_CITY_15],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_VIETNAM_CITY_16],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_VIETNAM_CITY_17],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_VIETNAM_CITY_18],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_VIETNAM_CITY_19],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_VIETNAM_CITY_20],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_VIETNAM_CITY_21],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_VIETNAM_CITY_22],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_VIETNAM_CITY_23],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_VIETNAM_CITY_24],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_VIETNAM_CITY_25],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_VIETNAM_CITY_26],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_VIETNAM_CITY_27],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_VIETNAM_CITY_28],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_VIETNAM_CITY_29],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_VIETNAM_CITY_30],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_VIETNAM_CITY_31],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_VIETNAM_CITY_32],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_VIETNAM_CITY_33],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_VIETNAM_CITY_34],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_VIETNAM_CITY_35],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_VIETNAM_CITY_36],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_VIETNAM_CITY_37],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_VIETNAM_CITY_38],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_VIETNAM_CITY_39],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_VIETNAM_CITY_40],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_VIETNAM_CITY_41],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_VIETNAM_CITY_42],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_VIETNAM_CITY_43],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_VIETNAM_CITY_44],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_VIETNAM_CITY_45],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_VIETNAM_CITY_46],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_VIETNAM_CITY_47],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_VIETNAM_CITY_48],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_VIETNAM_CITY_49],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_VIETNAM_CITY_50],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_VIETNAM_CITY_51],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_VIETNAM_CITY_52],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_VIETNAM_CITY_53],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_VIETNAM_CITY_54],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_VIETNAM_CITY_55],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_VIETNAM_CITY_56],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_VIETNAM_CITY_57],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_VIETNAM_CITY_58],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_VIETNAM_CITY_59],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_VIETNAM_CITY_60],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_VIETNAM_CITY_61],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_VIETNAM_CITY_62],
                     UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_VIETNAM_CITY_63]
                    }
      #endregion
    };
     //12星座.
     public string[] strZodiac = {UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_CONSTELLATION_1],UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_CONSTELLATION_2],UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_CONSTELLATION_3],UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_CONSTELLATION_4],UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_CONSTELLATION_5],UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_CONSTELLATION_6],UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_CONSTELLATION_7],UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_CONSTELLATION_8],UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_CONSTELLATION_9],UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_CONSTELLATION_10],UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_CONSTELLATION_11],UserMgr.getInstance.languageReader[LanguageKey.PLAYER_INFO_MANGER_CONSTELLATION_12]};
}
