/*
 * Calls into the Android activity of the Unity player through JNI. Each frame it reads the login
 * state and name. Each GUI pass draws the activity's log and that name, and a button opens the
 * activity's login view.
 */
using UnityEngine;

public class Scripts : MonoBehaviour {

	AndroidJavaObject sdk;
	string username;

	// Use this for initialization
	void Start () {
	
		AndroidJavaClass jc= new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		sdk = jc.GetStatic<AndroidJavaObject>("currentActivity"); 
	}

	void OnGUI()
	{
		GUILayout.Label("     "+sdk.Call<string>("GetLog")+"\n");
		GUILayout.Label("     "+ username);
		if(GUI.Button(new Rect(240,250,100,40),"send"))
		{
			showLoginView();
		}
	}

	void showLoginView()
	{
		sdk.Call("showLoginView");
	}
	
	// Update is called once per frame
	void Update () {

		// Polled every frame. The name is kept only while the activity reports a login.
		if(sdk.Call<bool>("isLogined"))
		{
			username = sdk.Call<string>("GetLoginName");
		}
	}
}
