using UnityEngine;

public class destroy : MonoBehaviour {
	
	// Use this for initialization
	void Start()
	{
	}
			
	// Update is called once per frame
	void Update()
	{
	}

	void OnDestroy()
	{
	}
}
