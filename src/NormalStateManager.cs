/// <summary>
/// Declares no members of its own beyond what StateManager provides.
/// </summary>
public class NormalStateManager : StateManager<NormalStateManager>
{
    
}
