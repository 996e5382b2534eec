using UnityEngine;

/// <summary>
/// Channel recharge: the notice and waiting panels of the current screen. Billing is a
/// stand-in, so no recharge is ever paid here.
/// </summary>
public class RechargeDialog
{
    public static GameObject PanelNotice;
    public static GameObject PanelWaiting;
}
