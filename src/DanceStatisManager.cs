/// <summary>
/// Rank table of dance results: a CollectionSingleton keyed by a byte rank, where each entry
/// describes one solo dancer or one pair sharing a rank. Each StatisInformation holds the main
/// dancer's name and head plus optional partner fields. Its helper properties compare those names
/// with the current user's name, and gradeLevel reinterprets the stored grade byte as a GradeLevel.
/// </summary>
public class DanceStatisManager : CollectionSingleton<DanceStatisManager, DanceStatisManager.StatisInformation, byte>
{
    /// <summary>
    /// Grade byte values: 0 is EMPTY, then 1 for S through 7 for D in declaration order.
    /// </summary>
    public enum GradeLevel : byte
    {
        EMPTY = 0,
        S,
        AP,
        A,
        BP,
        B,
        C,
        D,
    }

    public class StatisInformation
    {
        /// <summary>
        /// 名次
        /// </summary>
        public byte rank;
        public string nickname;
        /// <summary>
        /// 对戏昵称
        /// </summary>
        public string nickname2;
        public string head;
        public string head2;
        /// <summary>
        /// 评级
        /// </summary>
        public byte grade;
        public int combo;
        public int score;

        public string name
        {
            get
            {
                // Joins a pair's names with '&', so nickname a and nickname2 b give a&b; a solo
                // entry returns nickname alone.
                return string.IsNullOrEmpty(nickname2) ? nickname : (nickname + '&' + nickname2);
            }
        }

        public bool group
        {
            get { return !string.IsNullOrEmpty(nickname2); }
        }

        /// <summary>
        /// 是自己
        /// </summary>
        public bool self
        {
            get { return nickname == UserMgr.getInstance.UserName || nickname2 == UserMgr.getInstance.UserName; }
        }

        /// <summary>
        /// 不是自己
        /// </summary>
        public bool others
        {
            // True if the main name belongs to someone else or the entry has a partner, so a pair
            // led by the user still counts.
            get { return nickname != UserMgr.getInstance.UserName || !string.IsNullOrEmpty(nickname2); }
        }
        
        /// <summary>
        /// 是自己，ta
        /// </summary>
        public bool self1
        {
            get { return nickname == UserMgr.getInstance.UserName; }
        }

        /// <summary>
        /// 不是自己，ta
        /// </summary>
        public bool others1
        {
            get { return nickname != UserMgr.getInstance.UserName; }
        }

        /// <summary>
        /// 是自己，ta
        /// </summary>
        public bool self2
        {
            get { return nickname2 == UserMgr.getInstance.UserName; }
        }

        /// <summary>
        /// 不是自己，ta
        /// </summary>
        public bool others2
        {
            // False for a solo entry, since an empty nickname2 is excluded before comparing.
            get { return !string.IsNullOrEmpty(nickname2) && nickname2 != UserMgr.getInstance.UserName; }
        }
        

        /// <summary>
        /// The cast has no range check, so a grade above 7 yields an unnamed enum value.
        /// </summary>
        public GradeLevel gradeLevel { get { return (GradeLevel)grade; } }
    }

    #region implement of CollectionSingleton
    protected override int indexerFieldID
    {
        get { return 1; }
    }
    #endregion
}
