/*
 * Activity tasks of the logged-in account, keyed by task ID; emptied on each login.
 */
public class ActivityTaskInformationManager : CollectionSingleton<ActivityTaskInformationManager, ActivityTaskInformationManager.ActivityTaskInformation, int>
{
    public class ActivityTaskInformation
    {
        public int ID;
    }

    protected override int indexerFieldID
    {
        get { return 1; }
    }

    public void Reset()
    {
        Clear();
    }
}
