/*
 * Loads the Data/Tips text when the component starts, adds each row's tip to TaskMgr._discreteTips
 * under its number, then unloads the asset; OnDestroy unloads it as well.
 */
using UnityEngine;

/// <summary>
/// 载入提示(Preload 显示的 TaskMgr._discreteTips)：Data/Tips 文本，每行 "序号,提示"，第一行是表头。
/// </summary>
public class TipsText : MonoBehaviour
{
	public void Start()
	{
		Singleton<AssetManager<TextAsset>>.instance.folder = "Data";
		Singleton<AssetManager<TextAsset>>.instance.LoadAsset(this, "Tips", OnTextLoadFinish, new object[0]);
	}

	private void OnTextLoadFinish(TextAsset asset, object[] args)
	{
		importCSVStreamReader(asset.text);
		Singleton<AssetManager<TextAsset>>.instance.Unload("Tips", OnTextLoadFinish);
	}

	private void OnDestroy()
	{
		Singleton<AssetManager<TextAsset>>.instance.Unload("Tips", OnTextLoadFinish);
	}

	public void importCSVStreamReader(string str)
	{
		string[] array = str.Split('\n');
		// Starts at 1 to skip the header line.
		for (int i = 1; i < array.Length; i++)
		{
			string line = array[i].Trim();
			int comma = line.IndexOf(',');
			// A row needs at least one character before its first comma, and rows starting with //
			// are skipped.
			if (comma > 0 && line.IndexOf("//") != 0)
			{
				int index = int.Parse(line.Substring(0, comma));
				// A repeated number keeps the first tip; "3,Hi, there" gives key 3 and the text
				// "Hi, there", since only the first comma splits.
				if (!TaskMgr.getInstance._discreteTips.ContainsKey(index))
				{
					TaskMgr.getInstance._discreteTips.Add(index, line.Substring(comma + 1));
				}
			}
		}
	}
}
