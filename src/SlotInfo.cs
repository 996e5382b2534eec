/*
 * An empty singleton; it declares no members of its own.
 */
using UnityEngine;

public class SlotInfo : Singleton<SlotInfo> 
{
}
