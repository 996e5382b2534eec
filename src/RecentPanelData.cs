/*
 * Keeps one display record per index in the collection singleton's _informations dictionary. Each
 * record is created on its first update and overwritten by later ones.
 */
using UnityEngine;

public class RecentPanelData : CollectionSingleton<RecentPanelData, RecentPanelData.RecentData, int>
{
    public class RecentData
    {
         public int index;
          public string nameContent;
          public string backgroundSpriteName;
          public float backgroundSpriteAlpha;
          public string photoName;
          public string iconName;
    }
     private const string vipBackgroundSpriteName = "huiyuandiban";
     private const string normalBackgroundSpriteName = "liebiaoxiaobanzi12";
     private string loverIconName = "qinglv";
     private string normalIconName = "touxiang";
     /// <summary>
     /// Creates the record for an unseen index, then overwrites all its fields. The background
     /// name, the alpha of 0 and the icon are fixed here whatever the caller passes, and photoName
     /// is null when omitted.
     /// </summary>
     public  void UpdateRecentData(int index ,string nameContent,string photoName=null)
     {
         if (_informations.ContainsKey(index) == false)
         {
             _informations[index] = new RecentData();
         }
         _informations[index].index = index;
         _informations[index].nameContent = nameContent;
         _informations[index].backgroundSpriteName = vipBackgroundSpriteName; 
         _informations[index].backgroundSpriteAlpha = 0.0f;
         _informations[index].iconName =loverIconName;
         _informations[index].photoName = photoName;
     }

     protected override int indexerFieldID
     {
         get
         {
             return 1;
         }
     } 
}
