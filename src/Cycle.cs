/*
 * Pushes a percentage value into the _Percentage property of every material on this renderer that
 * has it.
 */
using UnityEngine;

public class Cycle : MonoBehaviour
{
    private float _percentage;

    public float precentage
    {
        get
        {
            return _percentage;
        }
        set
        {
            _percentage = value;
            // The value is stored even when the component or renderer is disabled or missing, but
            // it is not applied until the next assignment.
            if (!enabled || !GetComponent<Renderer>() || !GetComponent<Renderer>().material || !GetComponent<Renderer>().enabled) return;

            // Renderer.materials returns this renderer's own instances, so other objects sharing a
            // material are unaffected.
            var materials = gameObject.GetComponent<Renderer>().materials;

            foreach (var mat in materials)
            {
                if (mat.HasProperty("_Percentage"))
                {
                    mat.SetFloat("_Percentage", value);
                }
            }
        }
    }

    // Use this for initialization
    void Start()
    {

    }
}
