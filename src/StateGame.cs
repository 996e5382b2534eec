/*
 * Runs one round of a rhythm-dance match. It loads the stage and song, waits for the server's
 * loading reply, then shows rows of colored note balls that must be pressed in order before a
 * countdown on m_gReceiver runs out. Server replies arrive in the MSG_ handlers, which pop fields
 * from a Message in a fixed order: the loading reply fills the note tables, the effect list and up
 * to three dancer avatars, and each playing reply retimes a dancer's dance clip and re-sorts the
 * rank labels. Update is a timer keyed on m_fOriginTime and a set of one-shot flags; setting a
 * flag false and restarting m_fOriginTime arms a branch. OnButtonClick advances m_nCurBall through
 * the current row, GetEndTime grades the row, and ConfirmClick reports the grade and builds the
 * next row from m_byNotes using the row lengths in m_nDanceMadi.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StateGame : EventBehaviour
{
    public GameObject[] PanelEvent;
    public UISprite NoteLevel;
    /// <summary>
    /// Sprite names indexed by note value. NoteLight colors each ball with m_sBtnName[note], so
    /// every note byte must be a valid index, and OnButtonClick compares the pressed button's
    /// object name against these names.
    /// </summary>
    public string[] m_sBtnName;
    /// <summary>
    /// Only the first three entries are shown and hidden by ResetBar, SetGameRelax, SetGameActive
    /// and the end-of-song branch of Update.
    /// </summary>
    public GameObject[] m_gBtnBall;
    /// <summary>
    /// Grid for the first row of balls; BuildNotes re-centres it on Grid_Position1 after each
    /// rebuild.
    /// </summary>
    public GameObject m_gGrid1;
    public GameObject m_gGrid2;
    public GameObject ScoreAnim;
    /// <summary>
    /// Countdown object that receives callWhenFinished with a 10.0f argument when a row starts, and
    /// "End" when the row is finished early.
    /// </summary>
    public GameObject m_gReceiver;
    public string callWhenFinished;
    public GameObject CurCamrea;
    public GameObject[] playerControl;
    public GameObject[] player;
    /// <summary>
    /// Dancers keyed by their order in the loading reply (0 to 2). The leave broadcast handler
    /// looks entries up by the slot number it receives.
    /// </summary>
    private Dictionary<int, StateRoom.User> _DiUser = new Dictionary<int, StateRoom.User>();
    public GameObject PanelWaiting;
    private AnimationClip motion_male;
    private AnimationClip motion_female;
    private AnimationClip showTime_male;
    private AnimationClip showTime_female;
    public GameObject[] itemRank;
    public GameObject RelaxBack;
    public UILabel[] playerRank;
    public GameObject PanelNotice;
    public UILabel NoticeText;
    public GameObject bat;
    public GameObject touch;
    public GameObject Hit;
	public GameObject HitsAnim;
    public Knifes kf;
    /// <summary>
    /// Times of the first and second press of a two-line chord; their gap decides whether the chord
    /// counts.
    /// </summary>
    private float m_fClickTime1;
    private float m_fClickTime2;
    /// <summary>
    /// Time of the last wrong press on a single-line row; a correct press less than 0.2 later is
    /// ignored.
    /// </summary>
    private float m_fClickTimeSingle;
    private UIAvatarShow[] avtShow;
    public UISpriteAnimation CountDown;

    /// <summary>
    /// Note values of the current row for each line, at most 10 each, filled by the loading
    /// coroutine, MSG_GX_NOW_NOTES_ACK_YIELD or ConfirmClick.
    /// </summary>
    private byte[] m_nSequence1;
    private byte[] m_nSequence2;
    /// <summary>
    /// Number of balls in the current row; the row is complete when m_nCurBall reaches it.
    /// </summary>
    private byte m_bySequenceLen;

    /// <summary>
    /// Default pants code per dancer slot, used by SetGamePlayer when the dressed pants part is
    /// empty.
    /// </summary>
    private int[] m_ndefaultPants = { -1, -1, -1 };
    private int m_ndefaultPantsFake = -1; 

    /// <summary>
    /// These flags start true, which keeps their Update branches idle; each branch runs once after
    /// the flag is set false and sets it back to true.
    /// </summary>
    private bool m_bReadyFinish;
    private bool m_bGameFinish;
    private bool m_bOutOfGame;
    private bool m_bSendEndMsg;
    private Vector3 Grid_Position1;
    private Vector3 Grid_Position2;

    private UISprite[] m_uBall1;
    private UISprite[] m_uBall2;

    /// <summary>
    /// Reference time for every timed branch in Update and for the song clock; set in Start, then
    /// reset by the loading reply and by ParaseEndUI.
    /// </summary>
    private float m_fOriginTime;
	private bool m_bClickRight;
    /// <summary>
    /// Index of the next ball to press in the current row.
    /// </summary>
    private int m_nCurBall;
    /// <summary>
    /// True when the last graded row had every ball pressed; RebuildNote sets it and ResetBar uses
    /// it to pause long missed rows.
    /// </summary>
    private bool m_bCurClickRight;
    private bool m_bCheckTime;
    /// <summary>
    /// Set true by GetEndTime so the next ResetBar call restarts the countdown; cleared by ResetBar
    /// and the relax/active helpers.
    /// </summary>
    private bool m_bReadyPlay;

    private int m_nScore;
    /// <summary>
    /// Grade of the last row, 0 (perfect) to 4 (miss), sent to the server by ConfirmClick.
    /// </summary>
    private byte byRes;
    private ushort wMaxCombo;
    private float m_fPreTime;

    private StateRoom.User user;
    private StateRoom.User userFake;

    /// <summary>
    /// Per-dancer suffix of the current "dance_motion" clip name; each playing reply removes the
    /// clip under the old suffix and adds one under the next.
    /// </summary>
    private int[] m_nDanceIndexMale;
    private int[] m_nDanceIndexFemale;
    private float m_fAnimationTime;
    /// <summary>
    /// Dancer count from the loading reply; loops that touch scene objects stop at three
    /// regardless.
    /// </summary>
    private int m_nCurPlayer;
    /// <summary>
    /// Last score reported for each dancer slot, used to rebuild the ranking.
    /// </summary>
    private int[] m_nCurScore;
    private bool isFirstDance;
    private float m_fDanceTime;

    /// <summary>
    /// Row counter that starts at 1 and indexes m_nDanceMadi; ConfirmClick sends it with the grade
    /// and then increments it.
    /// </summary>
    private byte byNotesNum;
    /// <summary>
    /// Full note chart for each line as sent in the loading reply; notes past 375 are read but not
    /// stored.
    /// </summary>
    private byte[] m_byNotes;
    private byte[] m_byNotes2;

    /// <summary>
    /// Row lengths by row number, filled by InitNotes.
    /// </summary>
    private int[] m_nDanceMadi;

    /// <summary>
    /// Read position in m_byNotes and m_byNotes2 for the next row.
    /// </summary>
    private int m_nCurNotesNum;

    private GameObject[] FootEffect;

    public Camera camera;
    public UICamera uicamera;

    /// <summary>
    /// Server slot of the local player, found by matching nicknames in the loading reply; a value
    /// above 2 hides panels 0 and 3.
    /// </summary>
    private byte MySlot;

    /// <summary>
    /// True when the loading reply carried any second-line notes; rows then have two balls per
    /// position that may need pressing as a chord.
    /// </summary>
    private bool IsDoubleLine;

    private bool m_bShowMusicTime;

    /// <summary>
    /// 0 when no chord press is pending, 1 after the first press of a two-line chord.
    /// </summary>
    private int m_nClickTimes;

    private bool m_bShowBring;

    private string BallBtnName1;
    private string BallBtnName2;

    /// <summary>
    /// Whether the pending first chord press matched the first row (true) or the second row
    /// (false).
    /// </summary>
    private bool isFirstLine;

    private GameObject[] HandEffectL;
    private GameObject[] HandEffectR;
	/// <summary>
	/// 1-based number of the ball being pressed across the whole song, compared with eftNote to
	/// decide when to play a firework effect.
	/// </summary>
	private int curLightNote;

    /// <summary>
    /// Ascending note numbers that trigger a firework effect; curEftNum is the index of the next
    /// one.
    /// </summary>
    private ushort[] eftNote;
    private int curEftNum;

    /// <summary>
    /// Count of effect notes hit, raised on each hit and overwritten by the value in every playing
    /// reply.
    /// </summary>
    private byte byBeatPCash;

    /// <summary>
    /// Show-time motion number per dancer position from the loading reply.
    /// </summary>
    private byte[] showTimeAnim;

	public GameObject SongProgressBall;

    public GameObject PanelGuide;

    public GameObject PanelExitGame;

    private void Start()
    {
        // The first request to the server is sent before any local setup.
        Singleton<ClientSocket>.instance.SendMessage(700, 101, new object[]{});

        // Starting these flags as true keeps the matching Update branches idle until a server
        // reply arms them.
        m_bReadyFinish = true;
        m_bGameFinish = true;
        isFirstDance = true;
        m_bOutOfGame = true;
        m_bShowMusicTime = true;

        Grid_Position1 = m_gGrid1.transform.position;
        Grid_Position2 = m_gGrid2.transform.position;

        m_uBall1 = new UISprite[10];
        m_uBall2 = new UISprite[10];

        m_nSequence1 = new byte[10];
        m_nSequence2 = new byte[10];

        // Fixed chart capacity of 375 notes per line; the loading coroutine drops any beyond that.
        m_byNotes = new byte[375];
        m_byNotes2 = new byte[375];
        m_nDanceMadi = new int[30];

        showTimeAnim = new byte[3];

        curEftNum = 0;
        byBeatPCash = 0;

        m_fOriginTime = Time.time;
		m_bClickRight = false;
        m_nCurBall = 0;
        m_nClickTimes = 0;
        m_bCurClickRight = true;
        m_bReadyPlay = false;
        m_bCheckTime = false;
        m_bSendEndMsg = false;

        m_nScore = 0;
        byRes = 0;
        wMaxCombo = 0;

        MySlot = 0x0;
        m_bShowBring = false;

        BallBtnName1 = string.Empty;
        BallBtnName2 = string.Empty;

        // Row numbering starts at 1 because the first row (one ball) is built directly from the
        // loading reply; the first ConfirmClick then uses m_nDanceMadi[1] = 2.
        byNotesNum = 1;
		curLightNote = 1;
        m_nCurNotesNum = 0;

        isFirstLine = true;

        // Removes the background music object carried over from the previous scene so only the
        // song plays.
        GameObject bgms = GameObject.FindGameObjectWithTag("BGMusic");
        DestroyImmediate(bgms);

        m_nDanceIndexMale = new int[4];
        m_nDanceIndexFemale = new int[4];
        m_nCurScore = new int[4];

        for(int i = 0; i < 4; ++i)
        {
            m_nDanceIndexMale[i] = 0;
            m_nDanceIndexFemale[i] = 0;
            m_nCurScore[i] = 0;
        }
        
        // Needs at least four player objects, each with a UIAvatarShow component.
        avtShow = new UIAvatarShow[4];
        for(int i = 0; i < 4; ++i)
        {
            avtShow[i] = player[i].GetComponent<UIAvatarShow>();
        }

        SetPlayScene();
        StartCoroutine(SetPlayMusic());

        // Fills the row length table before any row is built.
        InitNotes();

        Singleton<ClientSocket>.instance.SendMessage(1200, 13, new object[] { });

        // The camera animation stays stopped with the waiting panel shown until the loading
        // coroutine finishes and plays it.
        camera.GetComponent<Animation>().Stop();
        PanelWaiting.SetActive(true);
    }

    private void Update()
    {
        // Runs once, 5 seconds after Start, since m_bCheckTime is never cleared.
        if(Time.time - m_fOriginTime > 5f && !m_bCheckTime)
        {
            m_bCheckTime = true;
            Singleton<ClientSocket>.instance.SendMessage(150, 4, new object[] { });
        }

        // Armed by the loading reply, which also restarts m_fOriginTime, so the first ball appears
        // and the 10-unit countdown starts 5 seconds after that reply.
        if(Time.time - m_fOriginTime > 5f && !m_bReadyFinish)
        {
            m_bReadyFinish = true;
            BuildNotes(1);
            m_gReceiver.SendMessage(callWhenFinished, 10.0f, SendMessageOptions.DontRequireReceiver);
            CountDown.enabled = true;
            // The tutorial guide panel opens only while the tutorial state is still 0;
            // MSG_XG_NEW_PLAYER_UPDATE_ACK sets states to 1.
            if (ModelLocator.getInstance.GetByState((byte)EXPERIENCE_STATE.EXPERIENCE_STATE_PLAY_TUTORIAL) == 0)
            {
                PanelGuide.SetActive(true); 
            }
        }

		// Once every ball of the row is pressed, "End" is sent to the active receiver so the row
		// finishes before the countdown runs out.
		if(Time.time - m_fOriginTime > 5f && m_bReadyFinish && m_bShowMusicTime && m_bySequenceLen != 0 && m_nCurBall == m_bySequenceLen 
                && m_gReceiver.activeSelf)
        {
			m_gReceiver.SendMessage("End");
        }
		
		// Runs every frame so countdown restarts and pauses take effect on the next frame.
		ResetBar();

		// In the last 5 seconds of the song all input objects are hidden and the end request is
		// sent once; m_bSendEndMsg is never reset.
		if(Time.time - m_fOriginTime > Singleton<MusicInfoManager>.instance.GetSongEndTimeByIndex(ModelLocator.getInstance.SongIndex) - 5f)
        {
			if(m_gReceiver!=null)
			{
				m_gReceiver.SetActive(false);
			}

			if(CountDown.gameObject != null)
			{
				CountDown.gameObject.SetActive(false);
			}

			for(int i = 0; i < 3; ++i)
            {
				if(m_gBtnBall[i]!=null)
				{
					m_gBtnBall[i].SetActive(false);
				}
			}

			if(m_gGrid1!=null)
			{
				m_gGrid1.SetActive(false);
			}

			if(m_gGrid2!=null)
			{
				m_gGrid2.SetActive(false);
			}

			if(!m_bSendEndMsg)
			{
                m_bSendEndMsg = true;
				Singleton<ClientSocket>.instance.SendMessage(1200, 10, new object[] { });
                RelaxBack.SetActive(false);
			}
		}

        // Armed by ParaseEndUI, which restarts m_fOriginTime in the same frame; since Time.time
        // does not change within a frame, the difference is 0 there and this fires on the next
        // frame.
        if(Time.time - m_fOriginTime > 0.0f && !m_bGameFinish)
        {
            m_bGameFinish = true;
            Singleton<ClientSocket>.instance.SendMessage(150, 4, new object[] { });
        }

        // 20 seconds after the end screen opens, the same request GoToStateRoom sends goes out
        // once.
        if(Time.time - m_fOriginTime > 20f && !m_bOutOfGame)
        {
            m_bOutOfGame = true;
            Singleton<ClientSocket>.instance.SendMessage(1000, 10, new object[] { });
        }

        // The Android back key opens the exit panel and counts one more open popup.
        if (Application.platform == RuntimePlatform.Android && Input.GetKeyDown(KeyCode.Escape))
        {
            PanelExitGame.SetActive(true);
            PopupMask.popupCount++;
        }

        // At most three dancers have effect objects, so the loop stops at index 2. Every transform
        // of the dancer is scanned each frame to find bones by name; the foot effect keeps the
        // bone's x and z but is pinned just below the floor at y -0.05.
        for(int i = 0; i < m_nCurPlayer; ++i)
        {
            if (i > 2)
            {
                break;
            }
            
            foreach(Transform ts in player[i].GetComponentsInChildren<Transform>())
            {
                if (ts.name == "Bip01 Footsteps")
                {
                    if(FootEffect[i]!=null)
                    {
                        FootEffect[i].transform.position = new Vector3(ts.position.x, -0.05f, ts.position.z);
                    }
                }
                else if(ts.name == "Bip01 L Hand")
                {
                    HandEffectL[i].transform.position = ts.position;
                }
                else if(ts.name == "Bip01 R Hand")
                {
                    HandEffectR[i].transform.position = ts.position;
                }
            }
        }
    }

    #region    message handle
    private void MSG_GX_FINISHLOADING_ACK(Message msg)
    {
        msg.Clear();
        int nstarttime = 0;
        byte byActNum = 0;
        int nNotesNum = 0;

        // Restarting the clock and clearing m_bReadyFinish arms the Update branch that builds the
        // first ball 5 seconds later.
        m_fOriginTime = Time.time;
        m_bReadyFinish = false;

        // Fields must be popped in this order; the rest of the message is read by LoadPlayerMotion
        // after the clips load.
        msg.Pop(ref nstarttime).Pop(ref byActNum).Pop(ref nNotesNum);
        var str = msg;
        StartCoroutine(LoadPlayerMotion(nstarttime, byActNum, nNotesNum, str));
    }

    private IEnumerator LoadPlayerMotion(int starttime, int byActNum, int nNotesNum, Message msg)
    {
        using(WWW www = new WWW("file:///" + Application.persistentDataPath + "/Motion/motion_android.unity3d"))
        {
            yield return www;
            if(www.error == null)
            {
                // Clip names are built from the action number plus one, e.g. byActNum 2 loads
                // "woman_wubu3" and "man_wubu3".
                this.motion_female = www.assetBundle.Load("woman_wubu" + (byActNum+1), typeof(AnimationClip)) as AnimationClip;
                this.motion_male = www.assetBundle.Load("man_wubu" + (byActNum+1), typeof(AnimationClip)) as AnimationClip;
                // The male clip's length is also used for female dancers when offsets and end
                // frames are computed.
                m_fAnimationTime = motion_male.length;
            }

            // Unload(false) frees the bundle but keeps the clips already loaded from it.
            www.assetBundle.Unload(false);
        }
        
        bool PantsEmpty = false;
        byte byNotes = 0;
        int nNotes2Num = 0;
        int nCnt = 0;
        byte bySlot = 0;
        string strNick = string.Empty;
        byte bySex = 0;
        int ndefaultHair = 0;
        int ndefaultFace = 0;
        int ndefautlcoat = 0;
        int ndefaultPants = 0;
        int ndefaultshoes = 0;
        int nDressCnt = 0;
        int nItemCode = 0;
        byte byShowTimeActNum = 0;
        byte byShowBring = 0x0;
        string strNickFake = string.Empty;
        byte bysexFake = 0;
        int ndefaultHairFake = 0;
        int ndefaultFaceFake = 0;
        int ndefautlcoatFake = 0;
        int ndefaultPantsFake = 0;
        int ndefaultshoesFake = 0;
        int nDressCntFake = 0;
        int nItemCodeFake = 0;

        byte byPNum = 0;        

        // Every note is popped so the read position stays aligned with later fields, even when
        // more than 375 arrive.
        for (int i = 0; i < nNotesNum; i++)//pop notes
        {
            msg.Pop(ref byNotes);
            if (i < m_byNotes.Length)
            {
                m_byNotes[i] = byNotes;
            }
            // After both loops IsDoubleLine is true only if nNotes2Num is above zero; with no
            // second-line notes it stays false from the first loop or its earlier value.
            IsDoubleLine = false;
        }

        msg.Pop(ref nNotes2Num);
        for (int i = 0; i < nNotes2Num; i++)
        {
            msg.Pop(ref byNotes);
            if (i < m_byNotes2.Length)
            {
                m_byNotes2[i] = byNotes;
            }
            IsDoubleLine = true;
        }

        // The effect count is a byte, so at most 255 effect notes.
        msg.Pop(ref byPNum);
        eftNote = new ushort[byPNum];
        for (byte i = 0; i < byPNum; ++i)
        {
            msg.Pop(ref eftNote[i]);
        }

        // OnButtonClick and ConfirmClick walk eftNote in order with curEftNum, so it must be
        // ascending.
        BubbleSort(eftNote);

        NoteLevel.SendMessage("EffectStartSecond", "note_ready");

        AudioSource source = Camera.main.GetComponent<AudioSource>();
        source.clip = Resources.Load("SoundEffect/ready",typeof(AudioClip)) as AudioClip;
        source.Play();

        // The first row has one ball taken from note 0 of each line; m_nCurNotesNum becomes 1 so
        // ConfirmClick continues with note 1.
        m_bySequenceLen = 1;
        m_nSequence1[0] = m_byNotes[0];
        m_nSequence2[0] = m_byNotes2[0];
        m_nCurNotesNum++;

        // Starts the timing window ResetBar and CameraSwap measure from.
        m_fPreTime = Time.time;

        msg.Pop(ref nCnt);
        // Effect arrays are sized to the dancer count, but only the first three entries are
        // filled.
        FootEffect = new GameObject[nCnt];

        HandEffectL = new GameObject[nCnt];
        HandEffectR = new GameObject[nCnt];

        for (int j = 0; j < nCnt; j++)//脚部特效
        {
            if (j > 2)
            {
                break;
            }

            // Each of the three dancer positions gets its own foot effect prefab.
            if(j==0)
            {
                FootEffect[j] = (GameObject)Instantiate(Resources.Load("EffectPrefab/LoveHaloRed"));
            }
            else if(j==1)
            {
                FootEffect[j] = (GameObject)Instantiate(Resources.Load("EffectPrefab/jiaoxia_yinfu_p1"));
            }
            else if(j==2)
            {
                FootEffect[j] = (GameObject)Instantiate(Resources.Load("EffectPrefab/jiaoxia_xuehua_c1"));
            }

            FootEffect[j].transform.localScale = Vector3.one * 0.5f;

            HandEffectL[j] = (GameObject)Instantiate(Resources.Load("EffectPrefab/tuoweiyangpin"));
            HandEffectL[j].transform.localScale = Vector3.one * 0.01f;
            
            HandEffectR[j] = (GameObject)Instantiate(Resources.Load("EffectPrefab/tuoweiyangpin"));
            HandEffectR[j].transform.localScale = Vector3.one * 0.01f;
        }
        
        // Each dancer record is popped in this fixed order: slot, nickname, sex, five default
        // parts and the dress item count.
        for (int j = 0; j < nCnt; j++)
		{
            user = new StateRoom.User();
            user.defaultavatar = new int[20];
            PantsEmpty = false;
            msg.Pop(ref bySlot).Pop(ref strNick).Pop(ref bySex).Pop(ref ndefaultHair).Pop(ref ndefaultFace).Pop(ref ndefautlcoat)
                .Pop(ref ndefaultPants).Pop(ref ndefaultshoes).Pop(ref nDressCnt);

            if(strNick == UserMgr.getInstance.UserName)
            {
                MySlot = bySlot;
            }

            // A local slot above 2 hides panels 0 and 3.
            if(MySlot > 2)
            {
                PanelEvent[0].SetActive(false);
                PanelEvent[3].SetActive(false);
            }

            RelaxBack.SetActive(true);

            // Dancers beyond the third are not shown, but their items and show-time byte are still
            // popped so the following fields stay aligned.
            if (j > 2)
            {
                for(int cnt = 0; cnt < nDressCnt; ++cnt)
                {
                    msg.Pop(ref nItemCode);
                }
                msg.Pop(ref byShowTimeActNum);
                continue;
            }

            user.strNick = strNick;
            user.bySex = bySex;
            user.defaultavatar[(int)PLAYER_PART.PART_FACE] = ndefaultFace;
            user.defaultavatar[(int)PLAYER_PART.PART_HAIR] = ndefaultHair;
            user.defaultavatar[(int)PLAYER_PART.PART_COAT] = ndefautlcoat;
            user.defaultavatar[(int)PLAYER_PART.PART_PANTS] = ndefaultPants;
            user.defaultavatar[(int)PLAYER_PART.PART_SHOES] = ndefaultshoes;
            // Kept per position so SetGamePlayer can fall back to the default pants.
            m_ndefaultPants[j] = ndefaultPants;

            for(int cnt = 0; cnt < nDressCnt; ++cnt)
            {
                msg.Pop(ref nItemCode);
                // The item's part slot is its smallType modulo the base value, and that slot in
                // defaultavatar is overwritten with the item.
                int type = Singleton<ItemInformationManager>.instance[nItemCode].smallType % (int)SMALL_ITEM_BASE_VALUE.SMALL_ITEM_BASE_VALUE;

                // Once a whole-body coat has been dressed, any later pants item is skipped.
                if(PantsEmpty && type == (int)PLAYER_PART.PART_PANTS)
                {
                    continue;
                }

                user.defaultavatar[type] = nItemCode;

                // A whole-body coat clears the pants part; a pants item dressed while the current
                // coat is whole-body replaces the coat with a fixed code.
                if(type == (int)PLAYER_PART.PART_COAT && UserMgr.getInstance.IsWholeCoat(nItemCode))
                {
                    user.defaultavatar[(int)PLAYER_PART.PART_PANTS] = 0;
                    PantsEmpty = true;
                }
                else if(type == (int)PLAYER_PART.PART_PANTS && UserMgr.getInstance.IsWholeCoat(user.defaultavatar[(int)PLAYER_PART.PART_COAT]))
                {
                    user.defaultavatar[(int)PLAYER_PART.PART_COAT] = 100081;
                }
                else if(type == (int)PLAYER_PART.PART_COAT && UserMgr.getInstance.IsWholeCoat(user.defaultavatar[(int)PLAYER_PART.PART_COAT]))
                {
                    user.defaultavatar[(int)PLAYER_PART.PART_PANTS] = 100082;
                }
            }

            msg.Pop(ref byShowTimeActNum);
            // showTimeAnim has three entries, matching the three shown positions.
            showTimeAnim[j] = byShowTimeActNum;

            // A repeated position is not re-added, so the first record for it wins.
            if(!_DiUser.ContainsKey(j))
            {
                _DiUser.Add(j, user);
            }
		}

        // When this flag is 1, a companion avatar follows; it is built with the same dressing
        // rules and placed at position 1.
        msg.Pop(ref byShowBring);
        if(byShowBring == 0x1)
        {
            m_bShowBring = true;

            msg.Pop(ref strNickFake).Pop(ref bysexFake).Pop(ref ndefaultHairFake).Pop(ref ndefaultFaceFake).Pop(ref ndefautlcoatFake)
                .Pop(ref ndefaultPantsFake).Pop(ref ndefaultshoesFake).Pop(ref nDressCntFake);

            userFake = new StateRoom.User();
            userFake.defaultavatar = new int[20];
            PantsEmpty = false;
            userFake.strNick = strNickFake;
            userFake.bySex = bysexFake;
            userFake.defaultavatar[(int)PLAYER_PART.PART_FACE] = ndefaultFaceFake;
            userFake.defaultavatar[(int)PLAYER_PART.PART_HAIR] = ndefaultHairFake;
            userFake.defaultavatar[(int)PLAYER_PART.PART_COAT] = ndefautlcoatFake;
            userFake.defaultavatar[(int)PLAYER_PART.PART_PANTS] = ndefaultPantsFake;
            userFake.defaultavatar[(int)PLAYER_PART.PART_SHOES] = ndefaultshoesFake;
            m_ndefaultPantsFake = ndefaultPantsFake;

            for (int cnt = 0; cnt < nDressCntFake; ++cnt)
            {
                msg.Pop(ref nItemCodeFake);
                int type = Singleton<ItemInformationManager>.instance[nItemCodeFake].smallType % (int)SMALL_ITEM_BASE_VALUE.SMALL_ITEM_BASE_VALUE;

                if (PantsEmpty && type == (int)PLAYER_PART.PART_PANTS)
                {
                    continue;
                }

                userFake.defaultavatar[type] = nItemCodeFake;

                if (type == (int)PLAYER_PART.PART_COAT && UserMgr.getInstance.IsWholeCoat(nItemCodeFake))
                {
                    userFake.defaultavatar[(int)PLAYER_PART.PART_PANTS] = 0;
                    PantsEmpty = true;
                }
                else if (type == (int)PLAYER_PART.PART_PANTS && UserMgr.getInstance.IsWholeCoat(userFake.defaultavatar[(int)PLAYER_PART.PART_COAT]))
                {
                    userFake.defaultavatar[(int)PLAYER_PART.PART_COAT] = 100081;
                }
                else if (type == (int)PLAYER_PART.PART_COAT && UserMgr.getInstance.IsWholeCoat(userFake.defaultavatar[(int)PLAYER_PART.PART_COAT]))
                {
                    userFake.defaultavatar[(int)PLAYER_PART.PART_PANTS] = 100082;
                }
            }

            // The companion is created before SetGamePlayer runs for the real dancers.
            SetGamePlayerFake();
        }

        m_nCurPlayer = nCnt;

        for(int i = 0; i < m_nCurPlayer; ++i)
        {
            if (i > 2)
            {
                break;
            }

            itemRank[i].SetActive(true);
            // Rank labels start in loading order; each playing reply re-sorts them by score.
            playerRank[i].text = _DiUser[i].strNick;
        }

        SetGamePlayer();

        camera.GetComponent<Animation>().Play();

        PanelWaiting.SetActive(false);
        SongProgressBall.SetActive(true);

        TweenPosition tp = SongProgressBall.GetComponent<TweenPosition>();
        // The progress ball's tween lasts as long as the song, so it reaches its end when the song
        // ends.
        tp.duration = Singleton<MusicInfoManager>.instance.GetSongEndTimeByIndex(ModelLocator.getInstance.SongIndex);
    }

    private void MSG_GX_PLAYING_ACK(Message msg)
    {
        // The first playing reply starts the dance clock used to offset every dancer's clip.
        if(isFirstDance)
        {
            isFirstDance = false;
            m_fDanceTime = Time.time;
        }
        
        int nCurScore1 = 0, nCurScore2 = 0, nCurScore3 = 0;

        msg.Clear();
        string strNick = string.Empty;
        // This local byRes hides the field, so a grade from the server does not change the value
        // ConfirmClick sends.
        byte byRes = 0;//判定结果
        int nScore = 0;

        // byBeatPCash is overwritten by the server's value.
        msg.Pop(ref strNick).Pop(ref byRes).Pop(ref nScore).Pop(ref byBeatPCash);

        if(strNick == UserMgr.getInstance.UserName)
        {
            // Only the local player's score rolls on the score display.
            PlayScoreAnim(nScore);
        }

        // Dancers are matched by nickname, not by slot.
        for(int i = 0; i < 4; ++i)
        {
            if (_DiUser.ContainsKey(i) && _DiUser[i].strNick == strNick)
            {
                // Grade 4 plays the sex-specific miss clip on loop.
                if (byRes == 4)
                {
                    if (_DiUser[i].bySex == 1)
                    {
                        player[i].transform.GetChild(0).GetComponent<Animation>().CrossFade("man_miss");
                    }
                    else
                    {
                        player[i].transform.GetChild(0).GetComponent<Animation>().CrossFade("woman_miss");
                    }
                    
                    player[i].transform.GetChild(0).GetComponent<Animation>().wrapMode = WrapMode.Loop;
                }

                // Grades 0 to 3 replace the dance clip with one that starts where the dance clock
                // is. Example: a clip of 8.2 rounds up to 9, or 270 frames; 12.3 after the first
                // reply rounds up to 13, or 390 frames, and 390 % 270 = 120, so the new clip runs
                // from frame 120 to 270. The post-increment removes "dance_motion0" and adds
                // "dance_motion1".
                if (byRes < 4)
                {
                    if(_DiUser[i].bySex == 1)
                    {
                        player[i].transform.GetChild(0).GetComponent<Animation>().RemoveClip("dance_motion" + m_nDanceIndexMale[i]++);
                        player[i].transform.GetChild(0).GetComponent<Animation>().AddClip(motion_male,"dance_motion" + m_nDanceIndexMale[i], Mathf.CeilToInt(Time.time - m_fDanceTime) * 30 % (Mathf.CeilToInt(m_fAnimationTime) * 30),
                            Mathf.CeilToInt(m_fAnimationTime) * 30);
                        player[i].transform.GetChild(0).GetComponent<Animation>().CrossFade("dance_motion" + m_nDanceIndexMale[i]);
                        player[i].transform.GetChild(0).GetComponent<Animation>().wrapMode = WrapMode.Loop;
                    }
                    else
                    {
                        player[i].transform.GetChild(0).GetComponent<Animation>().RemoveClip("dance_motion" + m_nDanceIndexFemale[i]++);
                        player[i].transform.GetChild(0).GetComponent<Animation>().AddClip(motion_female,"dance_motion" + m_nDanceIndexFemale[i], Mathf.CeilToInt(Time.time - m_fDanceTime) * 30 % (Mathf.CeilToInt(m_fAnimationTime) * 30),
                            Mathf.CeilToInt(m_fAnimationTime) * 30);
                        player[i].transform.GetChild(0).GetComponent<Animation>().CrossFade("dance_motion" + m_nDanceIndexFemale[i]);
                        player[i].transform.GetChild(0).GetComponent<Animation>().wrapMode = WrapMode.Loop;
                    }
                }

                m_nCurScore[i] = nScore;
            }
        }

        // The companion at position 1 is retimed on every playing reply, whichever dancer it is
        // for.
        if(m_bShowBring)
        {
            if(userFake.bySex == 1)
            {
                player[1].transform.GetChild(0).GetComponent<Animation>().RemoveClip("dance_motion" + m_nDanceIndexMale[1]++);
                player[1].transform.GetChild(0).GetComponent<Animation>().AddClip(motion_male,"dance_motion" + m_nDanceIndexMale[1], Mathf.CeilToInt(Time.time - m_fDanceTime) * 30 % (Mathf.CeilToInt(m_fAnimationTime) * 30),
                    Mathf.CeilToInt(m_fAnimationTime) * 30);
                player[1].transform.GetChild(0).GetComponent<Animation>().CrossFade("dance_motion" + m_nDanceIndexMale[1]);
                player[1].transform.GetChild(0).GetComponent<Animation>().wrapMode = WrapMode.Loop;
            }
            else
            {
                player[1].transform.GetChild(0).GetComponent<Animation>().RemoveClip("dance_motion" + m_nDanceIndexFemale[1]++);
                player[1].transform.GetChild(0).GetComponent<Animation>().AddClip(motion_female,"dance_motion" + m_nDanceIndexFemale[1], Mathf.CeilToInt(Time.time - m_fDanceTime) * 30 % (Mathf.CeilToInt(m_fAnimationTime) * 30),
                    Mathf.CeilToInt(m_fAnimationTime) * 30);
                player[1].transform.GetChild(0).GetComponent<Animation>().CrossFade("dance_motion" + m_nDanceIndexFemale[1]);
                player[1].transform.GetChild(0).GetComponent<Animation>().wrapMode = WrapMode.Loop;
            }
        }

        // Sorts a copy of the four scores in descending order to get the top three values.
        int tempScore;
        int[] m_nTempScores = new int[4];
        for (int i = 0; i < 3; i++)
            m_nTempScores[i] = 0;
        for (int i = 0; i < 4; i++)
            m_nTempScores[i] = m_nCurScore[i];

        for (int i = 1; i < 4; i++)
        {
            for (int j = 0; j < 4 - i; j++)
            {
                if (m_nTempScores[j] < m_nTempScores[j + 1])
                {
                    tempScore = m_nTempScores[j];
                    m_nTempScores[j] = m_nTempScores[j + 1];
                    m_nTempScores[j + 1] = tempScore;
                }
            }
        }
        nCurScore1 = m_nTempScores[0];
        nCurScore2 = m_nTempScores[1];
        nCurScore3 = m_nTempScores[2];

        // Each dancer takes the first rank whose score equals theirs; bGet1 and bGet2 stop ranks 0
        // and 1 from being filled twice. Example with three dancers scoring 50, 80, 50: sorted 80,
        // 50, 50; dancer 0 gets rank 1, dancer 1 gets rank 0, dancer 2 gets rank 2.
        bool bGet1 = false;
        bool bGet2 = false;

        for (int i = 0; i < 4; i++)
        {
            if (_DiUser.ContainsKey(i))
            {
                if (nCurScore1 == m_nCurScore[i] && !bGet1)
                {
                    playerRank[0].text = _DiUser[i].strNick;
                    bGet1 = true;
                }
                else if (nCurScore2 == m_nCurScore[i] && m_nCurPlayer > 1 && !bGet2)
                {
                    playerRank[1].text = _DiUser[i].strNick;
                    bGet2 = true;
                }
                else if (nCurScore3 == m_nCurScore[i] && m_nCurPlayer > 2)
                {
                    playerRank[2].text = _DiUser[i].strNick;
                }
            }
        }

        // Frees clips that were removed from the dancers' animations.
        Resources.UnloadUnusedAssets();
    }

    private void MSG_GX_NOW_NOTES_ACK(Message msg)
    {
        StartCoroutine(MSG_GX_NOW_NOTES_ACK_YIELD(msg));
    }

    /// <summary>
    /// Input is hidden for 2 seconds and then the countdown restarts before the new row is read
    /// from the message.
    /// </summary>
    private IEnumerator MSG_GX_NOW_NOTES_ACK_YIELD(Message msg)
    {
        SetGameRelax();
        yield return new WaitForSeconds(2.0f);
        SetGameActive();

        msg.Clear();

        byte byNotesNum = 0;
        byte byNotes1 = 0;
        byte byDoubleNotes = 0;
        byte byNotes2 = 0;

        // All notes are popped, but only the first 10 are stored.
        msg.Pop(ref byNotesNum);
        for(int i = 0; i < byNotesNum; ++i)
        {
            msg.Pop(ref byNotes1);
            if (i < m_nSequence1.Length)
            {
                m_nSequence1[i] = byNotes1;
            }
        }

        msg.Pop(ref byDoubleNotes);
        // Second-line notes are present only when this byte is 1; otherwise m_nSequence2 keeps its
        // previous values.
        if(byDoubleNotes == 0x1)
        {
            for(int i = 0; i < byNotesNum; ++i)
            {
                msg.Pop(ref byNotes2);
                if (i < m_nSequence2.Length)
                {
                    m_nSequence2[i] = byNotes2;
                }
            }
        }

        // The row length is clamped to the 10-entry buffers, e.g. 12 notes give a row of 10.
        m_bySequenceLen = (byte)Mathf.Min(byNotesNum, m_nSequence1.Length);
        BuildNotes(m_bySequenceLen);
        ChangePicture("Empty");
    }

    private void MSG_GX_END_ACK(Message msg)
    {
        Singleton<ClientSocket>.instance.still = true;

        StartCoroutine(ParaseTime());

        msg.Clear();

        // Stops the early "End" branch in Update and the song timer in OnGUI.
        m_bShowMusicTime = false;
    }

    private void MSG_RM_OUTOF_BROADCAST_ACK(Message msg)
    {
        msg.Clear();
        byte bySlot = 0;
        byte byAIShuoldLeave = 0;

        msg.Pop(ref bySlot).Pop(ref byAIShuoldLeave);

        // Only slots 0 to 2 have dancers on stage.
        if(bySlot > 2)
        {
            return;
        }

        if(_DiUser.ContainsKey(bySlot))
        {
            _DiUser.Remove(bySlot);
            DestroyRoomPlayer(bySlot);
            // After removal Count is the number of dancers left, so the last rank row is hidden:
            // with 3 dancers, removing one hides itemRank[2].
            itemRank[_DiUser.Count].SetActive(false);

            // If the local player is the one leaving, the game returns to the lobby scene.
            if(bySlot == MySlot)
            {
                ModelLocator.getInstance.PreState = State.StateGame;
                ModelLocator.getInstance.CurState = State.StateLobby;
                ModelLocator.getInstance.LoadName = "StateLobby";
                StartCoroutine(Preload.PreloadScene());
            }
        }
    }
    #endregion

    /// <summary>
    /// Waits the largest whole number of seconds from 5 down to 1 that is still less than the time
    /// left in the song, so the end screen opens just before the song ends. Example: song end 120
    /// and 116.5 elapsed leaves 3.5, so it waits 3 and the screen opens at 119.5.
    /// </summary>
    private IEnumerator ParaseTime()
    {
		if(Time.time - m_fOriginTime < Singleton<MusicInfoManager>.instance.GetSongEndTimeByIndex(ModelLocator.getInstance.SongIndex) - 5f)
        {
            yield return new WaitForSeconds(5f);
            ParaseEndUI();
		}
		else if(Time.time - m_fOriginTime < Singleton<MusicInfoManager>.instance.GetSongEndTimeByIndex(ModelLocator.getInstance.SongIndex) - 4f)
        {
            yield return new WaitForSeconds(4f);
            ParaseEndUI();
		}
		else if(Time.time - m_fOriginTime < Singleton<MusicInfoManager>.instance.GetSongEndTimeByIndex(ModelLocator.getInstance.SongIndex) - 3f)
        {
            yield return new WaitForSeconds(3f);
            ParaseEndUI();
		}
		else if(Time.time - m_fOriginTime < Singleton<MusicInfoManager>.instance.GetSongEndTimeByIndex(ModelLocator.getInstance.SongIndex) - 2f)
        {
            yield return new WaitForSeconds(2f);
            ParaseEndUI();
		}
		else if(Time.time - m_fOriginTime < Singleton<MusicInfoManager>.instance.GetSongEndTimeByIndex(ModelLocator.getInstance.SongIndex) - 1f)
        {
            yield return new WaitForSeconds(1f);
            ParaseEndUI();
		}
        else
        {
            ParaseEndUI();
        }
	}

    private void ParaseEndUI()
    {
        // Restarts the clock and arms the two Update branches that send the finish request on the
        // next frame and the room request 20 seconds later.
        m_fOriginTime = Time.time;
        m_bOutOfGame = false;
        m_bGameFinish = false;
        PanelEvent[0].SetActive(false);
        PanelEvent[1].SetActive(true);
        PanelEvent[2].SetActive(false);
        PanelEvent[3].SetActive(false);
    }

    private IEnumerator ConfirmClick()
    {
        // Sends the grade, combo, the number of the row just finished and the effect hit count;
        // byNotesNum is incremented only at the end of this coroutine.
        Singleton<ClientSocket>.instance.SendMessage(1200, 8, new object[] { byRes, wMaxCombo,
            byNotesNum, byBeatPCash });

        // StartCoroutine runs everything before this yield at once, so the report and the relax
        // state come before GetEndTime sets m_bReadyPlay.
        SetGameRelax();
        yield return new WaitForSeconds(2.0f);
        SetGameActive();

		// Resyncs curLightNote with the chart position. If it has moved past the next effect note,
		// that one is skipped, and at most one is skipped per row.
		curLightNote = m_nCurNotesNum + 1;
        if(curEftNum < eftNote.Length && curLightNote > eftNote[curEftNum])
        {
            curEftNum++;
        }

        // Copies the next row from the chart. Row lengths never exceed 10, matching the sequence
        // buffers, and the read position moves forward by the row length.
        for(int i = 0; i < m_nDanceMadi[byNotesNum]; ++i)
        {
            m_nSequence1[i] = m_byNotes[m_nCurNotesNum];
            m_nSequence2[i] = m_byNotes2[m_nCurNotesNum];
            m_nCurNotesNum++;
        }

        m_bySequenceLen = (byte)m_nDanceMadi[byNotesNum];
        BuildNotes(m_nDanceMadi[byNotesNum]);
        ChangePicture("Empty");

        byNotesNum++;
    }

    private void InitNotes()
    {
        // Row lengths from index 1: 2, 3, ... 10, then a repeating 6, 7, 8, 9, 10. Example: index
        // 9 is 10, index 10 is 6 and index 15 is 6 again. Index 0 stays 0.
        for(int i = 1, j = 2; i < 30; ++i)
        {
            m_nDanceMadi[i] = j;
            if(j >= 2 && j < 10)
            {
                j++;
            }
            else if(j >= 10)
            {
                j = 6;
            }
        }
    }

    /// <summary>
    /// Needs the previous row's balls already destroyed (GetEndTime does it through ResetNote),
    /// since NoteLight finds balls by name.
    /// </summary>
    private void BuildNotes(int Number)
    {
        m_bReadyPlay = false;
        for (int i = 0; i < Number; ++i)
        {
            GameObject ball = (GameObject)Instantiate(Resources.Load("SlicedSprite (Dark_Ball)"));
            ball.name = "Ball" + i;
            ball.transform.parent = m_gGrid1.transform;
            ball.transform.localPosition = Vector3.zero;
            ball.transform.localRotation = Quaternion.identity;
            ball.transform.localScale = new Vector3(46,46,1);
        }
        // Reposition lays the new balls out, then the grid is moved so the centre of its bounds
        // lands back on the saved position, keeping a row of any length centred.
        m_gGrid1.GetComponent<UIGrid>().Reposition();

        Bounds bounds = NGUIMath.CalculateAbsoluteWidgetBounds(m_gGrid1.transform, false, false);
        m_gGrid1.transform.position = m_gGrid1.transform.position - (bounds.center - Grid_Position1);

        // NoteLight uses m_bySequenceLen, not Number, so that must be set before BuildNotes is
        // called.
        NoteLight(1);

        if(IsDoubleLine)
        {
            for (int i = 0; i < Number; ++i)
            {
                GameObject ball = (GameObject)Instantiate(Resources.Load("SlicedSprite (Dark_Ball)"));
                ball.name = "Ball_" + i;
                ball.transform.parent = m_gGrid2.transform;
                ball.transform.localPosition = Vector3.zero;
                ball.transform.localRotation = Quaternion.identity;
                ball.transform.localScale = new Vector3(46,46,1);
            }

            m_gGrid2.GetComponent<UIGrid>().Reposition();

            bounds = NGUIMath.CalculateAbsoluteWidgetBounds(m_gGrid2.transform, false, false);
            m_gGrid2.transform.position = m_gGrid2.transform.position - (bounds.center - Grid_Position2);

            NoteLight(2);
        }
    }

    private void NoteLight(int num)
    {
        if (num == 1)
        {
            // Each child sprite named "Ball" plus an index below the row length is stored at that
            // index and colored from the first-line note value.
            UISprite[] uisp = m_gGrid1.GetComponentsInChildren<UISprite>();
            foreach (UISprite uis in uisp)
            {
                for (int i = 0; i < m_bySequenceLen; ++i)
                {
                    if (uis.name == ("Ball" + i))
                    {
                        m_uBall1[i] = uis;
                        uis.spriteName = m_sBtnName[m_nSequence1[i]];
                    }
                }
            }
        }

        if (IsDoubleLine && num == 2)
        {
            UISprite[] uisp = m_gGrid2.GetComponentsInChildren<UISprite>();
            foreach (UISprite uis in uisp)
            {
                for (int i = 0; i < m_bySequenceLen; ++i)
                {
                    if (uis.name == ("Ball_" + i))
                    {
                        // Second-line balls get depth 1 to draw above depth-0 widgets.
                        uis.depth = 1;
                        m_uBall2[i] = uis;
                        uis.spriteName = m_sBtnName[m_nSequence2[i]];
                    }
                }
            }
        }
    }

    private void OnButtonClick(GameObject gameObject)
    {
        // Presses are ignored when the row is finished or the current ball does not exist.
        if(gameObject == null || m_nCurBall >= m_uBall1.Length || m_uBall1[m_nCurBall] == null)
        {
            return;
        }

        if(!IsDoubleLine)
        {
            // On a single-line row a wrong press stamps the time; a correct press within 0.2 of it
            // is ignored, so mashing buttons does not work.
            if(gameObject.name!=m_uBall1[m_nCurBall].spriteName)
            {
                m_fClickTimeSingle = Time.time;
            }

            if (gameObject.name == m_uBall1[m_nCurBall].spriteName)
			{
                if(Time.time - m_fClickTimeSingle < 0.2f)
                {
                    return;
                }

				// When this press is the next effect note, the firework plays and the effect hit
				// count rises.
				if(curEftNum < eftNote.Length && curLightNote == eftNote[curEftNum])
				{
					PlayNoteEft(m_uBall1[m_nCurBall].spriteName,m_uBall1[m_nCurBall].transform);
					curEftNum++;
                    byBeatPCash++;
				}

                // A pressed ball turns dark and the row moves on to the next ball.
                m_uBall1[m_nCurBall].spriteName = "DarkBall";
				m_nCurBall++;
				m_bClickRight = false;
				curLightNote++;
                return;
            }
        }

        if (IsDoubleLine)
        {
            // On a two-line row whose second ball is "Empty", one correct press on the first row
            // is enough.
            if (gameObject.name == m_uBall1[m_nCurBall].spriteName && "Empty" == m_uBall2[m_nCurBall].spriteName)
            {
                if(curEftNum < eftNote.Length && curLightNote == eftNote[curEftNum])
                {
					PlayNoteEft(m_uBall1[m_nCurBall].spriteName,m_uBall1[m_nCurBall].transform);
					curEftNum++;
                    byBeatPCash++;
				}

                m_uBall1[m_nCurBall].spriteName = "DarkBall";
                m_nCurBall++;
                m_bClickRight = false;
				curLightNote++;
                return;
            }

            // A pending first press older than 0.5 is dropped when both balls still need pressing.
            if(m_uBall1[m_nCurBall].spriteName != "Empty" && m_uBall2[m_nCurBall].spriteName != "Empty" && m_nClickTimes == 1 && Time.time - m_fClickTime1 > 0.5f)
            {
                m_nClickTimes = 0;
            }

            // The first press records which row it matched. A press matching neither still sets
            // m_nClickTimes to 1 with m_bClickRight left false, so the next press only resets the
            // pair.
            if(m_nClickTimes == 0)
            {
                m_fClickTime1 = Time.time;
                m_nClickTimes = 1;
                if(gameObject.name == m_uBall1[m_nCurBall].spriteName)
                {
                    m_bClickRight = true;
                    BallBtnName1 = gameObject.name;
                    isFirstLine = true;
                }
                else if(gameObject.name == m_uBall2[m_nCurBall].spriteName)
                {
                    m_bClickRight = true;
                    BallBtnName1 = gameObject.name;
                    isFirstLine = false;
                }
            }
            else if(m_nClickTimes == 1)
            {
                m_fClickTime2 = Time.time;
                m_nClickTimes = 0;

                // The second press must match the other row's ball within 0.25 of the first and
                // have a different name; then both balls turn dark and the row advances.
                if(gameObject.name == m_uBall2[m_nCurBall].spriteName && isFirstLine && m_bClickRight && m_fClickTime2 - m_fClickTime1 <= 0.25f)
                {
                    BallBtnName2 = gameObject.name;
                    if(BallBtnName1 == BallBtnName2)
                    {
                        m_nClickTimes = 0;
                        return;
                    }

					if(curEftNum < eftNote.Length && curLightNote == eftNote[curEftNum])
					{
						PlayNoteEft(m_uBall1[m_nCurBall].spriteName,m_uBall1[m_nCurBall].transform);
						curEftNum++;
                        byBeatPCash++;
					}

                    m_uBall1[m_nCurBall].spriteName = "DarkBall";
                    m_uBall2[m_nCurBall].spriteName = "DarkBall";
                    m_nCurBall++;
                    m_bClickRight = false;

                    BallBtnName1 = string.Empty;
                    BallBtnName2 = string.Empty;
					curLightNote++;
                }
                else if (gameObject.name == m_uBall1[m_nCurBall].spriteName && !isFirstLine && m_bClickRight && m_fClickTime2 - m_fClickTime1 <= 0.25f)
                {
                    BallBtnName2 = gameObject.name;
                    if(BallBtnName1 == BallBtnName2)
                    {
                        m_nClickTimes = 0;
                        return;
                    }

					if(curEftNum < eftNote.Length && curLightNote == eftNote[curEftNum])
					{
						PlayNoteEft(m_uBall1[m_nCurBall].spriteName,m_uBall1[m_nCurBall].transform);
						curEftNum++;
                        byBeatPCash++;
					}

                    m_uBall1[m_nCurBall].spriteName = "DarkBall";
                    m_uBall2[m_nCurBall].spriteName = "DarkBall";
                    m_nCurBall++;
                    m_bClickRight = false;

                    BallBtnName1 = string.Empty;
                    BallBtnName2 = string.Empty;
					curLightNote++;
               }
            }
        }
    }

    private void ChangePicture(string name)
    {
        NoteLevel.spriteName = name;
        NoteLevel.MakePixelPerfect();
    }

    private void DestoryNote()
    {
        // Every UISprite under the grid is destroyed immediately so the next BuildNotes starts
        // with an empty grid.
        UISprite[] uisp = m_gGrid1.GetComponentsInChildren<UISprite>();
        foreach (UISprite uis in uisp)
        {
            DestroyImmediate(uis.gameObject);
        }

        if (IsDoubleLine)
        {
            UISprite[] uisp2 = m_gGrid2.GetComponentsInChildren<UISprite>();
            foreach (UISprite uis in uisp2)
            {
                DestroyImmediate(uis.gameObject);
            }
        }
    }

    private void ResetNote()
    {
        // Clears the row position and any pending chord press before the old balls are removed.
        m_nCurBall = 0;
        m_nClickTimes = 0;

        m_bClickRight = false;

        DestoryNote();
    }
    
    private void RebuildNote()
    {
        m_bReadyPlay = false;

        // The row counts as fully pressed only if every ball was hit before grading.
        if(m_nCurBall == m_bySequenceLen)
        {
            m_bCurClickRight = true;            
        }
        else
        {
            m_bCurClickRight = false;
        }
    }

    private void ParseMadi(float time)
    {
        // Grades by time: up to 4 perfect (0), up to 6 cool (1), up to 8 great (2), up to 10 bad
        // (3), above 10 miss (4). Example: 5.3 gives "cool" and byRes 1. A NaN matches no branch
        // and leaves byRes unchanged.
        if(time <= 4f)
        {
            //perfect
            ChangePicture("perfect");
            byRes = 0;
        }
        else if(time <= 6f)
        {
            //cool
            ChangePicture("cool");
            byRes = 1;
        }
        else if(time <= 8f)
        {
            //great
            ChangePicture("great");
            byRes = 2;
        }
        else if(time <= 10f)
        {
            //bad
            ChangePicture("bad");
            byRes = 3;
        }
        else if(time > 10f)
        {
            //miss
            ChangePicture("miss");
            byRes = 4;
        }
    }

    private void PlayScoreAnim(int score)
    {
        // Rolls the display from the last shown score to the new one and remembers the new one as
        // the next starting value.
        TweenRoll _roll = ScoreAnim.GetComponent<TweenRoll>();
        _roll.from = m_nScore;
        _roll.to = score;
        m_nScore = score;
        _roll.Reset();
        _roll.Play(true);
    }

    private void GetEndTime(float time)
    {
        // RebuildNote must run before ResetNote, which sets m_nCurBall back to 0 and would make
        // every row look incomplete.
        RebuildNote();
        CountDown.enabled = false;
        CountDown.GetComponent<UISprite>().spriteName = UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_69];

        // A row not fully pressed is a miss whatever the time.
        if(time > 10f || !m_bCurClickRight)
        {
            ChangePicture("miss");
            byRes = 4;
        }
        else
        {
            ParseMadi(time);
        }

        ResetNote();
        StartCoroutine(ConfirmClick());
        m_bReadyPlay = true;

        // A short explosion effect is shown at the receiver and destroyed after 0.5.
        GameObject bomb = (GameObject)Instantiate(Resources.Load("baozha "));
        bomb.transform.parent = m_gReceiver.transform.parent;
        bomb.transform.position = m_gReceiver.transform.position;
        Destroy(bomb, 0.5f);

        if (IsDoubleLine)
        {
            // Runs after ResetNote, so it checks ball 0 of the finished row.
            ClearWrongInfo();
        }
    }

    private void ResetBar()
    {
        if (m_bReadyPlay)
        {
            // A long row (over 5 balls) that was missed pauses input for 10 from m_fPreTime;
            // otherwise the countdown restarts at once.
            if (m_bySequenceLen > 5 && Time.time < m_fPreTime + 10 && !m_bCurClickRight)
            {
                m_gReceiver.SetActive(false);
                CountDown.gameObject.SetActive(false);
                CountDown.GetComponent<UISprite>().spriteName = UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_70];
                for(int i = 0; i < 3; ++i)
                {
                    m_gBtnBall[i].SetActive(false);
                }

                m_bReadyPlay = false;
            }
            else
            {
                m_gReceiver.SendMessage(callWhenFinished, 10.0f, SendMessageOptions.DontRequireReceiver);
                CountDown.enabled = true;
                CountDown.Reset();
                m_fPreTime = Time.time;
            }
        }

        // Once 10 have passed since m_fPreTime on a missed long row, input reappears and the
        // countdown restarts. m_bCurClickRight changes only on the next grade, so this stays armed
        // and repeats every 10.
        if (m_bySequenceLen > 5 && Time.time > m_fPreTime + 10 && !m_bCurClickRight)
        {
            m_gReceiver.SetActive(true);
            UIButton BallTwo = m_gReceiver.transform.GetChild(0).GetComponent<UIButton>();
            BallTwo.isEnabled = true;
            CountDown.gameObject.SetActive(true);
            for(int i = 0; i < 3; ++i)
            {
                m_gBtnBall[i].SetActive(true);
            }
            
            m_gReceiver.SendMessage(callWhenFinished, 10.0f, SendMessageOptions.DontRequireReceiver);
            CountDown.enabled = true;
            CountDown.Reset();
            m_fPreTime = Time.time;
            m_bReadyPlay = false;
        }
    }

    private void CameraSwap(int currentCam)
    {
        // Shares m_fPreTime with the countdown, so a swap is refused within 1 of a countdown
        // restart and a swap itself moves the countdown reference.
        if (Time.time - m_fPreTime < 1.0f)
            return;
        // Clip names are "Camera_00" plus the number, e.g. 3 plays "Camera_003".
        string cameraType = "Camera_00" + currentCam;
        Animation anim = CurCamrea.GetComponent<Animation>();
        anim.Play(cameraType);

        GameObject effect = Instantiate(Resources.Load("Cube")) as GameObject;
        Destroy(effect, 1.0f);

        m_fPreTime = Time.time;
    }

    private void SetGamePlayerFake()
    {
        PlayerField PlayerFiled = new PlayerField();
        PlayerFiled.PlayerName = userFake.strNick;
        // Copies all 20 dressed parts before the pants and coat fallbacks are applied to the copy.
        for (int i = 0; i < 20; ++i)
        {
            PlayerFiled.parts[i] = userFake.defaultavatar[i];
        }

        // With no whole-body coat and an empty pants part, the pants part ends as 100082 after
        // both checks; a whole-body coat with pants still set has its coat replaced by 100081.
        if (!UserMgr.getInstance.IsWholeCoat(userFake.defaultavatar[(int)PLAYER_PART.PART_COAT]) &&
            userFake.defaultavatar[(int)PLAYER_PART.PART_PANTS] == 0)
        {
            PlayerFiled.parts[(int)PLAYER_PART.PART_PANTS] = m_ndefaultPantsFake;
        }

        if(userFake.defaultavatar[(int)PLAYER_PART.PART_PANTS] == 0 && !UserMgr.getInstance.IsWholeCoat(userFake.defaultavatar[(int)PLAYER_PART.PART_COAT]))
        {
            PlayerFiled.parts[(int)PLAYER_PART.PART_PANTS] = 100082;
        }

        if(UserMgr.getInstance.IsWholeCoat(userFake.defaultavatar[(int)PLAYER_PART.PART_COAT]) && userFake.defaultavatar[(int)PLAYER_PART.PART_PANTS] != 0)
        {
            PlayerFiled.parts[(int)PLAYER_PART.PART_COAT] = 100081;
        }

        playerControl[1].SendMessage("SetSex", userFake.bySex);
        playerControl[1].SendMessage("SetVIPNewLevel");
        playerControl[1].SendMessage("Create", PlayerFiled);

        avtShow[1].avatar = GameObject.Find(userFake.strNick);
        avtShow[1].ClickTarget = playerControl[1];

        // Random.Range with int bounds gives 0 to 5, picking one of six idle motions.
        int randomValue = Random.Range(0, 6);

        if (userFake.bySex == 0)
        {
            string strname = ModelLocator.getInstance.GetFemaleMotion(randomValue);

            playerControl[1].SendMessage("AnimationCrossFade", strname);
        }
        else
        {
            string strname = ModelLocator.getInstance.GetMaleMotion(randomValue);

            playerControl[1].SendMessage("AnimationCrossFade", strname);
        }

        // Registers the dance clip under the current name so the first playing reply can remove it
        // by that name.
        if (userFake.bySex == 1)
        {
            player[1].transform.GetChild(0).GetComponent<Animation>().AddClip(motion_male, "dance_motion" + m_nDanceIndexMale[1], 0, (int)m_fAnimationTime);
        }
        else
        {
            player[1].transform.GetChild(0).GetComponent<Animation>().AddClip(motion_female, "dance_motion" + m_nDanceIndexFemale[1], 0, (int)m_fAnimationTime);
        }

    }

    private void SetGamePlayer()
    {
        for(int i = 0; i < 4; ++i)
        {
            // Builds an avatar for each dancer key 0 to 3 with the same dressing fallbacks as the
            // companion, using the per-position default pants.
            if(_DiUser.ContainsKey(i))
            {
                PlayerField PlayerFiled = new PlayerField();
                PlayerFiled.PlayerName = _DiUser[i].strNick;
                for (int j = 0; j < 20; ++j)
                {
                    PlayerFiled.parts[j] = _DiUser[i].defaultavatar[j];
                }

                if (!UserMgr.getInstance.IsWholeCoat(_DiUser[i].defaultavatar[(int)PLAYER_PART.PART_COAT]) &&
                    _DiUser[i].defaultavatar[(int)PLAYER_PART.PART_PANTS] == 0)
                {
                    PlayerFiled.parts[(int)PLAYER_PART.PART_PANTS] = m_ndefaultPants[i];
                }

                if (_DiUser[i].defaultavatar[(int)PLAYER_PART.PART_PANTS] == 0 && !UserMgr.getInstance.IsWholeCoat(_DiUser[i].defaultavatar[(int)PLAYER_PART.PART_COAT]))
                {
                    PlayerFiled.parts[(int)PLAYER_PART.PART_PANTS] = 100082;
                }

                if (UserMgr.getInstance.IsWholeCoat(_DiUser[i].defaultavatar[(int)PLAYER_PART.PART_COAT]) && _DiUser[i].defaultavatar[(int)PLAYER_PART.PART_PANTS] != 0)
                {
                    PlayerFiled.parts[(int)PLAYER_PART.PART_COAT] = 100081;
                }

                playerControl[i].SendMessage("SetSex", _DiUser[i].bySex);
                playerControl[i].SendMessage("SetVIPNewLevel", _DiUser[i].diamondvip);
                playerControl[i].SendMessage("Create", PlayerFiled);

                // Finds the avatar by nickname with GameObject.Find, which returns null when no
                // object has that name.
                avtShow[i].avatar = GameObject.Find(_DiUser[i].strNick);
                avtShow[i].ClickTarget = playerControl[i];

                int randomValue = Random.Range(0, 6);

                if (_DiUser[i].bySex == 0)
                {
                    string strname = ModelLocator.getInstance.GetFemaleMotion(randomValue);

                    playerControl[i].SendMessage("AnimationCrossFade", strname);
                }
                else
                {
                    string strname = ModelLocator.getInstance.GetMaleMotion(randomValue);

                    playerControl[i].SendMessage("AnimationCrossFade", strname);
                }
                
                if(_DiUser[i].bySex == 1)
                {
                    player[i].transform.GetChild(0).GetComponent<Animation>().AddClip(motion_male,"dance_motion" + m_nDanceIndexMale[i], 0, (int)m_fAnimationTime);
                }
                else
                {
                    player[i].transform.GetChild(0).GetComponent<Animation>().AddClip(motion_female,"dance_motion" + m_nDanceIndexFemale[i], 0, (int)m_fAnimationTime);
                }
            }
        }
    }

    public void DestroyRoomPlayer(int slot)
    {
        // Slots 0 to 2 map to the scene objects Player1 to Player3; the model and that slot's
        // effects are removed only when the holder has a child, and other slot values do nothing.
        switch(slot)
        {
            case 0:
                GameObject p1 = GameObject.Find("Player1");
                if (p1 != null)
                {
                    if (p1.transform.childCount > 0)
                    {
                        DestroyImmediate(p1.transform.GetChild(0).gameObject);
                        DestroyImmediate(FootEffect[slot]);
                        DestroyImmediate(HandEffectL[slot]);
                        DestroyImmediate(HandEffectR[slot]);
                    }
                }
                break;
            case 1:
                GameObject p2 = GameObject.Find("Player2");
                if (p2 != null)
                {
                    if (p2.transform.childCount > 0)
                    {
                        DestroyImmediate(p2.transform.GetChild(0).gameObject);
                        DestroyImmediate(FootEffect[slot]);
                        DestroyImmediate(HandEffectL[slot]);
                        DestroyImmediate(HandEffectR[slot]);
                    }
                }
                break;
            case 2:
                GameObject p3 = GameObject.Find("Player3");
                if (p3 != null)
                {
                    if (p3.transform.childCount > 0)
                    {
                        DestroyImmediate(p3.transform.GetChild(0).gameObject);
                        DestroyImmediate(FootEffect[slot]);
                        DestroyImmediate(HandEffectL[slot]);
                        DestroyImmediate(HandEffectR[slot]);
                    }
                }
                break;
        }
    }

    private void ClearWrongInfo()
    {
        // A pending first press older than 0.5 on a ball whose second row is not "Empty" is
        // dropped.
        if("Empty" != m_uBall2[m_nCurBall].spriteName && Time.time - m_fClickTime1 > 0.5f)
        {
            m_bClickRight = false;
            m_nClickTimes = 0;
        }
    }

    private IEnumerator SetPlayMusic()
    {
        // The song file name is the song name plus ".mp3", loaded from the Music folder under
        // persistent data.
        string filename = Singleton<MusicInfoManager>.instance.GetSongNameByIndex(ModelLocator.getInstance.SongIndex) + ".mp3";
        using(WWW www = new WWW("file:///" + Application.persistentDataPath + "/Music/" + filename))
        {
            yield return www;
            if(www.error == null)
            {
                GetComponent<AudioSource>().clip = www.audioClip; 
            }
        }
        // Play runs even when loading failed, using whatever clip the AudioSource already had.
        GetComponent<AudioSource>().Play();
    }

    /// <summary>
    /// 设置游戏场景
    /// </summary>
    private void SetPlayScene()
    {
        // Scene 0 adds no stage; scenes 1 to 4 place their prefab at y -0.3, and any other index
        // uses the "IdolMaster" prefab at a different position.
        switch (ModelLocator.getInstance.SceneIndex)
        {
            case 0:
                break;
            case 4:
                GameObject IdolMaster = (GameObject)(Instantiate(Resources.Load("IdolMaster")));
                IdolMaster.transform.position = new Vector3(0, -0.3f, 0);
                break;
            case 1:
                GameObject NewField = (GameObject)(Instantiate(Resources.Load("NewField")));
                NewField.transform.position = new Vector3(0, -0.3f, 0);
                break;
            case 2:
                GameObject Bear = (GameObject)(Instantiate(Resources.Load("Bear")));
                Bear.transform.position = new Vector3(0, -0.3f, 0);
                break;
            case 3:
                GameObject Christmas = (GameObject)(Instantiate(Resources.Load("Christmas")));
                Christmas.transform.position = new Vector3(0, -0.3f, 0);
                break;
            default:
                GameObject Default = (GameObject)(Instantiate(Resources.Load("IdolMaster")));
                Default.transform.position = new Vector3(0, 0.3f, 1.45f);
                break;
        }
    }

    private void GoToLobby()
    {
        Singleton<ClientSocket>.instance.SendMessage(1000, 3, new object[0]);

    }

    private void GoToStateRoom()
    {
        // Sends the same request as the 20-second branch in Update.
        Singleton<ClientSocket>.instance.SendMessage(1000, 10, new object[0]);
    }

    private void MSG_INTO_BEFORE_ACK(Message msg)
    {
        // Leaves the game for the room scene after this reply.
        ModelLocator.getInstance.MyCreateRoom = false;
        Singleton<ClientSocket>.instance.still = true;
        ModelLocator.getInstance.PreState = State.StateGame;
        ModelLocator.getInstance.CurState = State.StateRoom;
        ModelLocator.getInstance.LoadName = "StateRoom";
        StartCoroutine(Preload.PreloadScene());
    }

    private void SetGameRelax()
    {
        // Hides the receiver, countdown and buttons and shows the rest label between rows;
        // clearing m_bReadyPlay keeps ResetBar from restarting the countdown.
        m_gReceiver.SetActive(false);
        CountDown.gameObject.SetActive(false);
        CountDown.GetComponent<UISprite>().spriteName = UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_71];
        for(int i = 0; i < 3; ++i)
        {
            m_gBtnBall[i].SetActive(false);
        }
        m_bReadyPlay = false;
    }

    private void SetGameActive()
    {
        // Shows input again, restarts the 10-unit countdown and resets m_fPreTime, which the pause
        // logic in ResetBar measures from.
        m_gReceiver.SetActive(true);
        UIButton BallTwo = m_gReceiver.transform.GetChild(0).GetComponent<UIButton>();
        BallTwo.isEnabled = true;
        CountDown.gameObject.SetActive(true);
        for (int i = 0; i < 3; ++i)
        {
            m_gBtnBall[i].SetActive(true);
        }
        m_gReceiver.SendMessage(callWhenFinished, 10.0f, SendMessageOptions.DontRequireReceiver);
        CountDown.enabled = true;
        CountDown.Reset();
        m_fPreTime = Time.time;
        m_bReadyPlay = false;
    }

    private void OnGUI()
    {
        if (m_bReadyFinish && m_bShowMusicTime)
        {
            // Shows the song title and time left. Example: song end 120 with 30.4 elapsed gives
            // 89.6, formatted "f0" as "90S".
            GUI.Label(new Rect(Screen.width/2 - 50, 0, 200, 20), Singleton<MusicInfoManager>.instance.GetSongTitleByIndex(ModelLocator.getInstance.SongIndex) + "\tTime:" + (Singleton<MusicInfoManager>.instance.GetSongEndTimeByIndex(ModelLocator.getInstance.SongIndex) - Time.time + m_fOriginTime).ToString("f0") + "S");
        }
    }

    /// <summary>
    /// 退出游戏
    /// </summary>
    private void ExitGame()
    {
        Application.Quit();
    }

    private void MSG_OUTOF_ACK(Message msg)
    {
        msg.Clear();
        int nRes = 0;
        msg.Pop(ref nRes);

        // Result 0 returns to the lobby, 1 shows a prompt, and any other value does nothing.
        if(nRes == 0)
        {
            ModelLocator.getInstance.PreState = State.StateGame;
            ModelLocator.getInstance.CurState = State.StateLobby;
            ModelLocator.getInstance.LoadName = "StateLobby";
            StartCoroutine(Preload.PreloadScene());
        }
        else if(nRes == 1)
        {
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_72],
                    new Vector3(0, 90, -250), PanelNotice.transform.parent.gameObject, 0, 0, null);
        }
    }

	private void PlayNoteEft(string name, Transform ts)
	{
		// Only these three sprite names have a firework; the effect is placed at the ball and not
		// destroyed here.
		if(name == "BlueBall")
		{
            GameObject eftInst = (GameObject)Instantiate(Resources.Load("Effect/yanhuaB"));
            eftInst.transform.position = ts.position;
		}
		else if(name == "PinkBall")
		{
            GameObject eftInst = (GameObject)Instantiate(Resources.Load("Effect/yanhuaR"));
            eftInst.transform.position = ts.position;
		}
		else if(name == "YellowBall")
		{
            GameObject eftInst = (GameObject)Instantiate(Resources.Load("Effect/yanhuaY"));
            eftInst.transform.position = ts.position;
		}
	}

	private void BubbleSort(ushort[] list)
	{
		// Sorts in place, ascending, by comparing each slot with every later one and swapping when
		// the earlier value is larger.
		for (int i = 0; i < list.Length; i++)
		{
            for (int j = i; j < list.Length; j++)
			{
				if (list[i] > list[j])
				{
                    ushort temp = list[i];
                    list[i] = list[j];
                    list[j] = temp;
				}
			}
		}
	}

    private void MSG_XG_NEW_PLAYER_UPDATE_ACK(Message msg)
    {
        msg.Clear();
        byte byType = 0;
        int nRes = 0;

        msg.Pop(ref byType).Pop(ref nRes);
        // On success the given state is recorded as 1, which stops the tutorial guide from opening
        // in Update.
        if(nRes == 0)
        {
            ModelLocator.getInstance.SetByState(byType, 1);
        }
    }
}
