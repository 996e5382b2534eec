/*
 * Calculagraph counts down to PropleManager.expiredTime each frame and writes mm:ss into a label.
 * When time runs out while state is 0, it asks the server to check the offer again. The remaining
 * time is published in a static TimeSpan that PropleDialog.Update reads to close its popup.
 * PropleDialog builds the gift panel from PropleManager on Start: it picks the button by state,
 * lays out up to three items, adds limit suffixes to the item names, and shows the recharge number
 * as digit sprites.
 */
using UnityEngine;
using System;

public class Calculagraph:MonoBehaviour
{
    public UILabel timeLabel;
    /// <summary>
    /// The value is shared across all instances and starts at zero. Until Calculagraph has computed
    /// it, PropleDialog sees zero remaining seconds.
    /// </summary>
    public static TimeSpan timeSpan;
    class CalculData
    {
    }
    CalculData data = new CalculData();
    public string[] extraFields;
    public GameObject[] extraItems;
    // Use this for initialization
    void Start()
    {
    }
    // Update is called once per frame
    void Update()
    {
        if (!string.IsNullOrEmpty(Singleton<PropleManager>.instance.expiredTime) && Singleton<PropleManager>.instance.expiredTime != string.Empty)
        {
            // DateTime.Parse uses the current culture. Remaining time is the expiry minus the
            // local clock and turns negative once the expiry has passed.
            timeSpan = DateTime.Parse(Singleton<PropleManager>.instance.expiredTime).Subtract(DateTime.Now);
            if (Singleton<PropleManager>.instance.state == 0)
            {
                if (timeSpan.TotalSeconds > 0)
                {
                    // The value is rounded up, so 0.2 seconds left still shows 00:01.
                    timeLabel.text = GetSecondString(Mathf.CeilToInt((float)timeSpan.TotalSeconds));
                }
                else
                {
                    // This branch runs on every frame while the time is out and state is 0, so the
                    // requests below go out on each such frame.
                    timeLabel.text = "00:00";
                    //重新检查procle的一次性
                    if (Singleton<PropleManager>.instance.firstPayState != 2)//表示未购买
                    {
                        Singleton<ClientSocket>.instance.SendMessage((short)SocketReqMsg.CMD_MSG, (byte)CmdMSG.FIRST_PAY_MUCH_DATA_ST_REQ);
                    }
                    Singleton<ClientSocket>.instance.SendMessage((short)SocketReqMsg.HALL_MSG, (byte)CmdHallMsg.CHECK_FIRST_PAY_REQ);
                }
            }
            else
            {
                timeLabel.text = "00:00";
            }
        }
    }

    public string GetSecondString(int second)
    {
        // Minutes are not wrapped into hours. For example, 125 gives 02:05 and 3600 gives 60:00.
        return String.Format("{0:D2}", second / 60) + ":" + String.Format("{0:D2}", second % 60);
    }
}

public class PropleDialog : MonoBehaviour
{
    public GameObject ButtonPay;
    public GameObject ButtonGetReward;
    public UILabel[] itemNames;
    public ResourceLoad[] itemPics;
    public UISprite[] rechargeNums;

    public GameObject[] itemsParent;

    public Transform closeWind;

    protected bool isClose = false;


    // Use this for initialization
    void Start()
    {
        // state 0 shows the pay button and state 1 shows the reward button. Any other state leaves
        // both as set in the scene.
        if (Singleton<PropleManager>.instance.state == 0)
        {
            ButtonPay.SetActive(true);
            ButtonGetReward.SetActive(false);
        }
        else if (Singleton<PropleManager>.instance.state == 1)
        {
            ButtonPay.SetActive(false);
            ButtonGetReward.SetActive(true);
        }

        // count -1, the manager's default, skips the loop. A null slot stops activation early.
        for (int i = 0; i < Singleton<PropleManager>.instance.count; i++)
        {
            if (itemsParent[i] == null)
            {
                break;
            }
            itemsParent[i].SetActive(true);
        }
        if (Singleton<PropleManager>.instance.count == 1)
        {
            // The x offsets are chosen per item count, 1 to 3; other counts keep the scene
            // positions.
            itemsParent[0].transform.localPosition = new Vector3(28, itemsParent[0].transform.localPosition.y, itemsParent[0].transform.localPosition.z);
        }
        else if (Singleton<PropleManager>.instance.count == 2)
        {
            itemsParent[0].transform.localPosition = new Vector3(-20f, itemsParent[0].transform.localPosition.y, itemsParent[0].transform.localPosition.z);
            itemsParent[1].transform.localPosition = new Vector3(130, itemsParent[1].transform.localPosition.y, itemsParent[1].transform.localPosition.z);
        }
        else if (Singleton<PropleManager>.instance.count == 3)
        {
            itemsParent[0].transform.localPosition = new Vector3(-47.6f, itemsParent[0].transform.localPosition.y, itemsParent[0].transform.localPosition.z);
            itemsParent[1].transform.localPosition = new Vector3(83.5f, itemsParent[1].transform.localPosition.y, itemsParent[1].transform.localPosition.z);
            itemsParent[2].transform.localPosition = new Vector3(217.8f, itemsParent[2].transform.localPosition.y, itemsParent[2].transform.localPosition.z);
        }

        for (int i = 0; i < Singleton<PropleManager>.instance.count; i++)
        {
            itemPics[i].resourceName = Singleton<PropleManager>.instance.itemcode[i].ToString();
            itemNames[i].text = Singleton<ItemInformationManager>.instance[Singleton<PropleManager>.instance.itemcode[i]].itemName;
            // A limit of -1 means none. Both -1 adds TIP1; only timelimits -1 formats TIP2 with
            // the date limit; only datelimits -1 appends x and the count. When both are set, no
            // suffix is added.
            if (Singleton<PropleManager>.instance.timelimits[i] == -1 && Singleton<PropleManager>.instance.datelimits[i] == -1)
            {
                itemNames[i].text += UserMgr.getInstance.languageReader[LanguageKey.STATE_COMMUNITY_HALL_CHECK_FIRST_PAY_ACK_TIP1];
            }
            else if (Singleton<PropleManager>.instance.timelimits[i] == -1)
            {
                itemNames[i].text += string.Format(UserMgr.getInstance.languageReader[LanguageKey.STATE_COMMUNITY_HALL_CHECK_FIRST_PAY_ACK_TIP2], new object[]{Singleton<PropleManager>.instance.datelimits[i]});
            }
            else if (Singleton<PropleManager>.instance.datelimits[i] == -1)
            {
                itemNames[i].text += "\nx" + Singleton<PropleManager>.instance.timelimits[i];
            }
        }

        int showNum = 1;
        // Each digit becomes a sprite name. For example, 1288 gives 1, 2, 8, 8 with showNum 4, and
        // 68 gives 6, 8 with showNum 2.
        if (Singleton<PropleManager>.instance.rechargeNum / 1000 > 0)
        {
            showNum = 4;
            rechargeNums[0].spriteName = (Singleton<PropleManager>.instance.rechargeNum / 1000).ToString();
            rechargeNums[1].spriteName = (Singleton<PropleManager>.instance.rechargeNum / 100 % 10).ToString();
            rechargeNums[2].spriteName = (Singleton<PropleManager>.instance.rechargeNum / 10 % 10).ToString();
            rechargeNums[3].spriteName = (Singleton<PropleManager>.instance.rechargeNum % 10).ToString();
        }
        else if (Singleton<PropleManager>.instance.rechargeNum / 100 > 0)
        {
            showNum = 3;
            rechargeNums[0].spriteName = (Singleton<PropleManager>.instance.rechargeNum / 100).ToString();
            rechargeNums[1].spriteName = (Singleton<PropleManager>.instance.rechargeNum / 10 % 10).ToString();
            rechargeNums[2].spriteName = (Singleton<PropleManager>.instance.rechargeNum % 10).ToString();
        }
        else if (Singleton<PropleManager>.instance.rechargeNum / 10 > 0)
        {
            showNum = 2;
            rechargeNums[0].spriteName = (Singleton<PropleManager>.instance.rechargeNum / 10 % 10).ToString();
            rechargeNums[1].spriteName = (Singleton<PropleManager>.instance.rechargeNum % 10).ToString();
        }
        else
        {
            rechargeNums[0].spriteName = (Singleton<PropleManager>.instance.rechargeNum % 10).ToString();
        }
        // Only the first showNum digit sprites are activated; the others keep their scene state.
        for (int i = 0; i < showNum; i++)
        {
            rechargeNums[i].gameObject.SetActive(true);
        }


    }

    void GetReward()
    {
        Singleton<ClientSocket>.instance.SendMessage((short)SocketReqMsg.HALL_MSG, (byte)CmdHallMsg.PURCHASE_FIRST_PAY_MUCH_REQ);
        // Unity's SendMessage calls the method named CloseButtonPropleReward on the components of
        // the UIRoot's GameObject.
        NGUITools.FindInParents<UIRoot>(gameObject).SendMessage("CloseButtonPropleReward");
    }

    // Update is called once per frame
    void Update()
    {
        // The isClose flag makes the close run once. State 1 means the gift is waiting to be
        // claimed, so the panel stays open.
        if (Calculagraph.timeSpan.TotalSeconds <= 0 && closeWind != null && !isClose)
        {
            if (Singleton<PropleManager>.instance.state != 1)
            {
                closeWind.GetComponent<PopupClose>().Close();
                isClose = true;
            }
        }

    }
}
