using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Character creation. RandPlayerName fills the name box from the random-name table
/// (TaskMgr._discreteRandName: id, surname, male name, female name).
/// </summary>
public class StateNewPlayer : MonoBehaviour
{
    public UIInput InputName;

    public void RandPlayerName()
    {
        List<string[]> rows = new List<string[]>(TaskMgr.getInstance._discreteRandName.Values);
        if (rows.Count == 0 || InputName == null) return;

        int column = UserMgr.getInstance.Gender == 1 ? 2 : 3;
        string[] first = rows[Random.Range(0, rows.Count)];
        string[] second = rows[Random.Range(0, rows.Count)];
        string surname = first.Length > 1 ? first[1].Trim() : string.Empty;
        string given = second.Length > column ? second[column].Trim() : (second.Length > 2 ? second[2].Trim() : string.Empty);
        InputName.text = surname + given;
    }
}
