// Plug-in stand-in (DataEye analytics SDK: DCAgent, DCAccount, DCVirtualCurrency): each call is logged, nothing is sent.
using UnityEngine;

public class DCAgent
{
    public static void onResume() { Debug.Log("DataEye: onResume"); }
    public static void onPause() { Debug.Log("DataEye: onPause"); }
}

public class DCAccount
{
    public static void setLevel(int level) { Debug.Log("DataEye: setLevel " + level); }
}

public class DCVirtualCurrency
{
    public static void OnChargeOnlySuccess(int amount, string currencyType, string paymentType)
    {
        Debug.Log("DataEye: charge " + amount + " " + currencyType + " (" + paymentType + ")");
    }
}
