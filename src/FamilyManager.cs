/*
 * Holds the player's family membership keyed by nickname, the flags that drive family UI, and the
 * donation choice between gold amounts and a diamond amount. Membership queries compare each
 * member's power and leader fields with the entry for UserMgr's current user name. invitation and
 * announcement accept new values only in certain states. GetLevel turns experience into a level
 * using FamilyInformationManager.experienceTable.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;



public class FamilyManager : Singleton<FamilyManager>, ICollectionSingleton
{
    private enum ArpuType : byte
    {
        Gold,
        Diamond
    }

    public Dictionary<string, FamilyMemberManager.MemberInformation> _membership = new Dictionary<string, FamilyMemberManager.MemberInformation>();
    private List<string> MedalList = new List<string>
    {
        "000","010","020","030","040","050","060","070","080","090",
    };

    public int myFamily = 6;
    public int chooseFamily = 0;
    public bool autoPass = false;
    public int letters = 0;
    public int effectiveTime = 0;
    public string selectedLetter = null;
    public int selectedFamliy = 0;
    public string createFamilyName = "";
    public byte byFamilyMedal;
    public string selectedMember = "";
    public bool isCheckFamilyList = true;
    public int mineHasFamily = 0;
    
    public bool hasFamily = true;
    public bool SignFlag = false;
    public int nApplyCount = 0;

    public FamilyMemberManager.MemberInformation this[string nickname]
    {
        get { return _membership.ContainsKey(nickname) ? _membership[nickname] : null; }
    }

    public List<string> membership
    {
        get { return new List<string>(_membership.Keys); }
    }

    public List<string> manageableMembers
    {
        // Lists members whose power value is greater than the current user's; indexing throws if
        // the current user's name is not a key in _membership.
        get { return membership.Where(arg => _membership[arg].power > _membership[UserMgr.getInstance.UserName].power).ToList(); }
    }

    public int memberCount
    {
        get { return membership.Count; }
    }

    public int manageableCount
    {
        get { return manageableMembers.Count; }
    }

    public void ClearMembership()
    {
        _membership.Clear();
    }

    public bool noFamily
    {
        get
        {
            return !hasFamily;
        }

        set
        {
            hasFamily = !value;
        }
    }

    public bool noFamilyInvite
    {
        get
        {
            return noFamily && !invitation;
        }
    }

    public bool showApplyCount
    {
        get
        {
            if (nApplyCount > 0)
                return true;
            else
                return false;
        }
    }

    public bool noSignFlag
    {
        get
        {
            return !SignFlag;
        }
    }

    public bool isLeader
    {
        get
        {
            // isLeader and hasPower are false when the current user is not in _membership.
            return _membership.ContainsKey(UserMgr.getInstance.UserName) ? _membership[UserMgr.getInstance.UserName].isLeader : false;
        }
    }

    public bool notLeader
    {
        get
        {
            return !isLeader;
        }
    }

    public bool hasPower
    {
        get
        {
            return _membership.ContainsKey(UserMgr.getInstance.UserName) ? _membership[UserMgr.getInstance.UserName].hasPower : false;
        }
    }

    public bool noPower
    {
        get { return !hasPower; }
    }

    private bool _invitation;
    private string _announcement;

    public bool invitation
    {
        get { return _invitation; }
        // Writes are ignored while hasFamily is true, so only a player without a family can switch
        // between invitation and application.
        set { _invitation = hasFamily ? _invitation : value; }
    }

    public bool application
    {
        get { return !_invitation; }
    }
    
    public string announcement
    {
        get
        {
            // Members with power see the locally set text; everyone else sees the family listing's
            // announcement, or a single space when it is missing or empty.
            if (hasPower)
                return _announcement;
            var familyInfo = Singleton<FamilyInformationManager>.instance[myFamily];
            string announ = familyInfo != null ? familyInfo.announcement : null;
            return string.IsNullOrEmpty(announ) ? " " : announ;
        }
        // Only members with power can change the stored text.
        set { _announcement = hasPower ? value : _announcement; }
    }

    private byte _arpuType = 0;
    private int _selectedDiamond = 0;
    private readonly int[] golds = { 100, 1000, 5000 };
    private int _selectedGold = 0;

    public byte arpuType { get { return _arpuType; } }

    public int arpuGold
    {
        set
        {
            // arpuGold and arpuDiamond act like toggles: only a value of 1 changes the type, and
            // any other value is ignored.
            if (value == 1)
                _arpuType = (byte)ArpuType.Gold;
        }
    }

    public int arpuDiamond
    {
        set
        {
            if (value == 1)
                _arpuType = (byte)ArpuType.Diamond;
        }
    }

    public bool gold_0
    {
        set
        {
            // gold_0 to gold_2 pick an index into golds when set true; setting false leaves the
            // current choice.
            if (value)
                _selectedGold = 0;
        }
    }

    public bool gold_1
    {
        set
        {
            if (value)
                _selectedGold = 1;
        }
    }

    public bool gold_2
    {
        set
        {
            if (value)
                _selectedGold = 2;
        }
    }

    public int arpuCost
    {
        // Gold mode costs the selected gold amount and diamond mode costs the stored diamond
        // amount, which can be set only while in diamond mode.
        get { return arpuType == (byte)ArpuType.Gold ? golds[_selectedGold] : _selectedDiamond; }
        set { _selectedDiamond = arpuType == (byte)ArpuType.Diamond ? value : _selectedDiamond; }
    }

    public int goldCost
    {
        get { return golds[_selectedGold]; }
    }

    public int diamondCost
    {
        get { return _selectedDiamond; }
    }

    public int arpuCurrent
    {
        // Gold cost is divided by 100, so 5000 gives 50, while the diamond cost is used as is.
        get { int current = arpuCost / (arpuType == (int)ArpuType.Gold ? 100 : 1); return current; }
    }

    public int MedalCount
    {
        // Fixed at 10, matching the ten entries of MedalList.
        get { return 10; }
    }
    public List<string> MedalName
    {
        get { return MedalList; }
    }

    public int GetLevel(int exp)
    {
        //大于0级，小于40级
        for (int i = 1; i < FamilyInformationManager.experienceTable.Length; i++)
        {
            // The first threshold above exp gives the level: 700 is not under 650 but is under
            // 1365 at index 2, so it returns level 2. Exp at or above the final entry returns -1.
            if (exp < FamilyInformationManager.experienceTable[i])
            {
                return i;
            }
        }
        return -1;
    }

    public void ResetArpu()
    {
        // The selected gold index is kept; only the type and the diamond amount are reset.
        _arpuType = (byte)ArpuType.Gold;
        _selectedDiamond = 0;
    }
}
