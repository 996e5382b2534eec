/// <summary>
/// Singleton whose only member is an empty constructor.
/// </summary>
public class FamilyDetailManager : Singleton<FamilyDetailManager>
{
    public FamilyDetailManager()
    {

    }
}
