/*
 * The achievement table, keyed by achievement ID (the title shown when one is reached).
 */
public class AchievementInformationManager : CollectionSingleton<AchievementInformationManager, AchievementInformationManager.AchievementInformation, int>
{
    public class AchievementInformation
    {
        public int ID;
        public string title;
    }

    protected override int indexerFieldID
    {
        get { return 1; }
    }
}
