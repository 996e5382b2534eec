/*
 * Loads a screenshot saved in the persistent data folder into a UI texture and sizes it to the
 * screen width. Portrait shots are turned a quarter turn. It then hides any waiting panel and
 * shows the close button. Update calls ClosePopup on every frame in which PopupMask.selected is
 * set.
 */
using UnityEngine;
using System.Collections;


public class PlayerPhotoFullDlg : EventBehaviour 
{
#region flag
    public bool isShare = false;
    public bool isLoadPhotoFinish = false;
    public bool isStartLoad = false;
    public bool isLandscape = false;
    public GameObject photo;
    public GameObject CloseBtn;

    // Use this for initialization
    void Start () 
    {
    }
    // Update is called once per frame
    void Update () 
    {
        if(!PopupMask.selected)
            return;
		ClosePopup();    
        
    }
    void ClosePopup()
    {
    }
    IEnumerator loadPhoto()
    {
        string pathName = "file:///" + Application.persistentDataPath + "/" + "Screenshot.png";
		
        using (WWW www = new WWW(pathName))
        {
            yield return www;
		    if(www.error == null)
		    {
                int photoW = 0;
                int photoH = 0;
                Texture2D tex = www.texture;
                // A square image is not wider than it is tall, so it takes the portrait branch.
                if(tex.width > tex.height)
                {
                    isLandscape = true;
                    if(Screen.width >= tex.width)
                    {
                        photoW = tex.width;
                        photoH = tex.height;
                    }
                    else
                    {
                        photoW = Screen.width;
                        // Keeps the aspect ratio: a 1440x900 image on a 720-wide screen gives
                        // 720x450.
                        photoH = (int)(Screen.width * (float)((float)tex.height / (float)tex.width));
                    }
                }
                else
                {
                    // The portrait image is later turned 90 degrees, so its height spans the
                    // screen width: a 900x1600 image on a 720-wide screen gives photoH 720 and
                    // photoW 720*900/1600 = 405.
                    if(Screen.width >= tex.height)
                    {
                        photoW = tex.width;
                        photoH = tex.height;
                    }
                    else
                    {
                        photoH = Screen.width;
                        photoW = (int)(Screen.width * (float)((float)tex.width / (float)tex.height));
                    }
                }
                // The on-screen size in pixels is set through the transform scale.
                photo.transform.localScale = new Vector3(photoW,photoH,1);
                photo.GetComponent<UITexture>().mainTexture = tex;
                isLoadPhotoFinish = true;

                if(transform.parent.parent.Find("PanelWaiting") != null)
                {
                    transform.parent.parent.Find("PanelWaiting").gameObject.SetActive(false);
                }
                 
                if(!isLandscape)
                {
                    // 3*30 = 90 degrees about z, laying the portrait image across the screen.
                    photo.transform.localEulerAngles = new Vector3(0,0,3f*30); 
                }
                
                
                CloseBtn.SetActive(true);
			    
		    }
		}
    }
#endregion

}
