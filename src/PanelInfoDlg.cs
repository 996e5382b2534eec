/*
 * Keeps a profile panel's labels in step with UserMgr, rewriting the name, level, both currencies
 * and the VIP values on every frame. Start decides once, from the current ModelLocator state,
 * which child colliders accept clicks. updataSelfIcon and newStep are called from outside, to
 * refresh the head icon and to lock the info button.
 */
using UnityEngine;

public class PanelInfoDlg : MonoBehaviour {

	public string strHeadTime
	{
		get {
			
			return UserMgr.getInstance.StrHeadTime;
			
		}
	}
		

	private class PanelInfoDlgData
	{
	}

	private PanelInfoDlgData data;

	public GameObject[] PanelInfoDlgGameObject;

	public UILabel LabelNickname;
	public UILabel LabelLv;
	public UILabel LabelGcash;
	public UILabel LabelMcash;
	public UILabel LabelVIPLevel;
	public UILabel LabelVIP2Level;
	public UISpriteAnimation saVIP;

	public BoxCollider ButtonInfo;

	public GameObject PlayerInfoIcon;



	void Start () {
	
		SetPlayerInfoPanel();

		BoxCollider[] boxes = this.GetComponentsInChildren<BoxCollider>() as BoxCollider[];

		// Colliders stay clickable only in the community hall, room and lobby states, and only
		// when ButtonInfo is assigned; in every other case each collider is disabled except the
		// two named add-currency sprites.
		if( ButtonInfo && ( ModelLocator.getInstance.CurState == State.StateCommunityHall || ModelLocator.getInstance.CurState == State.StateRoom || 
			ModelLocator.getInstance.CurState == State.StateLobby ) )
		{
			foreach(BoxCollider box in boxes)
			{
				box.enabled = true;
			}
		}
		else
		{
			foreach(BoxCollider box in boxes)
			{
				box.enabled = false;

				if( box.gameObject.name == "AddCoinSprite" || box.gameObject.name == "AddGoldSprite" )
				{
					box.enabled = true;
				}
			}
		}

		if( PlayerInfoIcon && iconSpriteInit.m_iconSpriteInit )
		{
		}
	}

	void Update () {

		// Rewriting every frame lets the labels pick up UserMgr changes without any event hookup.
		SetPlayerInfoPanel();
	}

	void SetPlayerInfoPanel()
	{
		if(LabelNickname)   LabelNickname.text = UserMgr.getInstance.UserName;
		if(LabelLv)         LabelLv.text = "Lv." + UserMgr.getInstance.Level;
		if(LabelGcash)      LabelGcash.text = UserMgr.getInstance.GCash.ToString();
		if(LabelMcash)      LabelMcash.text = UserMgr.getInstance.MCash.ToString();
        if (LabelVIPLevel) LabelVIPLevel.text = UserMgr.getInstance.byVIP.ToString();
        // The animation prefix is built from the VIP number, so byVIP 3 gives "vip3".
        if (saVIP) saVIP.namePrefix = "vip" + UserMgr.getInstance.byVIP.ToString();        
        if (LabelVIP2Level) LabelVIP2Level.text = UserMgr.getInstance.nVIPNew.ToString();
	}

	public void updataSelfIcon()
	{
		if( !string.IsNullOrEmpty( UserMgr.getInstance.StrHeadTime ) && UserMgr.getInstance.UserIndex != 0 &&
		    PlayerInfoIcon )
		{
			iconSpriteInit.m_iconSpriteInit.checkAndDownImage2( UserMgr.getInstance.StrHeadTime,UserMgr.getInstance.UserIndex ,PlayerInfoIcon );
		}

		// This test runs independently of the first one, so a single call can send two download
		// requests when the icon's UIExTexture still has no texture.
		if( iconSpriteInit.m_iconSpriteInit != null && PlayerInfoIcon != null  && PlayerInfoIcon.GetComponent<UIExTexture>().mainTexture == null )
		{
			iconSpriteInit.m_iconSpriteInit.checkAndDownImage2( UserMgr.getInstance.StrHeadTime, UserMgr.getInstance.UserIndex , PlayerInfoIcon );
		}
	}

	public void newStep()
	{
		//第一步，把帐户钮取消了
		if( UserMgr.getInstance._nID == 1 && ButtonInfo )
		{
			ButtonInfo.enabled = false;
		}
	}

	void OnAddCoinSpriteClick()
	{
	}

	void OnAddGoldSpriteClick()
	{
	}
}
