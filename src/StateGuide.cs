using UnityEngine;

/// <summary>
/// New-player guide on a screen's UI root: shows the hint of the current guide step (TipTool). Taking the hint moves
/// the step on: XG_NEWPLAYER_STEP_UPDATE_REQ with the next step, which the server keeps and answers.
/// </summary>
public class StateGuide : EventBehaviour
{
    public GameObject TipTool;

    public void ShowTipTool()
    {
        if (TipTool != null) TipTool.SetActive(true);
    }

    public void NextStep()
    {
        if (TipTool != null) TipTool.SetActive(false);
        Singleton<ClientSocket>.instance.SendMessage((int)Major.XG_BASE, (int)XG_BASE.XG_NEWPLAYER_STEP_UPDATE_REQ,
            (byte)(UserMgr.getInstance.NewPlayerStep + 1));
    }

    /// <summary>XG_NEWPLAYER_STEP_UPDATE_ACK: u8 step, i32 result (0: the step is kept).</summary>
    void MSG_XG_NEWPLAYER_STEP_UPDATE_ACK(Message msg)
    {
        msg.Clear();
        byte step = 0;
        int result = 0;
        msg.Pop(ref step).Pop(ref result);
        if (result == 0) UserMgr.getInstance.NewPlayerStep = step;
    }
}
