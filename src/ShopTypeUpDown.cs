using UnityEngine;

public class ShopTypeUpDown : MonoBehaviour {

	public GameObject Up;
	public GameObject Down;
	public UIResourceGrid types;
	// Use this for initialization
	void Start () {
		Up.SetActive(false);
		Down.SetActive(false);
	}
	
	// Update is called once per frame
	void Update () {
		if(types[0] != null)
		{
			Up.SetActive(false);
		}
		else
		{
			Up.SetActive(true);
		}
		if(types[6] != null)
		{
			Down.SetActive(false);
		}
		else
		{
			Down.SetActive(true);
		}
	}
}
