/*
 * A Unity dialog that shows the player's mail and acts on it through server requests and replies.
 * Start registers the dialog and asks for the mail list. The list reply rebuilds parallel lists of
 * mail indexes, sender nicks and grid rows, then asks the server for the first mail. The read
 * reply decides the page layout and buttons from the mail's source byte and caches the source, the
 * mail index and the attachment code. The button handlers and the later replies (delete, claim,
 * pay, marriage, friend) read that cache, and most of them end by asking for the list again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class NewMailDlg : EventBehaviour {
	public PopupClose popupClose;
	public GridStringContents MailTitle;//标题
	public GridStringContents MailTime;//时间
	public GridByteContents  MailNew;//新邮件展示
	public GridByteContents MailAttach;
	public GridByteContents MailSelect;//已读信息展示
	private UIResourceGrid _backpackGridMailList;//展示邮件
    /// <summary>
    /// Looks up the grid component on MailTitle's GameObject once and caches it. Returns null while
    /// MailTitle is unassigned, and in that case does not cache anything.
    /// </summary>
    private UIResourceGrid backpackGridMailList
    {
        get
        {
            if (MailTitle == null)
                return null;
            if (_backpackGridMailList == null)
                _backpackGridMailList = MailTitle.GetComponent<UIResourceGrid>();
            return _backpackGridMailList;
        }
    }
    public GameObject Mode1;//详细邮件页面
    public GameObject Mode2;//详细邮件页面
	public UILabel MailHead;
	public UILabel MailSend;
	public UILabel MailContext1;

    public UILabel MailContext2;
    //参数
    public ResourceLoad Avatar;//奖品图片
	public UILabel LabelTimes;//几个
	public UILabel LabelAvatarName;//名字
	public GameObject SaveGift;//保存礼物
	public GameObject AddFriend;//加为好友
	public GameObject GetMail;//领取
    public GameObject DontMail;//暂不领取
	public GameObject GoToMail;//心动肯定
	public GameObject DelMailBtn;//删除
	public GameObject FlowerBtn;//赠送鲜花
	public GameObject MarryDontMail;
	public GameObject MarryFriendMail;
	public GameObject MarryDelMail;
	public UILabel NotRead;
	public UILabel HasRead;
	public GameObject PanelNotice;//领取礼物后的提示窗口
	public UILabel PanelNoticeText;
	public GameObject PanelInfo;
	public GameObject PanelNoticeVIP;
	public Popup ButtonGender;
	//--------------------------------
	
	List<int>    MailIndex         = new List<int>(); 		// type(int)等级邮件的INDEX
	/// <summary>
	/// Position j in MailIndex, SenderNick and the MailTitle, MailTime, MailNew, MailAttach and
	/// MailSelect contents always refers to the same mail. MSG_ML_MAILREAD_ACK and ClickMailEvent
	/// depend on that alignment.
	/// </summary>
	List<string> SenderNick        = new List<string>(); 		// type(string)等级邮件的发送者
	/// <summary>
	/// MailHasRead and MailNotRead only count mails. Each entry is 1, and only Count is ever shown
	/// on the labels.
	/// </summary>
	List<byte> MailHasRead    = new List<byte>(); 		// type(byte)已读邮件的邮件内容
	List<byte>   MailNotRead   = new List<byte>(); 		// type(byte)未读邮件的邮件内容
	List<byte>   MailSelectState = new List<byte>(); 	// type(bool) 邮件是否被选中的状态
	/// <summary>
	/// When true, the next list reply clears every list and label before it appends. It is cleared
	/// by that first packet and set again once a packet with byM == 0 completes the list.
	/// </summary>
	bool         isFirst           = true;
	
	/// <summary>
	/// Set by each successful read reply. GetMailFun, DontMailFun and DelMail branch on it, so they
	/// act on the mail read most recently.
	/// </summary>
	private byte _byMailSource;	// type(byte) 邮件内容来源 判断会用到
	/// <summary>
	/// The server index of the mail that was read most recently. It is the target of the delete,
	/// claim, accept and refuse requests.
	/// </summary>
	private int m_nMailIndex;		// type(index) 邮件索引值
	
	
	// Use this for initialization
    private int attachmentItemcode;
    private int attachmentTimesLimit;

	/// <summary>
	/// Registers this GameObject as the current state object, then requests the mail list with
	/// mail-system subcode 0.
	/// </summary>
	void Start () {
        Singleton<NormalStateManager>.instance.state = this.gameObject;
       
        Singleton<ClientSocket>.instance.SendMessage(CommonMessageDefine.CS_COMMON_MAIL_SYSTEM, 0);
	}
	
    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// A mail list can arrive over several packets. byM == 1 means more is coming, so rows are only
    /// accumulated. byM == 0 appends the last rows and finishes the list. Example: packets of 3
    /// rows with byM 1 and then 2 rows with byM 0 give 5 grid rows, a refreshCount of 5, and a read
    /// request for MailIndex[0].
    /// </summary>
    void MSG_ML_MAILLIST_ACK(Message msg)
    { 
        if (isFirst){
            MailIndex.Clear();
			SenderNick.Clear();
			MailHasRead.Clear();
			MailNotRead.Clear();
			MailSelectState.Clear();
			MailTitle.stringContents.Clear();
			MailTime.stringContents.Clear();
			MailNew.byteContents.Clear();
			MailAttach.byteContents.Clear();
			MailSelect.byteContents.Clear();
            // Resetting refreshCount to 0 stops the grid drawing rows while the lists are being
            // rebuilt across packets.
            backpackGridMailList.refreshCount = 0;
			
			MailHead.text =  string.Empty;
			MailSend.text =  string.Empty;
			Mode1.SetActive(false);
			Mode2.SetActive(false);
            isFirst = false;
			NotRead.text = string.Empty;
			HasRead.text = string.Empty;
		}
       
        List<string> tempReceiveMail     = new List<string>();   	 // 整理一下邮件的信息
        List<string> tempReceiveTime     = new List<string>();    	 // 整理一下邮件的信息
        List<byte>   tempNew             = new List<byte>();     	 // 整理一下邮件的信息
        List<byte>	 tempAttach			 = new List<byte>(); 	  	 // 整理一下邮件的信息
        List<byte>   tempSelect          = new List<byte>();    	 // 整理一下邮件的信息
		msg.Clear();
		int nListCount =0; //list的数量
		byte byM =0;	   // 邮件发送状态
		int nMailIndex=0;  // 邮件索引值
		string szUserNick=string.Empty;
		string szMailCaption=string.Empty;
		string szMailSendTime=string.Empty;
		int nItemCode=0;
		byte byReaded=0;
		// The header is a row count followed by the continuation flag. Each row then carries, in
		// this order: index, sender, caption, send time, item code and read flag.
		msg.Pop(ref nListCount).Pop(ref byM);
        for (int i = 0; i < nListCount; i++)
        {
			msg.Pop(ref nMailIndex).Pop(ref szUserNick).Pop(ref szMailCaption).Pop(ref szMailSendTime).Pop(ref nItemCode).Pop(ref byReaded);
            MailIndex.Add(nMailIndex);
            SenderNick.Add(szUserNick);
            // Read flags other than 0 and 1 are counted in neither total, although such a mail
            // still appears as not new.
            if (byReaded == 0)
            {
                MailNotRead.Add(1);
            }
            else if(byReaded == 1)
            {
                MailHasRead.Add(1);
            }
            tempReceiveMail.Add(szMailCaption);
            tempReceiveTime.Add(szMailSendTime);
            
            // MailNew marks a row as new only for flag 0. Any other flag shows the row as already
            // read.
            if(byReaded == 0)
            {
                tempNew.Add(1);
            }else
            {
                tempNew.Add(0);
            }


            // int.MaxValue is the wire value for "no attachment". Any other code puts a 1 in the
            // attachment column.
            if(nItemCode == int.MaxValue)
            {
                tempAttach.Add(0);
            }else
            {
                tempAttach.Add(1);
            }
            
           tempSelect.Add(0);
        }
        // Marks the first row of this packet as selected. A single-packet list therefore opens
        // with row 0 highlighted, which matches the read request for MailIndex[0].
        if (tempSelect.Count > 0)
            tempSelect[0] = 1;
        // Runs only when at least one mail has been accumulated. A final packet with no rows in
        // total changes neither the grid nor isFirst.
        if (MailIndex.Count > 0 && byM == 1)
        {
         
            MailTitle.stringContents.AddRange(tempReceiveMail);
            MailTime.stringContents.AddRange(tempReceiveTime);
            MailNew.byteContents.AddRange(tempNew);
            MailAttach.byteContents.AddRange(tempAttach);
            MailSelect.byteContents.AddRange(tempSelect);
        }
        else if (MailIndex.Count > 0 && byM == 0)
        {
            MailTitle.stringContents.AddRange(tempReceiveMail);
            MailTime.stringContents.AddRange(tempReceiveTime);
            MailNew.byteContents.AddRange(tempNew);
            MailAttach.byteContents.AddRange(tempAttach);
            MailSelect.byteContents.AddRange(tempSelect);
            // Setting refreshCount to the total row count is what makes the grid draw the
            // accumulated rows.
            backpackGridMailList.refreshCount = MailTitle.stringContents.Count;      
			// Asks the server for the contents of the first mail (subcode 2), so the detail page
			// fills in without a click.
			Singleton<ClientSocket>.instance.SendMessage(CommonMessageDefine.CS_COMMON_MAIL_SYSTEM, 2, MailIndex[0]);
			// Re-arms the clearing step, so the next list request rebuilds the lists from empty
			// instead of appending duplicates.
			isFirst = true;
			
            NotRead.text = MailNotRead.Count.ToString();
            HasRead.text = MailHasRead.Count.ToString();
			Singleton<ClientSocket>.instance.SendMessage(CommonMessageDefine.CS_COMMON_MAIL_SYSTEM, 12);
		}

    }



    /// <summary>
    /// Fills the detail page for one mail. A non-zero result leaves everything unchanged except
    /// that DelMailBtn is shown and the attachment code is reset to 0. The prompt and present count
    /// are only on the wire when the mail has an attachment, so they are popped inside that branch.
    /// </summary>
    void MSG_ML_MAILREAD_ACK(Message msg)
    {
		///////////////	读取邮件消息
		
		msg.Clear();
		int nMailIndex =0; // 
		int nResult=0;
		string szMailContents=string.Empty; // 
		int nItemCode=0;
		int tiemsLimit = 0;
		int nVipCode=0;
		string szPromt=string.Empty;
		ushort uPresentCount=0;
		attachmentItemcode = 0;
		DelMailBtn.SetActive(true);
		msg.Pop(ref nMailIndex).Pop(ref nResult);
		if(nResult == 0)
		{
			msg.Pop(ref szMailContents).Pop(ref nItemCode).Pop(ref tiemsLimit).Pop(ref nVipCode).Pop(ref _byMailSource);
			m_nMailIndex = nMailIndex;
			
			/////////////////////// 读内容  如果此邮件有附件
			if(nItemCode != int.MaxValue)
			{
				attachmentItemcode = nItemCode;
				attachmentTimesLimit = tiemsLimit;
				msg.Pop(ref szPromt).Pop(ref uPresentCount);
				// With an attachment, sources 2 and 4 to 10 use Mode1 with buttons, and sources 1
				// and 3 use Mode2 with plain text. Any other source changes neither page.
				if(_byMailSource == 2 || (_byMailSource >= 4 && _byMailSource <= 10))
				{// 升级礼物及其他-json邮件
					Mode1.SetActive(true);
					Mode2.SetActive(false);
					
					MailContext1.text = szMailContents;
					
        			///////////////////////
					
					if(_byMailSource == 1)
					{// 好友赠送
						HideAllBtn();
					}else if(_byMailSource == 2)
					{// 升级邮件
						HideAllBtn();
						GetMail.SetActive(true);
						DontMail.SetActive(true);
					}else if(_byMailSource == 3)
					{// 缴费提醒邮件
						HideAllBtn();
					}else if(_byMailSource == 4)
					{// 添加好友
						HideAllBtn();
						AddFriend.SetActive(true);
					}else if(_byMailSource == 5)
					{// 求婚邮件提示
						// Source 5 first shows DontMail and then hides it again. The net result is
						// that GetMail, MarryDontMail and MarryFriendMail are visible and the
						// delete button is hidden.
						HideAllBtn();
						GetMail.SetActive(true);
						DontMail.SetActive(true);
						MarryDontMail.SetActive(true);
						MarryFriendMail.SetActive(true);
						DontMail.SetActive(false);
						DelMailBtn.SetActive(false);
					}else if(_byMailSource == 6)
					{// 求婚成功，让另一个玩家领取某些东西
						HideAllBtn();
						GoToMail.SetActive(true);
						// Keeps WEDDING_MCASH_PAID if it is already set, and otherwise moves the
						// couple state to WEDDING_ITEM_PACKAGE.
						UserMgr.getInstance.byCoupleState = 
							UserMgr.getInstance.byCoupleState == (int)eWeddingIntroduce.WEDDING_MCASH_PAID ? (byte)eWeddingIntroduce.WEDDING_MCASH_PAID : (byte)eWeddingIntroduce.WEDDING_ITEM_PACKAGE;
					}else if(_byMailSource == 7)
					{// 求婚被拒绝
						HideAllBtn();
                        UserMgr.getInstance.byCoupleState = (int)eWeddingIntroduce.WEDDING_NOTDEF;
					}else if(_byMailSource == 8)
					{// 买东西，送给别人
						HideAllBtn();
						DelMailBtn.SetActive(false);
					}else if(_byMailSource == 9)
					{// 赠送鲜花
						HideAllBtn();
						FlowerBtn.SetActive(true);
					}else if(_byMailSource == 10)
					{// 离婚
						HideAllBtn();
						MarryDelMail.SetActive(true);
					}
				}else if(_byMailSource == 1 || _byMailSource == 3 )
				{// 好友赠送和缴费提醒
					Mode1.SetActive(false);
					Mode2.SetActive(true);
					MailContext2.text = szMailContents;
				}
				
				/////////////////////// 读抬头

				for(int j=0; j < MailIndex.Count; j++)
				{
					// Finds the row by searching for the server index and uses that position in
					// the title and sender lists. If the mail is not in the current list, the
					// header keeps its previous text.
					if(MailIndex[j] == nMailIndex)
					{
						MailHead.text = MailTitle.stringContents[j];
						MailSend.text = SenderNick[j];
						break;
					}
				}
				
				/////////////////////// 读图片
				Avatar.resourceName = nItemCode.ToString();
				// A count of -1 means the field is unused. With limit -1 and VIP code 5 the label
				// reads "X5" followed by TIP1. With VIP code -1 and limit 3 it reads "X3". If both
				// are -1, or neither is, it shows TIP2.
				if(tiemsLimit == -1 && nVipCode != -1)
				{
					LabelTimes.text = "X" + nVipCode + UserMgr.getInstance.languageReader[LanguageKey.NEWMAIL_DLG_ML_MAILREAD_ACK_TIP1];	
				}else if(nVipCode == -1 && tiemsLimit != -1)
				{
					LabelTimes.text = "X" + tiemsLimit.ToString() ;
				}else
				{
					LabelTimes.text = UserMgr.getInstance.languageReader[LanguageKey.NEWMAIL_DLG_ML_MAILREAD_ACK_TIP2];				
				}
				
				LabelAvatarName.text = Singleton<ItemInformationManager>.instance[nItemCode].itemName;
				
			}else
			{
				// Mail without an attachment always uses Mode1, whatever its source. The button
				// layout below repeats the per-source choices of the attachment branch.
				Mode1.SetActive(true);
				Mode2.SetActive(false);
				/////////////////////// 读抬头
				for(int j=0; j < MailIndex.Count; j++)
				{
					if(MailIndex[j] == nMailIndex)
					{
						MailHead.text = MailTitle.stringContents[j];
						MailSend.text = SenderNick[j];
						break;
					}
				}
				
				MailContext1.text = szMailContents;
				
		        ///////////////////////
				
				if(_byMailSource == 1)
				{// 好友赠送
					HideAllBtn();
				}else if(_byMailSource == 2)
				{// 升级邮件
					HideAllBtn();
					GetMail.SetActive(true);
					DontMail.SetActive(true);
				}else if(_byMailSource == 3)
				{// 缴费提醒邮件
					HideAllBtn();
				}else if(_byMailSource == 4)
				{// 添加好友
					HideAllBtn();
					AddFriend.SetActive(true);
				}else if(_byMailSource == 5)
				{// 求婚邮件提示
					HideAllBtn();
					GetMail.SetActive(true);
					DontMail.SetActive(true);
					MarryDontMail.SetActive(true);
					MarryFriendMail.SetActive(true);
					DontMail.SetActive(false);
					DelMailBtn.SetActive(false);
				}else if(_byMailSource == 6)
				{// 求婚成功，让另一个玩家领取某些东西
					HideAllBtn();
					GoToMail.SetActive(true);
					UserMgr.getInstance.byCoupleState = 
						UserMgr.getInstance.byCoupleState == (int)eWeddingIntroduce.WEDDING_MCASH_PAID ? (byte)eWeddingIntroduce.WEDDING_MCASH_PAID : (byte)eWeddingIntroduce.WEDDING_ITEM_PACKAGE;
				}else if(_byMailSource == 7)
				{// 求婚被拒绝
					HideAllBtn();
                    UserMgr.getInstance.byCoupleState = (int)eWeddingIntroduce.WEDDING_NOTDEF;
				}else if(_byMailSource == 8)
				{// 买东西，送给别人
					HideAllBtn();
					DelMailBtn.SetActive(false);
				}else if(_byMailSource == 9)
				{// 赠送鲜花
					HideAllBtn();
					FlowerBtn.SetActive(true);
				}else if(_byMailSource == 10)
				{// 离婚
					HideAllBtn();
					MarryDelMail.SetActive(true);
				}
			}
		}
	}
	
	/// <summary>
	/// Hides only the eight action buttons. DelMailBtn and SaveGift are left as they are, because
	/// the read reply manages the delete button on its own.
	/// </summary>
	void HideAllBtn()
	{
		AddFriend.SetActive(false);
		GetMail.SetActive(false);
		DontMail.SetActive(false);
		GoToMail.SetActive(false);
		FlowerBtn.SetActive(false);
		MarryDontMail.SetActive(false);
		MarryFriendMail.SetActive(false);
		MarryDelMail.SetActive(false);
	}
	
	/// <summary>
	/// The clicked item's parent must be named with the row number after a colon, for example
	/// "Item:3", which gives row 3. A name without a colon, or with a non-numeric part after it,
	/// makes Split or Parse throw.
	/// </summary>
	void ClickMailEvent(GameObject go)
	{
		string name = go.transform.parent.name;
		int index = int.Parse (name.Split(':')[1]);
		
		// Keeps exactly one row selected. Every flag is cleared first, then the clicked row is
		// set.
		for (int i = 0; i < MailSelect.byteContents.Count; i ++) 
		{
			MailSelect.byteContents[i] = 0;
		}
		MailSelect.byteContents[index] = 1;
		Singleton<ClientSocket>.instance.SendMessage(CommonMessageDefine.CS_COMMON_MAIL_SYSTEM, 2, MailIndex[index]);

		
		// Only a row still marked new changes the counters. It moves one count from unread to
		// read, so clicking the same mail twice does not count it twice.
		if(MailNew.byteContents[index] == 1)
		{
			MailNew.byteContents[index] = 0;
            // Which entry is removed does not matter, because every entry is 1 and only the count
            // is displayed.
            MailNotRead.RemoveAt(0);

            MailHasRead.Add(1);
            NotRead.text = MailNotRead.Count.ToString();
            HasRead.text = MailHasRead.Count.ToString();
		}
	}
	
	/// <summary>
	/// Handles the reply to a payment. Every outcome opens the notice dialog in OK-only mode and
	/// then requests the list again. Result 6 shows the VIP panel instead of setting text, so the
	/// notice keeps whatever text it had before.
	/// </summary>
	void MSG_SH_PAYBILL_ACK(Message msg)
	{
		msg.Clear();
		int nResult=0;
		int nAccountIndex=0; 
		byte byFlag=0;
		
		msg.Pop(ref nResult);
		NoticeDlg.instance.actived = true;
		if(nResult == 0)
		{
            int nPayReceiveIndex = 0;
            int nMCash = 0;
            // The account index and flag are only on the wire for result 0. The receive index and
            // new MCash balance follow only when the flag is positive.
            msg.Pop(ref nAccountIndex).Pop(ref byFlag);
			if(byFlag > 0)
			{
				msg.Pop(ref nPayReceiveIndex).Pop(ref nMCash);
                // Stores the balance returned by the server, then asks for user information
                // (MD_USERINFO, 113) so other views refresh.
                UserMgr.getInstance.MCash = nMCash;
				NoticeDlg.instance.text.text = UserMgr.getInstance.languageReader[LanguageKey.NEWMAIL_DLG_SH_PAYBILL_ACK_TIP1];
				Singleton<ClientSocket>.instance.SendMessage(MessageDefine.MD_USERINFO, 113);
                // DCCoin.lost is called only when the reply names a positive receive index. It
                // receives that index and the new MCash value.
                if (nPayReceiveIndex > 0)
                	DCCoin.lost("代付商品",nPayReceiveIndex,nMCash);
			}else
			{
				NoticeDlg.instance.text.text = UserMgr.getInstance.languageReader[LanguageKey.NEWMAIL_DLG_SH_PAYBILL_ACK_TIP2];
			}
		}else if(nResult == 1)
		{
			NoticeDlg.instance.text.text = UserMgr.getInstance.languageReader[LanguageKey.NEWMAIL_DLG_SH_PAYBILL_ACK_TIP3];
		}else if(nResult == 2)
		{
			NoticeDlg.instance.text.text = UserMgr.getInstance.languageReader[LanguageKey.NEWMAIL_DLG_SH_PAYBILL_ACK_TIP4];
		}else if(nResult == 3)
		{
			NoticeDlg.instance.text.text = UserMgr.getInstance.languageReader[LanguageKey.NEWMAIL_DLG_SH_PAYBILL_ACK_TIP5];
		}else if(nResult == 4)
		{
			NoticeDlg.instance.text.text = UserMgr.getInstance.languageReader[LanguageKey.NEWMAIL_DLG_SH_PAYBILL_ACK_TIP6];
		}
		else if (nResult == 5)
		{
			NoticeDlg.instance.text.text = UserMgr.getInstance.languageReader[LanguageKey.NEWMAIL_DLG_SH_PAYBILL_ACK_TIP7];
		}
		else if (nResult == 6)
		{
			PanelNoticeVIP.SetActive (true);
		}
		else if (nResult == 7)
		{
			NoticeDlg.instance.text.text = UserMgr.getInstance.languageReader[LanguageKey.NEWMAIL_DLG_SH_PAYBILL_ACK_TIP8];
		}
		
		NoticeDlg.instance.showDlgState(NoticeDlgState.STATE_OK_ONLY);
        Singleton<ClientSocket>.instance.SendMessage(CommonMessageDefine.CS_COMMON_MAIL_SYSTEM, 0);
    }

    /// <summary>
    /// On success the list is requested again rather than removing the row locally. Results 1 to 3
    /// activate the notice with a message but do not call showDlgState.
    /// </summary>
    void MSG_ML_MAILDELETE_ACK(Message msg)
    {
		msg.Clear();
		int nMailIndex=0; // 
		int nResult=0;
		msg.Pop(ref nMailIndex).Pop(ref nResult);
		if(nResult == 0)
		{
			Singleton<ClientSocket>.instance.SendMessage(CommonMessageDefine.CS_COMMON_MAIL_SYSTEM, 0);
		}else if(nResult == 1)
		{
        	NoticeDlg.instance.actived = true;
			NoticeDlg.instance.text.text = UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_368];
		}else if(nResult == 2)
		{
			NoticeDlg.instance.actived = true;
			NoticeDlg.instance.text.text = UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_369];
		}else if(nResult == 3)
		{
			NoticeDlg.instance.actived = true;
			NoticeDlg.instance.text.text = UserMgr.getInstance.languageReader[LanguageKey.NEWMAIL_DLG_ML_MAILDELETE_ACK_TIP];
		}

    }
	
    void MSG_ML_MAILDELETEALL_ACK(Message msg)
    {
		msg.Clear();
		int nResult=0;
		msg.Pop(ref nResult);
		// Any non-negative result counts as success, and only a negative result shows the error
		// notice.
		if(nResult >= 0)
		{
			Singleton<ClientSocket>.instance.SendMessage(CommonMessageDefine.CS_COMMON_MAIL_SYSTEM, 0);
		}else
		{
			NoticeDlg.instance.actived = true;
			NoticeDlg.instance.text.text = UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_370];
		}
    }
	
    /// <summary>
    /// Handles the reply to an attachment claim. It relies on attachmentItemcode and
    /// attachmentTimesLimit cached by the last read reply, so it assumes the claimed mail is the
    /// one that was last opened. The list is requested again after every result.
    /// </summary>
    void MSG_ML_MAILGETATTACH_ACK(Message msg)
    {
		msg.Clear();
		int nMailIndex=0; // 
		int nResult=0;
		msg.Pop(ref nMailIndex).Pop(ref nResult);
		if(nResult == 0)
		{
            if (attachmentItemcode == (int)eShopEnum.BACKPACK_SYSTEM_ITEM1)
            {
                Singleton<ClientSocket>.instance.SendMessage(MessageDefine.MD_USERINFO, 113);
            }
            else if (attachmentItemcode == (int)eShopEnum.FREE_WEDDING_ITEM)
            {
                Singleton<ClientSocket>.instance.SendMessage(MessageDefine.MD_USERINFO, 113);
            }
            else if (attachmentItemcode == 900001)  // 喇叭
            {
                // If the backpack holds no 900001 entry, the amount goes to the user's
                // buyLabaCount. Otherwise it is added to that item's times.
                if (Singleton<BackpackManager>.instance[900001] == null)
                {
                    UserMgr.getInstance.buyLabaCount += attachmentTimesLimit;
                }
                else
                {
                    Singleton<BackpackManager>.instance[900001].times += attachmentTimesLimit;
                }
            }else if(attachmentItemcode == 900006 )   //优惠券
            {
                // Adds the amount to an existing coupon total, or creates the entry. Example: a
                // total of 2 plus a limit of 3 gives 5. The shopping cart products are then reset.
                if(UserMgr.getInstance.DeductionInformations.ContainsKey(900006))
                {
                    UserMgr.getInstance.DeductionInformations[900006] += attachmentTimesLimit;
                }else
                {
                    UserMgr.getInstance.DeductionInformations.Add(900006,attachmentTimesLimit);
                }
                Singleton<ShoppingCartManager>.instance.ResetProduct();
            }else if(attachmentItemcode == 900007)    //  抵扣卷
            {
                if (UserMgr.getInstance.DeductionInformations.ContainsKey(900007))
                {
                    UserMgr.getInstance.DeductionInformations[900007] += attachmentTimesLimit;
                }
                else
                {
                    UserMgr.getInstance.DeductionInformations.Add(900007, attachmentTimesLimit);
                }
                Singleton<ShoppingCartManager>.instance.ResetProduct();
            }
			NoticeDlg.instance.actived = true;
			NoticeDlg.instance.showDlgState(NoticeDlgState.STATE_OK_ONLY);
			NoticeDlg.instance.text.text = UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_371];
			
		}else if(nResult==1)
		{// 道具已保存到背包
			NoticeDlg.instance.actived = true;
			NoticeDlg.instance.text.text = UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_382];
		}else if(nResult==2)
		{// 请求邮件附件的礼物不是自己的
			NoticeDlg.instance.actived = true;
			NoticeDlg.instance.text.text = UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_373];
		}else if(nResult==3)
		{// 背包已满，请清理后领取
			NoticeDlg.instance.actived = true;
			NoticeDlg.instance.text.text = UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_374];
		}else if(nResult==4)
		{//无法保存这种类型的道具
			NoticeDlg.instance.actived = true;
			NoticeDlg.instance.text.text = UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_375];
		}else if(nResult==5)
		{// 不能领取已经领取的附件
			NoticeDlg.instance.actived = true;
			NoticeDlg.instance.text.text = UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_376];
		}else if(nResult==6)
		{// 返回应领取的附件物品代码道具不存在
			NoticeDlg.instance.actived = true;
			NoticeDlg.instance.text.text = UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_377];
		}
		
        Singleton<ClientSocket>.instance.SendMessage(CommonMessageDefine.CS_COMMON_MAIL_SYSTEM, 0);
    }

	/// <summary>
	/// Handles the reply to accepting or refusing a proposal. With result 0, only the two
	/// combinations that have byMarryState 1 change the couple state or show a notice. Every result
	/// still requests the list again.
	/// </summary>
	void MSG_MG_MRGACP_ACK(Message msg)
	{
		int nResult=0;
		string szUserName=string.Empty; 
		byte byIsAccept=0; 
		byte byMarryState=0;
		
		msg.Pop(ref nResult).Pop(ref szUserName).Pop(ref byIsAccept).Pop(ref byMarryState);
		if(nResult == 0)
		{
			// byIsAccept 0 moves the couple state to WEDDING_ITEM_PACKAGE, and byIsAccept 1 resets
			// it to WEDDING_NOTDEF.
			if(byIsAccept == 0 && byMarryState == 1)
			{// 同意结婚
				NoticeDlg.instance.actived = true;
				NoticeDlg.instance.text.text = UserMgr.getInstance.languageReader[LanguageKey.NEWMAIL_DLG_MG_MRGACP_ACK_TIP1];
				UserMgr.getInstance.byCoupleState = (int)eWeddingIntroduce.WEDDING_ITEM_PACKAGE;
			}else if(byIsAccept == 1 && byMarryState == 1)
			{// 未同意结婚
				NoticeDlg.instance.actived = true;
				NoticeDlg.instance.text.text = UserMgr.getInstance.languageReader[LanguageKey.NEWMAIL_DLG_MG_MRGACP_ACK_TIP2];
				UserMgr.getInstance.byCoupleState = (int)eWeddingIntroduce.WEDDING_NOTDEF;
			}
		}else if(nResult == 1)
		{// 非法用户，据分析应该是不提供
			NoticeDlg.instance.actived = true;
			NoticeDlg.instance.text.text = UserMgr.getInstance.languageReader[LanguageKey.NEWMAIL_DLG_MG_MRGACP_ACK_TIP3];
		}else if(nResult == 2)
		{// 该邮件已经处理过不应该是悬浮窗口
			NoticeDlg.instance.actived = true;
			NoticeDlg.instance.text.text = UserMgr.getInstance.languageReader[LanguageKey.NEWMAIL_DLG_MG_MRGACP_ACK_TIP4];
		}else if(nResult == 3)
		{// 结婚无此对象  对方取消了求婚木有这个人了
			NoticeDlg.instance.actived = true;
			NoticeDlg.instance.text.text = UserMgr.getInstance.languageReader[LanguageKey.NEWMAIL_DLG_MG_MRGACP_ACK_TIP5];
		}else if(nResult == 4)
		{//认同或者拒绝对方离婚或者求婚时的状态不是请求状态
			NoticeDlg.instance.actived = true;
			NoticeDlg.instance.text.text = UserMgr.getInstance.languageReader[LanguageKey.NEWMAIL_DLG_MG_MRGACP_ACK_TIP6];
		}else if(nResult == 5)
		{//自己的婚姻对方已经同意
			NoticeDlg.instance.actived = true;
			NoticeDlg.instance.text.text = UserMgr.getInstance.languageReader[LanguageKey.NEWMAIL_DLG_MG_MRGACP_ACK_TIP7];
		}
		
        Singleton<ClientSocket>.instance.SendMessage(CommonMessageDefine.CS_COMMON_MAIL_SYSTEM, 0);
	}
	
	/// <summary>
	/// Claims the mail that was read last, based on its cached source. Source 2 is only sent for a
	/// VIP level whose isPaid entry is true, and otherwise the VIP panel opens. Other sources send
	/// nothing.
	/// </summary>
	void GetMailFun()
	{//领取邮件
		if(_byMailSource == 2)
		{
			if (Singleton<VIPManager>.instance.isPaid[UserMgr.getInstance.byVIP])
			{
				Singleton<ClientSocket>.instance.SendMessage (1500, 6, m_nMailIndex, 1);
			}
			else
			{
				PanelNoticeVIP.SetActive(true);
			}
		}else if(_byMailSource == 5)
		{
			// Any couple state other than these two sends nothing.
			if(UserMgr.getInstance.byCoupleState == (int)eWeddingIntroduce.WEDDING_NOTDEF)
			{
				// The proposer's name is taken as the text between the first two double quotes in
				// the body. For example, `abc "Name" xyz` yields "Name". A body without a quote
				// makes the [1] index throw. The first byte is 0 for WEDDING_NOTDEF and 1 for
				// WEDDING_MCASH_PAID, and the second byte 1 means accept.
				Singleton<ClientSocket>.instance.SendMessage(MessageDefine.MD_MARRY, 4, MailContext1.text.Split('"')[1], (byte)0, (byte)1, m_nMailIndex);
			}else if(UserMgr.getInstance.byCoupleState == (int)eWeddingIntroduce.WEDDING_MCASH_PAID)
			{
				Singleton<ClientSocket>.instance.SendMessage(MessageDefine.MD_MARRY, 4, MailContext1.text.Split('"')[1], (byte)1, (byte)1, m_nMailIndex);
			}
		}
	}
	
	/// <summary>
	/// This is the refusal counterpart of GetMailFun, with 0 as the final value. Source 2 is sent
	/// without the VIP check.
	/// </summary>
	void DontMailFun()
	{//不领取邮件
		if(_byMailSource == 2)
		{
			Singleton<ClientSocket>.instance.SendMessage(1500, 6, m_nMailIndex, 0);
		}else if(_byMailSource == 5)
		{
			if(UserMgr.getInstance.byCoupleState == (int)eWeddingIntroduce.WEDDING_NOTDEF)
			{
				Singleton<ClientSocket>.instance.SendMessage(MessageDefine.MD_MARRY, 4, MailContext1.text.Split('"')[1], (byte)0, (byte)0, m_nMailIndex);
			}else if(UserMgr.getInstance.byCoupleState == (int)eWeddingIntroduce.WEDDING_MCASH_PAID)
			{
				Singleton<ClientSocket>.instance.SendMessage(MessageDefine.MD_MARRY, 4, MailContext1.text.Split('"')[1], (byte)1, (byte)0, m_nMailIndex);
			}
		}
	}
	
	void CloseDlg()
	{
		// Closes the dialog through the first PopupClose found among this object's children, by
		// sending it OnClick.
		gameObject.GetComponentInChildren<PopupClose>().SendMessage("OnClick");
	}
	
	/// <summary>
	/// Opens the player info panel and sets the shared fields it reads before the requests are
	/// sent. The 0.3 second wait runs before the user-info and flower messages. The mail is deleted
	/// last.
	/// </summary>
	IEnumerator SendFlower()
	{
		PanelInfo.SetActive(true);
		UserMgr.getInstance.byUserCoupleState = 0;
		UserMgr.getInstance.byStatePlayerInfo = (int)ePopupPlayerInfoSource.PPIS_BACKPACKGIFT;
		UserMgr.getInstance.TargetName = MailSend.text;
		yield return new WaitForSeconds(0.3f);
		Singleton<ClientSocket>.instance.SendMessage(CommonMessageDefine.CS_COMMON_USER_INFORMATION, 9, MailSend.text);

		Singleton<ClientSocket>.instance.SendMessage(MessageDefine.MD_HOMEVIEW, (int)eHomeViewCsMsgid.HOMEVIEW_FLOWER_OBTAINED_TELLME, MailSend.text);
		DeleteSingleMailTemp();
	}
	
	void AddFriendFun()
	{//添加好友
		// Sends a friend request to the mail's sender (subcode 23), then deletes the mail.
		Singleton<ClientSocket>.instance.SendMessage(CommonMessageDefine.CS_COMMON_USER_INFORMATION, 23, MailSend.text);
		DeleteSingleMailTemp();
	}
	
	void MarryAddFriendFun()
	{//关系匹配魅力求婚者
		// Sends the same friend request to the quoted name in the body, but keeps the mail.
		Singleton<ClientSocket>.instance.SendMessage(CommonMessageDefine.CS_COMMON_USER_INFORMATION, 23, MailContext1.text.Split('"')[1]);
	}

	void MSG_MG_MRGDIV_ACK(Message msg)
	{
		msg.Clear();
		int nResult=0;
		byte byDivState=0;
		msg.Pop(ref nResult).Pop(ref byDivState);
		if(nResult == 0)
		{
			// Prompts are parented to PanelNotice's parent. Only result 0 resets the couple state.
			PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.WEDDING_DIVORCE_NOTICE], new Vector3(0, 90, -250), PanelNotice.transform.parent.gameObject); 
			UserMgr.getInstance.byCoupleState = (int)eWeddingIntroduce.WEDDING_NOTDEF;
		}else if(nResult == 1)
		{
			PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_448], new Vector3(0, 90, -250), PanelNotice.transform.parent.gameObject); 
		}else if(nResult == 2)
		{
			PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_449], new Vector3(0, 90, -250), PanelNotice.transform.parent.gameObject); 
		}
	}
	
	void DelMarryFun()
	{
		// The request is sent only when the mail's sender is the current partner. Any other sender
		// gets the same prompt key as divorce result 1.
		if(UserMgr.getInstance.strCoupleNick == MailSend.text)
		{
			Singleton<ClientSocket>.instance.SendMessage(MessageDefine.MD_MARRY, 2, 1);
		}else
		{
			PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_448], new Vector3(0, 90, -250), PanelNotice.transform.parent.gameObject); 
		}
	}
	
	void MSG_XG_FRIENDADD_ACK(Message msg)
	{
		msg.Clear();
		string szFriendNick=string.Empty;
		int nResult=0;
		msg.Pop(ref szFriendNick).Pop(ref nResult);
		if(nResult == 0)
		{
			// On success the prompt text is built as KEY_286, then the friend's nick, then
			// KEY_287.
			PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_286]+szFriendNick+UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_287], new Vector3(0, 90, -250), transform.parent.gameObject); 
		}else if(nResult == 1)
		{
			PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_288], new Vector3(0, 90, -250), transform.parent.gameObject); 
		}else if(nResult == 2)
		{
			PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_289], new Vector3(0, 90, -250), transform.parent.gameObject); 
		}else if(nResult == 3)
		{
			PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_290], new Vector3(0, 90, -250), transform.parent.gameObject); 
		}else if(nResult == 4)
		{
			PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_291], new Vector3(0, 90, -250), transform.parent.gameObject); 
		}else if(nResult == 5)
		{
			PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_292], new Vector3(0, 90, -250), transform.parent.gameObject); 
		}else if(nResult == 6)
		{
			PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_293], new Vector3(0, 90, -250), transform.parent.gameObject); 
		}else if(nResult == 7)
		{
			PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_294], new Vector3(0, 90, -250), transform.parent.gameObject); 
		}
	}
	
	/// <summary>
	/// Stores the quoted name from the body as the partner nick. Inside a room it sends the MD_ROOM
	/// 3 message first, then switches to the StateMarry scene.
	/// </summary>
	void GoToFun()
	{
		UserMgr.getInstance.strCoupleNick = MailContext1.text.Split('"')[1];
		if(ModelLocator.getInstance.CurState == State.StateRoom)
		{
			Singleton<ClientSocket>.instance.SendMessage(MessageDefine.MD_ROOM, 3);
		}
        // PreState must be copied before CurState is overwritten. Otherwise it would record
        // StateMarry.
        ModelLocator.getInstance.PreState = ModelLocator.getInstance.CurState;
        ModelLocator.getInstance.CurState = State.StateMarry;
		ModelLocator.getInstance.LoadName = "StateMarry";
		StartCoroutine(Preload.PreloadScene());
	}
	
	/// <summary>
	/// Asks for confirmation before deleting. TempPanel and the function name tell NoticeDlg to
	/// call DeleteSingleMailTemp on this dialog.
	/// </summary>
	void DelMail()
	{//删除邮件
		NoticeDlg.instance.actived = true;
		NoticeDlg.instance.TempPanel = gameObject;
        // A source-3 mail that still has an attachment code gets an OK-only notice and no callback
        // is registered, so confirming does not delete it.
        if (attachmentItemcode != 0 && _byMailSource == 3)
        {
            NoticeDlg.instance.showDlgState(NoticeDlgState.STATE_OK_ONLY);
        }
        else
        {
            NoticeDlg.instance.showDlgState(NoticeDlgState.STATE_CHOOSE);
            NoticeDlg.instance.SendMessage("SetFunctionName", "DeleteSingleMailTemp");
        }
		NoticeDlg.instance.text.text = UserMgr.getInstance.languageReader[LanguageKey.NEWMAIL_DLG_DEL_MAIL_TIP];
	}
	
	/// <summary>
	/// Sends the delete request for the last read mail (subcode 6), then subcode 12, then a fresh
	/// list request (subcode 0), in that order.
	/// </summary>
	void DeleteSingleMailTemp()
	{
		Singleton<ClientSocket>.instance.SendMessage(CommonMessageDefine.CS_COMMON_MAIL_SYSTEM, 6, m_nMailIndex);
		Singleton<ClientSocket>.instance.SendMessage(CommonMessageDefine.CS_COMMON_MAIL_SYSTEM, 12);
		Singleton<ClientSocket>.instance.SendMessage(CommonMessageDefine.CS_COMMON_MAIL_SYSTEM, 0);
	}
	
	/// <summary>
	/// Registers DeleteAllMailTemp as the confirmation callback. It does not call showDlgState, so
	/// the dialog keeps its last mode.
	/// </summary>
	void DelAllMail()
	{//删除所有邮件
		NoticeDlg.instance.actived = true;
		NoticeDlg.instance.TempPanel = gameObject;
		NoticeDlg.instance.SendMessage("SetFunctionName", "DeleteAllMailTemp");
		NoticeDlg.instance.text.text = UserMgr.getInstance.languageReader[LanguageKey.NEWMAIL_DLG_DEL_ALL_MAIL_TIP];
	}
	
	void DeleteAllMailTemp()
	{
		Singleton<ClientSocket>.instance.SendMessage(CommonMessageDefine.CS_COMMON_MAIL_SYSTEM, 8);
		Singleton<ClientSocket>.instance.SendMessage(CommonMessageDefine.CS_COMMON_MAIL_SYSTEM, 12);
		Singleton<ClientSocket>.instance.SendMessage(CommonMessageDefine.CS_COMMON_MAIL_SYSTEM, 0);
	}
	
	/// <summary>
	/// Sends the claim request for the last read mail (subcode 10) and subcode 12. The list is
	/// refreshed by MSG_ML_MAILGETATTACH_ACK, not here.
	/// </summary>
	void GetMailAttack()
	{//领取邮件附件
		Singleton<ClientSocket>.instance.SendMessage(CommonMessageDefine.CS_COMMON_MAIL_SYSTEM, 10, m_nMailIndex);
		Singleton<ClientSocket>.instance.SendMessage(CommonMessageDefine.CS_COMMON_MAIL_SYSTEM, 12);
	}
	
	void VIPOpen()
	{
		PanelNoticeVIP.SetActive (false);
	}
	
	void ClosePlayerInfoDlg()
	{
		// OnDestroy is sent as a message to the panel's components before the panel is
		// deactivated.
		PanelInfo.SendMessage("OnDestroy");
		PanelInfo.SetActive(false);
	}
}
