/*
 * Handles clicks on file browser items whose object names carry an index after a '|', so "item|3"
 * gives 3. The index picks a folder to enter or an image to choose, and choosing an image closes
 * the player info panel. While a social photo is being selected, the chosen file goes through
 * ShareSDK's getCompressBitmap, and TargetPhotoURL is then pointed at
 * persistentDataPath/targetPhoto.
 */
using UnityEngine;

public class itemButtonEvent : MonoBehaviour
{
    protected FileBrowser m_fileBrowser;

    private void buttonEvent()
    {
        string[] names = gameObject.name.Split(new char[] { '|' });
        // int.Parse throws if the name has no '|' or the part after it isn't a number.
        int c = int.Parse(names[1]);
        FileBrowser.GetInstance().CurrentDirectoryWith(c);
    }

    private void imageEvent()
    {
        string[] names = gameObject.name.Split(new char[] { '|' });
        int c = int.Parse(names[1]);

        if (Singleton<SocialInfoManager>.instance.isSelectSocialPhoto)
        {
            Singleton<SocialInfoManager>.instance.TargetPhotoURL = "file:///" + FileBrowser.GetInstance().GetSelectSocialPhotoPath(c);
            cn.sharesdk.unity3d.ShareSDK.getCompressBitmap(FileBrowser.GetInstance().GetSelectSocialPhotoPath(c));
            Singleton<SocialInfoManager>.instance.TargetPhotoURL = "file:///" + Application.persistentDataPath + "/targetPhoto";
            PlayerInfo.senglen().SendMessage("close");
            return;
        }

        FileBrowser.GetInstance().CurrentImageDirectoryWith(c);
        PlayerInfo.senglen().SendMessage("close");


    }



    private void backButton()
    {
        FileBrowser.GetInstance().backCurrentDirectoryWith();
    }


    public void test()
    {
    }
}
