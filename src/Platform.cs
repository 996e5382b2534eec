/// <summary>
/// The channel (sign-in/billing SDK) the game runs under, and how far its sign-in has got.
/// </summary>
public class Platform : Singleton<Platform>
{
    public enum State
    {
        UnInit,
        Inited,
        Logined,
        SwitchAccount
    }

    public State state = State.UnInit;

    public IPlatform platform;

    /// <summary>
    /// True when the channel has no sign-in of its own: the player logs in with the game's own
    /// account name and password.
    /// </summary>
    public bool IsNoLoginPlatform()
    {
        return platform == null || !platform.hasPlatform;
    }
}
