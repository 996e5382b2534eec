/*
 * Exit prompt that shows the check-in prize item and its duration, then either kills the process
 * or hides itself.
 */
using UnityEngine;
using System.Diagnostics;

public class PanelExit : MonoBehaviour 
{
    public ResourceLoad Avatar2D;
    public UILabel AvatarName;
    public UILabel AvatarTime;
	// Use this for initialization
	void Start () 
    {
	
	}
	
	// Update is called once per frame
	void Update () 
    {
	
	}

    void OnEnable()
    {
        Avatar2D.resourceName = UserMgr.getInstance.checkinprize.nItemcode.ToString();
        AvatarName.text = ItemInformationManager.instance[UserMgr.getInstance.checkinprize.nItemcode].itemName;
        // A value of -1 marks the unit that is not used. With nTimes at -1, the text is the days
        // plus one suffix; with nDays at -1, it is the times plus another suffix. If neither is
        // -1, the text stays as it was.
        if (UserMgr.getInstance.checkinprize.nTimes == -1)
        {
            AvatarTime.text = UserMgr.getInstance.checkinprize.nDays.ToString() + UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_378];
        }
        else if (UserMgr.getInstance.checkinprize.nDays == -1)
        {
            AvatarTime.text = UserMgr.getInstance.checkinprize.nTimes.ToString() + UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_379];
        }
    }

    void ExitGame()
    {
        Process.GetCurrentProcess().Kill();
    }

    void BackGame()
    {
        gameObject.SetActive(false);
        // Hiding the prompt releases one count of the shared popup mask.
        PopupMask.popupCount--;
    }

}
