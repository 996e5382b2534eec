/*
 * Maps item codes to counts. addMaterial overwrites any earlier count for a code, clear empties
 * the map, and the indexer returns 0 for unknown codes.
 */
using System.Collections.Generic;

public class MaterialInfoMangager : StateManager<MaterialInfoMangager>
{
    private Dictionary<int, int> _MaterialInfos = new Dictionary<int, int>();

    public int this[int bySlot]
    {
        get
        {
            if (_MaterialInfos.ContainsKey(bySlot))
                return _MaterialInfos[bySlot];
            else
                return 0;
        }
    }

    public void clear()
    {
        _MaterialInfos.Clear();
    }

    public void addMaterial(int itemCode, int count)
    {
        _MaterialInfos[itemCode] = count;
    }
}
