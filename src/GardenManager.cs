using System.Collections.Generic;

/// <summary>The garden's seed list as the study panel last built it, by flower item code.</summary>
public class GardenManager : Singleton<GardenManager>
{
    public class FlowerInformation
    {
        public int itemCode;
        public bool canLearn;       // every material is in the backpack
        public string material;     // "name have/need" of the third material
        public bool learned;
    }

    private Dictionary<int, FlowerInformation> _flowers = new Dictionary<int, FlowerInformation>();

    public void AddFlowerInfo(int itemCode, bool canLearn, string material, bool learned)
    {
        FlowerInformation info;
        if (!_flowers.TryGetValue(itemCode, out info))
        {
            info = new FlowerInformation();
            _flowers.Add(itemCode, info);
        }
        info.itemCode = itemCode;
        info.canLearn = canLearn;
        info.material = material;
        info.learned = learned;
    }
}
