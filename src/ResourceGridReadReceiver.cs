/*
 * Reads this cell's item from the matching ResourceGridRead; crossContent reads item 0 or 1 by
 * index parity, so cell 5 reads item 1.
 */
using UnityEngine;

[AddComponentMenu("UI/Resource Grid/Read Receiver")]

public class ResourceGridReadReceiver : ResourceGridReceiver<ResourceGridRead>
{
	public object content
	{
		get
		{
			return resourceGridContents[gridIndex];
		}
	}

	public object crossContent
	{
		get
		{
			return resourceGridContents[gridIndex % 2];
		}
	}

}
