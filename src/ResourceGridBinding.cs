using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The scenes' binding of a list to a resource grid (the component the scenes used for it is not in the repository):
/// each frame the grid's string contents are the list that source's member gives (PLayerListDlg.players ...), with a
/// cell for each entry; a cell's ResourceGridReadReceiver reads its entry from these contents.
/// </summary>
[RequireComponent(typeof(GridStringContents))]
public class ResourceGridBinding : MonoBehaviour
{
    public Component source;
    public string member;

    void Update()
    {
        List<string> list = source.GetType().GetProperty(member).GetValue(source, null) as List<string>;
        GridStringContents contents = GetComponent<GridStringContents>();
        contents.stringContents = list == null ? new List<string>() : new List<string>(list);
        contents.resourceGrid.resourceCount = contents.stringContents.Count;
    }
}

/// <summary>A grid cell's label showing the cell's entry; a tap on it sends functionName with the entry to target.</summary>
public class ResourceGridContentLabel : ResourceGridReadReceiver
{
    public UILabel label;
    public GameObject target;
    public string functionName;

    void Update()
    {
        if (label != null) label.text = content as string ?? string.Empty;
    }

    void OnClick()
    {
        if (target != null && !string.IsNullOrEmpty(functionName))
            target.SendMessage(functionName, content, SendMessageOptions.DontRequireReceiver);
    }
}
