/// <summary>
/// Guide flag values (ModelLocator.GetByState) that PlayerList compares for the friend tasks:
/// the task's own flag is set (1) and the next step's flag not yet (0), as in LotteryDlg's check.
/// </summary>
public enum GuideFlowState
{
    Complete = 0,
    TaskLoginFriend = 1,
    TaskFriend = 1,
    TaskFriendGiveFlowers = 1,
}
