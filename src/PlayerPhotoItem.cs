/*
 * Loads the image file named by TargetPhotoURL from the persistent data folder into the photo
 * object's UITexture; on a WWW error the texture is left as it was.
 */
using UnityEngine;
using System.Collections;

public class PlayerPhotoItem : EventBehaviour 
{
    public GameObject photo;
    public string TargetPhotoURL = string.Empty;
	// Use this for initialization
	void Start () 
    {
	}
    IEnumerator loadPhoto()
    {
        string pathName = "file:///" + Application.persistentDataPath + "/" + TargetPhotoURL;
		
        using (WWW www = new WWW(pathName))
        {
            yield return www;
		    if(www.error == null)
		    {
                photo.GetComponent<UITexture>().mainTexture = www.texture;
		    }
		}
    }

}
