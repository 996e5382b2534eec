/*
 * Holds rows of times, price and energy through the CollectionSingleton base, with indexer field
 * ID 1.
 */
using UnityEngine;

public class EnergyInfoManager : CollectionSingleton<EnergyInfoManager, EnergyInfoManager.EnergyModel, int> {
    public class EnergyModel {
        public int times;
        public int price;
        public int energy;
    }

    protected override int indexerFieldID { get { return 1; } }
}
