// Plug-in stand-in (Prime31 StoreKit billing): the store is not available here; no purchase is ever paid.
using System;
using System.Collections;
using UnityEngine;

public class StoreKitBinding
{
    /// <summary>Logs the request; nothing is bought and no receipt is made: the store answers with a failure later.</summary>
    public static void purchaseProduct(string productIdentifier, int quantity)
    {
        Debug.Log("StoreKit: purchase of " + productIdentifier + " not available (unpaid)");
        StoreKitManager.Answer("The store is not available: " + productIdentifier + " was not bought");
    }
}

/// <summary>The store's answers, raised a second after the request, as the native store's come back later.</summary>
public class StoreKitManager : MonoBehaviour
{
    public static event Action<string, string, int> purchaseSuccessful;
    public static event Action<string> purchaseFailed;
    public static event Action<string> purchaseCancelled;

    internal static void Answer(string error)
    {
        GameObject go = GameObject.Find("StoreKitManager");
        if (go == null)
        {
            go = new GameObject("StoreKitManager");
            DontDestroyOnLoad(go);
        }
        StoreKitManager manager = go.GetComponent<StoreKitManager>() ?? go.AddComponent<StoreKitManager>();
        manager.StartCoroutine(manager.Fail(error));
    }

    IEnumerator Fail(string error)
    {
        yield return new WaitForSeconds(1f);
        if (purchaseFailed != null) purchaseFailed(error);
    }
}
