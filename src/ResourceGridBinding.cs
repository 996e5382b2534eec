using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The scenes' binding of a list to a resource grid (the component the scenes used for it is not in the repository):
/// each frame the grid's string contents are the list that source's member gives (PLayerListDlg.players ...), with a
/// cell for each entry; a cell's ResourceGridReadReceiver reads its entry from these contents. With no source, member
/// names a manager's list as "Manager.member" (a Singleton's, as AchieveManager.rows).
/// </summary>
[RequireComponent(typeof(GridStringContents))]
public class ResourceGridBinding : MonoBehaviour
{
    public Component source;
    public string member;

    void Update()
    {
        object from = source;
        string name = member;
        if (source == null)
        {
            int dot = member.LastIndexOf('.');
            from = typeof(Singleton<>).MakeGenericType(System.Type.GetType(member.Substring(0, dot))).GetProperty("instance").GetValue(null, null);
            name = member.Substring(dot + 1);
        }
        List<string> list = from.GetType().GetProperty(name).GetValue(from, null) as List<string>;
        GridStringContents contents = GetComponent<GridStringContents>();
        contents.stringContents = list == null ? new List<string>() : new List<string>(list);
        contents.resourceGrid.resourceCount = contents.stringContents.Count;
    }
}

/// <summary>A grid cell's label showing the cell's entry (of the grid's list with this id); a tap on it sends functionName
/// with the entry to target.</summary>
public class ResourceGridContentLabel : ResourceGridReadReceiver
{
    public UILabel label;
    public GameObject target;
    public string functionName;

    void Update()
    {
        if (label != null) label.text = content == null ? string.Empty : content.ToString();
    }

    void OnClick()
    {
        if (target != null && !string.IsNullOrEmpty(functionName))
            target.SendMessage(functionName, content, SendMessageOptions.DontRequireReceiver);
    }
}

/// <summary>A grid cell's mark (a server row's "new" flag), shown while the cell's entry of the grid's byte list with
/// this id is not 0; with a value, while it is that value (a club result row's follow button of its rank).</summary>
public class ResourceGridContentFlag : ResourceGridReadReceiver
{
    public GameObject mark;
    public int value;

    void Update()
    {
        if (mark != null) mark.SetActive(content is byte && (value == 0 ? (byte)content != 0 : (byte)content == value));
    }
}

/// <summary>A grid cell's label showing a member of a collection singleton's entry at the cell's index, or (keyed) at
/// the key that is the cell's entry (its CollectionSingletonData names them: StarRankManager[index].nickname ...); with
/// more CollectionSingletonData, their members joined by a space (ClubRewardsManager's itemName and unit: "Rose x1").</summary>
[RequireComponent(typeof(UILabel), typeof(CollectionSingletonData))]
public class ResourceGridCollectionLabel : ResourceGridReadReceiver
{
    public bool keyed;

    void Update()
    {
        List<string> texts = new List<string>();
        foreach (CollectionSingletonData data in GetComponents<CollectionSingletonData>())
        {
            data.index = keyed ? content : gridIndex;
            if (data.dataValue != null) texts.Add(data.dataValue.ToString());
        }
        GetComponent<UILabel>().text = string.Join(" ", texts.ToArray());
    }
}

/// <summary>Keeps a grid's cell count at a singleton's count (its SingletonData names it: StarRankManager.count ...).</summary>
[RequireComponent(typeof(UIResourceGrid), typeof(SingletonData))]
public class ResourceGridSingletonCount : MonoBehaviour
{
    void Update()
    {
        GetComponent<UIResourceGrid>().resourceCount = (int)GetComponent<SingletonData>().dataValue;
    }
}

/// <summary>A grid cell's item icon: its ResourceLoad (basePath Avatar2D/) shows the cell's entry, an item code.</summary>
[RequireComponent(typeof(ResourceLoad))]
public class ResourceGridContentIcon : ResourceGridReadReceiver
{
    void Update()
    {
        if (content != null) GetComponent<ResourceLoad>().resourceName = content.ToString();
    }
}

/// <summary>The binding of a table's rows to a grid (DanceStatisManager's, by rank): each frame the grid's byte contents
/// are the keys of the CollectionSingleton that collection names, in order, but 0 (the empty row ShowStatis adds last);
/// or its int contents are the keys as they were added (ClubRewardsManager's, which ClubStatis adds in its cards' order).</summary>
public class ResourceGridKeysBinding : MonoBehaviour
{
    public string collection;

    void Update()
    {
        object rows = typeof(Singleton<>).MakeGenericType(System.Type.GetType(collection)).GetProperty("instance").GetValue(null, null);
        object rowKeys = rows.GetType().GetProperty("keys").GetValue(rows, null);
        GridIntContents ints = GetComponent<GridIntContents>();
        if (ints != null)
        {
            ints.intContents = (List<int>)rowKeys;
            return;
        }
        List<byte> keys = (List<byte>)rowKeys;
        keys.Remove(0);
        keys.Sort();
        GridByteContents contents = GetComponent<GridByteContents>();
        contents.byteContents = keys;
        contents.resourceGrid.resourceCount = keys.Count;
    }
}

/// <summary>A grid cell's tap writes the cell's entry into the singleton member its SingletonData names
/// (ComposeManager.selectedProductID) before the cell's UIButtonMessage, added after it, passes the tap on.</summary>
[RequireComponent(typeof(SingletonData))]
public class ResourceGridContentData : ResourceGridReadReceiver
{
    void OnClick()
    {
        GetComponent<SingletonData>().dataValue = content;
    }
}

/// <summary>A label showing the singleton member its SingletonData names (ComposeManager.selectedCondition); with a
/// CollectionSingletonData, that collection's member at the key the singleton member gives
/// (ComposeManager[selectedProductID].condition0 ...).</summary>
[RequireComponent(typeof(UILabel), typeof(SingletonData))]
public class SingletonDataLabel : MonoBehaviour
{
    void Update()
    {
        object value = GetComponent<SingletonData>().dataValue;
        CollectionSingletonData data = GetComponent<CollectionSingletonData>();
        if (data != null)
        {
            data.index = value;
            value = data.dataValue;
        }
        GetComponent<UILabel>().text = value == null ? string.Empty : value.ToString();
    }
}
