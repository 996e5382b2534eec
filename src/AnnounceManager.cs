/*
 * Holds announcement entries keyed by slot numbers, filled either by AddChannelInfo or by
 * assigning CSV text to streamReader. Parsing keeps only rows marked for showing, orders them by a
 * random value, renumbers them from 0, and then starts a chain of coroutines on StateUpdate that
 * loads one atlas bundle per slot from the persistent data folder. _curLoadPicIndex is the shared
 * cursor for that chain: it names the slot being loaded and reaches the entry count when loading
 * ends, which isLoadFinish and isLoadDownFinish report.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AnnounceManager : StateManager<AnnounceManager>, ICollectionSingleton
{
    public bool isLoadFinish = false;
    /// <summary>
    /// Points at the request in flight while a picture loads, for progress display, and is null
    /// between loads.
    /// </summary>
    public WWW wwwInfo;
    Dictionary<int, AnnounceDetail> _AnnounceInfo = new Dictionary<int, AnnounceDetail>();
    //数据当前下载数量，角标
    public int _curLoadPicIndex = 0;

	public int AnnounceIndex;
	public string picName;
	public int GoToState;
	public int order;
	public bool Show;
	public bool isLoadFromLocal = false;

    /// <summary>
    /// 添加一条信息，这个bySlot必须是顺序递增的
    /// </summary>
    public void AddChannelInfo(int bySlot,int AnnounceIndex, string picName, int GoToState, int order, bool Show)
    {
        // An existing slot keeps its AnnounceDetail object and has its fields overwritten, so its
        // atlas stays.
        if (!_AnnounceInfo.ContainsKey(bySlot))
        {
            _AnnounceInfo[bySlot] = new AnnounceDetail();
        }
        _AnnounceInfo[bySlot].AnnounceIndex = AnnounceIndex;
        _AnnounceInfo[bySlot].picName = picName;
        _AnnounceInfo[bySlot].GoToState = GoToState;
        _AnnounceInfo[bySlot].order = order;
        _AnnounceInfo[bySlot].Show = Show;
    }

    //清空数据
    public void clear()
    {
        _AnnounceInfo.Clear();
    }



    /// <summary>
    /// 通过Slot索引，若存在则返回该索引对应的资源对象，否则返回空
    /// </summary>
    /// <param name="bySlot">Slot索引</param>
    /// <returns>具体的数据</returns>
    public AnnounceDetail this[int bySlot]
    {
        get
        {
            // Missing slots give null instead of throwing.
            return _AnnounceInfo.ContainsKey(bySlot) ? _AnnounceInfo[bySlot] : null;
        }
    }

    /// <summary>
    /// 返回所有Slot索引构成的列表
    /// </summary>
    public List<int> slots
    {
        get
        {
            // A fresh copy, so callers may change it without touching the stored keys.
            return new List<int>(_AnnounceInfo.Keys);
        }
    }

    public int AnnounceCount{
        get{
            return _AnnounceInfo.Count;
        }
    }


    public string streamReader
    {
        //赋值时处理。解析文本文件
        set
        {
            Dictionary<int, AnnounceDetail> announce = new Dictionary<int, AnnounceDetail>();
            //从中读取所有行的数据
            string[] strlines = value.Split(new char[] { '\n' });

            string[] value2 = value.Split(new char[] { '\n' });
          


            const int ANNOUNCE_INDEX = 0;
            const int PIC_NAME = 1;
            const int GO_TO_STATE = 2;
            const int ORDER = 3;
            const int SHOW = 4;
            string[] strpic = new string[strlines.Length - 1];
            //从第一行开始读取数据
            //第一行是fomat
            //AnnounceIndex,picName,GoToState,order,Show
            //索引值，图片路径，点击进入的状态，顺序,是否显示（
            //值代表跳转模块   //参照UICommand
            int index = 0;
            // Row 0 is the header and is skipped; the first empty row ends parsing, so a trailing
            // newline stops the loop and any rows after a blank one are dropped.
            for (int i = 1; i != strlines.Length; i++)
            {
                //如果有一行读取到空了，那就跳出循环
                if (strlines[i] == null || strlines[i] == String.Empty) break;
                
                //每一行的数据
                // 0, 左侧move-z-w1, 2,34
                //  1, 宠物, 0,34
                AnnounceDetail detail = new AnnounceDetail();

                // Each row needs at least five comma-separated columns with integers at 0, 2 and
                // 4, or the indexing or int.Parse throws and the assignment aborts before
                // _AnnounceInfo is cleared.
                value2 = strlines[i].Split(new char[] { ',' });
                detail.AnnounceIndex = int.Parse(value2[ANNOUNCE_INDEX]);
                detail.picName = value2[PIC_NAME];
                strpic[i-1] = detail.picName;
                detail.GoToState = int.Parse(value2[GO_TO_STATE]);
                // The ORDER column is not read; the int form of Random.Range(0,100) yields 0 to
                // 99, so the later sort gives a new random order on each parse.
                detail.order = UnityEngine.Random.Range(0,100);
                detail.Show = int.Parse(value2[SHOW]) == 1;
                detail.mine = "lalala";
                if (detail.Show)
                {
                    // Only shown rows get keys, counted apart from i: rows with Show 1, 0, 1 get
                    // keys 0 and 1.
                    announce[index++] = detail;
                }

            }

            List<KeyValuePair<int, AnnounceDetail>> temp = new List<KeyValuePair<int, AnnounceDetail>>(announce);


            //排序temp
            temp.Sort(delegate(KeyValuePair<int, AnnounceDetail> s1, KeyValuePair<int, AnnounceDetail> s2) { return s1.Value.order.CompareTo(s2.Value.order); });

            _AnnounceInfo.Clear();

            foreach (KeyValuePair<int, AnnounceDetail> pair in temp)
            {

                // Using Count as the key renumbers slots 0 to n-1 in sorted order, which the
                // loading chain relies on when it reads _AnnounceInfo[_curLoadPicIndex].
                _AnnounceInfo.Add(_AnnounceInfo.Count, pair.Value);

            }

            //单独加载pic
            _curLoadPicIndex = 0;
            // With no shown rows no coroutine starts; isLoadDownFinish is then already true, while
            // isLoadFinish keeps its previous value.
            if (_AnnounceInfo.Count > 0)
                StateUpdate.instance.StartCoroutine(loadBundleAnnouncePic());

        }

    }


    //单独加载通告图片


    IEnumerator loadBundleAnnouncePic()
    {
        string url = null;
        string path = null;
        bool isInterNet = false;
        if (!System.IO.Directory.Exists(Application.persistentDataPath + "/AnnounceUnity"))
        {
            System.IO.Directory.CreateDirectory(Application.persistentDataPath + "/AnnounceUnity");
        }
        // The bundle is read from <picName>.unity3d in AnnounceUnity under persistentDataPath; the
        // folder is created first so the path exists.
        url = "file:///" + Application.persistentDataPath + "/AnnounceUnity/" + _AnnounceInfo[_curLoadPicIndex].picName + ".unity3d";

        path = Application.persistentDataPath + "/AnnounceUnity/" + _AnnounceInfo[_curLoadPicIndex].picName;
        using (WWW www = new WWW(url))
        {
            //下载进度
            wwwInfo = www;
            //待加载状态
            yield return www;

            wwwInfo = null;
            if (www.error == null)
            {
                if (isInterNet)
                {
                    if (System.IO.File.Exists(path))
                    {
                        System.IO.File.Delete(path);
                    }
                    if (!System.IO.File.Exists(path))
                    {
                        System.IO.File.WriteAllBytes(path + ".unity3d", www.bytes);
                    }
                }
                // The bundle must hold a UIAtlas named like the picture, or atlas ends up null;
                // Unload(false) releases the bundle but keeps the loaded atlas.
                AssetBundleRequest request = www.assetBundle.LoadAsync(_AnnounceInfo[_curLoadPicIndex].picName, typeof(UIAtlas));
                _AnnounceInfo[_curLoadPicIndex].atlas = request.asset as UIAtlas;
                www.assetBundle.Unload(false);

            }
            else
            {

                LoadFileError();
            }
            //角标增加
            _curLoadPicIndex = _curLoadPicIndex + 1;

            // The cursor advances even after an error, so a failed picture leaves its atlas null
            // and loading moves on.
            if (_curLoadPicIndex >= this._AnnounceInfo.Count)
            {
                //加载结束了。  明日再换图
                isLoadFinish = true;
            }
            else
            {//如果没有结束，在加载下一个数据
                // Each step starts the next as a new coroutine, so pictures load strictly one
                // after another.
                StateUpdate.instance.StartCoroutine(loadBundleAnnouncePic());
            }
        }
    }

    /// <summary>
    /// 获取当前的图片名
    /// </summary>
    public string GetCurLoadPicName()
    {
        // Valid only while loading is under way; once the cursor equals the count the lookup
        // throws KeyNotFoundException.
        return _AnnounceInfo[_curLoadPicIndex].picName;
    }

    /// <summary>
    /// 是否所有文件已经下载完成
    /// </summary>
    /// <returns><c>true</c> 已经全部下载 <c>false</c> 还没有全部下载.</returns>
    public bool isLoadDownFinish()
    {
        if (_curLoadPicIndex >= _AnnounceInfo.Count){
            return true;
        }
        else
        {
            return false;
        }
    }


    private void LoadFileError()
    {

    }

    public class AnnounceDetail
    {
		/// <summary>
		/// 跳转模块索引
		/// </summary>
		public int AnnounceIndex;
        /// <summary>
        /// 角色图片路径
        /// </summary>
        public string picName;
        /// <summary>
        /// 点击图片跳转的模块状态
        /// </summary>
        public int GoToState;
		/// <summary>
		/// 图片顺序
		/// </summary>
		public int order;
        /// <summary>
        /// 是否显示
        /// </summary>
        public bool Show;

        public string mine;



        /// <summary>
        /// Null until the loading chain reaches this slot.
        /// </summary>
        UIAtlas _atlas;
        public UIAtlas atlas
        {
            get
            {
                return _atlas;
            }
            set
            {
                _atlas = value;
            }

        }
    }

}
