/// <summary>Family member records (FamilyManager keeps them by nickname).</summary>
public class FamilyMemberManager
{
    public class MemberInformation
    {
        public string nickname = string.Empty;
        public int userindex;
        public byte gender;
        public byte level;
        /// <summary>Family rank: 0 leader, 1 manager, higher numbers rank lower (FamilyManager lets a member manage those above his number).</summary>
        public byte power;
        public int arpu;
        public int arpuYTD;
        public int offlineHours;

        public bool isLeader
        {
            get { return power == 0; }
        }

        public bool hasPower
        {
            get { return power <= 1; }
        }
    }
}
