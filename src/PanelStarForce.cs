/*
 * Drives a star-forcing panel for the backpack item chosen through setItemCode: it shows the
 * material and game-coin cost for the item's quality, sends the force requests and applies the
 * server's answers. On success it deducts materials locally for the plain force, adds the gained
 * star fashion to UserMgr and plays animations; a coroutine then writes the new quality, reruns
 * setItemCode to show the next costs and, after 0.6 seconds, re-sorts the backpack grid. Material
 * codes come from matItemCode plus five per quality step plus a slot chosen from the item's
 * smallType, while counts and prices come from GlobalManager keys.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;

public class PanelStarForce : EventBehaviour {

	//材料编号
	private int matItemCode = 900100;
	
	//所需材料
	public UILabel LabelNeedMat;
	public UILabel LabelNeedMatconjoined;

	//强化所需游戏币
	public UILabel LabelNeedGB;
	
	//材料拥有数/所需数
	public UILabel LabelMatNum;
	public UILabel LabelMatNumconjoined;
	//强化所需游戏币数量
	public UILabel LabelGBNum;
	
	//标题 
	public UILabel LabelTitle;
	//提示 已强化至最高级，无法继续强化！
	public UILabel LabelPrompt;
	//供用户查看当前星级需要的星耀素材数量（同时告知所需的星耀素材和游戏币）组件
	public UILabel LabelHighest;
	
	//头像
	public ResourceLoad avart;
	public PropsBorder avartBord;
	
	//文字背景颜色板
	public UIPanel PanelPrompt;
	
	//按钮（无法点击状态可见）
	public GameObject ButtonMB;
	//按钮（可点击状态可见）
	public GameObject ButtonGB;
	
	//道具品质
	private int quality;

	private int qualityforAnim;
	
	int itemCode;
	/// <summary>
	/// Field initializers run when the component is created, so UserMgr's languageReader must
	/// already be loaded; HO_FORCE_ITEM_ACK picks from here by result codes 1 to 4, since 0 means
	/// success.
	/// </summary>
	string[] errorNormal = { 
		UserMgr.getInstance.languageReader[LanguageKey.STAR_ERROR1],
		UserMgr.getInstance.languageReader[LanguageKey.STAR_ERROR2],
		UserMgr.getInstance.languageReader[LanguageKey.STAR_ERROR3],
		UserMgr.getInstance.languageReader[LanguageKey.STAR_ERROR4],
		UserMgr.getInstance.languageReader[LanguageKey.STAR_ERROR5]
		};
	
	/// <summary>
	/// Result codes 1 to 3 of HO_FORCE_ITEM_KEY_ACK pick from here.
	/// </summary>
	string[] errorKey = { 
		UserMgr.getInstance.languageReader[LanguageKey.STAR_ERROR_KEY1],
		UserMgr.getInstance.languageReader[LanguageKey.STAR_ERROR_KEY2],
		UserMgr.getInstance.languageReader[LanguageKey.STAR_ERROR_KEY3],
		UserMgr.getInstance.languageReader[LanguageKey.STAR_ERROR_KEY4]
		};

	/// <summary>
	/// Indexed by quality 1 to 6, with an empty entry at 0 so indices match quality values
	/// directly.
	/// </summary>
	string[] qualityName = { 
		string.Empty,
		UserMgr.getInstance.languageReader[LanguageKey.STAR_Q1],
		UserMgr.getInstance.languageReader[LanguageKey.STAR_Q2],
		UserMgr.getInstance.languageReader[LanguageKey.STAR_Q3],
		UserMgr.getInstance.languageReader[LanguageKey.STAR_Q4],
		UserMgr.getInstance.languageReader[LanguageKey.STAR_Q5],
		UserMgr.getInstance.languageReader[LanguageKey.STAR_Q6]
		};
	
	public GameObject resourceGrid;

	void Start () {
	
		// The coin button stays unclickable until setItemCode finds a forcing material for the
		// chosen item.
		ButtonMB.SetActive( false );
		ButtonGB.GetComponent<BoxCollider>().enabled = false;
		ButtonGB.transform.localPosition = new Vector3( -268f, -155f, -1f );

		// Flag 23 shows the help picture only once: the server is told and the local flag is set
		// to 1, so later opens skip it.
		if( ModelLocator.getInstance.GetByState( 23 ) == 0 )
		{
			NewPicture.SetActive( true );
			Singleton<ClientSocket>.instance.SendMessage( 700, 98, 23 );
			ModelLocator.getInstance.SetByState( 23, 1 );
		}
		
	}

	//当前处理物品编号赋值
	public int setItemCode
	{
		set{
            
			itemCode = value;
			quality = Singleton<BackpackManager>.instance[ itemCode ].quality;
			LabelHighest.text = "";
			
			// A known material for this quality means the item can still be forced; otherwise the
			// panel is cleared and the button greyed.
			if( Singleton<ItemInformationManager>.instance[ GetMatItemCode(quality) ] != null )
			{
				
				avart.Refresh( itemCode.ToString() );
				avartBord.nItemCode = itemCode;
				
				//　通过物品的itemCode读取其conjoined项，如果为1  材料显示条变为2行
				if (Singleton<ItemInformationManager>.instance[ itemCode ].conjoined == 1)
				{
                    LabelNeedMat.text = Singleton<ItemInformationManager>.instance[GetMatItemCode(quality)].itemName;

                    // A conjoined item splits the requirement across two materials, the main one
                    // taking the rounded-up half and the conjoined one the rounded-down half: a
                    // need of 5 becomes 3 and 2, a need of 4 becomes 2 and 2. Counts are red when
                    // fewer are held than needed, green otherwise.
                    LabelMatNum.text = (Singleton<MaterialInfoMangager>.instance[GetMatItemCode(quality)] < ((GetMatNum(quality) % 2 == 0) ? GetMatNum(quality) / 2 : (GetMatNum(quality) + 1) / 2)
                                        ? "[FF0000]" : "[00FF00]") + Singleton<MaterialInfoMangager>.instance[GetMatItemCode(quality)].ToString() + "/" + ((GetMatNum(quality) % 2 == 0) ? (GetMatNum(quality) / 2).ToString() : ((GetMatNum(quality) + 1) / 2).ToString());

					LabelNeedMatconjoined.text = Singleton<ItemInformationManager>.instance[ GetMatconjoinedItemCode(quality) ].itemName;

					LabelMatNumconjoined.text = ( Singleton<MaterialInfoMangager>.instance[ GetMatconjoinedItemCode(quality) ] < ((GetMatNum( quality ) % 2 == 0) ? GetMatNum( quality ) / 2 : (GetMatNum( quality ) - 1) / 2)
				                        ? "[FF0000]" : "[00FF00]" ) + Singleton<MaterialInfoMangager>.instance[ GetMatconjoinedItemCode(quality) ].ToString() + "/"

				                         + ((GetMatNum( quality ) % 2 == 0) ? (GetMatNum( quality ) / 2).ToString() : 
					                         ((GetMatNum( quality ) - 1) / 2).ToString());

				}
				else
				{
					LabelNeedMat.text = Singleton<ItemInformationManager>.instance[ GetMatItemCode(quality) ].itemName;
					// For example, 3 held of 5 needed gives red text reading 3/5.
					LabelMatNum.text = ( Singleton<MaterialInfoMangager>.instance[ GetMatItemCode(quality) ] < GetMatNum( quality )
				                        ? "[FF0000]" : "[00FF00]" ) +  Singleton<MaterialInfoMangager>.instance[ GetMatItemCode(quality) ].ToString() + "/" 
					                        + GetMatNum( quality ).ToString();
					LabelNeedMatconjoined.text = string.Empty;
					LabelMatNumconjoined.text = string.Empty;

				}

				LabelGBNum.text = GetGBCount( quality ).ToString( );
				LabelNeedGB.text = UserMgr.getInstance.languageReader[LanguageKey.STAR_FORCE_NEED_GB];
				LabelTitle.text = UserMgr.getInstance.languageReader[LanguageKey.STAR_FORCE_TITLE];
				
				ButtonGB.GetComponent<BoxCollider>().enabled = true;
				ButtonGB.GetComponentInChildren<UISlicedSprite>().spriteName = "bt小";
			}
			else
			{
				
				OnDisableForce();
				
				avart.resourceName = itemCode.ToString();
				avartBord.nItemCode = itemCode;

				//装备已升至最高品质，不需要强化即可达到S级
				if( Singleton<BackpackManager>.instance[ itemCode ].isQualityTop  )
				{
					LabelHighest.text = UserMgr.getInstance.languageReader[LanguageKey.STAR_FORCE_TITLE_TOP];
				}
				ButtonGB.GetComponentInChildren<UISlicedSprite>().spriteName = "灰色按钮";
				ButtonGB.GetComponent<BoxCollider>().enabled = false;
			}
		}
	}

	int GetGBCount( int quality )
	{
		// The key carries the quality, so quality 3 reads Strengthen_gold_3; a missing entry
		// yields 999, and int.Parse throws if the value is not a whole number.
		GlobalManager.GlobalData xmlData = Singleton<GlobalManager>.instance[ "Strengthen_gold_" + quality.ToString( )];
		
		if(xmlData != null)
		{
			return int.Parse(xmlData.value);
		}
		
		return 999;
	}

	//取得物品ID对应星力强化材料物品code
	int GetMatItemCode( int quality )
	{
        // Each quality owns a block of five material codes starting at matItemCode; smallType
        // remainders 0, 2, 3 and 4 take slots 0 to 3, and every other remainder takes slot 4.
        // Quality 2 with smallType 103 gives 900100 + 5 + 2 = 900107.
        if (Singleton<ItemInformationManager>.instance[itemCode].smallType % 100 == 0)
        {
            return matItemCode + 5 * (quality - 1) + 0;
        }
        else if (Singleton<ItemInformationManager>.instance[itemCode].smallType % 100 == 2)
        {
            return matItemCode + 5 * (quality - 1) + 1;
        }
        else if (Singleton<ItemInformationManager>.instance[itemCode].smallType % 100 == 3)
        {
            return matItemCode + 5 * (quality - 1) + 2;
        }
        else if (Singleton<ItemInformationManager>.instance[itemCode].smallType % 100 == 4)
        {
            return matItemCode + 5 * (quality - 1) + 3;
        }
        else
        {
            return matItemCode + 5 * (quality - 1) + 4;
        }
	}

	//取得物品ID对应星力强化材料物品code
	int GetMatconjoinedItemCode( int quality ) 
	{
            // The conjoined material always uses slot 2 of the quality's block, e.g. 900102 for
            // quality 1.
            return matItemCode + 5 * (quality - 1) + 2;
	}



	//取得星力槽所需要的材料数
	int GetMatNum( int quality )
	{
		// Gives the total material count for this quality from Strengthen_soul_<quality>, or 999
		// when the entry is missing; setItemCode and the force ack both split or subtract it.
		GlobalManager.GlobalData xmlData = Singleton<GlobalManager>.instance[ "Strengthen_soul_" + quality.ToString() ];
		if(xmlData != null)
		{
			return int.Parse(xmlData.value);
		}
		return 999;
	}
	

	int GetMBCount( int quality )
	{
		GlobalManager.GlobalData xmlData = Singleton<GlobalManager>.instance[ "Strengthen_cost_"	+ quality.ToString() ];
		if(xmlData != null)
		{
			return int.Parse(xmlData.value);
		}
		return 999;
	}
	
	//普通强化ACK回信
	void HO_FORCE_ITEM_ACK(Message msg)
	{
		// On result 0 the materials are deducted using the quality held before this ack, the same
		// amounts setItemCode displayed; the new quality is written only afterwards.
		msg.Clear();
		int name = 0;
		int addstarfashion = 0;
		int quality = 0;
		msg.Pop( ref name );
		
		if( name == 0 )
		{
			if( Singleton<ItemInformationManager>.instance[ itemCode ].conjoined == 1 )
			{
                // addMaterial receives the held count minus the requirement, e.g. 7 held and a
                // conjoined half of 2 gives 5.
                Singleton<MaterialInfoMangager>.instance.addMaterial(   
					GetMatconjoinedItemCode( Singleton<BackpackManager>.instance[ itemCode ].quality ),
					Singleton<MaterialInfoMangager>.instance[ GetMatconjoinedItemCode( Singleton<BackpackManager>.instance[ itemCode ].quality ) ] -
                   (GetMatNum(Singleton<BackpackManager>.instance[itemCode].quality) % 2 == 0 ? GetMatNum(Singleton<BackpackManager>.instance[itemCode].quality) / 2 : (GetMatNum(Singleton<BackpackManager>.instance[itemCode].quality) - 1) / 2));

                Singleton<MaterialInfoMangager>.instance.addMaterial(   
					GetMatItemCode( Singleton<BackpackManager>.instance[ itemCode ].quality ),
                    Singleton<MaterialInfoMangager>.instance[GetMatItemCode(Singleton<BackpackManager>.instance[itemCode].quality)] -
                   (GetMatNum(Singleton<BackpackManager>.instance[itemCode].quality) % 2 == 0 ? GetMatNum(Singleton<BackpackManager>.instance[itemCode].quality) / 2 : (GetMatNum(Singleton<BackpackManager>.instance[itemCode].quality) + 1) / 2));
			}
			else
			{
				Singleton<MaterialInfoMangager>.instance.addMaterial( 
					GetMatItemCode( Singleton<BackpackManager>.instance[ itemCode ].quality ),
					Singleton<MaterialInfoMangager>.instance[ GetMatItemCode( Singleton<BackpackManager>.instance[ itemCode ].quality ) ] - 
					GetMatNum( Singleton<BackpackManager>.instance[ itemCode ].quality ));
					
			}

			msg.Pop( ref addstarfashion ).Pop( ref quality );
			success( addstarfashion, quality );
			
			Singleton<BackpackManager>.instance[ itemCode ].quality = quality;
		}
		else if( name < errorNormal.Length )
		{
            // Result codes at or beyond the table's length fall through without any prompt.
            PromptDlg.getInstance.init(errorNormal[name], new Vector3(0.0f, 90f, -460.0f), this.transform.parent.gameObject, 0, -460, "BAG");
		}
	}
		
	void HO_FORCE_ITEM_KEY_ACK(Message msg)
	{
		msg.Clear();
		int name = 0;
		int addstarfashion = 0;
		int quality = 0;
		msg.Pop( ref name );
		// Unlike the plain force ack, no materials are deducted here; the rest of the success path
		// is shared through success.
		if( name == 0 )
		{
			msg.Pop( ref addstarfashion ).Pop( ref quality );
			success( addstarfashion, quality );
			
			Singleton<BackpackManager>.instance[ itemCode ].quality = quality;
		}
		else if( name < errorKey.Length )
		{
            PromptDlg.getInstance.init(errorKey[name], new Vector3(0.0f, 90f, -460.0f), this.transform.parent.gameObject, 0, -460, "BAG");
		}
	}
	
	
	void success( int addstarfashion, int quality)
	{
		// The panel animation plays, then the grid cell named after the selected index restarts
		// its first child's animation; Stop rewinds it and the enabled toggle precedes Play.
		GetComponent<Animation>().enabled = true;
		GetComponent<Animation>().Play();

		foreach(Transform tran in  resourceGrid.GetComponentsInChildren<Transform>())
		{
			if( tran.name == "ItemBackpack : " + resourceGrid.GetComponent<UIResourceGrid>().selectionIndex.ToString() )
			{	
                tran.GetChild(0).GetComponent<Animation>().Stop();
				tran.GetChild(0).GetComponent<Animation>().enabled = false;
				tran.GetChild(0).GetComponent<Animation>().enabled = true;
                
				tran.GetChild(0).GetComponent<Animation>().Play();
			}
		}
		
		// The local star-fashion total grows by the server's reported gain before the follow-up
		// request (700, 113) is sent.
		UserMgr.getInstance.StarFashion += addstarfashion;
	
		LabelPrompt.text = string.Format( UserMgr.getInstance.languageReader[LanguageKey.STAR_ERROR_KEY1], addstarfashion );
		qualityforAnim = quality;

		Singleton<ClientSocket>.instance.SendMessage( 700, 113,  new object[0]);
		change();
	}
	
	void change()
	{
		StartCoroutine( chargeCoroutine() );
	}

	System.Collections.IEnumerator chargeCoroutine()
	{
		// Waits one frame before applying the saved quality and rerunning the setItemCode setter,
		// so the cost labels switch to the next quality's requirements.
		yield return 1;

		Singleton<BackpackManager>.instance[ itemCode ].quality = qualityforAnim;
		
		setItemCode = itemCode;

		StartCoroutine(Refresh());
	}

	System.Collections.IEnumerator Refresh()
	{
		yield return new WaitForSeconds(0.6F);
		if( resourceGrid.GetComponent<GridIntContents>() != null )
		{
			List<int> itemCodes = resourceGrid.GetComponent<GridIntContents>().intContents;
			// Sorts by backpack quality, ascending when ModelLocator.isStrength is set and
			// descending otherwise; List.Sort is unstable, so equal-quality items may change
			// places.
			itemCodes.Sort(delegate(int s1, int s2){
				if( Singleton<BackpackManager>.instance[ s1 ].quality < Singleton<BackpackManager>.instance[ s2 ].quality  )
				{
					if( ModelLocator.getInstance.isStrength )
					{
						return -1;
					}
					else
					{
						return 1;
					}
				}	
				else if ( Singleton<BackpackManager>.instance[ s1 ].quality > Singleton<BackpackManager>.instance[ s2 ].quality  )
				{
					if( ModelLocator.getInstance.isStrength)
					{
						return 1;
					}
					else
					{
						return -1;
					}
				}
				
				return 0;
			});
			resourceGrid.GetComponent<UIResourceGrid>().resourceCount = 0;
			resourceGrid.GetComponent<UIResourceGrid>().resourceCount = itemCodes.Count();
			
			resourceGrid.GetComponent<GridIntContents>().intContents = itemCodes;
		}
	}

	void StarForceMat()
	{
		StarForceMatFunc();
	}

	void StarForceMatFunc()
	{
		Singleton<ClientSocket>.instance.SendMessage( 1900, 10, itemCode );  //普通强化
	}
	
	void StarForceMB()
	{
		// This sends only the item code; the confirmed paid force is sent separately by
		// StarForceMBFunc.
		Singleton<ClientSocket>.instance.SendMessage( 1900, 14, itemCode );
	}

	
	//返回信息处理
	void MSG_HO_FORCE_ITEM_KEY_PRICE_ACK(Message msg)
	{
		// The loop finds the first quality above the current one whose starArray is 0 and names
		// the level just below it as the target, or 6 when none is 0. With current quality 3,
		// starArray(4) nonzero and starArray(5) zero, the target is 4.
		msg.Clear();
		int name = 0;
		int price = 0;
		int qualityNormal = 6;
		msg.Pop( ref name ).Pop( ref price );
		for( int i = quality; i < 6; i ++ )
		{
			if( Singleton<ItemInformationManager>.instance[ itemCode ].starArray( i + 1 ) == 0 )
			{
				qualityNormal = i;
				break;
			}
		}
		NoticeDlg.SetActive(true);
		NoticeLabel.text = string.Format( UserMgr.getInstance.languageReader[LanguageKey.STAR_FORCE_MB], price, qualityName[ quality ], qualityName[ qualityNormal ] );
		// The notice dialog is handed the name StarForceMBFunc through SendMessage.
		NoticeDlg.SendMessage("SetFunctionName", "StarForceMBFunc");
	}
	
	public GameObject NoticeDlg;
	public UILabel NoticeLabel;
	void StarForceMBFunc()
	{
		Singleton<ClientSocket>.instance.SendMessage( 1900, 12, itemCode );  
	}
	
	public void OnDisableForce()
	{
		// Clears every cost and title label and the avatar, with -1 as the border's item code.
		LabelHighest.text = string.Empty;
		LabelTitle.text = string.Empty;
		LabelNeedMat.text = string.Empty;
		LabelNeedGB.text = string.Empty;
		LabelGBNum.text = string.Empty;
		LabelMatNum.text = string.Empty;
		LabelNeedMatconjoined.text = string.Empty;
		LabelMatNumconjoined.text = string.Empty;
		avart.resourceName = null;
		avartBord.nItemCode = -1;
	}


	public GameObject NewPicture;
	void CloseNewPicture()
	{
		NewPicture.SetActive( false );
	}

	void OpenHelpDlg()
	{
		// Reopens the help picture whenever asked, independent of flag 23.
		NewPicture.SetActive( true );
	}
}
