/*
 * Shows the player's own star-fashion ranking row and pages through the ranking list held by
 * StarRankManager. Start styles the row once from UserMgr's rank. Update asks the server for the
 * next page of 50 when the grid is touched past the loaded rows, and RK_STARFASHION_ACK stores
 * each page and records the new current and max pages. The help popup reads the rank's rewards
 * from StarLevelManager and keeps PopupMask.popupCount balanced with CloseStarHelp.
 */
using UnityEngine;

public class PanelStarDlg : EventBehaviour {
	
	public GameObject[] StarDlgGameObject;
	
	
	public UIResourceGrid grid;
	
	private class StarDlgData
	{
	}
	
	private StarDlgData data = new StarDlgData ();
	
	
	public UISlicedSprite SlicedSpriteback;
	
	public UILabel index;
	public UILabel name;
	
	public UISlicedSprite SlicedSpriteEdit;
	public UISprite SpriteNoBack;
	
	public UILabel starvalue;

    public UISprite VIP;
    public UISprite VIPNew;
	
	void Start () {
		
		// A rank of -1 or 9999999 counts as off the list; each OnList/NotOnList child is toggled
		// only if it is found.
		if( UserMgr.getInstance.StarFashionRank == -1 || UserMgr.getInstance.StarFashionRank == 9999999 )
		{
			if( null != base.transform.Find("ItemRankStar/OnList") )
			{
				base.transform.Find("ItemRankStar/OnList").gameObject.SetActive(false);
			}
			
			if( null != base.transform.Find("ItemRankStar/NotOnList") )
			{
				base.transform.Find("ItemRankStar/NotOnList").gameObject.SetActive(true);
			}
		}
		else
		{
			if( null != base.transform.Find("ItemRankStar/OnList") )
			{
				base.transform.Find("ItemRankStar/OnList").gameObject.SetActive(true);
			}
			
			if( null != base.transform.Find("ItemRankStar/NotOnList") )
			{
				base.transform.Find("ItemRankStar/NotOnList").gameObject.SetActive(false);
			}
		}
		
		
		// Ranks 1 to 3 carry their number in the badge sprite, so the index label is cleared; any
		// other rank writes its digits into the label over the plain circle sprite.
		if( UserMgr.getInstance.StarFashionRank == 1 )
		{
			SlicedSpriteback.spriteName = "no1";
			SlicedSpriteEdit.spriteName = "back1";
			SpriteNoBack.spriteName = "t1";
			index.text = string.Empty;
		}
		else if( UserMgr.getInstance.StarFashionRank == 2 || UserMgr.getInstance.StarFashionRank == 3 )
		{
			SlicedSpriteback.spriteName = "no2";
			SlicedSpriteEdit.spriteName = "back2";
			if( UserMgr.getInstance.StarFashionRank == 2 )
			{
				SpriteNoBack.spriteName = "t2";
			}
			else if( UserMgr.getInstance.StarFashionRank == 3 )
			{
				SpriteNoBack.spriteName = "t3";
			}
			
			index.text = string.Empty;
		}
		else
		{
			SlicedSpriteback.spriteName = "no3";
			SlicedSpriteEdit.spriteName = "backother";
			SpriteNoBack.spriteName = "cir";
			index.text = UserMgr.getInstance.StarFashionRank.ToString();
		}
		
		name.text = UserMgr.getInstance.UserName;
		
		starvalue.text = UserMgr.getInstance.StarFashion.ToString();

        this.VIP.spriteName = "vip" + UserMgr.getInstance.byVIP.ToString();
        VIPNew.spriteName = "vipnew" + UserMgr.getInstance.nVIPNew.ToString();

	}
	
	void Update () 
	{
		// Rows are paged 50 at a time: with curPage 1 the threshold is 51, so touching index 52
		// requests page 2. The test repeats each frame until the ack raises curPage or curPage
		// reaches maxPage.
		if( grid.touchIndex > Singleton<StarRankManager>.instance.curPage * 50 + 1 &&
		   Singleton<StarRankManager>.instance.curPage < Singleton<StarRankManager>.instance.maxPage )
		{
			Singleton<ClientSocket>.instance.SendMessage( 2000, 26, Singleton<StarRankManager>.instance.curPage + 1);
		}
	}
	
	void RK_STARFASHION_ACK(Message  msg)
	{
		msg.Clear();

		int nCurPage = 0;
		int nMaxPage = 0;
		int nCnt = 0;

		string nickname = string.Empty;
		byte level = 0;
		byte serialcnt = 0;
		int fashionscore = 0;

		// The header is read as current page, max page, then entry count; each entry follows as
		// nickname, level, serialcnt and fashionscore.
		msg.Pop(ref nCurPage).Pop(ref nMaxPage).Pop(ref nCnt);
		
		Singleton<StarRankManager>.instance.curPage = nCurPage;
		Singleton<StarRankManager>.instance.maxPage = nMaxPage;
		
		for(int i = 0; i < nCnt; i++)
		{
			msg.Pop(ref nickname).Pop(ref level).Pop(ref serialcnt).Pop(ref fashionscore);
			
			// Entries are keyed by absolute position, so entry 3 of page 2 lands at 103.
			Singleton<StarRankManager>.instance.addInfomation( 50 * nCurPage + i, nickname , level, serialcnt, fashionscore , 50 * nCurPage + i );
		}
		
		// Only the first ack asks the server (700, 9) for the top entry's user info, the same
		// request OpenUserInfoDlg sends for the selected row.
		if( isFirstLogin )
		{
			isFirstLogin = false;
			if( Singleton<StarRankManager>.instance[0] != null )
			{
				Singleton<ClientSocket>.instance.SendMessage( 700, 9, new object[]{Singleton<StarRankManager>.instance[0].nickname} );
			}
		}
		HideSceneLoad.ShowScene = true;
		
	}
	
	private bool isFirstLogin = true;
	
			
	void OpenUserInfoDlg()
	{
		Singleton<ClientSocket>.instance.SendMessage( 700, 9, new object[]{ Singleton<StarRankManager>.instance[ grid.selectionIndex ].nickname} );

	}

	//显示排行榜奖励说明
	public GameObject PanelHelpOnList;
	/// <summary>
	/// The slot arrays are indexed 0 to 2 in OpenStarHelp, so each needs at least three elements.
	/// </summary>
	public GameObject PanelHelpNotOnList;
	public GameObject[] HelpReward;
	public ResourceLoad[] HelpRewardAvatar;
	public UILabel[] HelpRewardName;
	public UILabel[] HelpRewardCount;
	public UILabel HelpListNo;
	void OpenStarHelp()
	{
		// A rank with no StarLevelManager entry opens the not-on-list panel; in both cases the
		// rank line is formatted and a popup is counted.
		if(Singleton<StarLevelManager>.instance[ UserMgr.getInstance.StarFashionRank ] == null)
		{
			PanelHelpNotOnList.SetActive(true);
		}
		else
		{
			PanelHelpOnList.SetActive(true);

			//物品1为固定的M币
			if(Singleton<StarLevelManager>.instance[ UserMgr.getInstance.StarFashionRank ].reward1 != 0)
			{
				HelpReward[0].SetActive(true);
				HelpRewardAvatar[0].resourceName = "2";
				HelpRewardName[0].text = Singleton<ItemInformationManager>.instance[ 2 ].itemName;
				HelpRewardCount[0].text = "×" + Singleton<StarLevelManager>.instance[ UserMgr.getInstance.StarFashionRank ].reward1.ToString();
			}
			else
			{
				HelpReward[0].SetActive(false);
			}

			// Item slots 1 and 2 appear only when their item code is nonzero and
			// ItemInformationManager knows the item, with num1 or num2 as the shown count.
			if(Singleton<StarLevelManager>.instance[UserMgr.getInstance.StarFashionRank].itemcode1 != 0 &&
			   Singleton<ItemInformationManager>.instance[ Singleton<StarLevelManager>.instance[UserMgr.getInstance.StarFashionRank].itemcode1 ] != null)
			{
				int nItemCode = Singleton<StarLevelManager>.instance[UserMgr.getInstance.StarFashionRank].itemcode1;

				HelpReward[1].SetActive(true);
				HelpRewardAvatar[1].resourceName = nItemCode.ToString();
				HelpRewardName[1].text = Singleton<ItemInformationManager>.instance[ nItemCode ].itemName;
				HelpRewardCount[1].text = "×" + Singleton<StarLevelManager>.instance[ UserMgr.getInstance.StarFashionRank ].num1.ToString();
			}
			else
			{
				HelpReward[1].SetActive(false);
			}
			
			if(Singleton<StarLevelManager>.instance[UserMgr.getInstance.StarFashionRank].itemcode2 != 0 &&
			   Singleton<ItemInformationManager>.instance[ Singleton<StarLevelManager>.instance[UserMgr.getInstance.StarFashionRank].itemcode2 ] != null)
			{
				int nItemCode = Singleton<StarLevelManager>.instance[UserMgr.getInstance.StarFashionRank].itemcode2;

				HelpReward[2].SetActive(true);
				HelpRewardAvatar[2].resourceName = nItemCode.ToString();
				HelpRewardName[2].text = Singleton<ItemInformationManager>.instance[ nItemCode ].itemName;
				HelpRewardCount[2].text = "×" + Singleton<StarLevelManager>.instance[ UserMgr.getInstance.StarFashionRank ].num2.ToString();
			}
			else
			{
				HelpReward[2].SetActive(false);
			}
		}
		HelpListNo.text = string.Format(UserMgr.getInstance.languageReader[LanguageKey.STAR_RANK_HELP_RANK_ONLIST], UserMgr.getInstance.StarFashionRank );
		// CloseStarHelp decrements this counter, so every open should be matched by one close.
		PopupMask.popupCount ++;
	}

	void CloseStarHelp()
	{
		PanelHelpNotOnList.SetActive(false);
		PanelHelpOnList.SetActive(false);
		PopupMask.popupCount --;
	}
	
}
