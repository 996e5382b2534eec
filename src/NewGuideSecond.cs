using UnityEngine;

/// <summary>
/// Guide hint on a button (the second part of the guide). A screen sets showTips when the next
/// guide step is reached; the hint then shows unless notShow holds it back.
/// </summary>
public class NewGuideSecond : MonoBehaviour
{
    public static bool showTips;
    public static bool notShow;

    public GameObject tips;

    void Update()
    {
        if (tips != null) tips.SetActive(showTips && !notShow);
    }

    void OnDisable()
    {
        if (tips != null) tips.SetActive(false);
    }
}
