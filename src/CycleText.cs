/*
 * Queues player broadcast messages, GM notices and server-wide announcements, and scrolls them
 * across banners in the lobby, room and community hall. Server acknowledgement handlers add texts
 * to static dictionaries under the UserMgr input counters. Update shows the entry at the matching
 * output counter, sets up a TweenPosition scroll, and raises a flag so no second item starts until
 * the reset method clears the slot and moves the counter on. GM notices come before announcements
 * and share a single display slot with them. The same component also sends the player's own
 * message and updates the backpack item counts.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class CycleText : EventBehaviour
{
    //字典记录小喇叭，大喇叭
    private static Dictionary<int, string> _DiDalaba = new Dictionary<int, string>();

    /// <summary>
    /// smallLaba and bigLaba are only hidden at Start; nothing else in this class changes them.
    /// </summary>
    public GameObject smallLaba;

    public GameObject bigLaba;

    //小喇叭轮播条
    public GameObject Banner;

    //GM全服公告
    public GameObject Announcement;

    //GM跳跃公告
    public GameObject GMLabel;

    //喇叭相关系统语句
    public UIInput labaContent;

    public GameObject PanelNotice;

    public UILabel NoticeText;

    public UILabel bigLabaCount;

    private bool isSmallLaba;

    //小喇叭动画文字保存字符串
    private string strContent;

    //是否开启大喇叭 小喇叭
    private bool OpenLabaDlg;

    //等待面板响应
    public GameObject PanelWaiting;

    public GUISkin mySkin;

    public GameObject ButtonExpressLabaPop;

    private float textRollSpeed = 20f;
    private float textRollPos = 250f;
	
	private bool marrystatic = false;

    //大喇叭公告播报字符串
    public UILabel DalabaText;
    /// <summary>
    /// GM notice queue. Keys come from UserMgr.GMInput when a notice arrives and are read back
    /// through UserMgr.GMOutput, so the counters in UserMgr are what order the queue.
    /// </summary>
    private static Dictionary<int, string> _GM = new Dictionary<int, string>();
    /// <summary>
    /// True while a broadcast banner is scrolling. It stops Update from reloading the text and
    /// restarting the tween every frame.
    /// </summary>
    private bool isDalabaNoticeEnble = false;

    //全服公告字符串
    public UILabel AnnouncementText;
    /// <summary>
    /// Announcement queue holding text and type. The type picks the banner sprite in Update; 255 is
    /// the value the reset method writes.
    /// </summary>
    public static Dictionary<int, AnnouncementText> _Announcement = new Dictionary<int, AnnouncementText>();
    /// <summary>
    /// The GM and announcement flags are both checked before either kind starts, so only one of the
    /// two shows at a time.
    /// </summary>
    private bool isAnnouncementNoticeEnble = false;

    //GM跳跃公告文字
    public UILabel GMText;
    /// <summary>
    /// Set once a GM notice starts scrolling and cleared only by GMNoticeReset.
    /// </summary>
    private bool isGMNoticeEnble = false;

    /// <summary>
    /// Hides both panels so they only appear when something turns them on later.
    /// </summary>
    private void Start()
    {
        if (this.smallLaba != null)
        {
            this.smallLaba.SetActive(false);
        }
        if (this.bigLaba != null)
        {
            this.bigLaba.SetActive(false);
        }
    }

    //重置大喇叭公告
    private void DalabaNoticeReset()
    {
        // The indexer assignment guarantees the key exists, so Count is always above zero and the
        // output counter always advances. Example: with LabaOutput at 3, slot 3 is blanked,
        // LabaOutput becomes 4, and key 3 is removed, so Update next waits for key 4.
        _DiDalaba[UserMgr.getInstance.LabaOutput] = string.Empty;
        if (_DiDalaba.Count > 0)
        {
            UserMgr.getInstance.LabaOutput++;
        }
        if (_DiDalaba.ContainsKey(UserMgr.getInstance.LabaOutput - 1))
        {
            _DiDalaba.Remove(UserMgr.getInstance.LabaOutput - 1);
        }

        Banner.SetActive(false);
        this.isDalabaNoticeEnble = false;
        this.DalabaText.text = string.Empty;
    }

    //重置GM公告
    private void GMNoticeReset()
    {
        // Same advance-and-remove step as the broadcast reset, applied to the GM queue and its
        // counter.
        _GM[UserMgr.getInstance.GMOutput] = string.Empty;
        if (_GM.Count > 0)
        {
            UserMgr.getInstance.GMOutput++;
        }

        if (_GM.ContainsKey(UserMgr.getInstance.GMOutput - 1))
        {
            _GM.Remove(UserMgr.getInstance.GMOutput - 1);
        }

        GMLabel.SetActive(false);
        this.isGMNoticeEnble = false;
        this.GMText.text = string.Empty;
    }

    //重置全服公告
    private void AnnouncementNoticeReset()
    {
        // The placeholder has type 255, which matches none of the special cases in Update, before
        // the key is removed.
        AnnouncementText tmpText = new AnnouncementText();
        tmpText.text = string.Empty;
        tmpText.type = 255;
        _Announcement[UserMgr.getInstance.AnnouncementOutput] = tmpText;
        if (_Announcement.Count > 0)
        {
            UserMgr.getInstance.AnnouncementOutput++;
        }

        if (_Announcement.ContainsKey(UserMgr.getInstance.AnnouncementOutput - 1))
        {
            _Announcement.Remove(UserMgr.getInstance.AnnouncementOutput - 1);
        }

        Announcement.SetActive(false);
        this.isAnnouncementNoticeEnble = false;
        this.AnnouncementText.text = string.Empty;
    }

    void Update()
    {
        // On the login screen nothing is shown and the item count is not refreshed.
        if (ModelLocator.getInstance.CurState == State.StateLogin)
        {
            return;
        }

        // Broadcasts scroll only in the lobby and in rooms. The community hall is left out here
        // but is included for GM notices and announcements below.
        if ((ModelLocator.getInstance.CurState == State.StateLobby || ModelLocator.getInstance.CurState == State.StateRoom))
        {
            // Shows the next broadcast only if nothing is scrolling and the key at the output
            // counter has arrived. A gap in the keys stalls the queue until that key is added.
            if (_DiDalaba.Count > 0 && !isDalabaNoticeEnble && _DiDalaba.ContainsKey(UserMgr.getInstance.LabaOutput))
            {
                if (this.DalabaText != null)
                {
                    this.DalabaText.text = _DiDalaba[UserMgr.getInstance.LabaOutput];
                    //大喇叭面板显示
                    this.Banner.SetActive(true);
   
                    this.DalabaText.GetComponent<TweenPosition>().Reset();
                    // Estimates the text width from its character count. Example: 20 characters
                    // give 20*30*0.85+10 = 520.
                    float tmplength = this.DalabaText.text.Length * 30 * 0.85f + 10;
   
                    this.DalabaText.GetComponent<TweenPosition>().enabled = true;
                    // 629 * Screen.width / 800 is integer division, so the result is truncated. At
                    // width 800 and length 520, the duration is (520+629)/90 ≈ 12.8 seconds, so
                    // longer texts scroll for longer at about the same speed.
                    this.DalabaText.GetComponent<TweenPosition>().duration = (tmplength + 629 * Screen.width / 800) / 90.0f;
                    this.DalabaText.GetComponent<TweenPosition>().from = new Vector3(this.DalabaText.GetComponent<TweenPosition>().from.x,
                        this.DalabaText.GetComponent<TweenPosition>().from.y, this.DalabaText.GetComponent<TweenPosition>().from.z);
                    // The end x is the start x moved left by the banner's scaled width plus the
                    // text width, so the text leaves the banner completely. The from vector keeps
                    // its current values.
                    this.DalabaText.GetComponent<TweenPosition>().to = new Vector3(this.DalabaText.GetComponent<TweenPosition>().from.x - this.Banner.transform.localScale.x * Screen.width / 800f - tmplength, this.DalabaText.GetComponent<TweenPosition>().from.y,
                        this.DalabaText.GetComponent<TweenPosition>().from.z);
                    // Blocks new broadcasts until DalabaNoticeReset runs.
                    isDalabaNoticeEnble = true;
                }
            }
        }

        if ((ModelLocator.getInstance.CurState == State.StateLobby || ModelLocator.getInstance.CurState == State.StateRoom || ModelLocator.getInstance.CurState == State.StateCommunityHall))
        {         
            //对于大厅，房间，社区，有详细区分，便于层级管理
            float tmpZ = -130.0f;
            // Sets the depth per screen: -202 in the community hall and -90 in rooms and the
            // lobby. The text is then placed at tmpZ - 1 to layer it against its banner.
            if (ModelLocator.getInstance.CurState == State.StateCommunityHall)
            {
                tmpZ = -202f;
            }
            else if (ModelLocator.getInstance.CurState == State.StateRoom)
            {
                tmpZ = -90f;
            }
            else if (ModelLocator.getInstance.CurState == State.StateLobby)
            {
                tmpZ = -90f;
            }

            //GM公告
            if (_GM.Count > 0 && !isGMNoticeEnble && !isAnnouncementNoticeEnble)
            {
                // If GM entries exist but none is at the output counter, this branch still runs
                // and the announcement branch below is skipped for that frame.
                if (_GM.ContainsKey(UserMgr.getInstance.GMOutput))
                {
                    if (this.GMText == null)
                    {
                        return;
                    }

                    // Resets the banner sprite, scale and position on every show, because the GM
                    // banner is placed at fixed coordinates for each notice.
                    this.GMText.text = _GM[UserMgr.getInstance.GMOutput];
                    this.GMLabel.GetComponent<UISprite>().spriteName = "hengfu";
			    this.GMLabel.transform.localScale = new Vector3(654.97f, 77f, 1);	
			    this.GMLabel.transform.localPosition = new Vector3(-453f, -43.1f, tmpZ);
			
                    this.GMLabel.SetActive(true);
                    
                    this.GMText.GetComponent<TweenPosition>().Reset();
                    // Same width estimate as broadcasts, but with 24 units per character plus 20.
                    float tmplength = this.GMText.text.Length * 24 * 0.85f+20;
                    
                    this.GMText.GetComponent<TweenPosition>().enabled = true;
                    this.GMText.GetComponent<TweenPosition>().duration = (tmplength + 629 * Screen.width / 800) / 90.0f;
                    // Both ends of the tween use tmpZ - 1, so the text keeps its depth while it
                    // scrolls horizontally.
                    this.GMText.GetComponent<TweenPosition>().from = new Vector3(this.GMText.GetComponent<TweenPosition>().from.x,
                        this.GMText.GetComponent<TweenPosition>().from.y, tmpZ - 1f);
                    this.GMText.GetComponent<TweenPosition>().to = new Vector3(this.GMText.GetComponent<TweenPosition>().from.x - this.GMLabel.transform.localScale.x * Screen.width / 800f - tmplength, this.GMText.GetComponent<TweenPosition>().from.y,
                        tmpZ - 1f);
                    isGMNoticeEnble = true;
                }
            }
            else if (_Announcement.Count > 0 && !isGMNoticeEnble && !isAnnouncementNoticeEnble && _Announcement.ContainsKey(UserMgr.getInstance.AnnouncementOutput))
            {
                // A missing label ends the whole Update early, so the item count below is not
                // refreshed in that frame.
                if (this.AnnouncementText == null)
                {
                    return;
                }

                this.AnnouncementText.text = _Announcement[UserMgr.getInstance.AnnouncementOutput].text;
                // Type 0 uses the "marry" sprite, 2 uses "libao", and 3 uses "vip", which is
                // shifted 15.1 units further left. Any other type, including the reset value 255,
                // falls back to "hengfu".
                if (_Announcement[UserMgr.getInstance.AnnouncementOutput].type == 0)
                {
                    this.Announcement.GetComponent<UISprite>().spriteName = "marry";
				    this.Announcement.transform.localScale = new Vector3(654.97f, 77f, 1);	
				    this.Announcement.transform.localPosition = new Vector3(-453f, -53.9f, tmpZ);
                }
                else if (_Announcement[UserMgr.getInstance.AnnouncementOutput].type == 2)
                {
                    this.Announcement.GetComponent<UISprite>().spriteName = "libao";
					this.Announcement.transform.localScale = new Vector3(654.97f, 77f, 1);	
					this.Announcement.transform.localPosition = new Vector3(-453f, -53.9f, tmpZ);
                }
                else if (_Announcement[UserMgr.getInstance.AnnouncementOutput].type == 3)
                {
                    this.Announcement.GetComponent<UISprite>().spriteName = "vip";
				    this.Announcement.transform.localScale = new Vector3(654.97f, 77f, 1);	
				    this.Announcement.transform.localPosition = new Vector3(-468.1f, -53.9f, tmpZ);
                }
                else
                {
                    this.Announcement.GetComponent<UISprite>().spriteName = "hengfu";
				    this.Announcement.transform.localScale = new Vector3(654.97f, 77f, 1);	
				    this.Announcement.transform.localPosition = new Vector3(-453f, -53.9f, tmpZ);
                }

                this.Announcement.SetActive(true);

                this.AnnouncementText.GetComponent<TweenPosition>().Reset();
                // Announcements may hold rich text, so the width comes from the rendered widget
                // bounds under the label's parent, not from a character estimate.
                Bounds bound = NGUIMath.CalculateRelativeWidgetBounds(this.AnnouncementText.transform.parent, this.AnnouncementText.transform, true);
                float length = bound.size.x;

                this.AnnouncementText.GetComponent<TweenPosition>().enabled = true;
                // Same duration and end-position formula as the other banners, using the measured
                // width.
                this.AnnouncementText.GetComponent<TweenPosition>().duration = (length + 629 * Screen.width / 800) / 90.0f;
                this.AnnouncementText.GetComponent<TweenPosition>().from = new Vector3(this.AnnouncementText.GetComponent<TweenPosition>().from.x,
                    this.AnnouncementText.GetComponent<TweenPosition>().from.y, tmpZ - 1f);
                this.AnnouncementText.GetComponent<TweenPosition>().to = new Vector3(this.AnnouncementText.GetComponent<TweenPosition>().from.x - this.Announcement.transform.localScale.x * Screen.width / 800f - length, this.AnnouncementText.GetComponent<TweenPosition>().from.y,
                    tmpZ - 1f);
                isAnnouncementNoticeEnble = true;
            }
        }
        // Shown every frame outside login, even when no banner is active.
        if (bigLabaCount != null)
        {
            // When backpack entry 900001 is absent, the label shows UserMgr.buyLabaCount. When it
            // is present, its times value is shown and copied back into buyLabaCount so the two
            // stay in step.
            if (Singleton<BackpackManager>.instance[900001] == null)
            {
                bigLabaCount.text = UserMgr.getInstance.buyLabaCount.ToString();
            }
            else
            {
                UserMgr.getInstance.buyLabaCount = Singleton<BackpackManager>.instance[900001].times;
                bigLabaCount.text = Singleton<BackpackManager>.instance[900001].times.ToString();
            }
        }       
    }

    /// <summary>
    /// Records which channel SendLabaContent will use: true for the path that sends message 700/35
    /// and uses entry 900002.
    /// </summary>
    void SetSmallLaba(bool b)
    {
       
        OpenLabaDlg = true;
        isSmallLaba = b;
    }

    /// <summary>
    /// Sends ClosePopup by Unity SendMessage to the popup button, then deactivates this object.
    /// That stops its Update, so no queued banners advance while it is off.
    /// </summary>
    void CloseLabaDlg()
    {
        if (this.ButtonExpressLabaPop != null)
        {
            this.ButtonExpressLabaPop.SendMessage("ClosePopup");
        }
        OpenLabaDlg = false;
        gameObject.SetActive(false);

    }

    void SendLabaContent()
    {
        // Text longer than maxChars is rejected with a prompt and nothing is sent or consumed.
        if (labaContent.text.Length > labaContent.maxChars)
        {
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.CYCLE_TEXT_TIP1]
                                        , new Vector3(0,90,-250), this.PanelNotice.transform.parent.gameObject);
            return;
        }

        // Sends the raw text and uses one from entry 900002. When its times reaches zero the
        // backpack slot is set to null, which makes later checks see no item.
        if (isSmallLaba)
        {
            Singleton<ClientSocket>.instance.SendMessage(700, 35, labaContent.text);
            if (Singleton<BackpackManager>.instance[900002] != null)
            {
                BackpackManager.BackpackInformation lababack = Singleton<BackpackManager>.instance[900002];
                if (--lababack.times == 0)
                {
                    Singleton<BackpackManager>.instance[900002] = null;
                }
            }
        }
        else
        {
            // The other path runs the text through filterProcess first. An empty result stops here
            // with a prompt, before any message or count change.
            if (string.IsNullOrEmpty(UserMgr.getInstance.filterProcess(labaContent.text)))
            {
                PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.CYCLE_TEXT_TIP2]
                                           , new Vector3(0, 90, -250), this.PanelNotice.transform.parent.gameObject);
                return;
            }

            // Sends 700/98/14 only when task 9 exists and states 13 and 14 read 1 and 0.
            if (Singleton<TaskManager>.instance[9] != null)
            {
                if (ModelLocator.getInstance.GetByState(13) == 1 && ModelLocator.getInstance.GetByState(14) == 0)
                {
                    Singleton<ClientSocket>.instance.SendMessage(700, 98, 14);
                }
            }

            // filterProcess is called a second time to build the text that is sent.
            Singleton<ClientSocket>.instance.SendMessage(700, 37, UserMgr.getInstance.filterProcess(labaContent.text));

            if (Singleton<BackpackManager>.instance[900001] != null)
            {
                BackpackManager.BackpackInformation lababack = Singleton<BackpackManager>.instance[900001];
                if (--lababack.times == 0)
                {
                    Singleton<BackpackManager>.instance[900001] = null;
                }
            }

            // Once entry 900001 is used up or absent, each send lowers buyLabaCount instead,
            // stopping at zero.
            if (Singleton<BackpackManager>.instance[900001] == null && UserMgr.getInstance.buyLabaCount != 0)
            {
                UserMgr.getInstance.buyLabaCount--;
            }
        }
    }

    void XG_XIAOLABA_ACK(Message msg)
    {
        // The waiting panel is hidden even when the reply is dropped because the player is not in
        // a room.
        msg.Clear();
		PanelWaiting.SetActive(false);

		// Small broadcasts are queued only while in a room.
		if(ModelLocator.getInstance.CurState != State.StateRoom)
		{
			return;
		}

        isSmallLaba = true;
        Int32 retCode = 0;
        string strname = string.Empty;
        string strText = string.Empty;
        msg.Pop(ref retCode);
        if (retCode == 0)
        {
            msg.Pop(ref strname).Pop(ref strText);
            // The name is prefixed with a localized string and joined to the text with a
            // full-width colon.
            strContent = UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_330] + strname + "：" + strText;
            // The post-increment uses the current LabaInput as the key. Dictionary.Add throws if
            // that key is still present.
            _DiDalaba.Add(UserMgr.getInstance.LabaInput++, strContent);
        }
        else if (retCode == 1)
        {
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_331]
                                       , new Vector3(0, 90, -250), this.PanelNotice.transform.parent.gameObject);
        }
		else if(retCode == 2)
		{
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_332]
                                       , new Vector3(0, 90, -250), this.PanelNotice.transform.parent.gameObject);
		}
    }

    /// <summary>
    /// Handles the other broadcast reply. Unlike the small one, it queues in any state.
    /// </summary>
    void XG_DALABA_ACK(Message msg)
    {
        msg.Clear();
        isSmallLaba = false;
        Int32 retCode = 0;
        string strname = string.Empty;
        string strText = string.Empty;
        byte type = 0, vip = 0, sex = 0;
        msg.Pop(ref retCode);
        if (retCode == 0)
        {
            // Fields must be popped in this exact order to keep the reader aligned. Type, vip and
            // sex are read only to move past them.
            msg.Pop(ref strname).Pop(ref type).Pop(ref vip).Pop(ref sex).Pop(ref strText);
            strContent = strname + "：" + strText;
            _DiDalaba.Add(UserMgr.getInstance.LabaInput++, strContent);
        }
        else if (retCode == 1)
        {
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_334]
                                       , new Vector3(0, 90, -250), this.PanelNotice.transform.parent.gameObject);
        }
        else if (retCode == 2)
        {
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_335]
                                       , new Vector3(0, 90, -250), this.PanelNotice.transform.parent.gameObject);
        }
    }

    //接收GM公告
    void XG_NOTICEMSG_ACK(Message msg)
    {
        // GM notices carry only a content string and are queued with no return code.
        string content = string.Empty;
        msg.Pop(ref content);

        AnnouncementText text = new AnnouncementText();
        text.text = content;
        // GMInput is post-incremented, so keys run on in step with GMOutput in GMNoticeReset.
        _GM.Add(UserMgr.getInstance.GMInput++, content);
    }

    /// <summary>
    /// Clears the message without reading from it.
    /// </summary>
    void XG_GET_PRIZE_NOTICE_ACK(Message msg)
    {
        msg.Clear();
    }

    //对达到某目标进行的播报
    void XG_BANNER_ACK(Message msg)
    {
        // Only a zero return reads the payload. Any other value drops the message.
        msg.Clear();
        Int32 ret = 0;
        byte type = 0;
        string richTxt = string.Empty, title = string.Empty, age = string.Empty, man = string.Empty, woman = string.Empty;
        msg.Pop(ref ret);

        if (ret == 0)
        {
            msg.Pop(ref type).Pop(ref richTxt).Pop(ref title).Pop(ref age).Pop(ref man).Pop(ref woman);

            // marrystatic is set only when the current user is one of the two names and the game
            // is in StateGame.
            if (UserMgr.getInstance.UserName == man || UserMgr.getInstance.UserName == woman)
            {
                if (ModelLocator.getInstance.CurState == State.StateGame)
                {
                    marrystatic = true;
                }
            }

            AnnouncementText text = new AnnouncementText();
            text.text = richTxt;
            text.type = type;
            // The type popped here selects the banner sprite when Update shows it.
            _Announcement.Add(UserMgr.getInstance.AnnouncementInput++, text);
        }
    }

    /// <summary>
    /// Returns 0 and 1 each show their own prompt. Other values show nothing.
    /// </summary>
    void XG_DALABA_OK_ACK(Message msg)
    {
        msg.Clear();
        isSmallLaba = false;
        Int32 retCode = 0;
        string strname = string.Empty;
        string strText = string.Empty;
        msg.Pop(ref retCode);
        if (retCode == 0)
        {
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.CYCLE_TEXT_TIP3]
                                       , new Vector3(0, 90, -250), this.PanelNotice.transform.parent.gameObject);
        }
        else if (retCode == 1)
        {
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.CYCLE_TEXT_TIP4]
                                       , new Vector3(0, 90, -250), this.PanelNotice.transform.parent.gameObject);
        }
    }
}
