using UnityEngine;

/// <summary>
/// A grid whose rows are made from its first child, an inactive row template (the mail list's EventMail, the channel
/// screen's EventPlant and EventLobby). SetGridSort makes the rows &lt;template&gt;_0 .. &lt;template&gt;_(count-1) from
/// it and lays them out; DestroyChildren removes the rows and keeps the template.
/// </summary>
public class GridMailSel : UIGrid
{
    void SetGridSort(int count)
    {
        GameObject template = transform.GetChild(0).gameObject;
        for (int i = 0; i < count; i++)
        {
            if (transform.Find(template.name + "_" + i) != null) continue;
            GameObject row = NGUITools.AddChild(gameObject, template);
            row.name = template.name + "_" + i;
            row.SetActive(true);
        }
        Reposition();
    }

    void DestroyChildren()
    {
        for (int i = transform.childCount - 1; i >= 1; i--)
            DestroyImmediate(transform.GetChild(i).gameObject);
    }
}
