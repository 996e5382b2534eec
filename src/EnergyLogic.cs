/*
 * Drives an energy panel that shows current energy against the cap for the player's VIP level and
 * runs the buy-energy exchange with the server. Start sends a request. Each ACK handler reads a
 * result code first and, on 0, further ints in a fixed order, then writes them into UserMgr and
 * refreshes the label and slider. OnButtonAdd opens a confirm dialog priced for the next purchase,
 * OnButtonSure sends the buy request, and VIP_BUY_ENERGY_ACK applies the outcome and closes the
 * dialog; buyTimes is the state these steps share.
 */
using UnityEngine;

public class EnergyLogic : EventBehaviour
{
    public GameObject ConfirmDlg;
    public UILabel label1;
    public UILabel label2;
    public UILabel label3;
    public UISlider ProgressBar;
    public UILabel LabelBar;
    public GameObject TipsDlg;

    public string energytips;
	
	// Use this for initialization
	void Start ()
    {
        Singleton<ClientSocket>.instance.SendMessage(4800, 24, new object[0]);
        energytips = UserMgr.getInstance.languageReader[LanguageKey.ENERGY_TIPS];
	}
	
	// Update is called once per frame
	void Update () 
    {
        // The label is rewritten every frame, so it follows any change to byEnergy or byVIP even
        // when no ACK arrives.
        LabelBar.text = "" + UserMgr.getInstance.byEnergy + "/" + Singleton<VIPNewManager>.instance[UserMgr.getInstance.byVIP].power;        
	}

    /// <summary>
    /// Purchases made so far: VIP_GET_ENERGY_VALUE_ACK overwrites it from the server, each
    /// successful buy adds one, and OnButtonAdd prices purchase buyTimes + 1.
    /// </summary>
    int buyTimes;
    int StrengthAdd = 60;

    #region ACK
    void VIP_BUY_ENERGY_ACK(Message msg)
    {
        msg.Clear();

        int result = 0; 
        int nCurrent = 0;
        int nUsedMoney = 0;

        // Result 0 means success and is followed by current energy and then money spent, read in
        // that order; 1 and 2 each show their own prompt, and any other value shows none.
        msg.Pop(ref result);
        if (0 == result)
        {
            msg.Pop(ref nCurrent);
            msg.Pop(ref nUsedMoney);

            UserMgr.getInstance.byEnergy = nCurrent;

            LabelBar.text = "" + UserMgr.getInstance.byEnergy + "/" + Singleton<VIPNewManager>.instance[UserMgr.getInstance.byVIP].power;
            // The 1.0f factor makes the division floating-point; e.g. energy 30 with a cap of 120
            // gives 0.25.
            ProgressBar.sliderValue = 1.0f * UserMgr.getInstance.byEnergy / Singleton<VIPNewManager>.instance[UserMgr.getInstance.byVIP].power;
            // Cash is reduced locally by the amount the server reports as spent.
            UserMgr.getInstance.MCash = UserMgr.getInstance.MCash - nUsedMoney;
            buyTimes++;
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.BUYSUCCESS], new Vector3(0f, 90f, -950f), (NoticeDlg.instance.transform.parent).gameObject, -950, 0);
        }
        else if (1 == result)
        {
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.NOTMONEY], new Vector3(0f, 90f, -950f), (NoticeDlg.instance.transform.parent).gameObject, -950, 0);
        }
        else if (2 == result)
        {
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.BEYONDBUYTIMES], new Vector3(0f, 90f, -950f), (NoticeDlg.instance.transform.parent).gameObject, -950, 0);
        }        
        // This runs for every result, so the confirm dialog closes whether or not the purchase
        // went through.
        ConfirmDlg.SetActive(false);
    }

    void VIP_GET_ENERGY_ACK(Message msg)
    {
        msg.Clear();

        int result = 0;
        msg.Pop(ref result);
        if (0 == result)
        {
            // A failure while reading the value or looking up the VIP level's entry is logged
            // instead of leaving the handler as an exception.
            try
            {
                int nCurrent = 0;
                msg.Pop(ref nCurrent);
                UserMgr.getInstance.byEnergy = nCurrent;

                LabelBar.text = "" + UserMgr.getInstance.byEnergy + "/" + Singleton<VIPNewManager>.instance[UserMgr.getInstance.byVIP].power;
                ProgressBar.sliderValue = 1.0f * UserMgr.getInstance.byEnergy / (float)(Singleton<VIPNewManager>.instance[UserMgr.getInstance.byVIP].power);
            }
            catch (System.Exception e)
            {
                Singleton<LogManager>.instance.DebugLogError("VIP_GET_ENERGY_ACK: " + e.Message);
            }
        }
    }

    void VIP_GET_ENERGY_VALUE_ACK(Message msg)
    {
        msg.Clear();

        int result = 0;

        msg.Pop(ref result);
        if (0 == result)
        {
            int nCurrent = 0;
            msg.Pop(ref nCurrent);
            // This reply also carries the purchase count, which is read after current energy.
            msg.Pop(ref buyTimes);

            UserMgr.getInstance.byEnergy = nCurrent;

            LabelBar.text = "" + UserMgr.getInstance.byEnergy + "/" + Singleton<VIPNewManager>.instance[UserMgr.getInstance.byVIP].power;
            ProgressBar.sliderValue = 1.0f * UserMgr.getInstance.byEnergy / (float)(Singleton<VIPNewManager>.instance[UserMgr.getInstance.byVIP].power);
        } 
        else
        {            
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.ENERGY_LOGIC_GET_ENERGY_VALUE_ACK_TIP], new Vector3(0f, 90f, -950f), (NoticeDlg.instance.transform.parent).gameObject, -950, 0);
        }
    }
    #endregion


    #region BUTTON
    void OnButtonReturn()
    {
        ConfirmDlg.SetActive(false);
    }

    void OnButtonAdd()
    {
        ConfirmDlg.SetActive(true);

        try
        {
            // Price and energy come from the entry for the next purchase; e.g. after 2 purchases
            // entry 3 is shown. If the lookup throws, the dialog stays open with whatever text the
            // labels held before.
            int nbuytimes = buyTimes + 1;

            label1.text = UserMgr.getInstance.languageReader[LanguageKey.ENERGY_LOGIC_BUTTON_ADD_TIP1] + Singleton<EnergyInfoManager>.instance[nbuytimes].price;
            label2.text = UserMgr.getInstance.languageReader[LanguageKey.ENERGY_LOGIC_BUTTON_ADD_TIP2] + Singleton<EnergyInfoManager>.instance[nbuytimes].energy;
        }
        catch
        (System.Exception)
        {
            Singleton<LogManager>.instance.DebugLogError("buyTimes: " + buyTimes);
        }
        
    }
    
    //购买体力
    void OnButtonSure()
    {
        Singleton<ClientSocket>.instance.SendMessage(4800, 20, new object[] { });
    }

    void OnBarTouch()
    {
        if (TipsDlg.activeInHierarchy)
        {
            TipsDlg.SetActive(false);
        }
        else
        { 
            TipsDlg.SetActive(true);
        }
    }
    #endregion

    /// <summary>
    /// Gives every UIButton and UIButtonMessage under g, inactive ones included, a UIButtonSound if
    /// it lacks one. It then sets every UIButtonSound there to the clip name buttonclick1 with no
    /// clip assigned. Adding comes first so the last loop also covers the new components.
    /// </summary>
    void testUIButtonSound(GameObject g)
    {
        UIButton[] buttons = g.GetComponentsInChildren<UIButton>(true);
        foreach (UIButton button in buttons)
        {
            UIButtonSound sound = button.gameObject.GetComponent<UIButtonSound>();
            if (sound == null)
            {
                button.gameObject.AddComponent<UIButtonSound>();
            }
        }

        UIButtonMessage[] buttons2 = g.GetComponentsInChildren<UIButtonMessage>(true);
        foreach (UIButtonMessage button2 in buttons2)
        {
            UIButtonSound sound = button2.gameObject.GetComponent<UIButtonSound>();
            if (sound == null)
            {
                button2.gameObject.AddComponent<UIButtonSound>();
            }
        }

        UIButtonSound[] sounds = g.GetComponentsInChildren<UIButtonSound>(true);
        foreach (UIButtonSound sound in sounds)
        {
            sound.audioClipName = "buttonclick1";
            sound.audioClip = null;
        }
    }
}
