/// <summary>The achievement whose prize a room's prize reply names.</summary>
public class AchievementManager : Singleton<AchievementManager>
{
    public int selectedAchievementID;
}
