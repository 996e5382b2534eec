using UnityEngine;

public class MotionDemo : MonoBehaviour {

	// Use this for initialization
	void Start () {
	    
	}
	
	// Update is called once per frame
	void Update () {
        int key = Random.Range(1, 16);
        gameObject.SendMessage("IsPlayingAnim");
        if (key < 10)
        {
            gameObject.SendMessage("AnimationCrossFade", "00000" + key);
        }
        else
	        gameObject.SendMessage("AnimationCrossFade","0000" + key);
	}
}
