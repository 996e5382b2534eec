/*
 * Keeps the pending family applications received from the server, keyed by applicant nickname, and
 * rebuilds them from scratch on each apply-list reply.
 */
using System.Collections.Generic;



public class FamilyApplicationLetterManager : Singleton<FamilyApplicationLetterManager>, ICollectionSingleton
{
    public class ApplicationLetter
    {
        public int userindex;
        public string nickname;
        public byte gender;
        public byte level;
    }

    public Dictionary<string, ApplicationLetter> _applicationLetters = new Dictionary<string, ApplicationLetter>();

    public ApplicationLetter this[string nickname]
    {
        get { return _applicationLetters.ContainsKey(nickname) ? _applicationLetters[nickname] : null; }
    }

    public List<string> nicknames
    {
        // nicknames returns a fresh copy of the keys, and count builds one on every call.
        get { return new List<string>(_applicationLetters.Keys); }
    }

    public int count
    {
        get { return nicknames.Count; }
    }

    public void Clear()
    {
        _applicationLetters.Clear();
    }

    public void FAMILY_APPLY_LIST_ACK(Message msg)
    {
        _applicationLetters.Clear();

        int iResult = 0;
        int iTotal = 0;
        byte btStart = 0;
        int btLength = 0;

        int iUserIndex = 0;
        byte btUserGender = 0;
        string strUserNick = string.Empty;
        int iUserExperience = 0;

        // The Pop order must match the message layout; result and total are read only to move past
        // them.
        msg.Pop(ref iResult).Pop(ref iTotal).Pop(ref btStart).Pop(ref btLength);
        // A start flag of 0 or 1 sets FamilyManager.autoPass; any other value leaves it unchanged.
        if (btStart == 0)
            Singleton<FamilyManager>.instance.autoPass = false;
        else if (btStart == 1)
            Singleton<FamilyManager>.instance.autoPass = true;
        

        for (int i = 0; i < btLength; i++)
        {
            msg.Pop(ref iUserIndex).Pop(ref btUserGender).Pop(ref strUserNick).Pop(ref iUserExperience);

            ApplicationLetter letter = new ApplicationLetter();
            letter.userindex = iUserIndex;
            letter.nickname = strUserNick;
            letter.gender = btUserGender;
			// The level is derived from experience through ModelLocator, and a repeated nickname
			// makes Dictionary.Add throw.
			letter.level = (byte)ModelLocator.getInstance.GetLevel(iUserExperience);

			_applicationLetters.Add(strUserNick, letter);
        }
    }
}
