/*
 * Holds shared lookup tables of string arrays or strings keyed by integer ID, reached through one
 * lazily created instance; the shown loader fills only _discreteInfo.
 */
using System.Collections.Generic;
using UnityEngine;

public class TaskMgr
{
	private static TaskMgr instance;

	public int nTaskID;

	public byte byTaskNew;

	public SortedDictionary<int, string[]> _discreteInfo = new SortedDictionary<int, string[]>();

	public SortedDictionary<int, string[]> _discreteRandName = new SortedDictionary<int, string[]>();

	public SortedDictionary<int, string[]> _discreteGuide = new SortedDictionary<int, string[]>();

	public SortedDictionary<int, string[]> _discreteRingPrice = new SortedDictionary<int, string[]>();

	public SortedDictionary<int, string> _discreteTips = new SortedDictionary<int, string>();

	public static TaskMgr getInstance
	{
		get
		{
			// The instance is made on the first read of getInstance and reused afterwards.
			if (instance == null)
			{
				instance = new TaskMgr();
			}
			return instance;
		}
	}

	public TaskMgr()
	{
	}
}
