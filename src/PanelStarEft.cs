/*
 * Fills a result panel after a star upgrade from static fields that the caller sets before the
 * panel wakes, since Awake reads them only once.
 */
using UnityEngine;

public class PanelStarEft : MonoBehaviour {

	public UILabel LabelGetStar;

	public UILabel LabelCurRank;

	public UILabel LabelRankUP;

	public UILabel LabelPer;

	public	GameObject	GameObjectPer;

	//星耀聚合界面用 额外聚合后的排名
	public static int StarRank = 0;

	//星耀聚合界面用 聚合后的排名变化
	public static int StarRankAdd = 0;

	string per = null;
	
	public static int StarAdd = 0;
	
	void Awake()
	{
		LabelGetStar.text = string.Format( UserMgr.getInstance.languageReader[LanguageKey.STAR_UP_1], PanelStarEft.StarAdd );

		//如果StarRank不等于-1则表示有勾选聚合
		if (PanelStarEft.StarRank != -1 || PanelStarEft.StarRank == 9999999)
		{
			LabelCurRank.text = string.Format( UserMgr.getInstance.languageReader[LanguageKey.STAR_UP_2], 

			                                  ( PanelStarEft.StarRank == -1 || PanelStarEft.StarRank == 9999999 )  ? UserMgr.getInstance.languageReader[LanguageKey.STAR_UP_5] :  PanelStarEft.StarRank.ToString()  );
			// The rank change is shown as its absolute value, so -4 and 4 both print 4; zero
			// prints the STAR_UP_6 text instead.
			LabelRankUP.text = string.Format( UserMgr.getInstance.languageReader[LanguageKey.STAR_UP_3], ( Mathf.Abs(PanelStarEft.StarRankAdd) == 0 ) ? UserMgr.getInstance.languageReader[LanguageKey.STAR_UP_6] : Mathf.Abs(PanelStarEft.StarRankAdd).ToString() );
			// The beat percentage comes from the rank's StarLevelManager entry, falling back to
			// "0.01", and its row is shown only when that entry exists.
			LabelPer.text = string.Format( UserMgr.getInstance.languageReader[LanguageKey.STAR_UP_4], ( Singleton<StarLevelManager>.instance[ PanelStarEft.StarRank ] != null ) ? Singleton<StarLevelManager>.instance[ PanelStarEft.StarRank ].beat : "0.01" );
			GameObjectPer.SetActive( Singleton<StarLevelManager>.instance[ PanelStarEft.StarRank ] != null );
		}
		else
		{
			// Without aggregation the rank rows 1234/2 and 1234/3 are hidden when present.
			if( null != base.transform.Find("1234/2") )
			{
				base.transform.Find("1234/2").gameObject.SetActive(false);
			}
			
			if( null != base.transform.Find("1234/3") )
			{
				base.transform.Find("1234/3").gameObject.SetActive(false);
			}
			
			GameObjectPer.SetActive( false );
		} 
	}
	
}
