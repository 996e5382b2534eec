/*
 * Stores family listings from the server and derives display values for each family.
 * FAMILY_GET_FAMILY_LIST_ACK reads records into _familyInformations and collects their ids in
 * _rankFamiliesTemp; for list type 0 it also fills _rankFamilies in rank order. families and count
 * switch between the ranked list and the invitation list according to FamilyManager.invitation.
 * Several FamilyInformation flags read FamilyManager state to decide which apply options show.
 */
using System.Collections.Generic;
using UnityEngine;



public class FamilyInformationManager : Singleton<FamilyInformationManager>, ICollectionSingleton
{
    /// <summary>
    /// Holds cumulative experience per level. A family of level L has experience from entry L-1 up
    /// to entry L, so 650 to 1364 is level 2; with 41 entries the top level is 40.
    /// </summary>
    public static readonly int[] experienceTable = new int[] { 0, 650, 1365, 2925, 4615, 7345, 10270, 13390, 17810, 22490, 28665, 36465, 46020, 57460, 70915, 86515, 106015, 129675, 157755, 190515, 231985, 282685, 341185, 407485, 481585, 563485, 653185, 750685, 855985, 972985, 1101685, 1242085, 1394185, 1557985, 1733485, 1920685, 2119585, 2330185, 2552485, 2786485, 99470000 };

    public int FamilyCost;


    public class FamilyInformation
    {
        public byte level = 1;
        public int id;
        public string name;
        public int rank;
        public string leader;
        public int experience;
        public byte insignia;
        public int membership;
        public int memberMax;
        public byte apply;
        public string announcement;
        public int TransferUserIndex;
        public int TransferMinutes;

        public FamilyInformation(string name, int rank)
        {
            this.name = name;
            this.rank = rank;
        }

        public string insigniaICON
        {
            get
            {
                // Joins the two-digit insignia with level/5 using integer division, so insignia 3
                // at level 12 gives "032".
                string icon = insignia.ToString().PadLeft(2, '0') + (int)(level / 5);
                return icon;
            }
        }

        public string members
        {
            get
            {
                return membership + "/" + memberMax;
            }
        }

        public float upgradeProgress
        {
            get
            {
                // Gives the fraction of the current level done, clamped to 0..1; level 2 with 1000
                // experience gives (1000-650)/(1365-650), about 0.49.
                float value = (float)(experience - experienceTable[level - 1]);
                float max = (float)(experienceTable[level] - experienceTable[level - 1]);
                return Mathf.Clamp01(value / max);
            }
        }

        public string upgradeProgressText
        {
            get
            {
                int value = experience - experienceTable[level - 1];
                int max = experienceTable[level] - experienceTable[level - 1];
                // At the top level the text shows the last threshold over itself,
                // "2786485/2786485", instead of a span toward the final entry.
                if (level == experienceTable.Length - 1)
                {
                    value = experienceTable[level - 1];
                    max = experienceTable[level - 1];
                }
                return value + "/" + max;
            }
        }

        public string place
        {
            get
            {
                // Ranks above 3 show as three-digit text such as "007", while the top three show
                // nothing here and take their number from placePicture instead.
                return rank > 3 ? rank.ToString().PadLeft(3, '0') : string.Empty;
            }
        }

        public string placePicture
        {
            get
            {
                return rank > 3 ? " " : rank.ToString();
            }
        }

        public bool applied
        {
            get
            {
                // applied, notApplied and canOperate all require a family other than the player's
                // and that the player has none. canOperate also needs either invitation mode or a
                // family not yet applied to.
                return Singleton<FamilyManager>.instance.myFamily != id && Singleton<FamilyManager>.instance.noFamily && !Singleton<FamilyManager>.instance.invitation && apply != 0;
            }
        }

        public bool notApplied
        {
            get
            {
                return Singleton<FamilyManager>.instance.myFamily != id && Singleton<FamilyManager>.instance.noFamily && !Singleton<FamilyManager>.instance.invitation && apply == 0;
            }
        }

        public bool canOperate
        {
            get
            {
                return Singleton<FamilyManager>.instance.myFamily != id && Singleton<FamilyManager>.instance.noFamily && (Singleton<FamilyManager>.instance.invitation || apply == 0);
            }
        }
        public int TransferHours
        {
            get
            {
                // Returns whole hours, never below 1, so 150 minutes gives 2 and 30 gives 1.
                int Hours = Mathf.Max( 1,TransferMinutes / 60);
                return Hours;
            }
        }

    }

    public List<int> _rankFamilies = new List<int>();
    public List<int> _rankFamiliesTemp = new List<int>();
    public List<int> _invitationFamilies = new List<int>();
    public Dictionary<int, FamilyInformation> _familyInformations = new Dictionary<int, FamilyInformation>();

    public FamilyInformation this[int id]
    {
        get { return _familyInformations.ContainsKey(id) ? _familyInformations[id] : null; }
    }

    public List<int> families
    {
        get
        {
            return Singleton<FamilyManager>.instance.invitation ? _invitationFamilies : _rankFamilies;
        }

        // The getter picks a list by invitation mode, but the setter always replaces the
        // invitation list.
        set
        {
            _invitationFamilies = value;
        }
    }

    public int count
    {
        get { return families.Count; }
    }

    public void Clear()
    {
        _familyInformations.Clear();
        _rankFamilies.Clear();
        _invitationFamilies.Clear();
    }
	/// <summary>
	/// Unlike Clear, this also empties _rankFamiliesTemp and keeps the invitation list.
	/// </summary>
	public void ClearFamilyList()
	{
		_familyInformations.Clear();
		_rankFamilies.Clear();
		_rankFamiliesTemp.Clear();
	}
    public void FAMILY_GET_FAMILY_LIST_ACK(Message msg)
    {
		
		msg.Clear();
        int iFamilyCost = 0;
		int iResult = 0;
		int iCount = 0;
		byte btListType = 0;

		int iFamilyIndex = 0;
        int iTempIndex = 0;
		string strFamilyName = string.Empty;
		int iFamilyPosition = 0;
		string strFamilyLeader = string.Empty;
		int iFamilyExperience = 0;
		int iFamilyMembership = 0;
		int iFamilyMembermax = 0;
		byte btRegisterState = 0;
		byte btFamilyIsignia = 0;

        msg.Pop(ref iFamilyCost).Pop(ref iCount).Pop(ref btListType);
        FamilyCost = iFamilyCost;
        for (int i = 0; i < iCount; i++)
		{
            // iTempIndex becomes the rank and iFamilyPosition is read but not stored; the Pop
            // order must match the message layout.
            msg.Pop(ref iFamilyIndex).Pop(ref iTempIndex).Pop(ref strFamilyName).Pop(ref iFamilyPosition).Pop(ref strFamilyLeader).Pop(ref iFamilyExperience).Pop(ref iFamilyMembership).Pop(ref iFamilyMembermax).Pop(ref btRegisterState).Pop(ref btFamilyIsignia);
          
			FamilyInformation information = new FamilyInformation(strFamilyName, iTempIndex);
			information.id = iFamilyIndex;
			information.name = strFamilyName;
			information.rank = iTempIndex;
			information.leader = strFamilyLeader;
            information.level = (byte)Singleton<FamilyManager>.instance.GetLevel(iFamilyExperience);
			information.experience = iFamilyExperience;
			information.insignia = btFamilyIsignia;
			information.membership = iFamilyMembership;
			information.memberMax = iFamilyMembermax;
			information.apply = btRegisterState;
			information.announcement = string.Empty;
			// The first record for an id is kept, but later duplicates still add their id to
			// _rankFamiliesTemp.
			if (!_familyInformations.ContainsKey(iFamilyIndex))
			{
				_familyInformations.Add(iFamilyIndex, information);
			}

            _rankFamiliesTemp.Add(iFamilyIndex);
		}
        // For list type 0, ids go into _rankFamilies by rank, from 1 up to the temp list's size,
        // so ranks outside that range are left out. Neither list is emptied here, so ids from
        // earlier replies stay included until a clear runs.
        if(btListType == 0)
        {
            for(int rank = 1; rank <= _rankFamiliesTemp.Count; rank++)
            {
                for(int i = 0; i < _rankFamiliesTemp.Count; i++)
                {
                    if(_familyInformations[_rankFamiliesTemp[i]].rank == rank)
                    {
                        _rankFamilies.Add(_rankFamiliesTemp[i]);
                    }
                }
            }
        }

		
    }


}
