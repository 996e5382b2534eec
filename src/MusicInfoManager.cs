using System;
using System.Collections.Generic;

/*
 * The song table, keyed by song ID; the index of a song is its row order in the table. A song's
 * name is the number its music file is named by ("<name>.mp3"), the same number the server uses.
 */
public class MusicInfoManager : CollectionSingleton<MusicInfoManager, MusicInfoManager.MusicInformation, int>
{
    public class MusicInformation
    {
        public int ID;
        public int name;
        public string title;
        public byte BPM;
        public byte difficulty;
        public string CD;
        public int endTime;
        // "new", "hot" or empty
        public string newHot;
    }

    private List<int> _ids = new List<int>();

    protected override int indexerFieldID
    {
        get { return 1; }
    }

    protected override bool OnInformationHanlder(MusicInformation information)
    {
        if (!_ids.Contains(information.ID))
            _ids.Add(information.ID);
        return base.OnInformationHanlder(information);
    }

    public override void Clear()
    {
        base.Clear();
        _ids.Clear();
    }

    private MusicInformation ByIndex(int index)
    {
        return index >= 0 && index < _ids.Count ? this[_ids[index]] : null;
    }

    // A random song for the background music.
    public int BgmSongID()
    {
        return _ids.Count == 0 ? 0 : _ids[UnityEngine.Random.Range(0, _ids.Count)];
    }

    // The IDs, in table order, of the songs the predicate accepts.
    public List<int> FindAll(Predicate<int> match)
    {
        return _ids.FindAll(match);
    }

    public int GetSongIndexByID(int ID)
    {
        return _ids.IndexOf(ID);
    }

    public int GetSongIdByName(string title)
    {
        foreach (int id in _ids)
        {
            if (this[id].title == title)
                return id;
        }
        return -1;
    }

    public int GetSongNameByID(int ID)
    {
        return this[ID] == null ? 0 : this[ID].name;
    }

    public string GetSongTitleByID(int ID)
    {
        return this[ID] == null ? string.Empty : this[ID].title;
    }

    public byte GetSongBPMByID(int ID)
    {
        return this[ID] == null ? (byte)0 : this[ID].BPM;
    }

    public int GetSongDiffByID(int ID)
    {
        return this[ID] == null ? 0 : this[ID].difficulty;
    }

    public int GetSongNameByIndex(int index)
    {
        return ByIndex(index) == null ? 0 : ByIndex(index).name;
    }

    public string GetSongTitleByIndex(int index)
    {
        return ByIndex(index) == null ? string.Empty : ByIndex(index).title;
    }

    public int GetSongBPMByIndex(int index)
    {
        return ByIndex(index) == null ? 0 : ByIndex(index).BPM;
    }

    public byte GetSongDiffByIndex(int index)
    {
        return ByIndex(index) == null ? (byte)0 : ByIndex(index).difficulty;
    }

    public string GetSongCDByIndex(int index)
    {
        return ByIndex(index) == null ? string.Empty : ByIndex(index).CD;
    }

    public int GetSongEndTimeByIndex(int index)
    {
        return ByIndex(index) == null ? 0 : ByIndex(index).endTime;
    }

    public string GetSongNewHotByIndex(int index)
    {
        return ByIndex(index) == null ? string.Empty : ByIndex(index).newHot;
    }
}
