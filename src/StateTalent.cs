/*
 * Drives the talent ranking scene. Awake hides the list, main and star panels, then uses
 * ModelLocator.RankType to decide what it sends: either a request for last week's ranking, or a
 * rank message followed by showing the star panel. LAST_WEEK_RK_ACK stores six returned names in
 * TalentManager and opens either the talent list or the main panel. Update keeps
 * NoticeDlg.instance bound to PanelNotice and turns the Android back key into an exit prompt.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class StateTalent : EventBehaviour
{

    public GameObject[] TalentGameObject;
	//提示弹出
	public GameObject PanelNotice;
	public UILabel NoticeText;
	public GameObject PanelTalentlist;	
	public GameObject PanelMain;
	public GameObject PanelStar;
	public  GameObject PanelTalentlistTop;
	public GameObject PanelStarTop;
	public  GameObject NewPicture;
	private TalentData data = new TalentData();

	private class TalentData
	{

	}

	/// <summary>
	/// First entry of TalentGameObject, so the array needs at least one element; LateUpdate passes
	/// it to the socket's SwitchWaiting every frame.
	/// </summary>
	private GameObject PanelWaiting{
		get{return TalentGameObject[0];}
	}

	void Awake()
	{

		NoticeDlgInstance();

		PanelTalentlist.SetActive(false);
		PanelMain.SetActive(false);
		PanelStar.SetActive(false);
		if(ModelLocator.getInstance.RankType ==0)
		{
			Singleton<ClientSocket>.instance.SendMessage((ushort)Protocol.Server,(ushort)Server.LAST_WEEK_RK_REQ);//查询上周排名		
		}
		else if(ModelLocator.getInstance.RankType ==1)
		{
			Singleton<ClientSocket>.instance.SendMessage((ushort)Protocol.Server,(ushort)Server.HIS_RANK_ACK, 0);
			PanelStar.SetActive(true);
		}
	}



	// Use this for initialization
	void Start () {
		// Flag 25 gates a one-time picture: while it is 0 the picture is shown and an event info
		// update is requested for this state, then the flag is set to 1.
		if(ModelLocator.getInstance.GetByState(25) == 0)
		{
			NewPicture.SetActive(true);
			Singleton<ClientSocket>.instance.SendMessage((ushort)Protocol.Event,(ushort)Event.EVENT_INFO_UPDATE_REQ,(int)State.StateTalent);	
			ModelLocator.getInstance.SetByState(25, 1);
		}
	}

	void LateUpdate()
	{
		Singleton<ClientSocket>.instance.SwitchWaiting(PanelWaiting);
	}

	void Update()
	{
		if(NoticeDlg.instance == null){
			NoticeDlgInstance();
		}
		if( Application.platform == RuntimePlatform.Android)
		{
			if( Input.GetKeyDown(KeyCode.Escape))
			{
				PanelNotice.SetActive(true);
				PanelNotice.SendMessage("SetFunctionName","ExitGame");
				NoticeText.text =  UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_197];
			}
		}

	}

	void GoToCommunityHall()
	{
		GameObject audio = GameObject.FindGameObjectWithTag ("BGMusic");
		
		if(audio != null)
		{
			
			audio.GetComponent<AudioSource>().loop = false;
		}
		// PreState must be saved before CurState is overwritten, otherwise the previous state is
		// lost.
		ModelLocator.getInstance.PreState = ModelLocator.getInstance.CurState;
		ModelLocator.getInstance.CurState = State.StateCommunityHall;
		ModelLocator.getInstance.LoadName = "StateCommunityHall";
		StartCoroutine(Preload.PreloadScene());
	}
	void OpenTalentlist()
	{
		SwitchPanelMain(false);
	}

	void SwitchPanelMain (bool isActive)
	{
		PanelMain.SetActive(isActive);
		PanelTalentlist.SetActive(!isActive);
	}

	void ExitGame()
	{
		Application.Quit();//退出程序
	}
	void LAST_WEEK_RK_ACK(Message msg)
	{
		msg.Clear();
		
		int result = 0;
		string talentName1 = "";
		byte leng = 0;
		int rank2 = 0; string talentName2 = "";
		int rank3 = 0; string talentName3 = "";
		int rank4 = 0; string talentName4 = "";
		int rank5 = 0; string talentName5 = "";
		int rank6 = 0; string talentName6 = "";

		// The reply is a result and the first name, then five rank and name pairs; a length byte
		// follows each name and is read only to get past it.
		msg.Pop(ref result).Pop(ref talentName1).Pop(ref leng);

		msg.Pop(ref rank2).Pop(ref talentName2).Pop(ref leng);
		msg.Pop(ref rank3).Pop(ref talentName3).Pop(ref leng);
		msg.Pop(ref rank4).Pop(ref talentName4).Pop(ref leng);
		msg.Pop(ref rank5).Pop(ref talentName5).Pop(ref leng);
		msg.Pop(ref rank6).Pop(ref talentName6).Pop(ref leng);

		// The third name goes to slot 0 and the first two shift to slots 1 and 2; slots 3 to 5
		// keep reply order.
		Singleton<TalentManager>.instance.strTalentName[0] = talentName3;
		Singleton<TalentManager>.instance.strTalentName[1] = talentName1;
		Singleton<TalentManager>.instance.strTalentName[2] = talentName2;
		Singleton<TalentManager>.instance.strTalentName[3] = talentName4;
		Singleton<TalentManager>.instance.strTalentName[4] = talentName5;
		Singleton<TalentManager>.instance.strTalentName[5] = talentName6;
		
		// One null or empty name is enough to show the talent list and return before any talent
		// request is sent.
		foreach(string talentName in Singleton<TalentManager>.instance.strTalentName)
		{
			if(string.IsNullOrEmpty(talentName))
			{
				// SendMessageUpwards also reaches this component's own SwitchPanelMain, where
				// false hides PanelMain and shows PanelTalentlist.
				SendMessageUpwards("SwitchPanelMain",false);
				HideSceneLoad.ShowScene = true;
				return ;
			}
		}
		SendMessageUpwards("SwitchPanelMain",true);
		StartCoroutine(sendTalentName());

	}

	IEnumerator sendUpdatePanel()
	{
		yield return 1;
		UILayout layout = PanelTalentlistTop.GetComponent<UILayout>();

		layout.OnUpdate(true);
	}

	IEnumerator sendTalentName()
	{
		for (int i = 0; i < 6; i++)
		{
			Singleton<ClientSocket>.instance.SendMessage((ushort)Protocol.Event,(ushort)Event.GET_TALENT_REQ ,Singleton<TalentManager>.instance.strTalentName[i]);
			// Any non-null yield value waits one frame, so the six GET_TALENT_REQ messages go out
			// on six consecutive frames.
			yield return 3;
			
		}
		
		yield return 0;
	}

	IEnumerator NoticeDlgInstanceReset ()
	{
		yield return new WaitForSeconds(0.2F);
		NoticeDlgInstance();
	}
	void CloseNewPicture()
	{
		NewPicture.SetActive(false);
		PopupMask.popupCount = 0;
	}
	void NoticeDlgInstance()
	{
		NoticeDlg.instance = PanelNotice.GetComponent<NoticeDlg>();
	}
}
