/// <summary>
/// State manager for the backpack dialog; declares no members of its own.
/// </summary>
public class BackpackDailogManager : StateManager<BackpackDailogManager>
{
}
