/// <summary>
/// StateRoom.cs
/// Room Page Script Class
/// </summary>
public partial class StateRoom : EventBehaviour
{
    /// <summary>
    /// 进入房间返回
    /// </summary>
    /// <param name="msg"></param>
    private void MSG_INTO_ACK(Message msg)
    {
        // Reading starts with Clear before the first Pop, as in every other message handler in
        // this program.
        msg.Clear();

        // nResult is the first field. 0 means the player entered the room and the whole room
        // description follows. Values 1 to 4 each show their own prompt, and any other value shows
        // nothing. The code after the result chain runs for every result: the 3D scene check,
        // hiding PanelWaiting, the look-on count and the team-mode slot hiding.
        int nResult = 0;
        msg.Pop<int>(ref nResult);
        //进入成功
        if (nResult == 0)
        {
            //房间编号
            byte bylroom = 0;
            //房间名字
            string sroom = string.Empty;
            // These room-level values are filled from the header pop below. Their declaration
            // order differs from the wire order, so follow the Pop chain when the layout changes.
            int nSongCode = 0;
            byte nModeLevel = 0;
            int nMapCode = 0;
            byte byIsMusicRand = 0;
            byte byMapRand = 0;
            byte byMySlot = 0;
            byte byMasterSlot = 0;
            byte byPlayers = 0;
            byte byRoomType = 0;
            byte byAngle = 0;

            //玩家信息
            int nDiamondVIP = 0;
            // These per-player values are declared once, outside the seat loops. Each sitting
            // entry overwrites them with its own pop, so a value is only meaningful right after
            // the pop that fills it.
            byte byVIP = 0;
            byte byVipShowInfo = 0;
            byte byPlatformVIP = 0;
            int dwExchangeCode = 0;
            string strExchangeCode = string.Empty;
            string strNickName = string.Empty;
            ushort wLevel = 0;
            byte bySex = 0;
            byte byEquipState = 0;
            int dwAvatarFoot = 0;
            int dwAvatarHand = 0;
            int dwAvatarCoat = 0;
            int dwAvatarPants = 0;
            int dwAvatarFace = 0;
            int nItemNumber = 0;
            int dwAvatar = 0;
            int dwAvatarEft = 0;
            byte byCharmLv = 0;
            byte byCleanSkillLevel = 0;
            byte byRingLevel = 0;
            int dwDJItemcode = 0;

            // Header layout: u8 room number, u8 my slot, str title, i32 song code, u8 music-random
            // flag, u8 mode level, i32 map code, u8 map-random flag, u8 master slot, u8 game mode
            // (popped straight into the byGameMode field), u8 room type, u8 angle. Every field
            // must be popped in this order, even ones not used later such as byAngle, or every
            // later read shifts.
            msg.Pop<byte>(ref bylroom)
            .Pop<byte>(ref byMySlot)
            .Pop<string>(ref sroom)
            .Pop<int>(ref nSongCode)
            .Pop<byte>(ref byIsMusicRand)
            .Pop<byte>(ref nModeLevel)
            .Pop<int>(ref nMapCode)
            .Pop<byte>(ref byMapRand)
            .Pop<byte>(ref byMasterSlot)
            .Pop<byte>(ref byGameMode)
            .Pop<byte>(ref byRoomType)
            .Pop<byte>(ref byAngle);
            //模式
            SpriteMode.spriteName = "Mode" + nModeLevel;

            #region 为VIP玩家初始化房间左侧聊天区域(进入时候的聊天信息)
            // isChat is indexed by the local player's own VIP level. If that flag is set, a
            // greeting is posted to the current chat tab before any seat is parsed. UserMgr.byVIP
            // must be a valid index into VIPManager's tables; the same holds for isRoomIntoMusic,
            // isWaitMotion and strFoothalo below.
            if (Singleton<VIPManager>.instance.isChat[UserMgr.getInstance.byVIP] == true)
            {
                //初始化左侧聊天
                PanelChat.Awake();
                // htmlcontainer is the container of the Current chat type. The greeting goes
                // through it, while the public container is also adjusted around the call.
                HtmlContainer htmlcontainer = PanelChat.chatContainers[(int)RoomChatDlg.ChatType.Current];
                // The parser and nickname colour of the public container are saved here before
                // they are replaced. This lets them be put back after the greeting is posted.
                HtmlContainer.HtmlParse parse = PanelChat.publicChatContainer.htmlParse;
                UnityEngine.Color colorPublic = PanelChat.publicChatContainer.nicknameColor;
                // For the greeting only, both containers get no HTML parser and a pure red
                // nickname colour (1, 0, 0). Saving must come before these writes, or the restore
                // at the end would put back null and red.
                PanelChat.publicChatContainer.htmlParse = null;
                PanelChat.publicChatContainer.nicknameColor = new UnityEngine.Color(1.0f, 0.0f, 0.0f);
                //房间链接的Html解析器
                HtmlContainer.HtmlParse parse2 = htmlcontainer.htmlParse;
                // The Current container's colour is saved the same way as the public one, so both
                // can be restored independently.
                UnityEngine.Color color2 = htmlcontainer.nicknameColor;
                htmlcontainer.htmlParse = null;
                htmlcontainer.nicknameColor = new UnityEngine.Color(1.0f, 0.0f, 0.0f);

                // The tip text is formatted with three arguments. With byVIP 3 and nVIPNew 1,
                // these are "vip3", the local user name, and "vipnew1".
                string strB = string.Format(UserMgr.getInstance.languageReader[LanguageKey.STATE_ROOM_START_TIP2],
                    "vip" + UserMgr.getInstance.byVIP.ToString(),
                    UserMgr.getInstance.UserName,
                    "vipnew" + UserMgr.getInstance.nVIPNew.ToString());

                // The greeting is posted as Current chat, with STATE_ROOM_START_TIP1 as the first
                // text and the formatted string as the second. The three trailing arguments are
                // passed as 0.
                PanelChat.Chat(RoomChatDlg.ChatType.Current, UserMgr.getInstance.languageReader[LanguageKey.STATE_ROOM_START_TIP1], strB, 0, 0, 0);
                //恢复公共链接的Html解析器
                PanelChat.publicChatContainer.htmlParse = parse;
                PanelChat.publicChatContainer.nicknameColor = colorPublic;

                //恢复房间链接的Html解析器
                htmlcontainer.htmlParse = parse2;
                // The Current container is restored last. Both containers now match their state
                // from before this block.
                htmlcontainer.nicknameColor = color2;
            }
            #endregion

            //房间类型 
            ModelLocator.getInstance.byRoomType = byRoomType;

            //以便能进入1人1人的房间
            byGameMode = 1;
            // ModelLocator.byRoomType, stored just above, is what the seat loops, the DJ loading
            // and the 3D scene loading test later. It must therefore be set before them. The game
            // mode read from the header has just been replaced by 1. The two slot numbers are kept
            // both in this class's fields and on UserMgr.
            by_MySlot = byMySlot;
            UserMgr.getInstance.MySlot = byMySlot;
            by_MasterSlot = byMasterSlot;
            UserMgr.getInstance.MasterSlot = byMasterSlot;

            //歌曲难度
            UserMgr.getInstance.byMusicLev = (byte)nModeLevel;

            //随机选择歌曲
            ModelLocator.getInstance.byIsMusicRand = byIsMusicRand;
            // Both random flags go to ModelLocator. byIsMusicRand is compared with the SongType
            // values further down to choose the song label.
            ModelLocator.getInstance.byIsMapRand = byMapRand;

            #region 为VIP玩家初始化房间大厅播放歌曲
            // The room music is loaded only if the local player's VIP level has the room-entry
            // music flag.
            if (Singleton<VIPManager>.instance.isRoomIntoMusic[UserMgr.getInstance.byVIP] == true)
            {
                LoadVIPMusic();
            }
            #endregion
            RoomName.text = sroom;
            RoomNum.text = bylroom.ToString();
            // The labels are filled before the title tween starts, so the tween shows the new room
            // name and number.
            tweenRoomNameTitle();

            #region 按房间类型设置人数和按钮

            //某些房间类型加入的最大人数有变动
            if (byRoomType == (byte)ModelLocator.ROOM_TYPE.STAR || byRoomType == (byte)ModelLocator.ROOM_TYPE.WW)
            {
                // In STAR and WW rooms the seat list has 9 entries, and slots 0 to 3 are the
                // dancing seats. With byMySlot 2, ButtonLookOn and Charge are shown. With byMySlot
                // 6, ButtonEnter and ChargeOff are shown instead.
                byPlayers = 9;

                if (byMySlot < 4)
                {
                    ButtonEnter.SetActive(false);
                    ButtonLookOn.SetActive(true);
                    Charge.SetActive(true);
                    ChargeOff.SetActive(false);
                }
                else
                {
                    ButtonEnter.SetActive(true);
                    ButtonLookOn.SetActive(false);
                    ChargeOff.SetActive(true);
                    Charge.SetActive(false);
                }
            }
            else if (byRoomType == (byte)ModelLocator.ROOM_TYPE.TEAM_MODE)
            {
                // Team rooms use a 2-seat cutoff, but the team loop below reads its 2 entries with
                // a literal 2 rather than byPlayers. For any other room type, byPlayers stays 0
                // and this block sets no buttons.
                byPlayers = 2;
                if (byMySlot < 2)
                {
                    ButtonEnter.SetActive(false);
                    ButtonLookOn.SetActive(true);
                    Charge.SetActive(true);
                    ChargeOff.SetActive(false);
                }
                else
                {
                    ButtonEnter.SetActive(true);
                    ButtonLookOn.SetActive(false);
                    ChargeOff.SetActive(true);
                    Charge.SetActive(false);
                }
            }

            #endregion

            // Both player stores are emptied before refilling. Otherwise seats from an earlier
            // room entry would stay listed next to the new ones.
            Singleton<LookPlayerInformationManager>.instance.Clear();
            _lookPlayer.Clear();

            // Each of the byPlayers entries starts with u8 slot and u8 state. Only a SITING entry
            // carries a player block after these; EMPTY and USED entries carry nothing more. A
            // state matching no case pops nothing further.
            if (byRoomType == (byte)ModelLocator.ROOM_TYPE.STAR ||
                byRoomType == (byte)ModelLocator.ROOM_TYPE.WW)
            {
                for (int i = 0; i < byPlayers; ++i)
                {
                    byte byslot = 0;
                    byte bystate = 0;

                    msg.Pop<byte>(ref byslot)
                        .Pop<byte>(ref bystate);

                    // A fresh User is built for every entry, including empty ones, and stored in
                    // _lookPlayer in all cases. defaultavatar uses index 0 for foot, 1 for hand, 2
                    // for coat, 3 for pants and 4 for face. MAX_PLANET must exceed every index
                    // written, including the bypos values computed from items.
                    user = new User();
                    user.defaultavatar = new int[MAX_PLANET];
                    user.defaultavatarEft = new int[MAX_PLANET];

                    #region 更新每个玩家的状态
                    // The state decides what is read next and which slot markers change.
                    switch (bystate)
                    {
                        //空
                        case (byte)PlayerStateType.CONST_USERSTATE_EMPTY:
                            {
                                // Only slots 0 to 3 have open/closed markers here. Higher slots in
                                // the 9-entry list change no marker.
                                if (byslot < 4)
                                {
                                    OpenSlotGo[byslot].SetActive(true);
                                    CloseSlotGo[byslot].SetActive(false);
                                }
                            }
                            // An empty seat shows the open marker; a used-but-unoccupied seat
                            // shows the closed one.
                            break;
                        //使用
                        case (byte)PlayerStateType.CONST_USERSTATE_USED:
                            {
                                if (byslot < 4)
                                {
                                    OpenSlotGo[byslot].SetActive(false);
                                    CloseSlotGo[byslot].SetActive(true);
                                }
                            }
                            break;
                        //坐那 player
                        case (byte)PlayerStateType.CONST_USERSTATE_SITING:
                            {
                                // isWholeCoat records whether this player's item list has had a
                                // whole-coat item so far. Once set, later pants items are skipped.
                                bool isWholeCoat = false;
                                OpenSlotState(i, false);

                                #region  把数据放入user里
                                // Player block layout: i32 diamond VIP, u8 VIP, u8 VIP show info,
                                // u8 platform VIP, i32 exchange code, str exchange code, str
                                // nickname, u16 level, u8 sex, u8 equip state (the ready flag),
                                // then five i32 default parts (foot, hand, coat, pants, face),
                                // then i32 item count. Unused fields are still popped to keep the
                                // read position aligned.
                                msg.Pop<int>(ref nDiamondVIP)
                                .Pop<byte>(ref byVIP)
                                .Pop<byte>(ref byVipShowInfo)
                                .Pop<byte>(ref byPlatformVIP)
                                .Pop<int>(ref dwExchangeCode)
                                .Pop<string>(ref strExchangeCode)
                                .Pop<string>(ref strNickName)
                                .Pop<ushort>(ref wLevel)
                                .Pop<byte>(ref bySex)
                                .Pop<byte>(ref byEquipState)
                                .Pop<int>(ref dwAvatarFoot)
                                .Pop<int>(ref dwAvatarHand)
                                .Pop<int>(ref dwAvatarCoat)
                                .Pop<int>(ref dwAvatarPants)
                                .Pop<int>(ref dwAvatarFace)
                                .Pop<int>(ref nItemNumber);
                                // The nickname and level stored here are also what the look-on
                                // list receives after the switch.
                                user.strNick = strNickName;
                                user.wLevel = wLevel; 
                                user.diamondvip = nDiamondVIP;
                                user.byVIP = byVIP;
                                user.byPlatformVIP = byPlatformVIP;
                                user.bySex = bySex;
                                user.bySlot = byslot;
                                user.defaultavatar[1] = dwAvatarHand;
                                user.defaultavatar[0] = dwAvatarFoot;
                                user.defaultavatar[2] = dwAvatarCoat;
                                user.defaultavatar[3] = dwAvatarPants;
                                user.defaultavatar[4] = dwAvatarFace;

                                // The wire defaults for pants and coat are kept per loop index i
                                // before the item list can override them in the User.
                                m_ndefaultPantsAll[i] = dwAvatarPants;
                                m_ndefaultCoatsAll[i] = dwAvatarCoat;

                                // The foot effect is loaded for another player in a dancing seat
                                // whose VIP level has a foot halo entry other than "0" and who
                                // wears no foot halo. The local player is excluded by nickname,
                                // because their own foot effect is handled near the end.
                                if (byslot < (ModelLocator.getInstance.byRoomType == (byte)ModelLocator.ROOM_TYPE.TEAM_MODE ? 2 : 4) && //小于玩家上限
                                    Singleton<VIPManager>.instance.strFoothalo[byVIP] != "0" &&//VIP
                                     strNickName != UserMgr.getInstance.UserName &&//不是自己
                                    !UserMgr.getInstance.isEquipFootHalo(user))//没穿脚套
                                {
                                    LoadFootEffect(byslot);
                                }

                                // Unlike the foot check, the hand check has no nickname test, so
                                // it also applies to the local player's seat.
                                if (byslot < (ModelLocator.getInstance.byRoomType == (byte)ModelLocator.ROOM_TYPE.TEAM_MODE ? 2 : 4) && //小于玩家上限
                                   Singleton<VIPManager>.instance.strHandhalo[byVIP] != "0" &&//VIP
                                    !UserMgr.getInstance.isEquipHandBand(user))//没戴手环
                                {
                                    LoadHandEffect(byslot);
                                }

                                // Each of the nItemNumber items is an i32 item code and an i32
                                // effect code. The target index is smallType % 100; an item with
                                // smallType 103 goes to index 3 (pants). A whole-coat item at
                                // index 2 clears pants. For example, with defaults coat W (a whole
                                // coat) and pants 0, a later coat item C first resets pants to
                                // m_ndefaultPants and then replaces W with C.
                                for (int j = 0; j < nItemNumber; j++)
                                {
                                    msg.Pop<int>(ref dwAvatar).Pop<int>(ref dwAvatarEft);
                                    int bypos = Singleton<ItemInformationManager>.instance[dwAvatar].smallType % 100;

                                    //是否是套装
                                    if (isWholeCoat && bypos == (int)ITEM.AVATARTYPE.PANTS)
                                    {
                                        // A pants item after a whole coat is dropped, so pants
                                        // stay at 0.
                                        continue;
                                    }


                                    //是套装
                                    if (bypos == 2 && UserMgr.getInstance.IsWholeCoat(dwAvatar))
                                    {
                                        // Index 2 is where the wire coat default is stored. A
                                        // whole coat there zeroes the pants item and its effect.
                                        user.defaultavatar[(int)ITEM.AVATARTYPE.PANTS] = 0;
                                        user.defaultavatarEft[(int)ITEM.AVATARTYPE.PANTS] = 0;
                                        isWholeCoat = true;
                                    }


                                    //当前是套装，并且裤子被换了，给默认上衣
                                    else if (bypos == (int)ITEM.AVATARTYPE.PANTS && UserMgr.getInstance.IsWholeCoat(user.defaultavatar[(int)ITEM.AVATARTYPE.COAT]))
                                    {
                                        // The current coat is a whole coat and pants arrive, so
                                        // the coat falls back to m_ndefaultCoats and the pants
                                        // take their place below.
                                        user.defaultavatar[(int)ITEM.AVATARTYPE.COAT] = m_ndefaultCoats;
                                    }

                                    //当前是套装。并且上衣被换了，给默认裤子
                                    else if (bypos == (int)ITEM.AVATARTYPE.COAT && UserMgr.getInstance.IsWholeCoat(user.defaultavatar[(int)ITEM.AVATARTYPE.COAT]))
                                    {
                                        user.defaultavatar[(int)ITEM.AVATARTYPE.PANTS] = m_ndefaultPants;
                                    }

                                    // Every item that was not skipped overwrites its index, after
                                    // any whole-coat adjustment above.
                                    user.defaultavatar[bypos] = dwAvatar;
                                    user.defaultavatarEft[bypos] = dwAvatarEft;

                                }

                                // Four fields follow the item list: u8 charm level, u8 clean-skill
                                // level, u8 ring level, i32 DJ item code.
                                msg.Pop<byte>(ref byCharmLv)//名望
                                .Pop<byte>(ref byCleanSkillLevel)
                                .Pop<byte>(ref byRingLevel)//环数
                                .Pop<int>(ref dwDJItemcode);
                                user.byRingLevel = byRingLevel;
                                user.dwDJItemcode = dwDJItemcode;
                                user.byCharmLv = byCharmLv;

                                // _DiUser is keyed by the loop index i, not the slot. Add would
                                // throw on an existing key, so a repeated index replaces the
                                // stored User instead. The DJ loading at the end uses these keys
                                // to index player[].
                                if (!_DiUser.ContainsKey(i))
                                {
                                    _DiUser.Add(i, user);
                                }
                                else
                                {
                                    _DiUser[i] = user;
                                }
                                #endregion

                                // This is called after the User is stored in _DiUser, but before
                                // the team outfit override at the end of this case.
                                SetRoomPlayer(byslot);

                                // byon is the dancing-seat cutoff: 2 in team rooms and 4
                                // otherwise. It is tested against ModelLocator.byRoomType, which
                                // was set from this message's room type. MarryCondition is shown
                                // only for team rooms, and is set again for each sitting player.
                                int byon = 0;
                                if (ModelLocator.getInstance.byRoomType == (int)ModelLocator.ROOM_TYPE.TEAM_MODE)
                                {
                                    byon = 2;
                                    MarryCondition.SetActive(true);
                                }
                                else
                                {
                                    byon = 4;
                                    MarryCondition.SetActive(false);
                                }

                                if (byslot < byon)
                                {
                                    // Only the master slot gets the "Master" sprite. Every other
                                    // sitting dancer gets "Empty", which clears any crown left
                                    // from before.
                                    if (byMasterSlot == byslot)
                                    {
                                        //房主
                                        Master[byslot].spriteName = "Master";
                                    }
                                    else
                                    {
                                        Master[byslot].spriteName = "Empty";
                                    }
                                }

                                //房间slot小于4
                                if (byslot < 4)
                                {
                                    // The ready head icon shows when the equip state is 1, except
                                    // on the master's seat. The master never shows ready.
                                    if (byEquipState == 1 && byslot != byMasterSlot)
                                    {
                                        Ready[byslot].spriteName = "Readyhead";
                                        Ready[byslot].MakePixelPerfect();
                                    }
                                    else
                                    {
                                        Ready[byslot].spriteName = "Empty";
                                        Ready[byslot].MakePixelPerfect();
                                    }

                                    //名望
                                    if (byCharmLv > 0)
                                    {
                                        //点亮名望
                                        charms[byslot].alpha = 1.0f;
                                        // The sprite name is the language text plus the level. For
                                        // level 3, the key-218 text is followed by "3". When the
                                        // level is 0, the sprite and alpha are left as they were.
                                        charms[byslot].spriteName = UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_218] + byCharmLv;
                                    }

                                    //技能
                                    if (byCleanSkillLevel > 0)
                                    {
                                        //点亮
                                        skills[byslot].alpha = 1.0f;
                                        // The skill badge is built the same way from the key-219
                                        // text and the clean-skill level.
                                        skills[byslot].spriteName = UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_219] + byCleanSkillLevel;
                                    }

                                    if (strNickName != UserMgr.getInstance.UserName)
                                    {
                                        // Every sitting dancer except the local player, matched by
                                        // nickname, is added as a teammate.
                                        Singleton<PlayerInformationManager>.instance.AddPlayerInformation(PlayerInformationManager.PlayerType.teammate, strNickName);
                                    }
                                }

                                // For team rooms, the outfit is replaced by fixed item codes
                                // chosen by sex, after the sprites and SetRoomPlayer above have
                                // run. A sex value other than FEMALE or MALE keeps the outfit
                                // parsed from the message.
                                if (byRoomType == (byte)ModelLocator.ROOM_TYPE.TEAM_MODE)
                                {
                                    if (bySex == (byte)ITEM.SEXTYPE.FEMALE)
                                    {
                                        user.defaultavatar[(int)ITEM.AVATARTYPE.HAND] = 100029;
                                        user.defaultavatar[(int)ITEM.AVATARTYPE.FOOT] = 100294;
                                        user.defaultavatar[(int)ITEM.AVATARTYPE.COAT] = 100295;
                                        user.defaultavatar[(int)ITEM.AVATARTYPE.PANTS] = 0;
                                        user.defaultavatar[(int)ITEM.AVATARTYPE.FACE] = 100296;
                                    }
                                    else if (bySex == (byte)ITEM.SEXTYPE.MALE)
                                    {
                                        user.defaultavatar[(int)ITEM.AVATARTYPE.HAND] = 100027;
                                        user.defaultavatar[(int)ITEM.AVATARTYPE.FOOT] = 100297;
                                        user.defaultavatar[(int)ITEM.AVATARTYPE.COAT] = 100298;
                                        user.defaultavatar[(int)ITEM.AVATARTYPE.PANTS] = 100299;
                                        user.defaultavatar[(int)ITEM.AVATARTYPE.FACE] = 100300;
                                    }
                                }
                            }
                            break;
                    }
                    #endregion

                    // Every entry is stored by its wire slot, including empty ones with a blank
                    // User. The VIP wait motion below reads _lookPlayer[byMySlot], so the local
                    // slot must be one of the entries.
                    _lookPlayer[byslot] = user; //观众

                    // The look-on manager gets one record per entry, with the state popped for it.
                    Singleton<LookPlayerInformationManager>.instance.AddLookPlayerInformation(byslot, user.strNick, user.bySex, user.wLevel, bystate, user.byCharmLv, user.byVIP);

                    // This is called for every entry, occupied or not.
                    SetLookPlayer(byslot);
                }
            }
            else if (byRoomType == (byte)ModelLocator.ROOM_TYPE.TEAM_MODE)
            {
                // Team rooms send exactly 2 seat entries, followed by MAX_PLANET audience entries.
                // A seat entry uses the same player block as above, but EMPTY and USED states
                // change no slot marker, user.bySlot is not assigned, and there is no
                // SetLookPlayer call.
                for (int i = 0; i < 2; ++i)
                {
                    byte byslot = 0;
                    byte bystate = 0;

                    msg.Pop<byte>(ref byslot)
                        .Pop<byte>(ref bystate);

                    user = new User();
                    user.defaultavatar = new int[MAX_PLANET];
                    user.defaultavatarEft = new int[MAX_PLANET];

                    switch (bystate)
                    {
                        //空 开放
                        case (byte)PlayerStateType.CONST_USERSTATE_EMPTY:
                        //使用
                        case (byte)PlayerStateType.CONST_USERSTATE_USED:
                            // Empty and used seats carry no player block, so nothing more is
                            // popped for them.
                            break;
                        //坐那玩家
                        case (byte)PlayerStateType.CONST_USERSTATE_SITING:
                            {
                                bool isWholeCoat = false;
                                // From here on, the sitting seat parses exactly like the STAR/WW
                                // case, with the same field order.
                                OpenSlotState(i, false);

                                msg.Pop<int>(ref nDiamondVIP)
                                .Pop<byte>(ref byVIP)
                                .Pop<byte>(ref byVipShowInfo)
                                .Pop<byte>(ref byPlatformVIP)
                                .Pop<int>(ref dwExchangeCode)
                                .Pop<string>(ref strExchangeCode)
                                .Pop<string>(ref strNickName)
                                .Pop<ushort>(ref wLevel)
                                .Pop<byte>(ref bySex)
                                .Pop<byte>(ref byEquipState)
                                .Pop<int>(ref dwAvatarFoot)
                                .Pop<int>(ref dwAvatarHand)
                                .Pop<int>(ref dwAvatarCoat)
                                .Pop<int>(ref dwAvatarPants)
                                .Pop<int>(ref dwAvatarFace)
                                .Pop<int>(ref nItemNumber);

                                user.strNick = strNickName;
                                user.wLevel = wLevel;
                                user.bySex = bySex;
                                user.diamondvip = nDiamondVIP;
                                user.byVIP = byVIP;
                                user.byPlatformVIP = byPlatformVIP;
                                user.defaultavatar[1] = dwAvatarHand;
                                user.defaultavatar[0] = dwAvatarFoot;
                                user.defaultavatar[2] = dwAvatarCoat;
                                user.defaultavatar[3] = dwAvatarPants;
                                user.defaultavatar[4] = dwAvatarFace;

                                // As above, the wire defaults for pants and coat are kept per loop
                                // index.
                                m_ndefaultPantsAll[i] = dwAvatarPants;
                                m_ndefaultCoatsAll[i] = dwAvatarCoat;

                                // Here the foot effect has no nickname test, so the local player's
                                // seat can also get it.
                                if (byslot < (ModelLocator.getInstance.byRoomType == (byte)ModelLocator.ROOM_TYPE.TEAM_MODE ? 2 : 4) && //小于玩家上限
                                    Singleton<VIPManager>.instance.strFoothalo[byVIP] != "0" &&//VIP
                                    !UserMgr.getInstance.isEquipFootHalo(user))//没穿脚套
                                {
                                    LoadFootEffect(byslot);
                                }

                                if (byslot < (ModelLocator.getInstance.byRoomType == (byte)ModelLocator.ROOM_TYPE.TEAM_MODE ? 2 : 4) && //小于玩家上限
                                    Singleton<VIPManager>.instance.strHandhalo[byVIP] != "0" &&//VIP
                                    !UserMgr.getInstance.isEquipHandBand(user))//没戴手环
                                {
                                    LoadHandEffect(byslot);
                                }

                                // This is the same item rule as above: index = smallType % 100,
                                // and the whole-coat flag drops later pants.
                                for (int j = 0; j < nItemNumber; j++)
                                {
                                    msg.Pop<int>(ref dwAvatar).Pop<int>(ref dwAvatarEft);
                                    int bypos = Singleton<ItemInformationManager>.instance[dwAvatar].smallType % 100;

                                    //是否是套装
                                    if (isWholeCoat && bypos == (int)ITEM.AVATARTYPE.PANTS)
                                    {
                                        continue;
                                    }

                                    //是套装
                                    if (bypos == 2 && UserMgr.getInstance.IsWholeCoat(dwAvatar))
                                    {
                                        user.defaultavatar[(int)ITEM.AVATARTYPE.PANTS] = 0;
                                        user.defaultavatarEft[(int)ITEM.AVATARTYPE.PANTS] = 0;
                                        isWholeCoat = true;
                                    }
                                    //当前是套装，并且裤子被换了，给默认上衣
                                    else if (bypos == (int)ITEM.AVATARTYPE.PANTS && UserMgr.getInstance.IsWholeCoat(user.defaultavatar[(int)ITEM.AVATARTYPE.COAT]))
                                    {
                                        user.defaultavatar[(int)ITEM.AVATARTYPE.COAT] = m_ndefaultCoats;
                                    }
                                    //当前是套装。并且上衣被换了，给默认裤子
                                    else if (bypos == (int)ITEM.AVATARTYPE.COAT && UserMgr.getInstance.IsWholeCoat(user.defaultavatar[(int)ITEM.AVATARTYPE.COAT]))
                                    {
                                        user.defaultavatar[(int)ITEM.AVATARTYPE.PANTS] = m_ndefaultPants;
                                    }

                                    user.defaultavatar[bypos] = dwAvatar;
                                    user.defaultavatarEft[bypos] = dwAvatarEft;
                                }

                                // The trailing charm, skill, ring and DJ fields follow the item
                                // list, as in the other branch.
                                msg.Pop<byte>(ref byCharmLv)
                                    .Pop<byte>(ref byCleanSkillLevel)
                                    .Pop<byte>(ref byRingLevel)
                                    .Pop<int>(ref dwDJItemcode);
                                user.byRingLevel = byRingLevel;
                                user.byCharmLv = byCharmLv;
                                user.dwDJItemcode = dwDJItemcode;


                                // Keyed by loop index 0 or 1, adding or replacing as above.
                                if (!_DiUser.ContainsKey(i))
                                {
                                    _DiUser.Add(i, user);
                                }
                                else
                                {
                                    _DiUser[i] = user;
                                }

                                SetRoomPlayer(byslot);

                                int byon = 0;
                                // In this branch the stored room type is TEAM_MODE, so byon is 2
                                // and MarryCondition is shown.
                                if (ModelLocator.getInstance.byRoomType == (int)ModelLocator.ROOM_TYPE.TEAM_MODE)
                                {
                                    byon = 2;
                                    MarryCondition.SetActive(true);
                                }
                                else
                                {
                                    byon = 4;
                                    MarryCondition.SetActive(false);
                                }

                                if (byslot < byon)
                                {
                                    if (byMasterSlot == byslot)
                                    {
                                        Master[byslot].spriteName = "Master";
                                    }
                                    else
                                    {
                                        Master[byslot].spriteName = "Empty";
                                    }
                                }
                                // Seats here are 0 or 1, so the slot < 4 test always holds for
                                // them.
                                if (byslot < 4)
                                {
                                    //准备
                                    if (byEquipState == 1 && byslot != byMasterSlot)
                                    {
                                        Ready[byslot].spriteName = "Readyhead";
                                        Ready[byslot].MakePixelPerfect();
                                    }
                                    else
                                    {
                                        Ready[byslot].spriteName = "Empty";
                                        Ready[byslot].MakePixelPerfect();
                                    }
                                    //名望
                                    if (byCharmLv > 0)
                                    {
                                        //点亮名望
                                        charms[byslot].alpha = 1.0f;
                                        charms[byslot].spriteName = UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_218] + byCharmLv;
                                    }
                                    //技能
                                    if (byCleanSkillLevel > 0)
                                    {
                                        //点亮
                                        skills[byslot].alpha = 1.0f;
                                        skills[byslot].spriteName = UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_219] + byCleanSkillLevel;
                                    }

                                    if (strNickName != UserMgr.getInstance.UserName)
                                    {
                                        Singleton<PlayerInformationManager>.instance.AddPlayerInformation(PlayerInformationManager.PlayerType.teammate, strNickName);
                                    }
                                }
                                // Every team seat with sex FEMALE or MALE ends up with the fixed
                                // outfit, which overwrites both the defaults and the item list.
                                // The female set has pants 0.
                                if (bySex == (byte)ITEM.SEXTYPE.FEMALE)
                                {
                                    user.defaultavatar[(int)ITEM.AVATARTYPE.HAND] = 100029;
                                    user.defaultavatar[(int)ITEM.AVATARTYPE.FOOT] = 100294;
                                    user.defaultavatar[(int)ITEM.AVATARTYPE.COAT] = 100295;
                                    user.defaultavatar[(int)ITEM.AVATARTYPE.PANTS] = 0;
                                    user.defaultavatar[(int)ITEM.AVATARTYPE.FACE] = 100296;
                                }
                                else if (bySex == (byte)ITEM.SEXTYPE.MALE)
                                {
                                    user.defaultavatar[(int)ITEM.AVATARTYPE.HAND] = 100027;
                                    user.defaultavatar[(int)ITEM.AVATARTYPE.FOOT] = 100297;
                                    user.defaultavatar[(int)ITEM.AVATARTYPE.COAT] = 100298;
                                    user.defaultavatar[(int)ITEM.AVATARTYPE.PANTS] = 100299;
                                    user.defaultavatar[(int)ITEM.AVATARTYPE.FACE] = 100300;
                                }
                                break;
                            }
                    }
                    // Both seat entries are recorded in _lookPlayer and in the look-on manager,
                    // whatever their state.
                    _lookPlayer[byslot] = user; //观众

                    Singleton<LookPlayerInformationManager>.instance.AddLookPlayerInformation(byslot, user.strNick, user.bySex, user.wLevel, bystate, user.byCharmLv, user.byVIP);
                }

                //观众
                for (int i = 0; i < MAX_PLANET; ++i)
                {
                    // Each audience entry is u8 slot and u8 state. A sitting audience member
                    // carries a shorter block that ends at sex, with no avatar, items or charm
                    // fields.
                    byte byslot = 0;
                    byte bystate = 0;

                    msg.Pop<byte>(ref byslot)
                        .Pop<byte>(ref bystate);
                    if (bystate == (byte)PlayerStateType.CONST_USERSTATE_SITING)
                    {
                        msg.Pop<int>(ref nDiamondVIP)
                          .Pop<byte>(ref byVIP)
                          .Pop<byte>(ref byVipShowInfo)
                          .Pop<byte>(ref byPlatformVIP)
                          .Pop<int>(ref dwExchangeCode)
                          .Pop<string>(ref strExchangeCode)
                          .Pop<string>(ref strNickName)
                          .Pop<ushort>(ref wLevel)
                          .Pop<byte>(ref bySex);

                        // A sitting audience member is registered under the slot sent on the wire.
                        Singleton<LookPlayerInformationManager>.instance.AddLookPlayerInformation(byslot, strNickName, bySex, wLevel, (byte)bystate, user.byCharmLv, byVIP);
                    }
                    else
                    {
                        // A non-sitting audience entry is registered at i + 2, after the two
                        // seats, with an empty name, FEMALE, level 0, charm 1 and VIP 0. For i = 0
                        // this is slot 2.
                        Singleton<LookPlayerInformationManager>.instance.AddLookPlayerInformation((byte)(i + 2), string.Empty, (byte)ITEM.SEXTYPE.FEMALE, 0, bystate, 1, 0);
                    }
                }

                // The audience starts at index 2, matching the i + 2 offset used for placeholder
                // entries. This is set only for team rooms.
                Singleton<LookPlayerInformationManager>.instance.startLookPlayer = 2;
            }

            #region 更新准备按钮状态       

            // The VIP effects apply only when the local player sits in a dancing seat: below 2 in
            // team rooms, below 4 otherwise.
            if (byMySlot < (byRoomType == (byte)ModelLocator.ROOM_TYPE.TEAM_MODE ? 2 : 4))
            {
                if (Singleton<VIPManager>.instance.isWaitMotion[UserMgr.getInstance.byVIP] == true)
                {
                    if (playerControl[byMySlot] != null)
                    {
                        playerControl[byMySlot].SendMessage("IsPlayingAnim");

                        // The VIP idle animation is chosen from the sex stored for the local slot:
                        // "VIP_woman" for FEMALE, "VIP_man" otherwise.
                        if (_lookPlayer[byMySlot].bySex == (byte)ITEM.SEXTYPE.FEMALE)
                            playerControl[byMySlot].SendMessage("AnimationCrossFade", "VIP_woman");
                        else
                            playerControl[byMySlot].SendMessage("AnimationCrossFade", "VIP_man");
                    }
                }

                // With the wait motion, StartVIPEft runs as a coroutine whenever the local player
                // wears no foot halo. Its flag says whether the VIP level has a foot halo entry
                // other than "0". Without the wait motion, the foot effect loads directly, but
                // only for a halo entry other than "0".
                if (Singleton<VIPManager>.instance.isWaitMotion[UserMgr.getInstance.byVIP] == true)
                {
                    if (Singleton<VIPManager>.instance.strFoothalo[UserMgr.getInstance.byVIP] != "0")
                    {
                        if (!UserMgr.getInstance.isEquipFootHalo())
                        {
                            //使用协同
                            StartCoroutine(StartVIPEft(byMySlot, true));
                        }
                    }
                    else
                    {
                        if (!UserMgr.getInstance.isEquipFootHalo())
                        {
                            //使用协同
                            StartCoroutine(StartVIPEft(byMySlot, false));
                        }
                    }
                }
                else
                {
                    if (Singleton<VIPManager>.instance.strFoothalo[UserMgr.getInstance.byVIP] != "0" &&
                    !UserMgr.getInstance.isEquipFootHalo())
                        LoadFootEffect(byMySlot);
                }
            }
            #endregion


            // Slot 4 or higher, or slot 2 or higher in a team room, gets the grey ready button and
            // ChargeOff. Otherwise Ready and Charge are shown. The start button is hidden in all
            // three cases. This also covers room types that set no buttons earlier. For example, a
            // team room at slot 2 takes the second branch.
            if (byMySlot > 3)
            {
                BtnStart.SetActive(false);
                BtnReady.SetActive(false);
                BtnCancel.SetActive(false);
                BtnReadyGray.SetActive(true);
                ChargeOff.SetActive(true);
                Charge.SetActive(false);
            }
            else if (byRoomType == (byte)ModelLocator.ROOM_TYPE.TEAM_MODE && byMySlot > 1)
            {
                BtnStart.SetActive(false);
                BtnReady.SetActive(false);
                BtnCancel.SetActive(false);
                BtnReadyGray.SetActive(true);
                ChargeOff.SetActive(true);
                Charge.SetActive(false);
            }
            else
            {
                BtnStart.SetActive(false);
                BtnReady.SetActive(true);
                BtnCancel.SetActive(false);
                BtnReadyGray.SetActive(false);
                Charge.SetActive(true);
                ChargeOff.SetActive(false);
            }

            //房间音乐
            if (ModelLocator.getInstance.byIsMusicRand == SongType.NoRandom)
            {
                //单曲
                SongNameLabel.text = Singleton<MusicInfoManager>.instance.GetSongTitleByID(nSongCode);
                // Only a fixed song sets SongIndex from the song code. The random kinds below show
                // a language text and leave SongIndex as it was. An unknown flag value changes no
                // label, but the tween still runs.
                ModelLocator.getInstance.SongIndex = Singleton<MusicInfoManager>.instance.GetSongIndexByID(nSongCode);
                ModelLocator.getInstance.SongName = SongNameLabel.text;
            }
            else if (ModelLocator.getInstance.byIsMusicRand == SongType.ALL)
            {
                //全部歌曲
                SongNameLabel.text = UserMgr.getInstance.languageReader[LanguageKey.STATE_ROOM_INTO_ACK_TIP1];
                ModelLocator.getInstance.SongName = SongNameLabel.text;
            }
            else if (ModelLocator.getInstance.byIsMusicRand == SongType.NEW)
            {
                //新歌曲
                SongNameLabel.text = UserMgr.getInstance.languageReader[LanguageKey.STATE_ROOM_INTO_ACK_TIP2];
                ModelLocator.getInstance.SongName = SongNameLabel.text;
            }
            else if (ModelLocator.getInstance.byIsMusicRand == SongType.EASY)
            {
                //简单
                SongNameLabel.text = UserMgr.getInstance.languageReader[LanguageKey.STATE_ROOM_INTO_ACK_TIP3];
                ModelLocator.getInstance.SongName = SongNameLabel.text;
            }
            else if (ModelLocator.getInstance.byIsMusicRand == SongType.DIFF)
            {
                //困难
                SongNameLabel.text = UserMgr.getInstance.languageReader[LanguageKey.STATE_ROOM_INTO_ACK_TIP4];
                ModelLocator.getInstance.SongName = SongNameLabel.text;
            }
            //弹出歌曲名字
            tweenSongNameTitle();

            #region 设置场景
            // The scene button and ModelLocator.SceneIndex both come from the map code in the
            // header, whatever the map-random flag says.
            SetSceneBtn(nMapCode);
            ModelLocator.getInstance.SceneIndex = nMapCode;
            #endregion

            // For each stored User whose slot is a dancing seat and whose DJ item code is not 0,
            // the item prefab is loaded by its code and passed player[v].transform. Here v is the
            // loop-index key from _DiUser.
            foreach (var v in _DiUser.Keys)
            {
                if (this._DiUser[v].bySlot < (ModelLocator.getInstance.byRoomType == (byte)ModelLocator.ROOM_TYPE.TEAM_MODE ? 2 : 4) && //小于玩家上限
                _DiUser[v].dwDJItemcode != 0
                     )
                {
                    // The asset manager's folder is set immediately before each LoadAsset call in
                    // this handler, because the manager is shared and other loads set a different
                    // folder.
                    Singleton<AssetManager<UnityEngine.GameObject>>.instance.folder = "AvatarPart/Prefabs";
                    Singleton<AssetManager<UnityEngine.GameObject>>.instance.LoadAsset(this, _DiUser[v].dwDJItemcode.ToString(), OnDJLoadFinish, player[v].transform);
                }
            }
        }
        else if (nResult == 1)
        {
            // Results 1 to 4 each show one fixed language prompt, at the same position and under
            // PanelNotice's parent.
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_220], new UnityEngine.Vector3(0, 90, -250), PanelNotice.transform.parent.gameObject);
        }
        else if (nResult == 2)
        {
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_221], new UnityEngine.Vector3(0, 90, -250), PanelNotice.transform.parent.gameObject);
        }
        else if (nResult == 3)
        {
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_222], new UnityEngine.Vector3(0, 90, -250), PanelNotice.transform.parent.gameObject);
        }
        else if (nResult == 4)
        {
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_223], new UnityEngine.Vector3(0, 90, -250), PanelNotice.transform.parent.gameObject);
        }

        // This runs on failure too, and on failure ModelLocator.byRoomType still holds its earlier
        // value. GameObject.Find only sees active objects, and Unity names instantiated copies
        // with "(Clone)". So a room scene already present is not loaded again.
        if (ModelLocator.getInstance.byRoomType == (int)ModelLocator.ROOM_TYPE.STAR)
        {
            if (UnityEngine.GameObject.Find("lovegirl_waitingroom(Clone)") == null)
            {
                // chuanName is set to the scene asset name before the load starts. The last
                // argument of LoadAsset is true only for the wedding hall.
                chuanName = "lovegirl_waitingroom";
                Singleton<AssetManager<UnityEngine.GameObject>>.instance.folder = "Scene3D";
                Singleton<AssetManager<UnityEngine.GameObject>>.instance.LoadAsset(this, chuanName, OnSceneLoadFinish, false);

                // Only the STAR room load writes this warning to the log.
                Singleton<LogManager>.instance.DebugLogWarning("Loading Room 3D");
            }
        }
        else if (ModelLocator.getInstance.byRoomType == (int)ModelLocator.ROOM_TYPE.TEAM_MODE)
        {
            if (UnityEngine.GameObject.Find("weddinghall(Clone)") == null)
            {
                chuanName = "weddinghall";
                Singleton<AssetManager<UnityEngine.GameObject>>.instance.folder = "Scene3D";
                Singleton<AssetManager<UnityEngine.GameObject>>.instance.LoadAsset(this, chuanName, OnSceneLoadFinish, true);
            }
        }
        else if (ModelLocator.getInstance.byRoomType == (int)ModelLocator.ROOM_TYPE.WW)
        {
            if (UnityEngine.GameObject.Find("wscene(Clone)") == null)
            {
                chuanName = "wscene";
                Singleton<AssetManager<UnityEngine.GameObject>>.instance.folder = "Scene3D";
                Singleton<AssetManager<UnityEngine.GameObject>>.instance.LoadAsset(this, chuanName, OnSceneLoadFinish, false);
            }

        }


        // The waiting panel is hidden after every result, success or failure.
        PanelWaiting.SetActive(false);

        // The count comes from the look-on manager. On success it was just rebuilt. On failure,
        // Clear was skipped and the earlier contents are counted.
        LabelLookOnnum.text = Singleton<LookPlayerInformationManager>.instance.LookOnNum().ToString();
        HideSceneLoad.ShowScene = true;

        // Team rooms use only seats 0 and 1. Both markers of slots 2 and 3 are hidden here, after
        // the seat loop, which may have changed them.
        if (ModelLocator.getInstance.byRoomType == (byte)ModelLocator.ROOM_TYPE.TEAM_MODE)
        {
            CloseSlotGo[2].SetActive(false);
            CloseSlotGo[3].SetActive(false);
            OpenSlotGo[2].SetActive(false);
            OpenSlotGo[3].SetActive(false);
        }
    }
}
