using UnityEngine;

/// <summary>The dance lobby. Dialogs that spend money tell it to update the money shown.</summary>
public class StateLobby : MonoBehaviour
{
    public UILabel LabelGCash;
    public UILabel LabelMCash;

    private int _gcash;
    private int _mcash;

    void Start()
    {
        _gcash = UserMgr.getInstance.GCash;
        _mcash = UserMgr.getInstance.MCash;
        ShowCash();
    }

    /// <summary>Adds the changes (gold, diamonds) to the amounts shown.</summary>
    public void RefreshCash(int gcashChange, int mcashChange)
    {
        _gcash += gcashChange;
        _mcash += mcashChange;
        ShowCash();
    }

    private void ShowCash()
    {
        if (LabelGCash != null) LabelGCash.text = _gcash.ToString();
        if (LabelMCash != null) LabelMCash.text = _mcash.ToString();
    }
}
