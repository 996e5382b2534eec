/*
 * Each frame, repositions the checkboxes starting from the first one active in the hierarchy, in
 * the order 1 to 4. The visible group shifts right as fewer boxes show.
 */
using UnityEngine;

public class PurchaseDlgSelectCenter : MonoBehaviour
{
    public GameObject CheckBox1;
    public GameObject CheckBox2;
    public GameObject CheckBox3;
    public GameObject CheckBox4;
    void Update()
    {
        // Only the first active box and those after it are moved; boxes before it are inactive and
        // keep their positions. If none is active, nothing moves. activeInHierarchy also counts a
        // box with an inactive parent as hidden.
        if (CheckBox1.activeInHierarchy)
        {
            // These x values are used when all four boxes can show. Only x changes; y and z are
            // kept.
            CheckBox1.transform.localPosition = new Vector3(51.3f, CheckBox1.transform.localPosition.y, CheckBox1.transform.localPosition.z);
            CheckBox2.transform.localPosition = new Vector3(-25.2f, CheckBox2.transform.localPosition.y, CheckBox2.transform.localPosition.z);
            CheckBox3.transform.localPosition = new Vector3(-103, CheckBox3.transform.localPosition.y, CheckBox3.transform.localPosition.z);
            CheckBox4.transform.localPosition = new Vector3(-181.4f, CheckBox4.transform.localPosition.y, CheckBox4.transform.localPosition.z);
        }
        else if (CheckBox2.activeInHierarchy)
        {
            // Box 1 is hidden, so boxes 2 to 4 get their own x offsets.
            CheckBox2.transform.localPosition = new Vector3(18.75f, CheckBox2.transform.localPosition.y, CheckBox2.transform.localPosition.z);
            CheckBox3.transform.localPosition = new Vector3(-68f, CheckBox3.transform.localPosition.y, CheckBox3.transform.localPosition.z);
            CheckBox4.transform.localPosition = new Vector3(-157.4f, CheckBox4.transform.localPosition.y, CheckBox4.transform.localPosition.z);
        }
        else if (CheckBox3.activeInHierarchy)
        {
            CheckBox3.transform.localPosition = new Vector3(-9f, CheckBox3.transform.localPosition.y, CheckBox3.transform.localPosition.z);
            CheckBox4.transform.localPosition = new Vector3(-123.9f, CheckBox4.transform.localPosition.y, CheckBox4.transform.localPosition.z);
        }
        else if (CheckBox4.activeInHierarchy)
        {
            // Only box 4 is active, so it alone is placed.
            CheckBox4.transform.localPosition = new Vector3(-70.1f, CheckBox4.transform.localPosition.y, CheckBox4.transform.localPosition.z);
        }
    }
}
