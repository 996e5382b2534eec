/// <summary>Holds the screen that receives activity replies.</summary>
public class ActivityManager : StateManager<ActivityManager>
{
}
