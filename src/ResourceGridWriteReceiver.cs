/*
 * Reads and writes this cell's slot in the matching ResourceGridWrite, keyed by its grid index.
 */
using UnityEngine;

[AddComponentMenu("UI/Resource Grid/Write Receiver")]

public class ResourceGridWriteReceiver : ResourceGridReceiver<ResourceGridWrite>
{
	public object content
	{
		get
		{
			return resourceGridContents[gridIndex];
		}

		set
		{
			resourceGridContents[gridIndex] = value;
		}
	}
}
