using System;
using UnityEngine;
using MyJSON;

/// <summary>
/// Channel recharge: the notice and waiting panels of the current screen, and the channel SDK's placed order
/// (PlatformListener.OnRechargeSuccess) handed to the server as XG_PAY_FINISH_REQ (channel, order serial, time), whose
/// answer starts PlatformListener's polling until the server confirms the payment. Billing is a stand-in, so no
/// recharge is ever paid here.
/// </summary>
public class RechargeDialog
{
    public static GameObject PanelNotice;
    public static GameObject PanelWaiting;

    static RechargeDialog()
    {
        PlatformListener.OnRechargeSuccessHandler += OnRechargeSuccess;
    }

    static void OnRechargeSuccess(string json)
    {
        JsonData order = JsonMapper.ToObject(json);
        ulong time = (ulong)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
        Singleton<ClientSocket>.instance.SendMessage((int)Major.XG_BASE, (int)XG_BASE.XG_PAY_FINISH_REQ, order["channel"].ToByte(), order["orderId"].ToString(), time);
    }
}
