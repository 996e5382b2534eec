/*
 * Shows one modal message box with an OK button, a Cancel button, both or neither, and passes the
 * player's choice on as a named message to other objects. A caller sets the text and the button
 * layout through ShowNoticeDialog, and may register a message name with SetFunctionName. The
 * private Confirm and Close are reached by message. Each of them hides the box, restores the
 * two-button layout and clears the registered name. The result property reads -1 while the box is
 * open, 0 after Confirm and 1 after Close.
 */
using UnityEngine;
using System;

public class NoticeDlg : MonoBehaviour
{
    /// <summary>
    /// Holds the box whose Awake ran most recently; OnDestroy sets it back to null.
    /// </summary>
    public static NoticeDlg instance = null;

    private UILabel _text;
    public GameObject UI_Root = null;
    public GameObject TempPanel;

    NoticeDlgState curstate = NoticeDlgState.STATE_CHOOSE;


    /// <summary>
    /// This message is sent by Confirm. When it is empty, Confirm only hides the box.
    /// </summary>
    string _functionName = string.Empty;
    /// <summary>
    /// This message is sent to UI_Root by Close. It is never cleared, so once it is set it fires on
    /// every later Close.
    /// </summary>
    string _closefunName = string.Empty;
    int _result = -1;

    public bool actived
    {
        set
        {
            gameObject.SetActive(value);
        }
    }

    public UILabel text
    {
        get
        {
            // The label is looked up lazily among the descendants. If several are named Label, the
            // last one found wins. If none is found, the search runs again on the next access.
            if (_text == null)
            {
                foreach (UILabel itemText in GetComponentsInChildren<UILabel>() )
                {
                    if (itemText.name == "Label")
                    {
                        _text = itemText;
                    }
                }
            }
            return _text;
        }
    }

    public int result
    {
        get
        {
            return _result;
        }
    }

    void Awake()
    {
        showDlgState(NoticeDlgState.STATE_CHOOSE);
		instance=this;
    }

	// Use this for initialization
	void Start () 
    {
	}
	
	// Update is called once per frame
	void Update () 
    {
        if(gameObject.activeInHierarchy)
        {
            // The shared count is rewritten to 1 every frame while the box is visible, which
            // overrides any other change to it.
            PopupMask.popupCount = 1;
        }
    }

    void OnEnable()
    {
        _result = -1;
    }
    
    void OnDisable()
    {
        // Any value other than 1 is left untouched.
        if (PopupMask.popupCount == 1)
        {
            PopupMask.popupCount = 0;
        }
    }

	void OnDestroy()
	{
	    instance = null;
	}

    public void ShowNoticeDialog(LanguageKey languageKey, NoticeDlgState state = NoticeDlgState.STATE_CHOOSE)
    {
        ShowNoticeDialog(UserMgr.getInstance.languageReader[languageKey], state);
    }

    public void ShowNoticeDialog(string word, NoticeDlgState state = NoticeDlgState.STATE_CHOOSE)
    {
		gameObject.SetActive(true);

        // The box is activated first because GetComponentsInChildren skips inactive children by
        // default, and the text lookup would otherwise find nothing.
        text.text = word;
        showDlgState(state);
    }

    public void SetFunctionName(string name)
    {
        _functionName = name;
    }

    void SetCloseFunName(string name)
    {
        _closefunName = name;
    }

    void Close()
    {
        // When NewPlayerStep is 50, closing also asks the StateGuide on the object named UI Root
        // (2D) to show its tip.
        if ( UserMgr.getInstance.NewPlayerStep == 50 )
        {
            StateGuide sg = GameObject.Find( "UI Root (2D)" ).GetComponent<StateGuide>( );
            sg.ShowTipTool( );
        }
        
        // The close message goes out while the box is still active. After that, the layout and the
        // registered OK message are reset for the next caller.
        if (_closefunName != string.Empty)
        {
            UI_Root.SendMessage(_closefunName);
        }
        gameObject.SetActive(false);

        showDlgState(NoticeDlgState.STATE_CHOOSE);
        _functionName = string.Empty;
        _result = 1;
    }

    void Confirm()
    {
        if (_functionName != string.Empty)
        {
            // A name containing Temp skips UI_Root and goes only to TempPanel. Any other name goes
            // to UI_Root, and also to TempPanel when one is assigned.
            if (false == _functionName.Contains("Temp"))
            {
                if (_functionName == "ExitGame")
                {
                    // For ExitGame on three specific platform names, a native method is invoked on
                    // the Android platform object before the message is sent.
                    if (Singleton<Platform>.instance.platform.platformName == "91" || Singleton<Platform>.instance.platform.platformName == "DuoKu" || Singleton<Platform>.instance.platform.platformName == "LANRARO_GOOGLE")
                    {
                        AndroidPlatform instance = (AndroidPlatform)Singleton<Platform>.instance.platform;
                        instance.InvokeMethod("baiduDestroy");
                    }
                }
                UI_Root.SendMessage(_functionName);
            }

            if (TempPanel != null)
                TempPanel.SendMessage(_functionName);


            gameObject.SetActive(false);
        }
        else
        {
            gameObject.SetActive(false);
        }
        _functionName = string.Empty;
        _result = 0;
        showDlgState(NoticeDlgState.STATE_CHOOSE);
    }

    /// <summary>
    /// Only direct children named ButtonCancel and ButtonOK are changed. With true, both buttons
    /// show and OK sits at x 88 beside Cancel. With false, Cancel hides and OK moves to x 2.74. The
    /// y value stays fixed at -86 and z is kept.
    /// </summary>
    void ShowCloseBtn(bool flag)
    {
        if (flag)
        {
            foreach (Transform itemText in transform)
            {
                if (itemText.name == "ButtonCancel")
                {
                    itemText.gameObject.SetActive(true);
                }
                if (itemText.name == "ButtonOK")
                {
                    itemText.gameObject.SetActive(true);
                    itemText.gameObject.transform.localPosition = new Vector3(88.0f, -86, (itemText.gameObject.transform.localPosition).z);
                }
            }
        }
        else
        {
            foreach (Transform itemText in transform)
            {
                if (itemText.name == "ButtonCancel")
                {
                    itemText.gameObject.SetActive(false);
                }
                if (itemText.name == "ButtonOK")
                {
                    itemText.gameObject.SetActive(true);
                    itemText.gameObject.transform.localPosition = new Vector3(2.74f, -86, (itemText.gameObject.transform.localPosition).z);
                }
            }
        }
    }

    /// <summary>
    /// STATE_CHOOSE shows both buttons, STATE_OK_ONLY shows only OK, and STATE_NO_BTN hides both.
    /// Any other state is stored but changes no button.
    /// </summary>
    public void showDlgState(NoticeDlgState state = NoticeDlgState.STATE_CHOOSE)
    {
        curstate = state;

        if (state == NoticeDlgState.STATE_CHOOSE)
        {
            ShowCloseBtn(true);
        }
        else if (state == NoticeDlgState.STATE_OK_ONLY)
        {
            ShowCloseBtn(false);
        }
        else if (state == NoticeDlgState.STATE_NO_BTN)
        {
            foreach (Transform itemText in transform)
            {
                if (itemText.name == "ButtonCancel")
                {
                    itemText.gameObject.SetActive(false);
                }
                if (itemText.name == "ButtonOK")
                {
                    itemText.gameObject.SetActive(false);
                }
            }
        }
    }

    void ExitGame()
    {
        Application.Quit();
    }
}
