using System.Collections.Generic;

/// <summary>
/// 星级关卡数据管理类
/// </summary>
public class StarLevelManager : StateManager<StarLevelManager>, ICollectionSingleton
{
    //星级关卡数据集合
    private Dictionary<int, StarLevelInfo> _StarLevelInfos = new Dictionary<int, StarLevelInfo>();

    /// <summary>
    /// 根据 传入的关卡编号 返回对应的关卡数据
    /// </summary>
    /// <param name="bySlot"></param>
    /// <returns></returns>
    public StarLevelInfo this[int bySlot]
    {
        get
        {
            return (_StarLevelInfos.ContainsKey(bySlot)) ? _StarLevelInfos[bySlot] : null;
        }
    }

    //清空关卡数据集合
    public void clear()
    {
        _StarLevelInfos.Clear();
    }
    /// <summary>
    /// 获取星级数量
    /// </summary>
    public int StarLevelCount
    {
        get
        {
            return _StarLevelInfos.Count;
        }
    }

    /// <summary>
    /// 关卡数据修改，输入为关卡数据流
    /// </summary>
    public byte[] streamReader
    {
        set
        {
            _StarLevelInfos.Clear();
            byte[] _Date = value;
            int init = 0;

            int slotsize = BytesReader.ReadInt32(_Date, ref init);
            int size = BytesReader.ReadInt32(_Date, ref init);

            byte[] spot = new byte[size];
            for (int i = 0; i < size; i++)
            {
                spot[i] = BytesReader.ReadUInt8(_Date, ref init);
            }

            for (int i = 0; i < slotsize; i++)
            {

                StarLevelInfo slot = new StarLevelInfo();
                if (BytesReader.readFields(slot, _Date, ref init, spot, size))
                {
                    _StarLevelInfos[slot.No] = slot;
                }

            }
        }

    }

    /// <summary>
    /// 星级关卡数据类
    /// </summary>

    public class StarLevelInfo
    {
        //关卡编号
        public int No = 0;
        public string beat = string.Empty;
        public int reward1 = 0;
        public int itemcode1 = 0;
        public int num1 = 0;
        public int itemcode2 = 0;
        public int num2 = 0;
    }

}
