/*
 * Which features a task opens (Data/SystemOpen table): a row names a task and when the feature
 * opens, 1 on accepting the task, 2 on taking its reward.
 */
public class SystemOpenManager : CollectionSingleton<SystemOpenManager, SystemOpenManager.SystemOpenInformation, int>
{
    public class SystemOpenInformation
    {
        public int ID;
        public int taskID;
        public int condition;
        public string name;
    }

    // 1 while the "new feature" pop-up is due, 0 once shown
    public int SystemOpenPopType;

    protected override int indexerFieldID
    {
        get { return 1; }
    }

    public bool IsOpenNewSystemByTask(int taskID, int condition)
    {
        foreach (SystemOpenInformation information in _informations.Values)
        {
            if (information.taskID == taskID && information.condition == condition)
                return true;
        }
        return false;
    }
}
