using UnityEngine;

/// <summary>
/// The mail list grid. Its first child is the row template; SetGridSort makes the rows
/// EventMail_0 .. EventMail_(count-1) from it and lays them out.
/// </summary>
public class GridMailSel : UIGrid
{
    void SetGridSort(int count)
    {
        GameObject template = transform.GetChild(0).gameObject;
        for (int i = 0; i < count; i++)
        {
            if (transform.Find("EventMail_" + i) != null) continue;
            GameObject row = NGUITools.AddChild(gameObject, template);
            row.name = "EventMail_" + i;
            row.SetActive(true);
        }
        Reposition();
    }
}
