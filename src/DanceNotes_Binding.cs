/*
 * Declares the shared state and scene bindings of DanceNotes. Scene objects come from the
 * inspector-filled items array, indexed by ItemFlag ordinal through ItemInterator. ItemInterator
 * reads that array via the static NotesData.container set in Awake, so the array order must follow
 * the enum order, and every instance resolves items through whichever DanceNotes was stored last.
 * Most accessors repeat the lookup and GetComponent on each use; only the grid is cached.
 */
using UnityEngine;
using System.Collections.Generic;
public partial class DanceNotes : EventBehaviour {
  protected const int m_FINISHMOVE_COUNT = 3;
  /// <summary>
  /// Indices into m_notes for the Pas being played and the one previewed; both wrap to
  /// m_noteLoopPoint.
  /// </summary>
  protected int m_curNoteIndex;
  protected int m_nextNoteIndex;
  protected int m_noteStep;
  /// <summary>
  /// The zero-based index in m_notes that playback returns to after the last Pas.
  /// </summary>
  protected int m_noteLoopPoint;
  class NotesData {
    public float startNotesTime;
    public Vector3 noteGroupCenter = Vector3.zero;
    public List<GameObject> notes = new List<GameObject>();
    public ItemInterator itemInterator = new ItemInterator();
    public static DanceNotes container = null;
    UIGrid _noteGroup;
    public UIGrid noteGroup {
      get {
        // Cached on first access, which has to happen after container is set.
        if (null == _noteGroup) {
          _noteGroup = itemInterator[ItemFlag.NoteGroup].GetComponent<UIGrid>();
        }
        return _noteGroup;
      }
    }
  }
  NotesData _notesData = new NotesData();

  protected List<DanceListManager.Pas> m_notes = new List<DanceListManager.Pas>();
  /// <summary>
  /// The number of keys hit in order in the current row; it stays -1 until a build or reset sets it
  /// to 0.
  /// </summary>
  protected int m_curHitNotesIndex = -1;

  ItemInterator _itemInterator { get { return _notesData.itemInterator; } }

  DanceNotes _instance { get { return NotesData.container; } set { NotesData.container = value; } }
  GameObject _notesGroupPanel { get { return _itemInterator[ItemFlag.NoteGroup]; } }
  GameObject _notesPanel { get { return _itemInterator[ItemFlag.Panel]; } }
  UIGrid _noteGroup { get { return _notesData.noteGroup; } }
  Vector3 _noteGroupCenter { get { return _notesData.noteGroupCenter; } set { _notesData.noteGroupCenter = value; } }
  UISprite _noteGroupBg { get { return _itemInterator[ItemFlag.NoteGroup_Backgroud].GetComponent<UISprite>(); } }
  UISprite _noteGroupMask { get { return _itemInterator[ItemFlag.NoteGroup_Mask].GetComponent<UISprite>(); } }
  UITweener _noteProgress { get { return _itemInterator[ItemFlag.Note_Progress].GetComponent<UITweener>(); } }
  /// <summary>
  /// This is the same object as _noteProgress: the tween and the ball sprite sit on one item, just
  /// as the heartbeat sprite and its Animation do.
  /// </summary>
  UISprite _noteBall { get { return _itemInterator[ItemFlag.Note_Progress].GetComponent<UISprite>(); } }
  UISprite _ballBackgroud { get { return _itemInterator[ItemFlag.Ball_Backgroud].GetComponent<UISprite>(); } }
  UISprite _heartBeatImage { get { return _itemInterator[ItemFlag.Heart_Beat].GetComponent<UISprite>(); } }
  UISprite _noteLevelImage { get { return _itemInterator[ItemFlag.NoteLevelImage].GetComponent<UISprite>(); } }
  UISprite _notelevelTip { get { return _itemInterator[ItemFlag.NoteLevelTip].GetComponent<UISprite>(); } }
  UISprite _noteFinishMove { get { return _itemInterator[ItemFlag.NoteFinishMove].GetComponent<UISprite>(); } }
  Animation _hearBeat { get { return _itemInterator[ItemFlag.Heart_Beat].GetComponent<Animation>(); } }
  GameObject _greenhandGuide { get { return _itemInterator[ItemFlag.GreenhandGuide]; } }
  List<GameObject> _notes { get { return _notesData.notes; } }
  float _startNotesTime { get { return _notesData.startNotesTime; } set { _notesData.startNotesTime = value; } }
  /// <summary>
  /// Read again from the dance data on every access.
  /// </summary>
  byte _danceMode { get { return EventControl<DanceControl, int>.instance.GetDanceData("danceMode").ToByte(); } }

  public string[] noteSpriteNames = null;
  public GameObject[] items = null;
  public string[] extraFields = null;
  public GameObject[] extraItems = null;

  /// <summary>
  /// Each ordinal is an index into items, so the enum and the array have to be reordered together.
  /// </summary>
  enum ItemFlag {
    Panel,
    NoteGroup,
    NoteGroup_Backgroud,
    NoteGroup_Mask,
    Note_Progress,
    Heart_Beat,
    Ball_Backgroud,
    NoteLevelTip,
    NoteLevelImage,
    NoteFinishMove,
    GreenhandGuide,
  }

  class ItemInterator {
    public GameObject this[ItemFlag flag] {
      get { return NotesData.container.items[(int)flag]; }
    }
  }
}
