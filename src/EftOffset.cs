using UnityEngine;

public class EftOffset : MonoBehaviour {
	// Use this for initialization
	void Start () 
	{
		
	}
	
	// Update is called once per frame
	void Update () 
	{
		transform.position = transform.parent.position + transform.localPosition;
	}
}
