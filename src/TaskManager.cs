using System.Collections.Generic;

/// <summary>
/// The guide tasks by number, which the guide hints check (a hint shows while its task is
/// Incompleted). A number with no task gives null.
/// </summary>
public class TaskManager : Singleton<TaskManager>
{
    public enum TaskState : byte
    {
        Incompleted = 0,
        Completed = 1,
    }

    public class TaskInformation
    {
        public int id;
        public TaskState state;
    }

    private Dictionary<int, TaskInformation> _tasks = new Dictionary<int, TaskInformation>();

    public TaskInformation this[int id]
    {
        get
        {
            TaskInformation task;
            return _tasks.TryGetValue(id, out task) ? task : null;
        }
    }
}
