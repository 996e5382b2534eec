/*
 * Builds, refreshes and removes the avatars of a four-slot room, and sends the room's song, scene,
 * ready and start requests and handles the server replies. SetMyBodyTest fills one slot from the
 * local user and stores a User record in _DiUser. SetRoomPlayer rebuilds slots from those records,
 * passing each assembled PlayerField to the slot's controller by SendMessage and then queuing idle
 * motions. Motion loading is serialized through the shared MotionMgr.loading flag:
 * SetPlayerMotionOneByOne waits for it to be false and sets it, and LoadPlayerMotion clears it
 * once the requested clips have been delivered. Click handlers send ClientSocket requests and show
 * PanelWaiting, and the MSG_GX_*_ACK handlers pop replies from Message and update ModelLocator,
 * UserMgr and the room widgets.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
public partial class StateRoom : EventBehaviour
{
    void SetMyBodyTest(int idx)
    {

        // Copies this behaviour's slot numbers into UserMgr so code that reads UserMgr sees the
        // same values; by_MySlot itself is not changed here.
        UserMgr.getInstance.MySlot = by_MySlot;
        by_MasterSlot = 0;                                                            //当找不到队长的时候，自己做队长
        UserMgr.getInstance.MasterSlot = by_MasterSlot;

        // The field starts as a copy of the local user's equipped part codes and their effect
        // codes, one pair for each of the MAX_PLANET part indices.
        PlayerField field = new PlayerField();
        field.PlayerName = UserMgr.getInstance.UserName;

        for (int i = 0; i < MAX_PLANET; i++)
        {
            field.parts[i] = UserMgr.getInstance.GetAvatar(i);
            field.partsEft[i] = UserMgr.getInstance.GetAvatarEft(i);
        }

        // When part 2 is not a whole coat and part 3 is 0 (nothing equipped there), part 3 is
        // filled with m_ndefaultPants.
        if (!UserMgr.getInstance.IsWholeCoat(UserMgr.getInstance.GetAvatar(2)) && UserMgr.getInstance.GetAvatar(3) == 0)
        {
            field.parts[3] = m_ndefaultPants;
        }

        if (UserMgr.getInstance.GetAvatar(3) == 0 && !UserMgr.getInstance.IsWholeCoat(UserMgr.getInstance.GetAvatar(2)))
        {
            field.parts[3] = m_ndefaultPants;
        }
        // In room type 1, parts 0 to 4 are overwritten with fixed codes chosen by gender. This
        // replaces both the copied parts and the default pants, and gender 0 gets 0 in part 3. A
        // gender other than 0 or 1 keeps the copied parts. The User record built below stores the
        // unreplaced UserMgr avatar, so SetRoomPlayer reapplies this override from bySex.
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


        // SendMessage runs synchronously, so sex and VIP level are already on the controller when
        // Create builds the model from the field.
        playerControl[idx].SendMessage("SetSex", UserMgr.getInstance.Gender);
        playerControl[idx].SendMessage("SetVIPNewLevel", UserMgr.getInstance.nVIPNew);
        playerControl[idx].SendMessage("Create", field);
        string motionName = UserMgr.getInstance.Gender == 1 ? "man_daiji" : "woman_daiji"; //更换舞者的时候，模型的待机动作也随之更换
        // The idle motion defaults by gender and is replaced by the name AvatarInformationManager
        // returns for this part set, unless that name is null or empty. For example, gender 0 with
        // an empty result keeps "woman_daiji".
        string tempname = Singleton<AvatarInformationManager>.instance.GetMotionName(field.parts);
        motionName = string.IsNullOrEmpty(tempname) ? motionName : tempname;
        SetPlayerMotion(idx, UserMgr.getInstance.Gender, motionName);

        // Links the slot's display widget to the model the controller just created and makes the
        // controller the widget's click target.
        avtShow[idx].avatar = playerControl[idx].GetComponent<PlayerControl>().player;

        avtShow[idx].ClickTarget = playerControl[idx];
        // The label is the colour prefix stored at index byVIP in strColor, followed by the user
        // name, so byVIP has to be a valid index into strColor.
        name[idx].text = (Singleton<VIPManager>.instance.strColor[UserMgr.getInstance.byVIP] + UserMgr.getInstance.UserName);

        playerCharmDes[idx].SetActive(true);
        playerCharmDes[idx].GetComponent<PlayerCharm>().SetOtherPlayerData(UserMgr.getInstance._byCharmLevel);
        playerCharmDes[idx].GetComponent<PlayerCharm>().SetVIPIcon(UserMgr.getInstance.byVIP, UserMgr.getInstance.byPlatformVIP, UserMgr.getInstance.nVIPNew);


        //情侣戒指
        if (UserMgr.getInstance.byCoupleState == 2)
        {
            // The ring picture appears only when byCoupleState is exactly 2, using the user's
            // nRingLevel.
            SetRingPic(idx, UserMgr.getInstance.nRingLevel);
        }
        //默认随机显示高兴中性愤怒感动等待自己
        int eventID = UnityEngine.Random.Range(0, 6);
        // eventID is 0 to 5, because the int overload of Random.Range excludes its upper bound.
        // IsPlayingAnim is sent only when the controller exists, but the later AnimationCrossFade
        // sends are not guarded.
        if (playerControl[idx] != null)
            playerControl[idx].SendMessage("IsPlayingAnim");
        if (UserMgr.getInstance.Gender == 0)    //为0 时是女性
        {
            string motionNameFenix = ModelLocator.getInstance.GetFemaleMotion(eventID);
            playerControl[idx].SendMessage("AnimationCrossFade", eventID);
        }
        else
        {
            string motionNameSylph = ModelLocator.getInstance.GetMaleMotion(eventID);
            playerControl[idx].SendMessage("AnimationCrossFade", eventID);
        }

        // The shared user field is replaced on each call and stored under idx, which lets
        // SetRoomPlayer rebuild this slot later. The nickname gets idx appended, so name "Ann" at
        // idx 2 is stored as "Ann2".
        user = new User();
        user.defaultavatar = new int[MAX_PLANET];
        user.defaultavatarEft = new int[MAX_PLANET];

        user.strNick = UserMgr.getInstance.UserName + idx;
        user.bySex = UserMgr.getInstance.Gender;
        user.byVIP = UserMgr.getInstance.byVIP;
        user.diamondvip = UserMgr.getInstance.nVIPNew;
        user.byRingLevel = UserMgr.getInstance.nRingLevel;
        user.dwDJItemcode = UserMgr.getInstance.dwDJItemcode;

        for (int i = 0; i < MAX_PLANET; i++)
        {
            user.defaultavatar[i] = UserMgr.getInstance.GetAvatar(i);
            user.defaultavatarEft[i] = UserMgr.getInstance.GetAvatarEft(i);
        }
        _DiUser[idx] = user;

        // A DJ item prefab is loaded only when dwDJItemcode is non-zero and the master slot is
        // below 2 in room type 1 or below 4 otherwise. Because by_MasterSlot was set to 0 above,
        // that bound is met here.
        if (UserMgr.getInstance.dwDJItemcode != 0)
        {
            if (by_MasterSlot < (ModelLocator.getInstance.byRoomType == 1 ? 2 : 4))
            {
                // The folder is state on the shared loader rather than an argument, so it is set
                // immediately before LoadAsset. The asset name is the item code as text, and
                // OnDJLoadFinish receives the master slot's transform.
                Singleton<AssetManager<GameObject>>.instance.folder = "AvatarPart/Prefabs";
                Singleton<AssetManager<GameObject>>.instance.LoadAsset(this, UserMgr.getInstance.dwDJItemcode.ToString(), OnDJLoadFinish, player[by_MasterSlot].transform);

            }
        }
    }
    /// <summary>
    /// Returns immediately. When SetRoomPlayer calls this for several slots in one pass, the
    /// coroutines queue on MotionMgr.loading and load one after another.
    /// </summary>
    void SetPlayerMotion(int idx, byte sex, string motion)
    {
        StartCoroutine(SetPlayerMotionOneByOne(idx, sex, motion));
    }
    IEnumerator SetPlayerMotionOneByOne(int idx, byte sex, string motion)
    {
        // Polls once per frame until no other load holds the flag. Coroutines run on the main
        // thread with no yield between this check and the set below, so only one waiter can claim
        // the flag per release.
        while (MotionMgr.getInstance.loading)
        {
            yield return 1;
        }
        MotionMgr.getInstance.loading = true;
        // Sex 1 loads the male idle set named by motion, and any other value loads the female set.
        // Seven clips are then pushed to the slot's controller.
        if (sex == 1)
        {
            MotionMgr.getInstance.loadDaijiMaleMotionFromResources(this, motion);
            StartCoroutine(LoadPlayerMotion(playerControl[idx], Gender.Male, 7));
        }
        else
        {
            MotionMgr.getInstance.loadDaijiFemaleMotionFromResources(this, motion);
            StartCoroutine(LoadPlayerMotion(playerControl[idx], Gender.Female, 7));
        }
    }
    void SetLookerMotion(int idx, byte sex, string motion)
    {
    }

    /// <summary>
    /// Uses the same claim-and-load sequence as SetPlayerMotionOneByOne, but for the spectator
    /// controllers in lookPlayerControl and with 6 clips instead of 7.
    /// </summary>
    IEnumerator SetLookerMotionOneByOne(int idx, byte sex, string motion)
    {
        while (MotionMgr.getInstance.loading)
        {
            yield return 1;
        }

        MotionMgr.getInstance.loading = true;
        if (sex == 1)
        {
            MotionMgr.getInstance.loadDaijiMaleMotionFromResources(this, motion);
            StartCoroutine(LoadPlayerMotion(lookPlayerControl[idx], Gender.Male, 6));
        }
        else
        {
            MotionMgr.getInstance.loadDaijiFemaleMotionFromResources(this, motion);
            StartCoroutine(LoadPlayerMotion(lookPlayerControl[idx], Gender.Female, 6));
        }
    }

    /// <summary>
    /// Clips are delivered strictly in index order, 0 up to count-1. Each index is re-queried every
    /// frame until MotionMgr returns a non-null clip, then sent with LoadPlayerOneMotion. The
    /// loading flag is released only after the last index arrives, so if an index never yields a
    /// clip, this coroutine keeps waiting and every queued load stays blocked behind it.
    /// </summary>
    IEnumerator LoadPlayerMotion(GameObject playerController, Gender gender, int count)
    {
        for (int i = 0; i < count; i++)
        {
            AnimationClip oneClip = gender == Gender.Female ? MotionMgr.getInstance.GetFemaleMotion(i) : MotionMgr.getInstance.GetMaleMotion(i);
            while (oneClip == null)
            {
                yield return 1;
                oneClip = gender == Gender.Female ? MotionMgr.getInstance.GetFemaleMotion(i) : MotionMgr.getInstance.GetMaleMotion(i);
            }
            playerController.SendMessage("LoadPlayerOneMotion", oneClip);
        }

        MotionMgr.getInstance.loading = false;
    }

    /// <summary>
    /// PlayerSlot -1, the default, rebuilds all four slots 0 to 3. Any other value rebuilds only
    /// that slot, and a value outside 0 to 3 rebuilds nothing.
    /// </summary>
    void SetRoomPlayer(int PlayerSlot = -1)
    {
        for (int i = 0; i < 4; i++)
        {
            if (PlayerSlot == -1 || (PlayerSlot != -1 && i == PlayerSlot))
            {
                // Slots with no _DiUser record, or whose stored nickname is empty, are skipped and
                // keep their current model and widgets.
                if (_DiUser.ContainsKey(i) && !(_DiUser[i].strNick == string.Empty))
                {

                    PlayerField field = new PlayerField();
                    field.PlayerName = _DiUser[i].strNick;

                    for (int j = 0; j < MAX_PLANET; j++)
                    {
                        field.parts[j] = _DiUser[i].defaultavatar[j];
                        field.partsEft[j] = _DiUser[i].defaultavatarEft[j];
                    }

                    // Uses the same default-pants rule as SetMyBodyTest, but with a per-slot
                    // default from m_ndefaultPantsAll.
                    if (!UserMgr.getInstance.IsWholeCoat(_DiUser[i].defaultavatar[2]) && _DiUser[i].defaultavatar[3] == 0)
                    {
                        field.parts[3] = m_ndefaultPantsAll[i];
                    }

                    if (_DiUser[i].defaultavatar[3] == 0 && !UserMgr.getInstance.IsWholeCoat(_DiUser[i].defaultavatar[2]))
                    {
                        field.parts[3] = m_ndefaultPantsAll[i];
                    }

                    // Uses the same room-type-1 outfit override as SetMyBodyTest, keyed on the
                    // stored bySex instead of the local user's gender.
                    if (ModelLocator.getInstance.byRoomType == 1)
                    {
                        if (_DiUser[i].bySex == 0)
                        {
                            field.parts[1] = 100029;
                            field.parts[0] = 100294;
                            field.parts[2] = 100295;
                            field.parts[3] = 0;
                            field.parts[4] = 100296;

                        }
                        else if (_DiUser[i].bySex == 1)
                        {
                            field.parts[1] = 100027;
                            field.parts[0] = 100297;
                            field.parts[2] = 100298;
                            field.parts[3] = 100299;
                            field.parts[4] = 100300;
                        }
                    }

                    playerControl[i].SendMessage("SetSex", _DiUser[i].bySex);
                    playerControl[i].SendMessage("SetVIPNewLevel", _DiUser[i].diamondvip);
                    playerControl[i].SendMessage("Create", field);
                    string motionName = _DiUser[i].bySex == 1 ? "man_daiji" : "woman_daiji"; //更换舞者的时候，模型的待机动作也随之更换
                    string tempname = Singleton<AvatarInformationManager>.instance.GetMotionName(field.parts);
                    motionName = string.IsNullOrEmpty(tempname) ? motionName : tempname;
                    SetPlayerMotion(i, _DiUser[i].bySex, motionName);

                    avtShow[i].avatar = playerControl[i].GetComponent<PlayerControl>().player;

                    avtShow[i].ClickTarget = playerControl[i];
                    // The stored byVIP must index strColor, as in SetMyBodyTest.
                    name[i].text = (Singleton<VIPManager>.instance.strColor[_DiUser[i].byVIP] + _DiUser[i].strNick);

                    playerCharmDes[i].SetActive(true);
                    playerCharmDes[i].GetComponent<PlayerCharm>().SetOtherPlayerData(_DiUser[i].byCharmLv);
                    playerCharmDes[i].GetComponent<PlayerCharm>().SetVIPIcon(_DiUser[i].byVIP, _DiUser[i].byPlatformVIP, _DiUser[i].diamondvip);

                    // Here a ring is shown for any stored level other than 255. SetMyBodyTest uses
                    // the local byCoupleState instead.
                    if (_DiUser[i].byRingLevel != 255)
                    {
                        SetRingPic(i, _DiUser[i].byRingLevel);
                    }

                    int num = UnityEngine.Random.Range(0, 6);

                    // This check runs once for each rebuilt slot, not once per call, and it always
                    // updates the widgets of by_MySlot rather than slot i. If no slot is rebuilt,
                    // the start button state is left as it was.
                    if (by_MySlot == by_MasterSlot)
                    {
                        BtnStart.SetActive(true);
                        BtnReady.SetActive(false);
                        BtnCancel.SetActive(false);
                        BtnReadyGray.SetActive(false);
                        Charge.SetActive(true);
                        ChargeOff.SetActive(false);
                        Ready[by_MySlot].spriteName = "Empty";
                        Ready[by_MySlot].MakePixelPerfect();
                        Master[by_MySlot].spriteName = "Master";
                    }
                    else
                    {
                    }
                }
            }
        }

        // The spectator count is refreshed after the loop even when no slot was rebuilt.
        LabelLookOnnum.text = Singleton<LookPlayerInformationManager>.instance.LookOnNum().ToString();
    }

    void SetLookPlayer(int PlayerSlot = -1)
    {
    }

    /// <summary>
    /// Scene nodes are named Player1 to Player4 under "gq - root", one-based while slots are
    /// zero-based. A match needs the node's first child to have exactly the given name.
    /// </summary>
    bool CheckRoomPlayer(string name)
    {
        for (int i = 1; i <= 4; i++)
        {
            GameObject go = GameObject.Find("gq - root/Player" + i.ToString());
            if (go.transform.childCount > 0 && go.transform.GetChild(0).name == name)
                return true;
        }
        return false;
    }

    /// <summary>
    /// 销毁指定的玩家节点
    /// </summary>
    /// <param name="slot"></param>
    public void DestroyRoomPlayer(int slot)
    {
        // Slots 0 to 3 map to Player1 to Player4. Any other value skips the switch, but the label
        // refresh and effect cleanup after it still run.
        switch (slot)
        {
            case 0:
                {
                    GameObject go = GameObject.Find("gq - root/Player1");
                    if (go != null && go.transform.childCount > 0)
                    {
                        // The node moves to the TransparentFX layer. DestroyImmediate removes the
                        // child at once, so the second GetChild(0) reaches what was the second
                        // child; at most two children are removed.
                        go.layer = LayerMask.NameToLayer("TransparentFX");
                        DestroyImmediate(go.transform.GetChild(0).gameObject);
                        if (go.transform.childCount > 0)
                        {
                            DestroyImmediate(go.transform.GetChild(0).gameObject);
                        }
                        // Clears the slot's ready and master icons, name, charm panel, ring
                        // picture, charm and skill icons. A slot whose node has no children keeps
                        // these widgets as they are.
                        Ready[slot].spriteName = "Empty";
                        Ready[slot].MakePixelPerfect();
                        Master[slot].spriteName = "Empty";
                        name[slot].text = string.Empty;

                        playerCharmDes[slot].SetActive(false);       //魅力
                        HideRingPic(slot);         //隐藏情侣戒指

                        charms[slot].alpha = 0;    //图标
                        skills[slot].alpha = 0;    //技能

                    }
                    break;
                }
            case 1:
                {
                    GameObject go = GameObject.Find("gq - root/Player2");
                    if (go != null && go.transform.childCount > 0)
                    {
                        go.layer = LayerMask.NameToLayer("TransparentFX");
                        DestroyImmediate(go.transform.GetChild(0).gameObject);
                        if (go.transform.childCount > 0)
                        {
                            DestroyImmediate(go.transform.GetChild(0).gameObject);
                        }
                        Ready[slot].spriteName = "Empty";
                        Master[slot].spriteName = "Empty";
                        Ready[slot].MakePixelPerfect();
                        name[slot].text = string.Empty;

                        playerCharmDes[slot].SetActive(false);
                        HideRingPic(slot);
                        charms[slot].alpha = 0;
                        skills[slot].alpha = 0;

                    }
                    break;
                }
            case 2:
                {
                    GameObject go = GameObject.Find("gq - root/Player3");
                    if (go != null && go.transform.childCount > 0)
                    {
                        go.layer = LayerMask.NameToLayer("TransparentFX");
                        DestroyImmediate(go.transform.GetChild(0).gameObject);
                        if (go.transform.childCount > 0)
                        {
                            DestroyImmediate(go.transform.GetChild(0).gameObject);
                        }
                        Ready[slot].spriteName = "Empty";
                        Master[slot].spriteName = "Empty";
                        Ready[slot].MakePixelPerfect();
                        name[slot].text = string.Empty;

                        playerCharmDes[slot].SetActive(false);
                        HideRingPic(slot);
                        charms[slot].alpha = 0;
                        skills[slot].alpha = 0;

                    }
                    break;
                }
            case 3:
                {
                    GameObject go = GameObject.Find("gq - root/Player4");
                    if (go != null && go.transform.childCount > 0)
                    {
                        go.layer = LayerMask.NameToLayer("TransparentFX");
                        DestroyImmediate(go.transform.GetChild(0).gameObject);
                        if (go.transform.childCount > 0)
                        {
                            DestroyImmediate(go.transform.GetChild(0).gameObject);
                        }
                        Ready[slot].spriteName = "Empty";
                        Master[slot].spriteName = "Empty";
                        Ready[slot].MakePixelPerfect();
                        name[slot].text = string.Empty;

                        playerCharmDes[slot].SetActive(false);
                        HideRingPic(slot);
                        charms[slot].alpha = 0;
                        skills[slot].alpha = 0;

                    }
                    break;
                }
            default:
                break;
        }
        LabelLookOnnum.text = Singleton<LookPlayerInformationManager>.instance.LookOnNum().ToString();

        // Each effect is destroyed only when its array is long enough to hold the slot. This
        // happens even if the slot's node was missing or empty.
        if (FootEffect.Length > slot)
            DestroyImmediate(FootEffect[slot]);
        if (HandEffectL.Length > slot)
            DestroyImmediate(HandEffectL[slot]);
        if (HandEffectR.Length > slot)
            DestroyImmediate(HandEffectR[slot]);
    }

    /// <summary>
    /// 销毁观战节点
    /// </summary>
    /// <param name="slot"></param>
    public void DestroyLookPlayer(int slot)
    {
        // Spectators use slot numbers 4 to 7, which map to LookPlayer1 to LookPlayer4; for
        // example, slot 6 gives case 2 and LookPlayer3. These nodes are found by bare name, and
        // only their children are removed; no slot widgets are reset.
        switch (slot - 4)
        {
            case 0:
                {
                    GameObject go = GameObject.Find("LookPlayer1");
                    if (go != null && go.transform.childCount > 0)
                    {
                        DestroyImmediate(go.transform.GetChild(0).gameObject);
                        if (go.transform.childCount > 0)
                        {
                            DestroyImmediate(go.transform.GetChild(0).gameObject);
                        }
                    }
                    break;
                }
            case 1:
                {
                    GameObject go = GameObject.Find("LookPlayer2");
                    if (go != null && go.transform.childCount > 0)
                    {
                        DestroyImmediate(go.transform.GetChild(0).gameObject);
                        if (go.transform.childCount > 0)
                        {
                            DestroyImmediate(go.transform.GetChild(0).gameObject);
                        }
                    }
                    break;
                }
            case 2:
                {
                    GameObject go = GameObject.Find("LookPlayer3");
                    if (go != null && go.transform.childCount > 0)
                    {
                        DestroyImmediate(go.transform.GetChild(0).gameObject);
                        if (go.transform.childCount > 0)
                        {
                            DestroyImmediate(go.transform.GetChild(0).gameObject);
                        }
                    }
                    break;
                }
            case 3:
                {
                    GameObject go = GameObject.Find("LookPlayer4");
                    if (go != null && go.transform.childCount > 0)
                    {
                        DestroyImmediate(go.transform.GetChild(0).gameObject);
                        if (go.transform.childCount > 0)
                        {
                            DestroyImmediate(go.transform.GetChild(0).gameObject);
                        }
                    }
                    break;
                }
            default:
                break;
        }

        LabelLookOnnum.text = Singleton<LookPlayerInformationManager>.instance.LookOnNum().ToString();
    }

    /// <summary>
    /// 选择歌曲
    /// </summary>
    private void SelectMusic(int selectMusicFlag = 1)
    {
        // songId stays 0 unless one of the branches below assigns it. That 0 is what gets sent.
        int songId = 0;
        if (ModelLocator.getInstance.byIsMusicRand == (byte)SongType.ALL)
        {
            // For random type ALL, candidates are song ids whose difficulty is below 3. Users
            // above musicRandomLimit, or an empty candidate list, get a pick from the whole
            // catalogue instead.
            var tempList = Singleton<MusicInfoManager>.instance.FindAll(obj => (Singleton<MusicInfoManager>.instance.GetSongDiffByID(obj) < 3));

            if (tempList.Count == 0 || UserMgr.getInstance.Level > Singleton<GlobalManager>.instance.musicRandomLimit)
            {
                // The int Random.Range excludes its upper bound, so with count 50 the index is 0
                // to 49.
                songId = Singleton<MusicInfoManager>.instance.GetSongNameByIndex(UnityEngine.Random.Range(0, Singleton<MusicInfoManager>.instance.count));
            }
            else
            {
                songId = tempList[UnityEngine.Random.Range(0, tempList.Count)];
            }
        }
        else
        {
            List<string> tempList = new List<string>();

            if (ModelLocator.getInstance.byIsMusicRand == (byte)SongType.NEW)
            {
                // For NEW, names are kept only if they resolve to an id other than -1 with
                // difficulty below 3. An empty result, or a user above the level limit, falls back
                // to the full sSongNameNew list.
                tempList = sSongNameNew.FindAll(delegate(string obj)
                    {
                        var tempId = Singleton<MusicInfoManager>.instance.GetSongIdByName(obj);
                        return tempId != -1 && Singleton<MusicInfoManager>.instance.GetSongDiffByID(tempId) < 3;
                    });

                tempList = tempList.Count == 0 || UserMgr.getInstance.Level > Singleton<GlobalManager>.instance.musicRandomLimit ? sSongNameNew : tempList;
            }
            else if (ModelLocator.getInstance.byIsMusicRand == (byte)SongType.EASY)
            {
                // For EASY with an empty sSongNameEasy, an id is picked directly as in ALL but
                // without the level check, and tempList stays empty.
                if (sSongNameEasy.Count == 0)
                {
                    var songIdList = Singleton<MusicInfoManager>.instance.FindAll(obj => (Singleton<MusicInfoManager>.instance.GetSongDiffByID(obj) < 3));

                    if (songIdList.Count == 0)
                    {
                        songId = Singleton<MusicInfoManager>.instance.GetSongNameByIndex(UnityEngine.Random.Range(0, Singleton<MusicInfoManager>.instance.count));
                    }
                    else
                    {
                        songId = songIdList[UnityEngine.Random.Range(0, songIdList.Count)];
                    }
                }
                else
                {
                    tempList = sSongNameEasy.FindAll(delegate(string obj)
                    {
                        var tempId = Singleton<MusicInfoManager>.instance.GetSongIdByName(obj);
                        return tempId != -1 && Singleton<MusicInfoManager>.instance.GetSongDiffByID(tempId) < 3;
                    });

                    tempList = tempList.Count == 0 || UserMgr.getInstance.Level > Singleton<GlobalManager>.instance.musicRandomLimit ? sSongNameEasy : tempList;
                }
            }
            else if (ModelLocator.getInstance.byIsMusicRand == (byte)SongType.DIFF)
            {
                tempList = sSongNameDiff;
            }
            // Picking from tempList depends on sSongNameEasy being non-empty, for every random
            // type. When sSongNameEasy is empty, NEW and DIFF leave songId at 0, while EASY keeps
            // the id chosen above. An empty tempList falls back to the id of
            // ModelLocator.SongName. Otherwise the random start index is 1 when the first name has
            // no id. For example, with 5 names and an unknown first name, an index from 1 to 4 is
            // drawn.
            if ( sSongNameEasy.Count != 0)
            {

                if (tempList.Count == 0)
                {
                    songId = GetSongID(ModelLocator.getInstance.SongName);
                }
                else
                    songId = Singleton<MusicInfoManager>.instance.GetSongIdByName(tempList[UnityEngine.Random.Range(Singleton<MusicInfoManager>.instance.GetSongIdByName(tempList[0]) == -1 ? 1 : 0, tempList.Count)]);
            }
        }
        // The flag is stored before the request so MSG_GX_SELMUSIC_ACK can read it. A failed reply
        // triggers another SelectMusic(0) only when the flag is 0.
        data.selectMusicFlag = selectMusicFlag;
        // The BPM looked up for songId is truncated to a byte before sending.
        Singleton<ClientSocket>.instance.SendMessage(1200, (int)0x00, songId, (byte)danceMode, ModelLocator.getInstance.byIsMusicRand, (byte)Singleton<MusicInfoManager>.instance.GetSongBPMByID(songId));
    }

    /// <summary>
    /// 选择场景
    /// </summary>
    private void SelectSceneID(GameObject go)
    {
    }

    private void SelectSceneIDRand(GameObject go)
    {
    }

    /// <summary>
    /// 点击准备/取消准备
    /// </summary>
    void ReadyCancelClick()
    {
        // PanelWaiting stays up until MSG_GX_READY_ACK hides it. The second message is sent only
        // when ModelLocator.GetByState(3) is 0.
        Singleton<ClientSocket>.instance.SendMessage(1200, (int)0x04);

        PanelWaiting.SetActive(true);
        if (ModelLocator.getInstance.GetByState(3) == 0)
        {
            Singleton<ClientSocket>.instance.SendMessage(700, 98, 3);
        }
    }

    /// <summary>
    /// 点击开始游戏
    /// </summary>
    void StartGameClick()
    {
        // The requests go out in order: song selection, then the scene (only when the map is
        // random), then the start request. Flag 1 keeps a failed song reply from re-selecting.
        SelectMusic(1);
        if (ModelLocator.getInstance.byIsMapRand == 1)
        {
            // SceneIndex is drawn from 0 to 4 and sent at once. It is also stored locally, ahead
            // of the reply.
            ModelLocator.getInstance.SceneIndex = UnityEngine.Random.Range(0, 5);
            Singleton<ClientSocket>.instance.SendMessage(1200, (int)0x02, ModelLocator.getInstance.SceneIndex, 1);
        }

        Singleton<ClientSocket>.instance.SendMessage(1200, (int)0x06);

        PanelWaiting.SetActive(true);
    }

    /// <summary>
    /// 开始游戏应答
    /// </summary>
    void MSG_GX_START_ACK(Message msg)
    {
        // The message is cleared before popping: first the int result, then a byte that is stored
        // in _byActNum whatever the result is.
        msg.Clear();
        int nRet = 0;
        byte by_temp = 0;
        msg.Pop(ref nRet).Pop(ref by_temp);
        UserMgr.getInstance._byActNum = by_temp;
        if (nRet == 0)
        {
            // On success, mode 0 sets the previous and current states and preloads the
            // StateGameSpeed scene through a coroutine. Mode 1 preloads the club game when
            // byMusicLev is 2, and the normal game otherwise. Any other mode does nothing.
            if (byGameMode == 0)
            {
				ModelLocator.getInstance.PreState = State.StateRoom;
				ModelLocator.getInstance.CurState = State.StateGame;
				ModelLocator.getInstance.LoadName = "StateGameSpeed";
                StartCoroutine(Preload.PreloadScene());
            }
            else if (byGameMode == 1)
            {
                if (UserMgr.getInstance.byMusicLev == 2)
                {
                    Preload.PreloadScene(State.StateClubGame);
                }
                else
                {
                    Preload.PreloadScene(State.StateGame);
                }
            }
        }
        else if (nRet == 1)
        {
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_229],
                    new Vector3(0, 90, -250), PanelNotice.transform.parent.gameObject, 0, 0);

           
        }
        else if (nRet == 2)
        {
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.GAME_START_ERROR_2],
                      new Vector3(0, 90, -250), PanelNotice.transform.parent.gameObject, 0, 0);
        }
        // The waiting panel is hidden for every result, including values with no prompt.
        PanelWaiting.SetActive(false);
    }

    /// <summary>
    /// 选择歌曲应答
    /// </summary>
    void MSG_GX_SELMUSIC_ACK(Message msg)
    {
        // Song id, level and random type are popped only when the result is 0. Failure replies
        // carry just the result.
        msg.Clear();
        int nRet = 0;
        int songId = 0;
        byte byLevel = 0;
        byte songRandType = 0;

        msg.Pop(ref nRet);

        if (nRet == 0)
        {
            msg.Pop(ref songId).Pop(ref byLevel).Pop(ref songRandType);

            ModelLocator.getInstance.byIsMusicRand = songRandType;
            // The mode sprite name is "Mode" followed by the level number, so level 2 shows
            // "Mode2".
            SpriteMode.spriteName = "Mode" + byLevel;

            // A fixed song shows its title but leaves ModelLocator.SongName unchanged. Each random
            // type puts its own language text into both SongName and the label. An unknown type
            // updates only the random type and sprite, and the title tween still runs.
            if (songRandType == (byte)SongType.NoRandom)
            {
                SongNameLabel.text = Singleton<MusicInfoManager>.instance.GetSongTitleByID(songId);
                ModelLocator.getInstance.SongIndex = Singleton<MusicInfoManager>.instance.GetSongIndexByID(songId);
                UserMgr.getInstance.byMusicLev = byLevel;
            }
            else if (songRandType == (byte)SongType.ALL)
            {
                ModelLocator.getInstance.SongName = UserMgr.getInstance.languageReader[LanguageKey.STATE_ROOM_INTO_ACK_TIP1];
                SongNameLabel.text = UserMgr.getInstance.languageReader[LanguageKey.STATE_ROOM_INTO_ACK_TIP1];
                ModelLocator.getInstance.SongIndex = Singleton<MusicInfoManager>.instance.GetSongIndexByID(songId);
                UserMgr.getInstance.byMusicLev = byLevel;
            }
            else if (songRandType == (byte)SongType.NEW)
            {
                ModelLocator.getInstance.SongName = UserMgr.getInstance.languageReader[LanguageKey.STATE_ROOM_INTO_ACK_TIP2];
                SongNameLabel.text = UserMgr.getInstance.languageReader[LanguageKey.STATE_ROOM_INTO_ACK_TIP2];
                ModelLocator.getInstance.SongIndex = Singleton<MusicInfoManager>.instance.GetSongIndexByID(songId);
                UserMgr.getInstance.byMusicLev = byLevel;
            }
            else if (songRandType == (byte)SongType.EASY)
            {
                ModelLocator.getInstance.SongName = UserMgr.getInstance.languageReader[LanguageKey.STATE_ROOM_INTO_ACK_TIP3];
                SongNameLabel.text = UserMgr.getInstance.languageReader[LanguageKey.STATE_ROOM_INTO_ACK_TIP3];
                ModelLocator.getInstance.SongIndex = Singleton<MusicInfoManager>.instance.GetSongIndexByID(songId);
                UserMgr.getInstance.byMusicLev = byLevel;
            }
            else if (songRandType == (byte)SongType.DIFF)
            {
                ModelLocator.getInstance.SongName = UserMgr.getInstance.languageReader[LanguageKey.STATE_ROOM_INTO_ACK_TIP4];
                SongNameLabel.text = UserMgr.getInstance.languageReader[LanguageKey.STATE_ROOM_INTO_ACK_TIP4];
                ModelLocator.getInstance.SongIndex = Singleton<MusicInfoManager>.instance.GetSongIndexByID(songId);
                UserMgr.getInstance.byMusicLev = byLevel;
            }

            tweenSongNameTitle();
        }

        else if (nRet == 1)
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_230],
                         new Vector3(0, 90, -250), PanelNotice.transform.parent.gameObject, 0, 0);
        else if (nRet == 2)
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_231],
                        new Vector3(0, 90, -250), PanelNotice.transform.parent.gameObject, 0, 0);

        // A failed reply to a flag-0 request sends another SelectMusic(0), which keeps the flag at
        // 0. Each further failure therefore triggers one more request.
        if (nRet != 0 && data.selectMusicFlag == 0)
        {
            SelectMusic(0);
        }
    }

    /// <summary>
    /// 选择场景应答
    /// </summary>
    void MSG_GX_SELMAP_ACK(Message msg)
    {
        // On success the map id and random flag are stored and the scene buttons are refreshed.
        // Result 1 shows a prompt, other results are ignored, and PanelWaiting is not touched
        // here.
        msg.Clear();
        int nRet = 0;
        msg.Pop(ref nRet);
        int mapID = 0;
        byte randomFlag = 0;
        if (nRet == 0)
        {
            msg.Pop(ref mapID).Pop(ref randomFlag);
            ModelLocator.getInstance.SceneIndex = mapID;
            ModelLocator.getInstance.byIsMapRand = randomFlag;
			SetSceneBtn(mapID);
        }
        else if (nRet == 1)
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_232],
                         new Vector3(0, 90, -250), PanelNotice.transform.parent.gameObject, 0, 0);
    }


    private void chargeDialog()
    {
        PromptDlg.getInstance.initSimple(LanguageKey.ROOM_READY_TIP, -250);
    }
    /// <summary>
    /// 玩家状态 准备/取消准备
    /// </summary>
    void MSG_GX_READY_ACK(Message msg)
    {
        // The reply carries the slot that changed and its new state, 0 or 1.
        msg.Clear();
        byte by_CmdSlot = 0;
        byte by_state = 0;
        msg.Pop(ref by_CmdSlot).Pop(ref by_state);

        // Only the local slot's buttons change: state 0 shows Ready with Charge, and state 1 shows
        // Cancel with ChargeOff. Other state values leave the buttons as they are.
        if (by_CmdSlot == by_MySlot)
        {
            if (by_state == 0)
            {
                BtnStart.SetActive(false);
                BtnReady.SetActive(true); BtnCancel.SetActive(false);
                BtnReadyGray.SetActive(false);
                Charge.SetActive(true);
                ChargeOff.SetActive(false);
                
            }
            else if (by_state == 1)
            {
                BtnStart.SetActive(false);
                BtnReady.SetActive(false);
                BtnCancel.SetActive(true);
                BtnReadyGray.SetActive(false);
                ChargeOff.SetActive(true);
                Charge.SetActive(false);
            }
        }

        // Slots 0 to 3 show the Readyhead icon only when a user record exists and the state is 1;
        // every other case clears the icon. Slot values of 4 and above get no icon update.
        if (by_CmdSlot < 4)
        {
            if (_DiUser.ContainsKey(by_CmdSlot) && by_state == 1)
            {
                Ready[by_CmdSlot].spriteName = "Readyhead";
                Ready[by_CmdSlot].MakePixelPerfect();
                
            }
            else
            {
                Ready[by_CmdSlot].spriteName = "Empty";
                Ready[by_CmdSlot].MakePixelPerfect();
            }
        }

        PanelWaiting.SetActive(false);
    }
}
