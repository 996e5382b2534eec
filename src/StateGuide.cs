using UnityEngine;

/// <summary>New-player guide on a screen's UI root: shows the hint of the next guide step.</summary>
public class StateGuide : MonoBehaviour
{
    public GameObject TipTool;

    public void ShowTipTool()
    {
        if (TipTool != null) TipTool.SetActive(true);
    }
}
