/*
 * The rewards of the last round (dance or rift), filled from the result message; key 0 is the
 * rift reward.
 */
public class RewardsManager : CollectionSingleton<RewardsManager, RewardsManager.RewardInformation, int>
{
    public class RewardInformation
    {
        public int itemCode;
        public int times;
        public int days;
    }

    protected override int indexerFieldID
    {
        get { return 0; }
    }
}
