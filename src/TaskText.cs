/*
 * Loads the "Task" text asset from the "Data" folder at Start, splits it into comma-separated rows
 * and stores each row's fields in TaskMgr._discreteInfo under its first-column integer.
 */
using System;
using UnityEngine;

public class TaskText : MonoBehaviour
{
	private string str = string.Empty;

	public void Start()
	{
		Singleton<AssetManager<TextAsset>>.instance.folder = "Data";
		Singleton<AssetManager<TextAsset>>.instance.LoadAsset(this, "Task", OnTextLoadFinish, new object[0]);
	}

	private void OnTextLoadFinish(TextAsset asset, object[] args)
	{
		TextAsset textAsset = null;
		textAsset = asset;
		str = textAsset.text;
		importCSVStreamReader(str);
		textAsset = null;
		Singleton<AssetManager<TextAsset>>.instance.Unload("Task", OnTextLoadFinish);
	}

	private void OnGUI()
	{
	}

	private void OnDestroy()
	{
		Singleton<AssetManager<TextAsset>>.instance.Unload("Task", OnTextLoadFinish);
	}

	public void importCSVStreamReader(string str)
	{
		if (!(str == string.Empty))
		{
			string[] array = str.Split('\n');
			// Row 0 is treated as a header, and the final split piece is skipped, such as the
			// empty piece after a trailing newline.
			for (int i = 0; i < array.Length - 1; i++)
			{
				if (i > 0)
				{
					string[] array2 = array[i].Split(',');
					int index = (array2[0].IndexOf("//") < 0) ? int.Parse(array2[0]) : 0;
					readLine(array2, index);
				}
			}
		}
	}

	private void readLine(string[] discreteInfo, int index)
	{
		// Rows marked with "//" are dropped, and when an ID repeats only the first row is kept.
		if (discreteInfo[0].IndexOf("//") < 0 && !TaskMgr.getInstance._discreteInfo.ContainsKey(index))
		{
			TaskMgr.getInstance._discreteInfo.Add(index, discreteInfo);
		}
	}
}
