/*
 * A component that holds only a public int-to-int map named references.
 */
using UnityEngine;
using System.Collections.Generic;

public class FastGUIOutput : MonoBehaviour
{ 
    public Dictionary<int, int> references=    new Dictionary<int, int>();
}
