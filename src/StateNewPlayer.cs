using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Character creation (State.StateNewPlayer, and State.StatePlayer for a guest). RandPlayerName fills the name box
/// from the random-name table (TaskMgr._discreteRandName: id, surname, male name, female name); OK creates the
/// character with that name (GW_CHAR_CREAT_REQ). Once created, the player goes on as StateLogin routes a player
/// who is no longer first-init: to the new dancer's guide while the step is 0, else to the hub.
/// </summary>
public class StateNewPlayer : EventBehaviour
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

    void CreatePlayer()
    {
        if (InputName.text.Trim().Length == 0) return;
        Singleton<ClientSocket>.instance.SendMessage((int)Major.GW_BASE, (int)GW_BASE.GW_CHAR_CREAT_REQ,
            InputName.text.Trim(), UserMgr.getInstance.Gender);
    }

    /// <summary>GW_CHAR_CREAT_ACK: i32 result; a name that is taken gets another random one.</summary>
    void MSG_GW_CHAR_CREAT_ACK(Message msg)
    {
        msg.Clear();
        int ret = 0;
        msg.Pop(ref ret);
        if (ret != 0)
        {
            RandPlayerName();
            return;
        }
        UserMgr.getInstance.UserName = InputName.text.Trim();
        ModelLocator.getInstance.isFirstInit = false;
        ModelLocator.getInstance.PreState = ModelLocator.getInstance.CurState;
        Preload.PreloadScene(UserMgr.getInstance.NewPlayerStep == 0 ? State.NewDancer : State.StateCommunityHall);
    }
}
