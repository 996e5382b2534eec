/*
 * Loads the Random_name text asset from the Data folder and parses its comma-separated rows into
 * TaskMgr's name table, keyed by the first column. It then asks the StateNewPlayer component on
 * the same object to pick a random name.
 */
using UnityEngine;

public class RandNameText : MonoBehaviour {

	private string str = string.Empty;
	
	public void Start () {
		AssetManager<TextAsset>.instance.folder = "Data";
		AssetManager<TextAsset>.instance.LoadAsset( this, "Random_name", OnTextLoadFinish );
	}
	
	private void OnTextLoadFinish( TextAsset asset, object[] args )
	{
        str = asset.text;
        importCSVStreamReader(str);
        asset = null;
        AssetManager<TextAsset>.instance.Unload("Random_name", OnTextLoadFinish);
        gameObject.GetComponent<StateNewPlayer>().RandPlayerName();
    }
	
	void OnGUI(){
	}

    void OnDestroy()
    {
        AssetManager<TextAsset>.instance.Unload("Random_name", OnTextLoadFinish);
    }

	public void importCSVStreamReader(string str)
    {
		if(str!=string.Empty) 
		{ 
			string[] s1 = str.Split('\n'); 
			// Skips the first two rows and the final piece after the last newline.
			for(int i=0;i<s1.Length-1;i++)
		    { 
				if(i>1 && s1[i].Trim().Split(',')[0].IndexOf("//")<0)
				{
					// The key comes from the untrimmed first field, so a non-numeric one makes
					// int.Parse throw, and a key already present keeps its first row.
					readLine(s1[i].Trim().Split(','),int.Parse(s1[i].Split(',')[0])); 
				}
			} 
		} 
	}
	
	private void readLine(string[] discreteInfo, int index)
	{
		if(discreteInfo[0].IndexOf("//")<0)
		{
			if(!TaskMgr.getInstance._discreteRandName.ContainsKey(index))
			{
				TaskMgr.getInstance._discreteRandName.Add(index,discreteInfo);
			}
		}
	}
}
