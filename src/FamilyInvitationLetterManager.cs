/// <summary>
/// Singleton marked ICollectionSingleton that declares no members of its own.
/// </summary>
public class FamilyInvitationLetterManager : Singleton<FamilyInvitationLetterManager>, ICollectionSingleton
{

}
