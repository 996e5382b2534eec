/*
 * Handles a room screen's server replies and UI actions. A song-star reply is parsed into four
 * groups of parallel lists (all songs, new songs, easy songs, hard songs), each headed by a
 * placeholder row; the star total drives three reward buttons. Other handlers send mode-selection
 * and reward requests, show voice and text chat bubbles for slots 0 to 3, run the player search
 * panel and show level, discount and notice messages. Every handler calls Clear and then pops
 * fields in the exact order the message carries them. PopupMask.popupCount goes up when a panel
 * opens and down when it closes, so open and close calls must stay paired.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class StateRoom : EventBehaviour
{

    /// <summary>
    /// Builds the song lists in three passes: it adds a header row to each group, reads the
    /// per-song records into three dictionaries keyed by song id, then walks those ids. Song data
    /// is taken from MusicInfoManager by a running index, not by the id. The id only decides
    /// whether a song is skipped (level 0). The index advances only for songs that are kept. Last,
    /// it reads the prize records and refreshes the star label and the reward buttons.
    /// </summary>
    private void MSG_GX_SONG_STAR_INFO_ACK(Message msg)
    {
        PanelWaiting.SetActive(false);
        // Summed with byte +=, which wraps modulo 256 in an unchecked context, so stars of 250 and
        // 10 give 4. That wrapped value is what the label and ParseGetButton receive.
        byte totalStar = 0x0;
        msg.Clear();
        int musicCount = 0;
        byte musicStar = 0;
        int length = 0;
        // Reused for each prize record's claimed flag; 1 means already claimed, as ParseGetButton
        // reads it.
        byte age = 0;
        int GoldCoin = 0;
        int card = 0;
        int star = 0;
        int currentID = 0;
        //添加主题按钮信息
        sSongName.Add(UserMgr.getInstance.languageReader[LanguageKey.STATE_ROOM_INTO_ACK_TIP1]);
        // Every list in a group gets one entry per row, so all lists in a group keep equal length
        // with the header at position 0. Any new per-song list must also get a header entry here.
        byStar.Add((byte)0);
        byLevel.Add((byte)0);
        sSongNum.Add("--");
        sCDPic.Add("Empty");
        sCDPicRand.Add("rand");
        sSongBPM.Add("");
        sSongTime.Add("");
        sSongHotNew.Add("Empty");
        sSongSelect.Add("Empty");

        sSongNameNew.Add(UserMgr.getInstance.languageReader[LanguageKey.STATE_ROOM_INTO_ACK_TIP2]);
        byStarNew.Add((byte)0);
        byLevelNew.Add((byte)0);
        sSongNumNew.Add("--");
        sCDPicNew.Add("Empty");
        sCDPicRandNew.Add("rand");
        sSongBPMNew.Add("");
        sSongTimeNew.Add("");
        sSongHotNewNew.Add("Empty");
        sSongSelectNew.Add("Empty");

        sSongNameDiff.Add(UserMgr.getInstance.languageReader[LanguageKey.STATE_ROOM_INTO_ACK_TIP4]);
        byStarDiff.Add((byte)0);
        byLevelDiff.Add((byte)0);
        sSongNumDiff.Add("--");
        sCDPicDiff.Add("Empty");
        sCDPicRandDiff.Add("rand");
        sSongBPMDiff.Add("");
        sSongTimeDiff.Add("");
        sSongHotNewDiff.Add("Empty");
        sSongSelectDiff.Add("Empty");

        sSongNameEasy.Add(UserMgr.getInstance.languageReader[LanguageKey.STATE_ROOM_INTO_ACK_TIP3]);
        byStarEasy.Add((byte)0);
        byLevelEasy.Add((byte)0);
        sSongNumEasy.Add("--");
        sCDPicEasy.Add("Empty");
        sCDPicRandEasy.Add("rand");
        sSongBPMEasy.Add("");
        sSongTimeEasy.Add("");
        sSongHotNewEasy.Add("Empty");
        sSongSelectEasy.Add("Empty");
        // The record count comes first, then four fields per song: id (int), star (byte), count
        // (int), level (int), popped in that order.
        msg.Pop(out musicCount);
        Dictionary<int, int> m_dictMusicStar = new Dictionary<int, int>();
        Dictionary<int, int> m_dictMusicNum = new Dictionary<int, int>();
        Dictionary<int, int> m_dictMusicLevel = new Dictionary<int, int>();
        ModelLocator.getInstance.sSongNameEasy.Clear();
        ModelLocator.getInstance.sSongNameNew.Clear();
        ModelLocator.getInstance.sSongNameDiff.Clear();
        for (int i = 0; i < musicCount; i++)
        {
            msg.Pop(out currentID).Pop(out musicStar).Pop(out star);
            msg.Pop(out card);
            // Dictionary.Add throws on a duplicate id. This loop is outside the try below, so a
            // repeated id stops the whole handler.
            m_dictMusicStar.Add(currentID, musicStar); //id musicstar
            m_dictMusicNum.Add(currentID, star);   //id musicnum
            m_dictMusicLevel.Add(currentID, card);
            totalStar += musicStar;
        }
        int index = 0;
        // A key whose level value is 0 is skipped without moving index, so the next kept key takes
        // the same catalog position.
        foreach (int tempStarID in m_dictMusicStar.Keys)
        {
            if (m_dictMusicLevel[tempStarID] == 0)
            {
                continue;
            }
            try
            {
                // The star and count are looked up by the value GetSongNameByIndex returns for the
                // current index. If that key is missing, the lookup throws before anything is
                // added for this song, and the catch below logs and moves on.
                byte tempStarNum = (byte)m_dictMusicStar[Singleton<MusicInfoManager>.instance.GetSongNameByIndex(index)];
                int tempStarCount = m_dictMusicNum[Singleton<MusicInfoManager>.instance.GetSongNameByIndex(index)];
                sSongName.Add(Singleton<MusicInfoManager>.instance.GetSongTitleByIndex(index));
                sSongBPM.Add(((int)Singleton<MusicInfoManager>.instance.GetSongBPMByIndex(index)).ToString());
                sSongTime.Add(((int)Singleton<MusicInfoManager>.instance.GetSongEndTimeByIndex(index)).ToString() + UserMgr.getInstance.languageReader[LanguageKey.STATE_ROOM_GX_SONG_STAR_INFO_ACK_TIP1]);
                sCDPicRand.Add("Empty");
                sCDPic.Add(Singleton<MusicInfoManager>.instance.GetSongCDByIndex(index));
                byStar.Add(tempStarNum);

                // Counts above 24 are clamped to 24 and then mapped to a label: 0 gives TIP2, 1 to
                // 6 give TIP3 plus (7 - count), 7 to 23 give TIP3 plus (24 - count), 24 gives
                // TIP4. For example, 3 gives TIP3 followed by 4, and 10 gives TIP3 followed by 14.
                if (tempStarCount > 24)
                {
                    tempStarCount = 24;
                }
                if (tempStarCount == 0)
                {
                    sSongNum.Add(UserMgr.getInstance.languageReader[LanguageKey.STATE_ROOM_GX_SONG_STAR_INFO_ACK_TIP2]);
                }
                else if (tempStarCount <= 6)
                {
                    sSongNum.Add(UserMgr.getInstance.languageReader[LanguageKey.STATE_ROOM_GX_SONG_STAR_INFO_ACK_TIP3] + (7 - tempStarCount));
                }
                else if (tempStarCount < 24)
                {
                    sSongNum.Add(UserMgr.getInstance.languageReader[LanguageKey.STATE_ROOM_GX_SONG_STAR_INFO_ACK_TIP3] + (24 - tempStarCount));
                }
                else
                {
                    sSongNum.Add(UserMgr.getInstance.languageReader[LanguageKey.STATE_ROOM_GX_SONG_STAR_INFO_ACK_TIP4]);
                }

                byLevel.Add((byte)Singleton<MusicInfoManager>.instance.GetSongDiffByIndex(index));
                sSongHotNew.Add(Singleton<MusicInfoManager>.instance.GetSongNewHotByIndex(index));
                sSongSelect.Add("Empty");

                // A song whose new/hot string contains "new" is added to the new group as well as
                // the all-songs group. The ModelLocator name list is filled alongside it.
                if (Singleton<MusicInfoManager>.instance.GetSongNewHotByIndex(index).Contains("new"))
                {
                    sSongNameNew.Add(Singleton<MusicInfoManager>.instance.GetSongTitleByIndex(index));
                    ModelLocator.getInstance.sSongNameNew.Add(Singleton<MusicInfoManager>.instance.GetSongTitleByIndex(index));
                    sSongBPMNew.Add(((int)Singleton<MusicInfoManager>.instance.GetSongBPMByIndex(index)).ToString());
                    sSongTimeNew.Add(((int)Singleton<MusicInfoManager>.instance.GetSongEndTimeByIndex(index)).ToString() + UserMgr.getInstance.languageReader[LanguageKey.STATE_ROOM_GX_SONG_STAR_INFO_ACK_TIP1]);
                    sCDPicRandNew.Add("Empty");
                    sCDPicNew.Add(Singleton<MusicInfoManager>.instance.GetSongCDByIndex(index));
                    byStarNew.Add(tempStarNum);

                    if (tempStarCount > 24)
                    {
                        tempStarCount = 24;
                    }
                    if (tempStarCount == 0)
                    {
                        sSongNumNew.Add(UserMgr.getInstance.languageReader[LanguageKey.STATE_ROOM_GX_SONG_STAR_INFO_ACK_TIP2]);
                    }
                    else if (tempStarCount <= 6)
                    {
                        sSongNumNew.Add(UserMgr.getInstance.languageReader[LanguageKey.STATE_ROOM_GX_SONG_STAR_INFO_ACK_TIP3] + (7 - tempStarCount));
                    }
                    else if (tempStarCount < 24)
                    {
                        sSongNumNew.Add(UserMgr.getInstance.languageReader[LanguageKey.STATE_ROOM_GX_SONG_STAR_INFO_ACK_TIP3] + (24 - tempStarCount));
                    }
                    else
                    {
                        sSongNumNew.Add(UserMgr.getInstance.languageReader[LanguageKey.STATE_ROOM_GX_SONG_STAR_INFO_ACK_TIP4]);
                    }

                    byLevelNew.Add((byte)Singleton<MusicInfoManager>.instance.GetSongDiffByIndex(index));
                    sSongHotNewNew.Add(Singleton<MusicInfoManager>.instance.GetSongNewHotByIndex(index));
                    sSongSelectNew.Add("Empty");
                }

                // Difficulty below 4 puts the song in the easy group; 4 and above puts it in the
                // hard group. Each kept song therefore lands in exactly one of these two, besides
                // the all-songs group.
                if (Singleton<MusicInfoManager>.instance.GetSongDiffByIndex(index) < 4)
                {
                    sSongNameEasy.Add(Singleton<MusicInfoManager>.instance.GetSongTitleByIndex(index));
                    ModelLocator.getInstance.sSongNameEasy.Add(Singleton<MusicInfoManager>.instance.GetSongTitleByIndex(index));
                    sSongBPMEasy.Add(((int)Singleton<MusicInfoManager>.instance.GetSongBPMByIndex(index)).ToString());
                    sSongTimeEasy.Add(((int)Singleton<MusicInfoManager>.instance.GetSongEndTimeByIndex(index)).ToString() + UserMgr.getInstance.languageReader[LanguageKey.STATE_ROOM_GX_SONG_STAR_INFO_ACK_TIP1]);
                    sCDPicRandEasy.Add("Empty");
                    sCDPicEasy.Add(Singleton<MusicInfoManager>.instance.GetSongCDByIndex(index));
                    byStarEasy.Add(tempStarNum);

                    if (tempStarCount > 24)
                    {
                        tempStarCount = 24;
                    }
                    if (tempStarCount == 0)
                    {
                        sSongNumEasy.Add(UserMgr.getInstance.languageReader[LanguageKey.STATE_ROOM_GX_SONG_STAR_INFO_ACK_TIP2]);
                    }
                    else if (tempStarCount <= 6)
                    {
                        sSongNumEasy.Add(UserMgr.getInstance.languageReader[LanguageKey.STATE_ROOM_GX_SONG_STAR_INFO_ACK_TIP3] + (7 - tempStarCount));
                    }
                    else if (tempStarCount < 24)
                    {
                        sSongNumEasy.Add(UserMgr.getInstance.languageReader[LanguageKey.STATE_ROOM_GX_SONG_STAR_INFO_ACK_TIP3] + (24 - tempStarCount));
                    }
                    else
                    {
                        sSongNumEasy.Add(UserMgr.getInstance.languageReader[LanguageKey.STATE_ROOM_GX_SONG_STAR_INFO_ACK_TIP4]);
                    }

                    byLevelEasy.Add((byte)Singleton<MusicInfoManager>.instance.GetSongDiffByIndex(index));
                    sSongHotNewEasy.Add(Singleton<MusicInfoManager>.instance.GetSongNewHotByIndex(index));
                    sSongSelectEasy.Add("Empty");
                }
                else
                {
                    sSongNameDiff.Add(Singleton<MusicInfoManager>.instance.GetSongTitleByIndex(index));
                    ModelLocator.getInstance.sSongNameDiff.Add(Singleton<MusicInfoManager>.instance.GetSongTitleByIndex(index));
                    sSongBPMDiff.Add(((int)Singleton<MusicInfoManager>.instance.GetSongBPMByIndex(index)).ToString());
                    sSongTimeDiff.Add(((int)Singleton<MusicInfoManager>.instance.GetSongEndTimeByIndex(index)).ToString() + UserMgr.getInstance.languageReader[LanguageKey.STATE_ROOM_GX_SONG_STAR_INFO_ACK_TIP1]);
                    sCDPicRandDiff.Add("Empty");
                    sCDPicDiff.Add(Singleton<MusicInfoManager>.instance.GetSongCDByIndex(index));
                    byStarDiff.Add(tempStarNum);

                    if (tempStarCount > 24)
                    {
                        tempStarCount = 24;
                    }
                    if (tempStarCount == 0)
                    {
                        sSongNumDiff.Add(UserMgr.getInstance.languageReader[LanguageKey.STATE_ROOM_GX_SONG_STAR_INFO_ACK_TIP2]);
                    }
                    else if (tempStarCount <= 6)
                    {
                        sSongNumDiff.Add(UserMgr.getInstance.languageReader[LanguageKey.STATE_ROOM_GX_SONG_STAR_INFO_ACK_TIP3] + (7 - tempStarCount));
                    }
                    else if (tempStarCount < 24)
                    {
                        sSongNumDiff.Add(UserMgr.getInstance.languageReader[LanguageKey.STATE_ROOM_GX_SONG_STAR_INFO_ACK_TIP3] + (24 - tempStarCount));
                    }
                    else
                    {
                        sSongNumDiff.Add(UserMgr.getInstance.languageReader[LanguageKey.STATE_ROOM_GX_SONG_STAR_INFO_ACK_TIP4]);
                    }
                    
                    byLevelDiff.Add((byte)Singleton<MusicInfoManager>.instance.GetSongDiffByIndex(index));
                    sSongHotNewDiff.Add(Singleton<MusicInfoManager>.instance.GetSongNewHotByIndex(index));
                    sSongSelectDiff.Add("Empty");
                }

                // The index is advanced on both the success path and the catch path. This keeps it
                // moving through the catalog even when one song fails.
                index++;
            }
            catch (Exception e)
            {
                Singleton<LogManager>.instance.DebugLogError(UserMgr.getInstance.languageReader[LanguageKey.STATE_ROOM_GX_SONG_STAR_INFO_ACK_TIP5] + e.Message);
                index++;
            }
        }
        // Prize records follow the songs: a count, then pairs of int and byte. Each int becomes
        // the resource name of PrizeID[i], so PrizeID must have at least that many entries.
        // ParseGetButton reads up to three flags, depending on the star tier.
        msg.Pop(out length);
        byte[] byHaveGet = new byte[length];
        for (int i = 0; i < length; i++)
        {
            msg.Pop(out GoldCoin).Pop(out age);
            PrizeID[i].resourceName = GoldCoin.ToString();
            byHaveGet[i] = age;
        }
        // The easy list is shown first. The panel's position and clip range are then stored in
        // panelPos and panelClip.
        OnMusicTypeSekectEasy(true);
        panelPos = DraggablePanel.panel.transform.localPosition;
        panelClip = DraggablePanel.panel.clipRange;
        StarNum.text = totalStar.ToString();
        ParseGetButton(totalStar, byHaveGet);
    }

    /// <summary>
    /// The reward id is the last character of the button's name, so "Button2" sends 2. Only ids 0
    /// to 9 fit this scheme. A name not ending in a digit makes int.Parse throw.
    /// </summary>
    private void GetSongReward(GameObject go)
    {
        string strObjName = go.name;
        int id = int.Parse(strObjName.Substring(strObjName.Length - 1, 1));
        Singleton<ClientSocket>.instance.SendMessage((ushort)PROTOCAL_PLAYER.GAME_REQUEST, (ushort)PROTOCAL_GX_GAME_REQUEST.GX_SONG_STAR_PRIZE_REQ, id);
    }

    /// <summary>
    /// On result 0 the reply carries the claimed button's id as a byte, and that HaveGet button is
    /// locked with the claimed text. Results 1 to 3 each show their own prompt. Any other result
    /// does nothing.
    /// </summary>
    private void MSG_GX_SONG_STAR_PRIZE_ACK(Message msg)
    {
        msg.Clear();
        int result = 0;
        byte id = 0;
        msg.Pop(out result);
        if (result == 0)
        {
            msg.Pop(out id);
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_250], new Vector3(0f, 90f, -250f), PanelNotice.transform.parent.gameObject, 0, 0);
            HaveGet[id].GetComponent<Collider>().enabled = false;
            HaveGet[id].transform.GetComponentInChildren<UILabel>().text = UserMgr.getInstance.languageReader[LanguageKey.STATE_ROOM_GX_SONG_STAR_PRIZE_ACK_TIP];
            HaveGet[id].isEnabled = false;
        }
        else if (result == 1)
        {
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_252], new Vector3(0f, 90f, -250f), PanelNotice.transform.parent.gameObject, 0, 0);
        }
        else if (result == 2)
        {
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_253], new Vector3(0f, 90f, -250f), PanelNotice.transform.parent.gameObject, 0, 0);
        }
        else if (result == 3)
        {
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_254], new Vector3(0f, 90f, -250f), PanelNotice.transform.parent.gameObject, 0, 0);
        }
    }

    /// <summary>
    /// Three reward buttons unlock at star tiers: below MAX_PLANET none, up to 39 button 0, 40 to
    /// 59 buttons 0 and 1, 60 and above all three. Buttons above the tier are locked with TIP1.
    /// Unlocked buttons whose flag is 1 are locked with TIP2. Buttons that are unlocked and
    /// unclaimed are not touched, so this method never re-enables anything. For example, num 45
    /// with flags {1,0} locks button 0 as claimed, leaves button 1 alone and locks button 2. The
    /// tiers assume MAX_PLANET is below 40.
    /// </summary>
    private void ParseGetButton(byte num, byte[] byHaveGet)
    {
        if (num < MAX_PLANET)
        {
            HaveGet[0].GetComponent<Collider>().enabled = false;
            HaveGet[0].transform.GetComponentInChildren<UILabel>().text = UserMgr.getInstance.languageReader[LanguageKey.STATE_ROOM_PARSE_GET_BUTTON_TIP1];
            HaveGet[0].isEnabled = false;
            HaveGet[1].GetComponent<Collider>().enabled = false;
            HaveGet[1].transform.GetComponentInChildren<UILabel>().text = UserMgr.getInstance.languageReader[LanguageKey.STATE_ROOM_PARSE_GET_BUTTON_TIP1];
            HaveGet[1].isEnabled = false;
			
            HaveGet[2].GetComponent<Collider>().enabled = false;
            HaveGet[2].transform.GetComponentInChildren<UILabel>().text = UserMgr.getInstance.languageReader[LanguageKey.STATE_ROOM_PARSE_GET_BUTTON_TIP1];
            HaveGet[2].isEnabled = false;
        }
        else if (num >= MAX_PLANET && num < 40)
        {
            if (byHaveGet[0] == 1)
            {
                HaveGet[0].GetComponent<Collider>().enabled = false;
                HaveGet[0].transform.GetComponentInChildren<UILabel>().text = UserMgr.getInstance.languageReader[LanguageKey.STATE_ROOM_PARSE_GET_BUTTON_TIP2];
                HaveGet[0].isEnabled = false;
            }
            HaveGet[1].GetComponent<Collider>().enabled = false;
            HaveGet[1].transform.GetComponentInChildren<UILabel>().text = UserMgr.getInstance.languageReader[LanguageKey.STATE_ROOM_PARSE_GET_BUTTON_TIP1];
            HaveGet[1].isEnabled = false;
            HaveGet[2].GetComponent<Collider>().enabled = false;
            HaveGet[2].transform.GetComponentInChildren<UILabel>().text = UserMgr.getInstance.languageReader[LanguageKey.STATE_ROOM_PARSE_GET_BUTTON_TIP1];
            HaveGet[2].isEnabled = false;
        }
        else if (num >= 40 && num < 60)
        {
            if (byHaveGet[0] == 1)
            {
                HaveGet[0].GetComponent<Collider>().enabled = false;
                HaveGet[0].transform.GetComponentInChildren<UILabel>().text = UserMgr.getInstance.languageReader[LanguageKey.STATE_ROOM_PARSE_GET_BUTTON_TIP2];
                HaveGet[0].isEnabled = false;
            }
            if (byHaveGet[1] == 1)
            {
                HaveGet[1].GetComponent<Collider>().enabled = false;
                HaveGet[1].transform.GetComponentInChildren<UILabel>().text = UserMgr.getInstance.languageReader[LanguageKey.STATE_ROOM_PARSE_GET_BUTTON_TIP2];
                HaveGet[1].isEnabled = false;
            }
            HaveGet[2].GetComponent<Collider>().enabled = false;
            HaveGet[2].transform.GetComponentInChildren<UILabel>().text = UserMgr.getInstance.languageReader[LanguageKey.STATE_ROOM_PARSE_GET_BUTTON_TIP1];
            HaveGet[2].isEnabled = false;
        }
        else if (num >= 60)
        {
            if (byHaveGet[0] == 1)
            {
                HaveGet[0].GetComponent<Collider>().enabled = false;
                HaveGet[0].transform.GetComponentInChildren<UILabel>().text = UserMgr.getInstance.languageReader[LanguageKey.STATE_ROOM_PARSE_GET_BUTTON_TIP2];
                HaveGet[0].isEnabled = false;
            }
            if (byHaveGet[1] == 1)
            {
                HaveGet[1].GetComponent<Collider>().enabled = false;
                HaveGet[1].transform.GetComponentInChildren<UILabel>().text = UserMgr.getInstance.languageReader[LanguageKey.STATE_ROOM_PARSE_GET_BUTTON_TIP2];
                HaveGet[1].isEnabled = false;
            }
            if (byHaveGet[2] == 1)
            {
                HaveGet[2].GetComponent<Collider>().enabled = false;
                HaveGet[2].transform.GetComponentInChildren<UILabel>().text = UserMgr.getInstance.languageReader[LanguageKey.STATE_ROOM_PARSE_GET_BUTTON_TIP2];
                HaveGet[2].isEnabled = false;
            }
        }
    }


    /// <summary>
    /// Only the player whose slot equals the master slot can open the mode panel. The popup count
    /// rises only when the panel actually opens.
    /// </summary>
    private void OpenGameMode()
    {
        if (by_MySlot == by_MasterSlot)
        {
            PanelMode.SetActive(true);
            PopupMask.popupCount++;
        }
    }

    /// <summary>
    /// Lowers the popup count without checking that the panel was open, so it must only be called
    /// after OpenGameMode succeeded.
    /// </summary>
    private void CloseGameMode()
    {
        PanelMode.SetActive(false);
        PopupMask.popupCount--;
    }

    /// <summary>
    /// Closes the panel and requests mode byte 0. TraditionMode below does the same with byte 1.
    /// </summary>
    private void SpeedMode()
    {
        PanelMode.SetActive(false);
        PopupMask.popupCount--;
        Singleton<ClientSocket>.instance.SendMessage((ushort)PROTOCAL_PLAYER.GAME_REQUEST, (ushort)PROTOCAL_GX_GAME_REQUEST.GX_SELMODE_REQ, (byte)0);
    }
    private void TraditionMode()
    {
        PanelMode.SetActive(false);
        PopupMask.popupCount--;
        Singleton<ClientSocket>.instance.SendMessage((ushort)PROTOCAL_PLAYER.GAME_REQUEST, (ushort)PROTOCAL_GX_GAME_REQUEST.GX_SELMODE_REQ, (byte)1);
    }

    /// <summary>
    /// On result 0 the new mode is read straight into byGameMode. Error codes 1 to 3 show a prompt
    /// and leave the mode unchanged.
    /// </summary>
    private void MSG_GX_SELMODE_ACK(Message msg)
    {
        msg.Clear();
        int result = 0;
        msg.Pop(out result);
        if (result == 0)
        {
            msg.Pop(out byGameMode);
        }
        else if (result == 1)
        {
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_256], new Vector3(0f, 90f, -250f), PanelNotice.transform.parent.gameObject, 0, 0);
        }
        else if (result == 2)
        {
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_257], new Vector3(0f, 90f, -250f), PanelNotice.transform.parent.gameObject, 0, 0);
        }
        else if (result == 3)
        {
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_258], new Vector3(0f, 90f, -250f), PanelNotice.transform.parent.gameObject, 0, 0);
        }
    }

    void OnPress(bool pressed)
    {
        PanelChat.OnPress(pressed);
    }

    /// <summary>
    /// The bubble's position in bubbles picks the slot whose stored voice index is played, and the
    /// bubble then fades out over 0.2 seconds. A bubble not in the array gives IndexOf -1, which
    /// throws on the index lookup.
    /// </summary>
    void RecordPlay(GameObject bubble)
    {
        PanelChat.RecordPlay(_voiceIndexes[System.Array.IndexOf(bubbles, bubble)]);
        TweenAlpha.Begin(bubble, 0.2f, 0f).method = UITweener.Method.EaseInOut;
    }

    /// <summary>
    /// The message has the form "nick:5". The first of slots 0 to 3 whose user nick matches stores
    /// voice index 5, fades its bubble in and starts the six-second hide timer. A missing colon or
    /// a non-numeric index throws. If no nick matches, nothing happens.
    /// </summary>
    void OnDownloadCompleted(string message)
    {
        string[] texts = message.Split(new char[] { ':' });
        for (int i = 0; i < 4; i++)
        {
            if (_DiUser.ContainsKey(i) && _DiUser[i].strNick == texts[0])
            {
                _voiceIndexes[i] = int.Parse(texts[1]);
                TweenAlpha.Begin(bubbles[i], 0.2f, 1f).method = UITweener.Method.EaseInOut;
                StartCoroutine(BubbleDisappear(i, _voiceIndexes[i]));
                break;
            }
        }
    }

    /// <summary>
    /// Uses the same "nick:text" form, but Split cuts at every colon. So "nick:a:b" shows only "a".
    /// Only the first matching slot gets the text.
    /// </summary>
    void ShowBubbleChat(string message)
    {
        string[] texts = message.Split(new char[] { ':' });
        for (int i = 0; i < 4; i++)
        {
            if (_DiUser.ContainsKey(i) && _DiUser[i].strNick == texts[0])
            {
                onBubbles[i].ShowDlgTxt(texts[1]);
                Singleton<LogManager>.instance.DebugLogWarning("ShowBubbleChat==" + texts[1] + "_index=" + i);
                break;
            }
        }
    }



    /// <summary>
    /// After six seconds the bubble is hidden only if the slot still holds the same voice index. A
    /// newer voice in that slot started its own timer, so an older coroutine must not hide it
    /// early.
    /// </summary>
    IEnumerator BubbleDisappear(int index, int voiceIndex)
    {
        yield return new WaitForSeconds(6f);
        if (_voiceIndexes[index] == voiceIndex)
        {
            TweenAlpha.Begin(bubbles[index], 0.2f, 0f).method = UITweener.Method.EaseInOut;
        }
    }

    /// <summary>
    /// On result 0 the state for the given index is set to 1 and the highlight effects are removed.
    /// FindGameObjectsWithTag and GetComponentsInChildren with no extra argument only see active
    /// objects, so inactive effects are left as they are.
    /// </summary>
    private void MSG_XG_NEW_PLAYER_UPDATE_ACK(Message msg)
    {
        msg.Clear();
        byte index = 0;
        int result = 0;
        msg.Pop(out index).Pop(out result);
        if (result == 0)
        {
            ModelLocator.getInstance.SetByState(index, 1);
            GameObject[] buttonList = GameObject.FindGameObjectsWithTag("BtnEft");
            foreach (GameObject btnEffect in buttonList)
            {
                GameObject.Destroy(btnEffect);
            }
            foreach (ButtonEftRound ButtonEff in CameraBase.GetComponentsInChildren<ButtonEftRound>())
            {
                ButtonEff.enabled = false;
            }
        }
    }

    /// <summary>
    /// Opens the search panel, hides ExtendLobby and sends the search request. It also raises the
    /// popup count, sets IsSearch and registers this object as the current state. ClosePanelSearch
    /// undoes the count and the flag.
    /// </summary>
    private void OpenPanelSearch()
    {
        PanelSearch.SetActive(true);
        ExtendLobby.SetActive(false);
        Singleton<ClientSocket>.instance.SendMessage((ushort)PROTOCAL_PLAYER.LOBBY_REQUEST, (ushort)PROTOCAL_XG_LOBBY_REQUEST.XG_SEARCH_AREOUND_REQ);
        PopupMask.popupCount++;
        UserMgr.getInstance.IsSearch = true;
        Singleton<NormalStateManager>.instance.state = this.gameObject;
    }

    private void ClosePanelSearch()
    {
        // Resetting refreshCount to 0 empties the grid, so reopening starts blank until the next
        // search reply arrives.
        backpackGridPlayer.refreshCount = 0;
        PanelSearch.SetActive(false);
        PopupMask.popupCount--;
        UserMgr.getInstance.IsSearch = false;
    }

    /// <summary>
    /// Reads up to 255 players, since the count is a byte. Each record is seven fields in a fixed
    /// order: nick, gender, level, two charm ints, war level, VIP points. All seven must be popped
    /// so the next record starts at the right place. The results go to the grid as parallel lists.
    /// </summary>
    private void MSG_XG_SEARCH_AROUND_ACK(Message msg)
    {
        List<byte> gender = new List<byte>();
        List<string> Nick = new List<string>();
        List<ushort> level = new List<ushort>();
        List<int> gbCharm = new List<int>();
        List<int> mbCharm = new List<int>();
        List<int> vip = new List<int>();
        List<string> clubName = new List<string>();
        msg.Clear();
        byte count = 0;
        string strNick = string.Empty;
        byte byGender = 0;
        ushort byLevel = 0;
        int GBCharm = 0;
        int MBCharm = 0;
        byte byWarLevel = 0;
        int vipPoint = 0;
        string strClubName = string.Empty;

        msg.Pop(out count);
        for (int i = 0; i < count; i++)
        {
            msg.Pop(out strNick).Pop(out byGender).Pop(out byLevel).Pop(out GBCharm).Pop(out MBCharm).Pop(out byWarLevel).Pop(out vipPoint);
            gender.Add(byGender);
            Nick.Add(strNick);
            level.Add(byLevel);
            gbCharm.Add(GBCharm);
            mbCharm.Add(MBCharm);
            vip.Add(vipPoint);
            clubName.Add(strClubName);
        }
        //自由玩家属性列表
        playerGender.byteContents = gender;
        playerNick.stringContents = Nick;
        playerLevel.ushortContents = level;
        playerGBCharm.intContents = gbCharm;
        playerMBCharm.intContents = mbCharm;
        // The row count is set after the content lists are assigned to the grid.
        backpackGridPlayer.refreshCount = gender.Count;
    }

    /// <summary>
    /// The clicked row's position in the grid picks the nick to request. GameObject.SendMessage
    /// then calls a method named SendPlayerName on PanelInfo's components; this is separate from
    /// the socket SendMessage above.
    /// </summary>
    private void SelectPlayer(GameObject go)
    {
        string strSelectPlayerName = (string)playerNick[backpackGridPlayer.IndexOf(go.transform)];
        PanelInfo.SetActive(true);
        PanelSearch.SetActive(false);
        Singleton<ClientSocket>.instance.SendMessage((ushort)PROTOCAL_PLAYER.LOBBY_REQUEST, (ushort)PROTOCAL_XG_LOBBY_REQUEST.XG_PLAYER_INFO_REQ, strSelectPlayerName);
        PanelInfo.SendMessage("SendPlayerName", strSelectPlayerName);
    }

    /// <summary>
    /// Runs as a coroutine. It resets the couple state, sets the info state to 2, lowers the popup
    /// count and simulates a click on ButtonGender. After 0.3 seconds it sends a player-info
    /// request and a find-friend request for PlayerInfoName, then records that name as TargetName.
    /// </summary>
    private IEnumerator OpenPanelInfo()
    {
        UserMgr.getInstance.byUserCoupleState = 0;
        UserMgr.getInstance.byStatePlayerInfo = 2;
        PopupMask.popupCount--;
        ButtonGender.SendMessage("OnClick");
        yield return new WaitForSeconds(0.3f);
        Singleton<ClientSocket>.instance.SendMessage((ushort)PROTOCAL_PLAYER.LOBBY_REQUEST,
            (ushort)PROTOCAL_XG_LOBBY_REQUEST.XG_PLAYER_INFO_REQ, UserMgr.getInstance.PlayerInfoName);
        Singleton<ClientSocket>.instance.SendMessage((ushort)PROTOCAL_PLAYER.FRIEND_REQUEST,
            (ushort)PROTOCAL_XG_FRIEND_REQUEST.XG_FIND_FRIEND_REQ_1, UserMgr.getInstance.PlayerInfoName);
        UserMgr.getInstance.TargetName = UserMgr.getInstance.PlayerInfoName;
    }

    /// <summary>
    /// Sends a friend request for the name currently held in PlayerInfoName, not for a name taken
    /// from this screen.
    /// </summary>
    private void AddFriend()
    {
        Singleton<ClientSocket>.instance.SendMessage((ushort)PROTOCAL_PLAYER.LOBBY_REQUEST,
            (ushort)PROTOCAL_XG_LOBBY_REQUEST.XG_ADD_FRIEND_REQ, UserMgr.getInstance.PlayerInfoName);
    }

    /// <summary>
    /// Each broadcast opens the panel and raises the popup count again, so the count grows once per
    /// message until the panel is closed.
    /// </summary>
    private void OnRMLevelInfoBroadcastAck(Message message)
    {
        message.Clear();
        byte byLevel = 0;
        message.Pop(out byLevel);
        PopupMask.popupCount++;
        PanelCharmUp.SetActive(true);
        LabelCharmUp.text = UserMgr.getInstance.languageReader[LanguageKey.STATE_ROOM_RM_LEVEL_INFO_BROADCAST_ACK_TIP] + byLevel;
    }

    /// <summary>
    /// All four fields are popped before the slot check, so the message is fully read even when the
    /// handler returns early. Only slots 0 to 2 have charm and skill icons. A discount above 0
    /// shows a sprite named after the localized prefix plus the value, for example prefix followed
    /// by 3.
    /// </summary>
    private void OnXGLevelDiscountInfoAck(Message message)
    {
        message.Clear();
        byte CharmDiscount = 0;
        int EndTimeCharm = 0;
        byte SkillDiscount = 0;
        int EndTimeSkill = 0;
        message.Pop(out CharmDiscount).Pop(out EndTimeCharm).Pop(out SkillDiscount).Pop(out EndTimeSkill);
        if (by_MySlot > 2)
            return;
        if (CharmDiscount > 0)
        {
            charms[by_MySlot].alpha = 1f;
            charms[by_MySlot].spriteName = UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_259] + CharmDiscount;
        }
        if (SkillDiscount > 0)
        {
            skills[by_MySlot].alpha = 1f;
            skills[by_MySlot].spriteName = UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_260] + SkillDiscount;
        }
    }

    private void GoToChannel()
    {
        ExtendLobby.SetActive(false);
    }

    /// <summary>
    /// Hides ExtendLobby and lowers the popup count. GoToChannel above only hides it and leaves the
    /// count alone.
    /// </summary>
    private void OpenAch()
    {
        ExtendLobby.SetActive(false);
        PopupMask.popupCount--;
    }

    /// <summary>
    /// Any positive result marks a pending task prize and asks for the slot machine count. Zero or
    /// a negative result clears the flag.
    /// </summary>
    private void MSG_ACHIEVE_PRIZE_NOT_GET_ACK(Message msg)
    {
        msg.Clear();
        int result = 0;
        msg.Pop(out result);
        if (result > 0)
        {
            m_bHasTaskPrize = true;
            Singleton<ClientSocket>.instance.SendMessage((ushort)PROTOCAL_PLAYER.ROOM_RECORD_ACHIEVE_REQUEST, (ushort)PROTOCAL_XG_ROOM_RECORD_ACHIEVE_REQUEST.XG_ROOM_SLOTMACHINE_COUNT_REQ);
        }
        else
        {
            m_bHasTaskPrize = false;
        }
    }

    /// <summary>
    /// For server type 0 the flag and text are read, and the update panel is shown only when the
    /// flag is 1. Type 1 reads the same two fields but shows nothing. Other types read nothing
    /// more.
    /// </summary>
    private void MSG_XG_NOTCE_CONTENT_ACK(Message msg)
    {
        msg.Clear();
        byte age = 0;
        byte byServerTYPE = 0;
        string message = string.Empty;
        msg.Pop(out byServerTYPE);
        if (byServerTYPE == 0)
        {
            msg.Pop(out age).Pop(out message);
            if (age == 1)//测试服公告
            {
                PanelUpdate.SetActive(true);
                PanelUpdateTxt.text = message;
            }
        }
        else if (byServerTYPE == 1)
        {
            msg.Pop(out age).Pop(out message);
        }
    }
}
