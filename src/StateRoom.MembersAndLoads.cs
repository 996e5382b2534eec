using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// StateRoom: room member data, slot markers, title tweens, the song list panel and the asset-load callbacks.
/// </summary>
public partial class StateRoom : EventBehaviour
{
    /// <summary>
    /// One room member as the room packets describe him.
    /// </summary>
    public class User
    {
        public string strNick = string.Empty;
        public ushort wLevel;
        public byte bySex;
        public byte bySlot;
        public byte byVIP;
        public byte byPlatformVIP;
        public int diamondvip;
        public byte byCharmLv;
        public byte byRingLevel;
        public int dwDJItemcode;
        /// <summary>Avatar item per part (MAX_PLANET entries; 16 hand band, 17 foot halo).</summary>
        public int[] defaultavatar;
        /// <summary>Effect item per avatar part.</summary>
        public int[] defaultavatarEft;
    }

    void NoticeDlgInstance()
    {
        NoticeDlg.instance = PanelNotice.GetComponent<NoticeDlg>();
    }

    void OpenLevelupEffect()
    {
        LevelupNode.SendMessage("OnClick");
        PopupMask.popupCount++;
    }

    /// <summary>
    /// Shows or hides the "free seat" marker of a dancer slot; a free or taken seat has no "closed" marker.
    /// </summary>
    void OpenSlotState(int slot, bool open)
    {
        if (slot < OpenSlotGo.Length && OpenSlotGo[slot] != null)
            OpenSlotGo[slot].SetActive(open);
        if (slot < CloseSlotGo.Length && CloseSlotGo[slot] != null)
            CloseSlotGo[slot].SetActive(false);
    }

    void tweenRoomNameTitle()
    {
        if (RoomNameTween == null) return;
        RoomNameTween.Reset();
        RoomNameTween.Play(true);
    }

    void tweenSongNameTitle()
    {
        TweenPosition tween = SongNameLabel.GetComponent<TweenPosition>();
        if (tween == null) return;
        tween.Reset();
        tween.Play(true);
    }

    /// <summary>
    /// The room-entry tune of a VIP: a song played once on the room's own audio source
    /// (Update turns the background music down while it plays).
    /// </summary>
    void LoadVIPMusic()
    {
        if (audioSource == null || Singleton<MusicInfoManager>.instance.count == 0) return;
        int rand = Random.Range(0, Singleton<MusicInfoManager>.instance.count);
        StartCoroutine(StartMusic(rand, audioSource));
    }

    #region VIP foot and hand effects
    void LoadFootEffect(int slot)
    {
        Singleton<AssetManager<GameObject>>.instance.folder = "EffectPrefab";
        Singleton<AssetManager<GameObject>>.instance.LoadAsset(this, "jiaoxia_yinfu_p3", OnFootEffectLoadFinish, slot);
    }

    void LoadHandEffect(int slot)
    {
        Singleton<AssetManager<GameObject>>.instance.folder = "EffectPrefab";
        Singleton<AssetManager<GameObject>>.instance.LoadAsset(this, "tuoweiyangpin2", OnHandEffectLoadFinish, slot);
    }

    /// <summary>
    /// args[0]: slot. Update keeps the effect on the dancer's footsteps bone.
    /// </summary>
    private void OnFootEffectLoadFinish(GameObject asset, object[] args)
    {
        if (asset == null || args == null || args.Length == 0) return;
        int slot = (int)args[0];
        if (FootEffect == null || slot >= FootEffect.Length) return;
        if (FootEffect[slot] != null)
            DestroyImmediate(FootEffect[slot]);
        FootEffect[slot] = Instantiate(asset) as GameObject;
        FootEffect[slot].transform.localScale = Vector3.one * 0.5f;
    }

    /// <summary>
    /// args[0]: slot. One copy per hand; Update keeps them on the finger bones.
    /// </summary>
    private void OnHandEffectLoadFinish(GameObject asset, object[] args)
    {
        if (asset == null || args == null || args.Length == 0) return;
        int slot = (int)args[0];
        if (HandEffectL == null || slot >= HandEffectL.Length) return;
        if (HandEffectL[slot] != null)
            DestroyImmediate(HandEffectL[slot]);
        if (HandEffectR[slot] != null)
            DestroyImmediate(HandEffectR[slot]);
        HandEffectL[slot] = Instantiate(asset) as GameObject;
        HandEffectR[slot] = Instantiate(asset) as GameObject;
        HandEffectL[slot].transform.localScale = Vector3.one * 0.01f;
        HandEffectR[slot].transform.localScale = Vector3.one * 0.01f;
    }
    #endregion

    #region asset callbacks
    /// <summary>
    /// The room's 3D scene (chuanName); args[0] is true for the wedding hall.
    /// </summary>
    private void OnSceneLoadFinish(GameObject asset, object[] args)
    {
        if (asset == null) return;
        if (chuan != null)
            DestroyImmediate(chuan);
        chuan = Instantiate(asset) as GameObject;

        bool marry = args != null && args.Length > 0 && (bool)args[0];
        if (SceneMarry != null) SceneMarry.SetActive(marry);
        if (SceneNormal != null) SceneNormal.SetActive(!marry);
    }

    /// <summary>
    /// A dancer's DJ item; args[0] is the dancer's transform.
    /// </summary>
    private void OnDJLoadFinish(GameObject asset, object[] args)
    {
        if (asset == null || args == null || args.Length == 0) return;
        Transform parent = args[0] as Transform;
        if (parent == null) return;
        Resource.LoadGameObject(asset, parent.gameObject, false);
    }

    /// <summary>
    /// One-off effects. args[0] names the effect: "OnVipEftLoadFinish" (args[1] slot),
    /// "OnUpgradeLoadFinish" (args[1] local position beside the dancers) or "OnLevelUpLoadFinish" (over my dancer).
    /// The copy goes into assetTable so Update unloads the asset once every copy is gone.
    /// </summary>
    private void OnGameObjectLoadFinish(GameObject asset, object[] args)
    {
        if (asset == null || args == null || args.Length == 0) return;
        string assetName;
        GameObject go = Instantiate(asset) as GameObject;
        switch ((string)args[0])
        {
            case "OnVipEftLoadFinish":
                {
                    assetName = "vip_eft";
                    int slot = System.Convert.ToInt32(args[1]);
                    if (slot < player.Length)
                        go.transform.position = player[slot].transform.position;
                }
                break;
            case "OnUpgradeLoadFinish":
                assetName = "shenji";
                go.transform.parent = player[0].transform.parent;
                go.transform.localPosition = (Vector3)args[1];
                break;
            case "OnLevelUpLoadFinish":
                assetName = "meili0024";
                if (UserMgr.getInstance.MySlot < player.Length)
                    go.transform.position = player[UserMgr.getInstance.MySlot].transform.position;
                break;
            default:
                assetName = asset.name;
                break;
        }

        if (!assetTable.ContainsKey(assetName))
            assetTable[assetName] = new List<GameObject>();
        assetTable[assetName].Add(go);
    }
    #endregion

    #region song list panel
    /// <summary>
    /// Song type tabs of the song panel (checkbox callbacks; only the switch-on counts).
    /// </summary>
    void OnMusicTypeSekectAll(bool isChecked)
    {
        if (!isChecked) return;
        ShowSongList(SongType.ALL, sSongName, byStar, byLevel, sSongNum, sCDPic, sCDPicRand, sSongBPM, sSongTime, sSongHotNew, sSongSelect);
    }

    void OnMusicTypeSekectNew(bool isChecked)
    {
        if (!isChecked) return;
        ShowSongList(SongType.NEW, sSongNameNew, byStarNew, byLevelNew, sSongNumNew, sCDPicNew, sCDPicRandNew, sSongBPMNew, sSongTimeNew, sSongHotNewNew, sSongSelectNew);
    }

    void OnMusicTypeSekectEasy(bool isChecked)
    {
        if (!isChecked) return;
        ShowSongList(SongType.EASY, sSongNameEasy, byStarEasy, byLevelEasy, sSongNumEasy, sCDPicEasy, sCDPicRandEasy, sSongBPMEasy, sSongTimeEasy, sSongHotNewEasy, sSongSelectEasy);
    }

    void OnMusicTypeSekectDiff(bool isChecked)
    {
        if (!isChecked) return;
        ShowSongList(SongType.DIFF, sSongNameDiff, byStarDiff, byLevelDiff, sSongNumDiff, sCDPicDiff, sCDPicRandDiff, sSongBPMDiff, sSongTimeDiff, sSongHotNewDiff, sSongSelectDiff);
    }

    /// <summary>
    /// Puts one type's lists into the song grid (the lists themselves, so a selection marks them)
    /// and scrolls back to the top once the panel's first position is known.
    /// </summary>
    void ShowSongList(byte type, List<string> names, List<byte> stars, List<byte> levels, List<string> nums, List<string> cdPics,
        List<string> cdPicsRand, List<string> bpms, List<string> times, List<string> hotNews, List<string> selects)
    {
        bool shownBefore = musicTypeStateCur != SongType.NoSelect;
        musicTypeStateCur = type;

        backpackContentsSong.stringContents = names;
        backpackContentsStar.byteContents = stars;
        backpackContentsLevel.byteContents = levels;
        backpackContentsNum.stringContents = nums;
        backpackContentsCDPic.stringContents = cdPics;
        backpackContentsCDPicRand.stringContents = cdPicsRand;
        backpackContentsBPM.stringContents = bpms;
        backpackContentsTime.stringContents = times;
        backpackContentsNewHot.stringContents = hotNews;
        backpackContentsSelect.stringContents = selects;

        if (shownBefore)
        {
            DraggablePanel.panel.transform.localPosition = panelPos;
            DraggablePanel.panel.clipRange = panelClip;
        }
        backpackGridSong.refreshCount = names.Count;
    }

    /// <summary>
    /// OK on the song panel (host): sends the chosen song and mode, then the chosen scene, and closes the panel.
    /// ChooseSongClick has already set the random type (entry 0) or NoRandom.
    /// </summary>
    void OnPanelSongBaseOK()
    {
        if (ModelLocator.getInstance.byIsMusicRand == SongType.NoRandom)
        {
            List<string> names = backpackContentsSong.stringContents;
            if (m_nSongIndex > 0 && m_nSongIndex < names.Count)
                ModelLocator.getInstance.SongName = names[m_nSongIndex];
        }

        if (DragModelSelect.centeredObject != null)
            ModelLocator.getInstance.by_SongDifficulty = byte.Parse(DragModelSelect.centeredObject.name.Substring(0, 1));
        SelectMusic();

        if (DragSceneSelect.centeredObject != null && ModelLocator.getInstance.byRoomType != 1)
        {
            int sceneIndex = int.Parse(DragSceneSelect.centeredObject.name.Substring(11, 1));
            Singleton<ClientSocket>.instance.SendMessage(1200, (int)0x02, sceneIndex, 0);
        }

        CloseSongPanel();
    }
    #endregion

    /// <summary>
    /// RM_OUTOF_ACK for Back (GoToStateLobby): out of the room, to the lobby; refused, a notice (as StateGame's).
    /// </summary>
    void MSG_OUTOF_ACK(Message msg)
    {
        msg.Clear();
        int nRes = 0;
        msg.Pop(ref nRes);
        if (nRes == 0)
        {
            ModelLocator.getInstance.PreState = State.StateRoom;
            Preload.PreloadScene(State.StateLobby);
        }
        else
        {
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_72],
                    new Vector3(0, 90, -250), PanelNotice.transform.parent.gameObject, 0, 0);
        }
    }
}
