/*
 * Applies the server's full room-info reply, sends lobby, shop and family-invite requests, and
 * drives the chat panel and the local player's avatar. RM_ALLINFO_ACK reads a room header from a
 * Message in a fixed order, then one record per slot whose count and layout depend on the room
 * type. Each record becomes a User stored in _DiUser and _lookPlayer, and the slot icons, buttons,
 * song label, DJ prefabs and 3D room scene are then set from that data. SetMyBody builds the local
 * player's avatar in playerControl[0] and also writes into _DiUser, so both methods share that
 * map, the user field, by_MySlot and by_MasterSlot. The room type is stored in ModelLocator first,
 * and later checks read it back from there.
 */
using System;
using UnityEngine;

public partial class StateRoom : EventBehaviour
{
    /// <summary>
    /// Every Pop must match the sender's field order exactly, because a single missed or extra read
    /// shifts every later field. Room type 0 or 2 reads 9 slot records with full avatar data. Room
    /// type 1 reads 22 records, and only the first two carry an avatar. Any other room type reads
    /// no records, which leaves nPlayerCount at 0.
    /// </summary>
    private void RM_ALLINFO_ACK(Message msg)
    {
        // Clear is called before the first Pop, as in MSG_FAMILY_INVITE_ACK, so keep it ahead of
        // all the reads.
        msg.Clear();
        // These locals are declared once and shared by every iteration of the slot loops below. A
        // field that a record does not carry keeps the value read for the previous record.
        int nRoomIndex = 0;
        byte byMaxUserCount = 0;
        byte bySlotIndex = 0;
        string szTitle = string.Empty;
        int nMusicID = 0;
        byte byMusicLv = 0;
        int nSceneIndex = 0;
        byte bySlotState = 0;
        byte byMasterSlotIndex = 0;
        byte byIslook = 0;
        string strNickName = string.Empty;
        ushort wLevel = 0;
        byte bySex = 0;
        byte byReady = 0;
        int dwCoats = 0;
        int dwPants = 0;
        int dwBody = 0;
        int dwHair = 0;
        int dwFace = 0;
        int nItemCnt = 0;
        int dwItemCode = 0;
        int wSlotBuf = 0;
        byte byCharmLv = 0;
        byte bySkillLv = 0;
        byte byRoomType = 0;
        byte byRingLevel = 0;
        int dwDJItemCode = 0;
        byte byRandMusic = 0;
        byte byRandMap = 0;
        int nPlayerCount = 0;
        int nDiamondVIP = 0;
        byte byVIP = 0;
        byte byReserved = 0;
        byte byPlatformVIP = 0;
        int nReserved = 0;
        string strReserved = string.Empty;
        byte byRoomState = 0;

        // The header order is room index, max user count, my slot, title, music ID, random-music
        // flag, music level, scene index, random-map flag, master slot, game mode, room type and
        // room state. byGameMode is a field, not a local.
        msg.Pop(out nRoomIndex)
           .Pop(out byMaxUserCount)
           .Pop(out bySlotIndex)
           .Pop(out szTitle)
           .Pop(out nMusicID)
           .Pop(out byRandMusic)
           .Pop(out byMusicLv)
           .Pop(out nSceneIndex)
           .Pop(out byRandMap)
           .Pop(out byMasterSlotIndex)
           .Pop(out byGameMode)
           .Pop(out byRoomType)
           .Pop(out byRoomState);

        // The room type is stored in ModelLocator before the slot loops, because the seat-count
        // checks inside them and the scene loading at the end read it from there.
        ModelLocator.getInstance.byRoomType = byRoomType;

        // byGameMode is set to 1 here, whatever value the header carried.
        byGameMode = 1;
        // Both slots are stored locally and in UserMgr, and the button logic further down compares
        // UserMgr.MySlot against by_MasterSlot.
        by_MySlot = bySlotIndex;
        UserMgr.getInstance.MySlot = bySlotIndex;
        by_MasterSlot = byMasterSlotIndex;
        UserMgr.getInstance.MasterSlot = byMasterSlotIndex;
        UserMgr.getInstance.byMusicLev = byMusicLv;
        ModelLocator.getInstance.byIsMusicRand = byRandMusic;
        ModelLocator.getInstance.byIsMapRand = byRandMap;
        RoomName.text = szTitle;
        RoomNum.text = byMaxUserCount.ToString();
        tweenRoomNameTitle();
        ModelLocator.getInstance.SceneIndex = nSceneIndex;
        danceMode = byMusicLv;
        // The mode sprite name is built from the music level, so byMusicLv 2 gives "Mode2".
        SpriteMode.spriteName = "Mode" + byMusicLv;
        // Room types 0 and 2 have four seats, and room type 1 has two. A player whose slot falls
        // below the seat count sees the look-on button, and anyone else sees the enter button. For
        // example, in room type 1 slot 3 shows the enter button, while in room type 0 the same
        // slot shows look-on.
        if (byRoomType == 0 || byRoomType == 2)
        {
            nPlayerCount = 9;
            if (bySlotIndex < 4)
            {
                ButtonEnter.SetActive(false);
                ButtonLookOn.SetActive(true);
            }
            else
            {
                ButtonEnter.SetActive(true);
                ButtonLookOn.SetActive(false);
            }
        }
        else if (byRoomType == 1)
        {
            nPlayerCount = 22;
            if (bySlotIndex < 2)
            {
                ButtonEnter.SetActive(false);
                ButtonLookOn.SetActive(true);
            }
            else
            {
                ButtonEnter.SetActive(true);
                ButtonLookOn.SetActive(false);
            }
        }

        // The look-player list is emptied first because every record below re-adds its slot.
        Singleton<LookPlayerInformationManager>.instance.Clear();
        if (byRoomType == 0 || byRoomType == 2)
        {
            // Each record opens with a slot index and a ready flag. Only a record with ready set
            // to 1 carries a player body. An empty slot still stores a fresh User in _lookPlayer
            // and adds a look-player entry.
            for (int i = 0; i < nPlayerCount; i++)
            {
                msg.Pop(out byIslook)
                .Pop(out byReady);
                user = new User();
                user.defaultavatar = new int[20];
                user.defaultavatarEft = new int[20];
                if (byReady == 1)
                {
                    // Player fields arrive in this order: VIP data and reserved values, nick,
                    // level, sex, slot state, the five base avatar parts, and then the item count.
                    msg.Pop(out nDiamondVIP)
                    .Pop(out byVIP)
                    .Pop(out byReserved)
                    .Pop(out byPlatformVIP)
                    .Pop(out nReserved)
                    .Pop(out strReserved)
                    .Pop(out strNickName)
                    .Pop(out wLevel)
                    .Pop(out bySex)
                    .Pop(out bySlotState)
                    .Pop(out dwBody)
                    .Pop(out dwHair)
                    .Pop(out dwCoats)
                    .Pop(out dwPants)
                    .Pop(out dwFace)
                    .Pop(out nItemCnt);
                    // In this branch the room type is 0 or 2, so the limit evaluates to 4 and only
                    // seated slots 0 to 3 open their slot state.
                    if (byIslook < (ModelLocator.getInstance.byRoomType == 1 ? 2 : 4))
                    {
                        OpenSlotState(byIslook, false);
                    }
                    bool isWearWholeCoat = false;
                    user.strNick = strNickName;
                    user.diamondvip = nDiamondVIP;
                    user.byVIP = byVIP;
                    user.byPlatformVIP = byPlatformVIP;
                    user.wLevel = wLevel;
                    user.bySex = bySex;
                    // bySlot is what the DJ prefab loop near the end of the method filters on.
                    user.bySlot = byIslook;
                    // The base avatar layout puts body at index 0, hair at 1, coat at 2, pants at
                    // 3 and face at 4. Equipped items later overwrite these by the same index.
                    user.defaultavatar[1] = dwHair;
                    user.defaultavatar[0] = dwBody;
                    user.defaultavatar[2] = dwCoats;
                    user.defaultavatar[3] = dwPants;
                    user.defaultavatar[4] = dwFace;
                    // These per-record pants and coat arrays are indexed by the loop counter i,
                    // not by the slot number.
                    m_ndefaultPantsAll[i] = dwPants;
                    m_ndefaultCoatsAll[i] = dwCoats;

                    if (byIslook < (ModelLocator.getInstance.byRoomType == 1 ? 2 : 4))
                    {
                        // The halo strings are indexed by VIP level, so byVIP must be a valid
                        // index. "0" means the level has no halo, and an effect is only loaded
                        // when the user isn't already wearing one.
                        if (Singleton<VIPManager>.instance.strFoothalo[byVIP] != "0" && !UserMgr.getInstance.isEquipFootHalo(user))
                        {
                            LoadFootEffect(byIslook);
                        }

                        if (Singleton<VIPManager>.instance.strHandhalo[byVIP] != "0" && !UserMgr.getInstance.isEquipHandBand(user))
                        {
                            LoadHandEffect(byIslook);
                        }
                    }

                    // Each item is a code plus a slot buffer. The part index is the item's
                    // smallType modulo 100, so a smallType of 102 lands at index 2, the coat. The
                    // index must stay below 20, the size of the avatar arrays.
                    for (int j = 0; j < nItemCnt; j++)
                    {
                        msg.Pop(out dwItemCode)
                           .Pop(out wSlotBuf);

                        int index = Singleton<ItemInformationManager>.instance[dwItemCode].smallType % 100;
                        // Once a whole-body coat has been applied, any later pants item is dropped
                        // so the coat stays intact.
                        if (isWearWholeCoat && index == 3)
                        {
                            continue;
                        }

                        // A whole-body coat at index 2 clears the pants. Pants arriving while the
                        // current coat is a whole-body coat reset the coat to m_ndefaultCoats. A
                        // normal coat replacing a whole-body coat restores m_ndefaultPants. In
                        // every case the item is then written at its index. Item order matters:
                        // pants that arrive before a whole-body coat are cleared by it, while
                        // pants that arrive after it are skipped.
                        if (index == 2 && UserMgr.getInstance.IsWholeCoat(dwItemCode))
                        {
                            user.defaultavatar[3] = 0;
                            user.defaultavatarEft[3] = 0;
                            isWearWholeCoat = true;
                        }
                        else if (index == 3 && UserMgr.getInstance.IsWholeCoat(user.defaultavatar[2]))
                        {
                            user.defaultavatar[2] = m_ndefaultCoats;
                        }
                        else if (index == 2 && UserMgr.getInstance.IsWholeCoat(user.defaultavatar[2]))
                        {
                            user.defaultavatar[3] = m_ndefaultPants;

                        }

                        user.defaultavatar[index] = dwItemCode;
                        user.defaultavatarEft[index] = dwItemCode;
                    }
                    // Charm level, skill level, ring level and DJ item code follow the item list.
                    msg.Pop(out byCharmLv)
                    .Pop(out bySkillLv)
                    .Pop(out byRingLevel)
                    .Pop(out dwDJItemCode);
                    user.byRingLevel = byRingLevel;
                    user.dwDJItemcode = dwDJItemCode;
                    user.byCharmLv = byCharmLv;
                    // The map is keyed by slot, so a repeated slot replaces the earlier User.
                    if (!_DiUser.ContainsKey(byIslook))
                    {
                        _DiUser.Add(byIslook, user);
                    }
                    else
                    {
                        _DiUser[byIslook] = user;
                    }
                    // Only seated slots have a master icon: slots below 4 in room types 0 and 2,
                    // and slots below 2 otherwise.
                    if (byIslook < (ModelLocator.getInstance.byRoomType == 0 || 2 == ModelLocator.getInstance.byRoomType ? 4 : 2))
                    {
                        if (byMasterSlotIndex == byIslook)
                        {
                            Master[byIslook].spriteName = "Master";
                        }
                        else
                        {
                            Master[byIslook].spriteName = "Empty";
                        }
                    }
                    // The ready icon shows only for a non-master player whose slot state is 1.
                    // MakePixelPerfect resizes the widget to the new sprite.
                    if (byIslook < 4)
                    {
                        if (bySlotState == 1 && byIslook != byMasterSlotIndex)
                        {
                            Ready[byIslook].spriteName = "Readyhead";
                            Ready[byIslook].MakePixelPerfect();
                        }
                        else
                        {
                            Ready[byIslook].spriteName = "Empty";
                            Ready[byIslook].MakePixelPerfect();
                        }
                        // A charm or skill sprite name is a localized prefix plus the level, so
                        // charm level 3 gives that prefix followed by "3". A level of 0 leaves the
                        // icon as it was.
                        if (byCharmLv > 0)
                        {
                            charms[byIslook].alpha = 1;
                            charms[byIslook].spriteName = UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_227] + byCharmLv;
                        }
                        if (bySkillLv > 0)
                        {
                            skills[byIslook].alpha = 1;
                            skills[byIslook].spriteName = UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_228] + bySkillLv;
                        }
                    }
                    if (byRoomType == 1)
                    {
                        if (bySex == 0)
                        {
                            user.defaultavatar[1] = 100029;
                            user.defaultavatar[0] = 100294;
                            user.defaultavatar[2] = 100295;
                            user.defaultavatar[3] = 0;
                            user.defaultavatar[4] = 100296;
                        }
                        else if (bySex == 1)
                        {
                            user.defaultavatar[1] = 100027;
                            user.defaultavatar[0] = 100297;
                            user.defaultavatar[2] = 100298;
                            user.defaultavatar[3] = 100299;
                            user.defaultavatar[4] = 100300;
                        }
                    }
                }
                // _lookPlayer is indexed directly by the slot byte, so the slot from the message
                // must be within that array's bounds.
                _lookPlayer[byIslook] = user;
                Singleton<LookPlayerInformationManager>.instance.AddLookPlayerInformation(byIslook, user.strNick, user.bySex, user.wLevel, byReady, user.byCharmLv, user.byVIP);
            }
            // MarryCondition is hidden for room types 0 and 2 and shown only for room type 1.
            MarryCondition.SetActive(false);
        }
        else if (byRoomType == 1)
        {
            // In the wedding room only records 0 and 1, the two seats, carry the full avatar
            // layout. Later records carry only identity fields, so the two read paths below must
            // stay in step with the sender.
            for (int k = 0; k < nPlayerCount; k++)
            {
                msg.Pop(out byIslook)
                .Pop(out byReady);

                user = new User();
                user.defaultavatar = new int[20];
                user.defaultavatarEft = new int[20];
                if (byReady == 1)
                {
                    //wedding room ##################################################################
                    if (k < 2)
                    {
                        msg.Pop(out nDiamondVIP)
                       .Pop(out byVIP)
                       .Pop(out byReserved)
                       .Pop(out byPlatformVIP)
                       .Pop(out nReserved)
                       .Pop(out strReserved)
                       .Pop(out strNickName)
                       .Pop(out wLevel)
                       .Pop(out bySex)
                       .Pop(out bySlotState)
                       .Pop(out dwBody)
                       .Pop(out dwHair)
                       .Pop(out dwCoats)
                       .Pop(out dwPants)
                       .Pop(out dwFace)
                       .Pop(out nItemCnt);
                        if (byIslook < 2)
                        {
                            OpenSlotState(byIslook, false);
                        }
                        bool isWearWholeCoat = false;
                        // The avatar arrays are allocated again here, so the empty arrays created
                        // just above are replaced before use.
                        user.defaultavatar = new int[20];
                        user.defaultavatarEft = new int[20];
                        user.strNick = strNickName;
                        user.wLevel = wLevel;
                        user.diamondvip = nDiamondVIP;
                        user.byVIP = byVIP;
                        user.bySex = bySex;
                        user.byPlatformVIP = byPlatformVIP;
                        user.defaultavatar[1] = dwHair;
                        user.defaultavatar[0] = dwBody;
                        user.defaultavatar[2] = dwCoats;
                        user.defaultavatar[3] = dwPants;
                        user.defaultavatar[4] = dwFace;
                        // As in the other branch, the base pants and coat are stored by the loop
                        // counter k.
                        m_ndefaultPantsAll[k] = dwPants;
                        m_ndefaultCoatsAll[k] = dwCoats;

                        if (byIslook < (ModelLocator.getInstance.byRoomType == 1 ? 2 : 4))
                        {
                            if (Singleton<VIPManager>.instance.strFoothalo[byVIP] != "0" && !UserMgr.getInstance.isEquipFootHalo(user))
                            {
                                LoadFootEffect(byIslook);
                            }

                            if (Singleton<VIPManager>.instance.strHandhalo[byVIP] != "0" && !UserMgr.getInstance.isEquipHandBand(user))
                            {
                                LoadHandEffect(byIslook);
                            }
                        }

                        for (int j = 0; j < nItemCnt; j++)
                        {
                            msg.Pop(out dwItemCode).Pop(out wSlotBuf);

                            // The same smallType modulo 100 rule maps each item to its part index.
                            // The whole-body coat rules match the other branch.
                            int index = Singleton<ItemInformationManager>.instance[dwItemCode].smallType % 100;
                            if (isWearWholeCoat && index == 3)
                            {
                                continue;
                            }

                            if (index == 2 && UserMgr.getInstance.IsWholeCoat(dwItemCode))
                            {
                                user.defaultavatar[3] = 0;
                                isWearWholeCoat = true;
                            }
                            else if (index == 3 && UserMgr.getInstance.IsWholeCoat(user.defaultavatar[2]))
                            {
                                user.defaultavatar[2] = m_ndefaultCoats;
                            }
                            else if (index == 2 && UserMgr.getInstance.IsWholeCoat(user.defaultavatar[2]))
                            {
                                user.defaultavatar[3] = m_ndefaultPants;
                            }

                            user.defaultavatar[index] = dwItemCode;
                            // In this branch the effect array takes the slot buffer value rather
                            // than the item code.
                            user.defaultavatarEft[index] = wSlotBuf;
                        }
                        msg.Pop(out byCharmLv).Pop(out bySkillLv).Pop(out byRingLevel).Pop(out dwDJItemCode);
                        user.byRingLevel = byRingLevel;
                        user.byCharmLv = byCharmLv;
                        user.dwDJItemcode = dwDJItemCode;
                        if (!_DiUser.ContainsKey(byIslook))
                        {
                            _DiUser.Add(byIslook, user);
                        }
                        else
                        {
                            _DiUser[byIslook] = user;
                        }
                    }
                    else
                    {
                        // A non-seated wedding record stops after sex and has no slot state,
                        // items, charm, skill, ring or DJ fields.
                        msg.Pop(out nDiamondVIP)
                        .Pop(out byVIP)
                        .Pop(out byReserved)
                        .Pop(out byPlatformVIP)
                        .Pop(out nReserved)
                        .Pop(out strReserved)
                        .Pop(out strNickName)
                        .Pop(out wLevel)
                        .Pop(out bySex);
                        user.strNick = strNickName;
                        user.wLevel = wLevel;
                        user.byVIP = byVIP;
                        user.bySex = bySex;
                        user.wLevel = wLevel;
                        user.byPlatformVIP = byPlatformVIP;
                        if (byReady == 1)
                        {
                            Singleton<LookPlayerInformationManager>.instance.AddLookPlayerInformation(byIslook, strNickName, bySex, wLevel, byReady, 1, byVIP);
                        }
                        else
                        {
                            Singleton<LookPlayerInformationManager>.instance.AddLookPlayerInformation((byte)(k + 2), string.Empty, 0, 0, byReady, 1, 0);
                        }
                    }
                    {
                        if (byIslook < (ModelLocator.getInstance.byRoomType == 0 || 2 == ModelLocator.getInstance.byRoomType ? 4 : 2))
                        {
                            if (byMasterSlotIndex == byIslook)
                            {
                                Master[byIslook].spriteName = "Master";
                            }
                            else
                            {
                                Master[byIslook].spriteName = "Empty";
                            }
                        }
                        if (byIslook < 4)
                        {
                            if (bySlotState == 1 && byIslook != byMasterSlotIndex)
                            {
                                Ready[byIslook].spriteName = "Readyhead";
                                Ready[byIslook].MakePixelPerfect();
                            }
                            else
                            {
                                Ready[byIslook].spriteName = "Empty";
                                Ready[byIslook].MakePixelPerfect();
                            }
                            if (byCharmLv > 0)
                            {
                                charms[byIslook].alpha = 1;
                                charms[byIslook].spriteName = UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_227] + byCharmLv;
                            }
                            if (bySkillLv > 0)
                            {
                                skills[byIslook].alpha = 1;
                                skills[byIslook].spriteName = UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_228] + bySkillLv;
                            }
                        }
                        // The wedding room replaces the avatar with a fixed outfit chosen by sex,
                        // 0 or 1. Any other sex value keeps the player's own parts.
                        if (byRoomType == 1)
                        {
                            if (bySex == 0)
                            {
                                user.defaultavatar[1] = 100029;
                                user.defaultavatar[0] = 100294;
                                user.defaultavatar[2] = 100295;
                                user.defaultavatar[3] = 0;
                                user.defaultavatar[4] = 100296;
                            }
                            else if (bySex == 1)
                            {
                                user.defaultavatar[1] = 100027;
                                user.defaultavatar[0] = 100297;
                                user.defaultavatar[2] = 100298;
                                user.defaultavatar[3] = 100299;
                                user.defaultavatar[4] = 100300;
                            }
                        }
                    }
                }
                // Every record, ready or not, ends up in _lookPlayer and the look-player list,
                // keyed by its slot.
                _lookPlayer[byIslook] = user;
                Singleton<LookPlayerInformationManager>.instance.AddLookPlayerInformation(byIslook, user.strNick, user.bySex, user.wLevel, byReady, user.byCharmLv, user.byVIP);
            }
            MarryCondition.SetActive(true);
        }
        // These calls come after both maps are filled, so they see every record from this message.
        SetRoomPlayer(-1);
        SetLookPlayer(-1);
        // These checks run in order, and later ones override earlier ones. A non-master player
        // gets Ready and Charge. Slot 4 and above gets the grey ready button. In the wedding room,
        // slot 2 and above also gets the grey button. For example, in room type 1 a player in slot
        // 3 who is not master first gets Ready, and the third check then greys it out. A master in
        // a seated slot matches none of these checks, so the buttons stay as they were.
        if (UserMgr.getInstance.MySlot != by_MasterSlot)
        {
            BtnStart.SetActive(false);
            BtnReady.SetActive(true);
            BtnCancel.SetActive(false);
            BtnReadyGray.SetActive(false);
            Charge.SetActive(true);
            ChargeOff.SetActive(false);
        }
        if (UserMgr.getInstance.MySlot >= 4)
        {
            BtnStart.SetActive(false);
            BtnReady.SetActive(false);
            BtnCancel.SetActive(false);
            BtnReadyGray.SetActive(true);
            ChargeOff.SetActive(true);
            Charge.SetActive(false);
        }
        if (UserMgr.getInstance.MySlot > 1 && byRoomType == 1)
        {
            BtnStart.SetActive(false);
            BtnReady.SetActive(false);
            BtnCancel.SetActive(false);
            BtnReadyGray.SetActive(true);
            ChargeOff.SetActive(true);
            Charge.SetActive(false);
        }
        // A fixed song shows its title and index looked up by music ID. Each random mode shows a
        // localized tip and sets SongIndex to 0. Any other value leaves the label unchanged.
        if (ModelLocator.getInstance.byIsMusicRand == SongType.NoRandom)
        {
            SongNameLabel.text = Singleton<MusicInfoManager>.instance.GetSongTitleByID(nMusicID);
            ModelLocator.getInstance.SongIndex = Singleton<MusicInfoManager>.instance.GetSongIndexByID(nMusicID);
            ModelLocator.getInstance.SongName = SongNameLabel.text;
        }
        else if (ModelLocator.getInstance.byIsMusicRand == SongType.ALL)
        {
            SongNameLabel.text = UserMgr.getInstance.languageReader[LanguageKey.STATE_ROOM_INTO_ACK_TIP1];
            ModelLocator.getInstance.SongIndex = 0;
            ModelLocator.getInstance.SongName = SongNameLabel.text;
        }
        else if (ModelLocator.getInstance.byIsMusicRand == SongType.NEW)
        {
            SongNameLabel.text = UserMgr.getInstance.languageReader[LanguageKey.STATE_ROOM_INTO_ACK_TIP2];
            ModelLocator.getInstance.SongIndex = 0;
            ModelLocator.getInstance.SongName = SongNameLabel.text;
        }
        else if (ModelLocator.getInstance.byIsMusicRand == SongType.EASY)
        {
            SongNameLabel.text = UserMgr.getInstance.languageReader[LanguageKey.STATE_ROOM_INTO_ACK_TIP3];
            ModelLocator.getInstance.SongIndex = 0;
            ModelLocator.getInstance.SongName = SongNameLabel.text;
        }
        else if (ModelLocator.getInstance.byIsMusicRand == SongType.DIFF)
        {
            SongNameLabel.text = UserMgr.getInstance.languageReader[LanguageKey.STATE_ROOM_INTO_ACK_TIP4];
            ModelLocator.getInstance.SongIndex = 0;
            ModelLocator.getInstance.SongName = SongNameLabel.text;
        }
        SetSceneBtn(nSceneIndex);
        tweenSongNameTitle();
        ModelLocator.getInstance.SceneIndex = nSceneIndex;
        // The waiting panel is hidden only after all room data has been applied.
        PanelWaiting.SetActive(false);
        HideSceneLoad.ShowScene = true;
        // For each seated user with a nonzero DJ item code and an existing player object, the
        // prefab named after that code is loaded under the player's transform, so code 5001 loads
        // "5001".
        foreach (int index in _DiUser.Keys)
        {
            if (_DiUser[index].bySlot < (ModelLocator.getInstance.byRoomType == 1 ? 2 : 4))
            {
                if (_DiUser.ContainsKey(index))
                {
                    if (_DiUser[index].dwDJItemcode != 0 && player[index] != null)
                    {
                        // folder is set on the shared AssetManager right before each LoadAsset,
                        // because other loads in this method change it.
                        Singleton<AssetManager<GameObject>>.instance.folder = "AvatarPart/Prefabs";
                        Singleton<AssetManager<GameObject>>.instance.LoadAsset(this, _DiUser[index].dwDJItemcode.ToString(), OnDJLoadFinish, player[index].transform);
                    }
                }
            }
        }
        LabelLookOnnum.text = Singleton<LookPlayerInformationManager>.instance.LookOnNum().ToString();
        // Each room type has its own 3D scene. The load is skipped when an instance is already
        // present, found through the "(Clone)" suffix Unity adds to instantiated objects.
        // chuanName keeps the requested name for OnSceneLoadFinish.
        if (ModelLocator.getInstance.byRoomType == 0)
        {
            if (GameObject.Find("lovegirl_waitingroom(Clone)") == null)
            {
                chuanName = "lovegirl_waitingroom";
                Singleton<AssetManager<GameObject>>.instance.folder = "Scene3D";
                Singleton<AssetManager<GameObject>>.instance.LoadAsset(this, chuanName, OnSceneLoadFinish, false);
                Singleton<LogManager>.instance.DebugLogWarning("Loading Room 3D");
            }
        }
        else if (ModelLocator.getInstance.byRoomType == 1)
        {
            if (GameObject.Find("weddinghall(Clone)") == null)
            {
                chuanName = "weddinghall";
                Singleton<AssetManager<GameObject>>.instance.folder = "Scene3D";
                Singleton<AssetManager<GameObject>>.instance.LoadAsset(this, chuanName, OnSceneLoadFinish, true);
            }
        }
        else if (ModelLocator.getInstance.byRoomType == 2)
        {
            if (GameObject.Find("wscene(Clone)") == null)
            {
                chuanName = "wscene";
                Singleton<AssetManager<GameObject>>.instance.folder = "Scene3D";
                Singleton<AssetManager<GameObject>>.instance.LoadAsset(this, chuanName, OnSceneLoadFinish, false);
            }
        }
        // The wedding room has only two seats, so the open and closed markers for slots 2 and 3
        // are hidden.
        if (ModelLocator.getInstance.byRoomType == 1)
        {
            CloseSlotGo[2].SetActive(false);
            CloseSlotGo[3].SetActive(false);
            OpenSlotGo[2].SetActive(false);
            OpenSlotGo[3].SetActive(false);
        }
    }

    /// <summary>
    /// Sends the same request as GoToStateShop, but changes no local state itself.
    /// </summary>
    private void GoToStateLobby()
    {
        Singleton<ClientSocket>.instance.SendMessage(1000, 3, new object[] { });
    }

    /// <summary>
    /// The request is sent first. The previous state, next state and load name are then set before
    /// the preload coroutine starts.
    /// </summary>
    private void GoToStateShop()
    {
        Singleton<ClientSocket>.instance.SendMessage(1000, 3, new object[] { });
        ModelLocator.getInstance.PreState = State.StateRoom;
        ModelLocator.getInstance.CurState = State.StateShop;
        ModelLocator.getInstance.LoadName = "Shopping Mall";
        StartCoroutine(Preload.PreloadScene());
    }

    /// <summary>
    /// The chat-signal state is read before re-initializing the panel, which happens by name
    /// through Unity's SendMessage. If the signal was on, tab 1 is unchecked and a click is
    /// simulated on frame 2.
    /// </summary>
    private void OpenChatDlg()
    {
        bool Flag = PanelChat.chatSignal.enabled;
        PanelChat.gameObject.SetActive(true);
        PanelChat.SendMessage("Inital");
        if (Flag)
        {
            PanelChat.chatTypeWords[1].startsChecked = false;
            PanelChat.chatTypeFrames[1].startsChecked = false;
            PanelChat.chatTypeFrames[2].SendMessage("OnClick");
        }
    }

    /// <summary>
    /// The close message is sent only when the panel is active in the hierarchy.
    /// </summary>
    private void CloseChatDlg()
    {
        if (PanelChat.gameObject.activeInHierarchy)
        {
            PanelChat.SendMessage("CloseChatDlg");
        }
    }

    private void SendChatContent()
    {
        PanelChat.SendPublicChatContent(ChatContent);
    }

    /// <summary>
    /// The panel is opened and initialized only if it is not already active, and is then pointed at
    /// the player currently selected in UserMgr.PlayerInfoName.
    /// </summary>
    private void PrivateChat()
    {
        if (!PanelChat.gameObject.activeInHierarchy)
        {
            PanelChat.gameObject.SetActive(true);
            PanelChat.SendMessage("Inital");
        }
        PanelChat.SetPlayer(UserMgr.getInstance.PlayerInfoName);
    }

    /// <summary>
    /// Copies the selected player's name through Android's Java bridge, calling a static copy
    /// method with the current activity, and then shows a confirmation prompt. The Java classes
    /// exist only in an Android build.
    /// </summary>
    private void CopyName()
    {
        AndroidJavaClass baseUtilClass = new AndroidJavaClass("com.unity3d.util.BaseUtil");
        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject current = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        baseUtilClass.CallStatic("copy", current, UserMgr.getInstance.PlayerInfoName);
        PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.STATE_LOBBY_COPY_NAME_TIP], new Vector3(0, 90, -250),
            PanelNotice.transform.parent.gameObject, 0, 0, null);
    }

    /// <summary>
    /// Sends a family invite carrying the selected player's name. The server's reply is handled by
    /// MSG_FAMILY_INVITE_ACK.
    /// </summary>
    private void FamilyInvite()
    {
        Singleton<ClientSocket>.instance.SendMessage(5500, 8,
            new object[] { UserMgr.getInstance.PlayerInfoName });
    }

    /// <summary>
    /// The result code chooses the prompt text. Code 0 is the only one followed by a family name,
    /// which is formatted into TIP1. Codes 2 and 3 both show TIP3, and any code above 8 or below 0
    /// shows TIP9. For example, nResg 5 shows TIP5.
    /// </summary>
    private void MSG_FAMILY_INVITE_ACK(Message msg)
    {
        msg.Clear();
        int nResg = 0;
        string szFamilyName = string.Empty;
        msg.Pop(out nResg);
        if (nResg == 0)
        {
            msg.Pop(out szFamilyName);
            PromptDlg.getInstance.init(
                string.Format(UserMgr.getInstance.languageReader[LanguageKey.STATE_LOBBY_FAMILY_INVITE_ACK_TIP1], szFamilyName),
            new Vector3(0, 90, -250), PanelNotice.transform.parent.gameObject, 0, 0, null);
        }
        else if (nResg == 1)
        {
            PromptDlg.getInstance.init(
                UserMgr.getInstance.languageReader[LanguageKey.STATE_LOBBY_FAMILY_INVITE_ACK_TIP2],
            new Vector3(0, 90, -250), PanelNotice.transform.parent.gameObject, 0, 0, null);
        }
        else if (nResg == 2)
        {
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.STATE_LOBBY_FAMILY_INVITE_ACK_TIP3],
                new Vector3(0, 90, -250), PanelNotice.transform.parent.gameObject, 0, 0, null);
        }
        else if (nResg == 3)
        {
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.STATE_LOBBY_FAMILY_INVITE_ACK_TIP3],
                new Vector3(0, 90, -250), PanelNotice.transform.parent.gameObject, 0, 0, null);
        }
        else if (nResg == 4)
        {
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.STATE_LOBBY_FAMILY_INVITE_ACK_TIP4],
                new Vector3(0, 90, -250), PanelNotice.transform.parent.gameObject, 0, 0, null);
        }
        else if (nResg == 5)
        {
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.STATE_LOBBY_FAMILY_INVITE_ACK_TIP5],
                new Vector3(0, 90, -250), PanelNotice.transform.parent.gameObject, 0, 0, null);
        }
        else if (nResg == 6)
        {
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.STATE_LOBBY_FAMILY_INVITE_ACK_TIP6],
                new Vector3(0, 90, -250), PanelNotice.transform.parent.gameObject, 0, 0, null);
        }
        else if (nResg == 7)
        {
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.STATE_LOBBY_FAMILY_INVITE_ACK_TIP7],
                new Vector3(0, 90, -250), PanelNotice.transform.parent.gameObject, 0, 0, null);
        }
        else if (nResg == 8)
        {
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.STATE_LOBBY_FAMILY_INVITE_ACK_TIP8],
                new Vector3(0, 90, -250), PanelNotice.transform.parent.gameObject, 0, 0, null);
        }
        else
        {
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.STATE_LOBBY_FAMILY_INVITE_ACK_TIP9],
                new Vector3(0, 90, -250), PanelNotice.transform.parent.gameObject, 0, 0, null);
        }
    }

    private void ResetPopupMask()
    {
        PanelChat.ResetPopupMask();
    }

    private void OnIconTouch(string touchPlayer)
    {
        PanelChat.OnIconTouch(touchPlayer);
    }

    /// <summary>
    /// Builds the local player's avatar in view slot 0, puts the local player's User into _DiUser
    /// at by_MySlot, and resets the master slot to 0 in both places.
    /// </summary>
    private void SetMyBody()
    {
        UserMgr.getInstance.MySlot = by_MySlot;
        by_MasterSlot = 0;
        UserMgr.getInstance.MasterSlot = by_MasterSlot;
        PlayerField field = new PlayerField();
        field.PlayerName = UserMgr.getInstance.UserName;
        // Each part index below MAX_PLANET is copied from UserMgr, so MAX_PLANET must not exceed
        // the size of the part arrays, which is 20 for the User arrays.
        for (int i = 0; i < MAX_PLANET; i++)
        {
            field.parts[i] = UserMgr.getInstance.GetAvatar(i);
            field.partsEft[i] = UserMgr.getInstance.GetAvatarEft(i);
        }

        // When no pants are equipped and the coat is not a whole-body coat, default pants are
        // filled in so the legs are covered.
        if (!UserMgr.getInstance.IsWholeCoat(UserMgr.getInstance.GetAvatar(2)) && UserMgr.getInstance.GetAvatar(3) == 0)
        {
            field.parts[3] = m_ndefaultPants;
        }
        if (UserMgr.getInstance.GetAvatar(3) == 0 && !UserMgr.getInstance.IsWholeCoat(UserMgr.getInstance.GetAvatar(2)))
        {
            field.parts[3] = m_ndefaultPants;
        }
        // In the wedding room the same fixed outfits by gender used for other players replace the
        // local player's parts.
        if (ModelLocator.getInstance.byRoomType == 1)
        {
            if (UserMgr.getInstance.Gender == 0)
            {
                field.parts[1] = 100029;
                field.parts[0] = 100294;
                field.parts[2] = 100295;
                field.parts[3] = 0;
                field.parts[4] = 100296;
            }
            else if (UserMgr.getInstance.Gender == 1)
            {
                field.parts[1] = 100027;
                field.parts[0] = 100297;
                field.parts[2] = 100298;
                field.parts[3] = 100299;
                field.parts[4] = 100300;
            }
        }
        // Sex and VIP level are sent to the control before Create, so the avatar is built with
        // them already set.
        playerControl[0].SendMessage("SetSex", UserMgr.getInstance.Gender);
        playerControl[0].SendMessage("SetVIPNewLevel", UserMgr.getInstance.nVIPNew);
        playerControl[0].SendMessage("Create", field);
        // Gender 1 uses "man_daiji" and any other value uses "woman_daiji". An avatar-specific
        // motion name takes precedence when it is non-empty.
        string MyMotionName = UserMgr.getInstance.Gender == 1 ? "man_daiji" : "woman_daiji";
        string avatarMotionName = Singleton<AvatarInformationManager>.instance.GetMotionName(field.parts);
        MyMotionName = string.IsNullOrEmpty(avatarMotionName) ? MyMotionName : avatarMotionName;
        SetPlayerMotion(0, UserMgr.getInstance.Gender, MyMotionName);
        avtShow[0].avatar = playerControl[0].GetComponent<PlayerControl>().player;
        avtShow[0].ClickTarget = (playerControl[0]);
        // The displayed name is the VIP colour string for the player's VIP level followed by the
        // user name, so byVIP must be a valid index into strColor.
        name[0].text = Singleton<VIPManager>.instance.strColor[UserMgr.getInstance.byVIP] + UserMgr.getInstance.UserName;
        playerCharmDes[0].SetActive(true);
        playerCharmDes[0].GetComponent<PlayerCharm>().SetOtherPlayerData(UserMgr.getInstance._byCharmLevel);
        playerCharmDes[0].GetComponent<PlayerCharm>().SetVIPIcon(UserMgr.getInstance.byVIP, UserMgr.getInstance.byPlatformVIP, UserMgr.getInstance.nVIPNew);
        // The ring picture is shown only when byCoupleState is 2.
        if (UserMgr.getInstance.byCoupleState == 2)
        {
            SetRingPic(0, UserMgr.getInstance.nRingLevel);
        }
        int nRandom = UnityEngine.Random.Range(0, 6);
        user = new User();
        user.defaultavatar = new int[20];
        user.defaultavatarEft = new int[20];
        user.strNick = UserMgr.getInstance.UserName;
        user.bySex = UserMgr.getInstance.Gender;
        user.byVIP = UserMgr.getInstance.byVIP;
        user.diamondvip = UserMgr.getInstance.nVIPNew;
        user.byRingLevel = UserMgr.getInstance.nRingLevel;
        user.byCharmLv = UserMgr.getInstance._byCharmLevel;
        user.dwDJItemcode = UserMgr.getInstance.dwDJItemcode;
        for (int i = 0; i < MAX_PLANET; i++)
        {
            user.defaultavatar[i] = UserMgr.getInstance.GetAvatar(i);
            user.defaultavatarEft[i] = UserMgr.getInstance.GetAvatarEft(i);
        }
        // The local player's entry is inserted or replaced at by_MySlot, so a later RM_ALLINFO_ACK
        // record for that slot overwrites it.
        if (!_DiUser.ContainsKey(by_MySlot))
        {
            _DiUser.Add(by_MySlot, user);
        }
        else
        {
            _DiUser[by_MySlot] = user;
        }

        // by_MasterSlot is 0 at this point, so the seat check passes and the DJ prefab is parented
        // under player[0].
        if (UserMgr.getInstance.dwDJItemcode != 0)
        {
            if (by_MasterSlot < (ModelLocator.getInstance.byRoomType == 1 ? 2 : 4))
            {
                Singleton<AssetManager<GameObject>>.instance.folder = "AvatarPart/Prefabs";
                Singleton<AssetManager<GameObject>>.instance.LoadAsset(this, UserMgr.getInstance.dwDJItemcode.ToString(), OnDJLoadFinish, player[by_MasterSlot].transform);
            }
        }
    }
}
