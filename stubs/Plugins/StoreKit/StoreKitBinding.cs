// Plug-in stand-in (Prime31 StoreKit billing): the store is not available here; no purchase is ever paid.
using UnityEngine;

public class StoreKitBinding
{
    /// <summary>Logs the request; nothing is bought and no receipt is made.</summary>
    public static void purchaseProduct(string productIdentifier, int quantity)
    {
        Debug.Log("StoreKit: purchase of " + productIdentifier + " not available (unpaid)");
    }
}
