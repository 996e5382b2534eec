/*
 * Empty marker component with no fields or behaviour, addable from the Resource Grid component
 * menu.
 */
using UnityEngine;

[AddComponentMenu("UI/Resource Grid/Static Grid")]
public class GridStaticFlag : MonoBehaviour
{
}
