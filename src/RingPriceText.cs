/*
 * Fills TaskMgr's ring-price table from GlobalManager's ring-cost rows, after Start points
 * GlobalManager's reader at UserMgr's global text.
 */
using UnityEngine;

public class RingPriceText : MonoBehaviour {
	
	private string[] ringcost = new string[14];

	void Start () {
		Singleton<GlobalManager>.instance.streamReader =UserMgr.getInstance.globalTxt;
        importCSVStreamReader();
    }
	
	private void OnTextLoadFinish(TextAsset asset, object[] args)
	{
		Singleton<GlobalManager>.instance.streamReader = asset.bytes;
		importCSVStreamReader();
        asset = null;
        AssetManager<TextAsset>.instance.Unload("Global", OnTextLoadFinish);
    }
	
	void Update () {
	}

    void OnDestroy()
    {
    }

	public void importCSVStreamReader()
	{
		int index = 0;
		// The index counts up from 0 until getRingCost returns an empty string, and each row is
		// stored under its loop index. Rows whose first field contains // are dropped but still
		// use up an index.
		while(true)
		{
			string str = Singleton<GlobalManager>.instance.getRingCost(index);
			if(str == string.Empty)
			{
				break;
			}
			readLine(str.Split(','),index);
			index++;
		}
	}
			
	private void readLine(string[] discreteInfo, int index)
	{
		if(discreteInfo[0].IndexOf("//")<0)
		{
			if(!TaskMgr.getInstance._discreteRingPrice.ContainsKey(index))
			{
				TaskMgr.getInstance._discreteRingPrice.Add(index,discreteInfo);
			}
		}
	}	
}
