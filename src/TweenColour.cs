using UnityEngine;

public class TweenColour : MonoBehaviour {

    // Use this for initialization
    void Start()
    {
        TweenColor();
    }
	
	// Update is called once per frame
	void Update () {
	
	}
    void TweenColor()
    {
        Color orginalColor = GetComponent<Renderer>().material.GetColor("_TintColor"); // store the orginal color
        
    }
}
