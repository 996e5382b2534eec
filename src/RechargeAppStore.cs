using UnityEngine;

/// <summary>
/// App Store recharge: the notice and waiting panels of the current screen. Billing is a
/// stand-in, so no purchase is ever paid here.
/// </summary>
public class RechargeAppStore
{
    public static GameObject PanelNotice;
    public static GameObject PanelWaiting;
}
