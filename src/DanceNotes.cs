/*
 * Drives the note-combo widget of a dance round through events from EventControl<DanceControl,
 * int>. InitData picks a difficulty and fills m_notes with one Pas per pattern step. StartNotes
 * registers the in-play handlers, and each BuildNotes loads a prefab and lays out one note object
 * per key of the current Pas. NoteClick checks key presses against that Pas in order, SpaceClick
 * asks for a judgement, and JudgeResult dims the widget and raises NextNote, which advances the
 * current and next indices with wraparound to m_noteLoopPoint. EndNotes removes the in-play
 * handlers, and Update keeps the progress tween and heartbeat animation in step with the song
 * clock.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using MyJSON;

public partial class DanceNotes : EventBehaviour {
  void Awake() {
    // This must come before the next line, because _noteGroup resolves through ItemInterator,
    // which reads the items array from this shared container.
    _instance = this;
    // Saved once so that each OnNoteLoadFinish can shift the grid and its background back onto
    // this point, whatever their width.
    _noteGroupCenter = _noteGroup.transform.localPosition;

    EventControl<DanceControl, int>.instance.AddEventHanlder(DanceEvent.InitData, InitData);
    EventControl<DanceControl, int>.instance.AddEventHanlder(DanceEvent.SwitchNotes, SwitchNotes);
    EventControl<DanceControl, int>.instance.AddEventHanlder(DanceEvent.StartNotes, StartNotes);
    EventControl<DanceControl, int>.instance.AddEventHanlder(DanceEvent.EndNotes, EndNotes);
  }
  void OnDestroy() {
    foreach (var note in _notes) {
      DestroyImmediate(note.gameObject);
    }
    // Unload is given the same callback that BuildNotes passed to LoadAsset.
    Singleton<AssetManager<GameObject>>.instance.Unload("Tradition (Dark_Ball)", OnNoteLoadFinish);
  }

  private void InitData(object[] args) {
    int notesMaxLvl = EventControl<DanceControl, int>.instance.GetDanceData("songNotes").ToInt() + 1;
    float songBPM = EventControl<DanceControl, int>.instance.GetDanceData("songBPM").ToFloat();
    int songDifficulty = EventControl<DanceControl, int>.instance.GetDanceData("songDifficulty").ToInt();
    string noteSequence = (string)args[0];
    
    JsonData dataObject = JsonMapper.ToObject(noteSequence);
    // When the sequence JSON carries a seed, it is applied before makeNodes runs, so the global
    // UnityEngine.Random state is fixed for any draws that follow; without a seed the generator is
    // left as is.
    if (dataObject.ContainsKey("sequenceSeed")) {
      UnityEngine.Random.seed = dataObject["sequenceSeed"].ToInt();
    }

    // The current Pas starts at index 0 and the preview at index 1; OnNextNote advances both from
    // here.
    m_curNoteIndex = 0;
    m_nextNoteIndex = 1;

    // Mode 2 always uses difficulty 3. In any other mode a song difficulty above 3 gives 2, so
    // songDifficulty 4 maps to 2 and songDifficulty 3 maps to 1.
    int difficulty = 1;
    switch (_danceMode) {
    case 2:
      difficulty = 3;
      break;
    default:
      difficulty = songDifficulty > 3 ? 2 : 1;
      break;
    }

    makeNodes(difficulty);
  }
  // store acutual notes for both ends
  void makeNodes(int difficulty) {
    // 0 base with end included
    m_noteLoopPoint = Singleton<DancePathManager>.instance.GetLoopPonit(difficulty) - 1;

    // The pattern is a list of levels. After prepareNotes, each level becomes a Pas from
    // DanceListManager, and the old list is replaced entirely, so m_notes ends with exactly
    // patternSeq.Count entries for the loop point to index into.
    List<int> patternSeq = Singleton<DancePathManager>.instance.GetNotesSeq(difficulty);
    Singleton<DanceListManager>.instance.prepareNotes();
    m_notes.Clear();

    for (int i = 0; i < patternSeq.Count; i++) {
      m_notes.Add(Singleton<DanceListManager>.instance.GetNoteByLevel(patternSeq[i]));
    }
  }

  private void SwitchNotes(object[] args) {
    string json = (string)args[0];    
    JsonData res = JsonMapper.ToObject(json);
    bool show = res["show"].ToBoolean();
    // Showing moves the widget to the "2D" layer, and hiding moves it to "TransparentFX".
    ChangeLayerTo(show ? "2D" : "TransparentFX");
  }

  void ChangeLayerTo(string layerName) {
    // Only the root's layer is compared, so children are relayered only when the root differs.
    // GetComponentsInChildren without includeInactive also skips inactive children, which keep
    // their old layer.
    if (gameObject.layer != LayerMask.NameToLayer(layerName)) {
      Transform[] trans = GetComponentsInChildren<Transform>();
      foreach (Transform t in trans) {
        t.gameObject.layer = LayerMask.NameToLayer(layerName);
      }
    }
  }

  private void StartNotes(object[] args) {
    string json = (string)args[0];
    JsonData res = JsonMapper.ToObject(json);
    float oneBeatTime = res["oneBeatTime"].ToFloat();
    // The progress tween lasts one beat, and the heartbeat speed scales inversely: oneBeatTime 0.5
    // gives speed 20.
    _noteProgress.duration = oneBeatTime;
    _hearBeat[_hearBeat.clip.name].speed = 10.0f / oneBeatTime;

    // Update measures the beat phase from this song start time.
    _startNotesTime = EventControl<DanceControl, int>.instance.GetDanceData("songStartTime").ToFloat();

    // These six handlers stay registered until EndNotes removes the same six.
    EventControl<DanceControl, int>.instance.AddEventHanlder(DanceEvent.BuildNotes, BuildNotes);
    EventControl<DanceControl, int>.instance.AddEventHanlder(DanceEvent.GetNotesReq, OnGetNotesReq);
    EventControl<DanceControl, int>.instance.AddEventHanlder(DanceEvent.NoteClick, NoteClick);
    EventControl<DanceControl, int>.instance.AddEventHanlder(DanceEvent.SpaceClick, SpaceClick);
    EventControl<DanceControl, int>.instance.AddEventHanlder(DanceEvent.JudgeResult, JudgeResult);
    EventControl<DanceControl, int>.instance.AddEventHanlder(DanceEvent.NextNote, OnNextNote);
  }
  /// <summary>
  /// Answers a look-ahead query. The reply carries the level and name of the Pas at index, plus the
  /// index after it, wrapping to m_noteLoopPoint as OnNextNote does. With 10 notes and loop point
  /// 4, index 9 replies with Pas 9 and next index 4.
  /// </summary>
  private void OnGetNotesReq(object[] args) {
    string req = (string)args[0];
    JsonData res = JsonMapper.ToObject(req);
    int index = res["index"].ToInt();
    res["pasLvl"] = m_notes[index].pasLvl;
    res["pasName"] = m_notes[index].pasName;
    ++index;
    if (index >= m_notes.Count) {
      index = m_noteLoopPoint;
    }
    res["index"] = index;
    EventControl<DanceControl, int>.instance.TriggerEvent(DanceEvent.GetNotesAck, res.ToJson());
  }
  private void BuildNotes(object[] args) {
    // The folder is set before each LoadAsset call, which hands the loaded prefab to
    // OnNoteLoadFinish.
    Singleton<AssetManager<GameObject>>.instance.folder = "Data";
    Singleton<AssetManager<GameObject>>.instance.LoadAsset(this, "Tradition (Dark_Ball)", OnNoteLoadFinish);
  }
  /// <summary>
  /// Rebuilds the note row for m_notes[m_curNoteIndex], re-centres it, and reports the scoring
  /// parameters of that Pas through BuildNotesDone.
  /// </summary>
  void OnNoteLoadFinish(GameObject asset, object[] args) {
    _notesPanel.SetActive(true);
    _noteGroupBg.gameObject.SetActive(true);
    _noteGroupMask.gameObject.SetActive(true);
    _notesGroupPanel.SetActive(true);

    // Full alpha undoes the 0.5 dimming that JudgeResult applies.
    _noteBall.alpha = 1f;
    _ballBackgroud.alpha = 1f;
    _heartBeatImage.alpha = 1f;
    _noteLevelImage.alpha = 1f;
    _notelevelTip.alpha = 1f;

    _notelevelTip.gameObject.SetActive(true);
    _noteLevelImage.gameObject.SetActive(true);
    _noteFinishMove.gameObject.SetActive(false);

    // The old note objects are copied out and destroyed only after the new ones exist, so _notes
    // ends up holding just the new row.
    List<GameObject> oldNotes = new List<GameObject>(_notes);
    _notes.Clear();

    DanceListManager.Pas curPas = m_notes[m_curNoteIndex];
    DanceListManager.Pas nextPas = m_notes[m_nextNoteIndex];
    _noteLevelImage.spriteName = Math.Abs(curPas.pasLvl).ToString();
    // A negative pasLvl marks a finish move. The finish-move sprite replaces the level image and
    // tip, and the level image is set to the next Pas's level instead.
    if (curPas.pasLvl < 0) {
      _noteFinishMove.gameObject.SetActive(true);
      _noteLevelImage.gameObject.SetActive(false);
      _notelevelTip.gameObject.SetActive(false);
      if (nextPas != null) {
        _noteLevelImage.spriteName = Math.Abs(nextPas.pasLvl).ToString();
      }
    }
    // One note object is made per key, |pasLvl| of them. Child 0 shows the key sprite, using
    // curPas.notes[i] as an index into noteSpriteNames. Child 1 holds the hit animation that
    // NoteClick restarts.
    for (int i = 0; i < Math.Abs(curPas.pasLvl); ++i) {
      var newNote = Resource.LoadGameObject(asset, _noteGroup.gameObject, false);
      newNote.name = "Note:" + i;
      newNote.transform.GetChild(0).GetComponent<UISprite>().spriteName = noteSpriteNames[curPas.notes[i]];
      UISpriteAnimation spriteAni = newNote.transform.GetChild(1).GetComponent<UISpriteAnimation>();
      spriteAni.namePrefix = "0000";
      _notes.Add(newNote);
    }
    
    foreach (var note in oldNotes) {
      DestroyImmediate(note.gameObject);
    }
    // The grid is laid out before its bounds are measured; the shift then moves the centre of
    // those bounds onto the centre saved in Awake.
    _noteGroup.Reposition();

    Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(_notesPanel.transform, _noteGroup.transform);
    _noteGroup.transform.localPosition += _noteGroupCenter - bounds.center;

    // The background is 30 units wider than the notes, so notes spanning 200 give a width of 230.
    // After MakePixelPerfect its bounds are measured again and it is centred on them.
    _noteGroupBg.transform.localScale = new Vector3(
      bounds.size.x + 30.0f,
      _noteGroupBg.transform.localScale.y,
      1.0f
      );
    _noteGroupBg.MakePixelPerfect();
    Bounds newBounds = NGUIMath.CalculateRelativeWidgetBounds(_notesPanel.transform, _noteGroupBg.transform);
    _noteGroupBg.transform.localPosition += _noteGroupCenter - newBounds.center;

    // The mask copies the background's final position and scale, and it starts transparent.
    _noteGroupMask.transform.localPosition = _noteGroupBg.transform.localPosition;
    _noteGroupMask.transform.localScale = _noteGroupBg.transform.localScale;

    _noteGroupMask.alpha = 0.0f;
    m_curHitNotesIndex = 0;

    JsonData pasData = new JsonData();
    pasData["level"] = curPas.pasLvl;
    pasData["pasName"] = curPas.pasName;
    // perfectTime is 4 for a finish move, 1 for levels below 6 (level 0 included), and 2 from
    // level 6 up.
    if (curPas.pasLvl < 0) {
      pasData["perfectTime"] = 4;
    }
    else if (curPas.pasLvl < 6) {
      pasData["perfectTime"] = 1;
    }
    else if (curPas.pasLvl >= 6) {
      pasData["perfectTime"] = 2;
    }
    // punishmentCount depends on both Pas. A current finish move gives 3. Otherwise a next finish
    // move gives 4 or 5, a next level below 6 gives 1 or 2, and a next level of 6 or more gives 2
    // or 3, taking the higher value when the current level is 6 or more; current 7 with next -3
    // gives 5.
    if (curPas.pasLvl < 0) {
      pasData["punishmentCount"] = 3;
    }
    else if (curPas.pasLvl < 6) {
      if (nextPas.pasLvl < 0) {
        pasData["punishmentCount"] = 4;
      }
      else if (nextPas.pasLvl < 6) {
        pasData["punishmentCount"] = 1;
      }
      else {
        pasData["punishmentCount"] = 2;
      }
    }
    else {
      if (nextPas.pasLvl < 0) {
        pasData["punishmentCount"] = 5;
      }
      else if (nextPas.pasLvl < 6) {
        pasData["punishmentCount"] = 2;
      }
      else {
        pasData["punishmentCount"] = 3;
      }
    }

    m_curHitNotesIndex = 0;
    JsonData greenhand = EventControl<DanceControl, int>.instance.GetDanceData("greenhand");
    // The beginner guide shows only when greenhand exists and is true and the level is 1 or 2;
    // finish moves and level 0 hide it.
    _greenhandGuide.SetActive(greenhand != null && greenhand.ToBoolean() && curPas.pasLvl <= 2 && curPas.pasLvl > 0);
    EventControl<DanceControl, int>.instance.TriggerEvent(DanceEvent.BuildNotesDone, pasData.ToJson());
  }
  // returns to the first note
  void ResetNotes() {
    // Called after a wrong key: it returns every note of the current row to its unhit sprite with
    // its animation stopped, then restarts the mask.
    DanceListManager.Pas curPas = m_notes[m_curNoteIndex];

    for (int i = 0; i < Math.Abs(curPas.pasLvl); ++i) {
      UISpriteAnimation spriteAni = _notes[i].transform.GetChild(1).GetComponent<UISpriteAnimation>();
      spriteAni.isEnabled = false;
      _notes[i].transform.GetChild(0).GetComponent<UISprite>().spriteName = noteSpriteNames[curPas.notes[i]];
    }

    // The mask is reset, its alpha set to zero, and then Play restarts its effect from
    // transparent.
    _noteGroupMask.SendMessage("Reset");
    _noteGroupMask.alpha = 0.0f;
    _noteGroupMask.SendMessage("Play", true);
    m_curHitNotesIndex = 0;
  }
  private void NoteClick(object[] args) {
    string message = (string)args[0];
    JsonData data = JsonMapper.ToObject(message);
    int key_down = data["key_down"].ToInt();
    DanceListManager.Pas curPas = m_notes[m_curNoteIndex];
    // Once every key has been hit, further presses are ignored until the next build or reset.
    if (m_curHitNotesIndex < Math.Abs(curPas.pasLvl)) {
      // A correct key appends 1 to the note's sprite name (X becomes X1) and restarts its hit
      // animation. Any wrong key drops all progress: expecting 2,0,3, pressing 2 and then 3
      // returns to index 0.
      if (key_down == curPas.notes[m_curHitNotesIndex]) {
        _notes[m_curHitNotesIndex].transform.GetChild(0).GetComponent<UISprite>().spriteName += 1;
        UISpriteAnimation spriteAni = _notes[m_curHitNotesIndex].transform.GetChild(1).GetComponent<UISpriteAnimation>();
        spriteAni.Reset();
        spriteAni.isEnabled = true;

        ++m_curHitNotesIndex;
      }
      else {
        ResetNotes();
      }
    }
  }
  private void SpaceClick(object[] args) {
    JsonData data = new JsonData();
    // notesHit is the number of keys hit in order so far, from 0 up to |pasLvl|.
    data["notesHit"] = m_curHitNotesIndex;
    data["notesLevel"] = m_notes[m_curNoteIndex].pasLvl;
    EventControl<DanceControl, int>.instance.TriggerEvent(DanceEvent.NotesJudge, data.ToJson());
  }
  private void JudgeResult(object[] args) {
    _noteGroupBg.gameObject.SetActive(false);
    _noteGroupMask.gameObject.SetActive(false);
    _notesGroupPanel.SetActive(false);

    _noteBall.alpha = 0.5f;
    _ballBackgroud.alpha = 0.5f;
    _heartBeatImage.alpha = 0.5f;
    _notelevelTip.alpha = 0.5f;
    _noteLevelImage.alpha = 0.5f;

    _notelevelTip.gameObject.SetActive(true);
    _noteLevelImage.gameObject.SetActive(true);
    _noteFinishMove.gameObject.SetActive(false);

    // The level image previews the next Pas; the NextNote event raised at the end is handled by
    // OnNextNote, which then advances both indices.
    DanceListManager.Pas nextPas = m_notes[m_nextNoteIndex];
    if (nextPas != null) {
      _noteLevelImage.spriteName = Math.Abs(nextPas.pasLvl).ToString();
    }

    string json = (string)args[0];
    JsonData res = JsonMapper.ToObject(json);
    int grade = res["grade"].ToInt();

    EventControl<DanceControl, int>.instance.TriggerEvent(DanceEvent.NextNote);
  }
  private void EndNotes(object[] args) {
    _notesPanel.SetActive(false);

    // Removes the six handlers that StartNotes added, so clicks and judgements are ignored until
    // the next StartNotes.
    EventControl<DanceControl, int>.instance.RemoveEventHandler(DanceEvent.BuildNotes, BuildNotes);
    EventControl<DanceControl, int>.instance.RemoveEventHandler(DanceEvent.NoteClick, NoteClick);
    EventControl<DanceControl, int>.instance.RemoveEventHandler(DanceEvent.SpaceClick, SpaceClick);
    EventControl<DanceControl, int>.instance.RemoveEventHandler(DanceEvent.JudgeResult, JudgeResult);
    EventControl<DanceControl, int>.instance.RemoveEventHandler(DanceEvent.GetNotesReq, OnGetNotesReq);
    EventControl<DanceControl, int>.instance.RemoveEventHandler(DanceEvent.NextNote, OnNextNote);
  }

  void OnNextNote(object[] args) {
    // Both indices wrap to m_noteLoopPoint, so the pattern plays once from the start and then
    // repeats from the loop point. With 10 notes and loop point 4, current 9 moves to 4 and next
    // becomes 5.
    ++m_curNoteIndex;
    if (m_curNoteIndex >= m_notes.Count) {
      m_curNoteIndex = m_noteLoopPoint;
    }
    m_nextNoteIndex = m_curNoteIndex + 1;
    if (m_nextNoteIndex >= m_notes.Count) {
      m_nextNoteIndex = m_noteLoopPoint;
    }
  }

  void Update() {
    //note progress sync to music timeline
    float noteProgressTimer = (EventControl<DanceControl, int>.instance.passTime - _startNotesTime) % _noteProgress.duration;
    _noteProgress.tweenFactor = noteProgressTimer / _noteProgress.duration;
    _hearBeat[_hearBeat.clip.name].normalizedTime = _noteProgress.tweenFactor;
  }
}
