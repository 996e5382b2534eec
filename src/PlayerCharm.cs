/*
 * Sets the sprites of a player's charm title and VIP badges. SetVIPIcon also lays out the normal
 * VIP star, the new VIP badge and a platform badge according to which ones are present.
 */
using UnityEngine;

public class PlayerCharm : EventBehaviour 
{
    #region 成员
    public GameObject title;
    public GameObject star;
    public GameObject starNew;
    public GameObject UCVIP;
    #endregion
    
    // Use this for initialization
    void Start()
    {
    }

    #region other player
    public void SetOtherPlayerData(int lv)
    {
        //魅力等级称号
        title.GetComponent<UISprite>().spriteName = Singleton<TitleInfoManager>.instance.GetCurCharmLvWordData(lv);
        //暂无
        star.GetComponent<UISprite>().spriteName = "Empty";

    }

    public void SetVIPIcon(byte lv, byte byPlatformVIP,int nVipNew)
    {
        //设置白钻vip等级
        star.GetComponent<UISprite>().spriteName = "vip" + lv;
        starNew.GetComponent<UISprite>().spriteName = "vipnew" + nVipNew;
        //设置UC或360VIP
        if (byPlatformVIP == 1)
        {
            UCVIP.SetActive(true);
            UCVIP.GetComponent<UISprite>().spriteName = "VIPL";
        }
        else if (byPlatformVIP == 2)
        {
            UCVIP.SetActive(true);
            UCVIP.GetComponent<UISprite>().spriteName = "360";
        }
        else
        {
            UCVIP.SetActive(false);
        }
        //根据数据的有无调整VIP标识的位置
        if (lv != 0 && byPlatformVIP == 1)
        {
            star.transform.localPosition = new Vector3(-32.7f, -5, 0);
            starNew.transform.localPosition = new Vector3(6.4f, -2.61f, 0);
            UCVIP.transform.localPosition = new Vector3(42.7f, -2.61f, 0);
        }
        else if (lv != 0)
        {
            star.transform.localPosition = new Vector3(18, -5, 0);
            starNew.transform.localPosition = new Vector3(-19, -2.61f, 0);
        }
        else if (nVipNew != 0 && byPlatformVIP == 1)
        {
            starNew.transform.localPosition = new Vector3(18, -2.61f, 0);
            UCVIP.transform.localPosition = new Vector3(-19, -2.61f, 0);
        }
        else if (nVipNew != 0 && byPlatformVIP != 1)
        {
            starNew.transform.localPosition = new Vector3(0, -2.61f, 0);
        }
        else if (nVipNew == 0 && byPlatformVIP == 1)
        {
            UCVIP.transform.localPosition = new Vector3(0, -2.61f, 0);
        }
    }
    #endregion
    
    // Update is called once per frame
    void Update () {
    
    }
    #region button
    void ClosePopup()
    {
    }
    #endregion
}
