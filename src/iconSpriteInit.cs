/*
 * Keeps each user's avatar in a local cache folder whose files are named "<userID>$<name>", and
 * points a UIExTexture at the right file name. checkAndDownImage compares the server's current
 * name with the cached one, deletes a stale copy, and falls back to the default file, downloading
 * it if absent. onlyDown does the compare, delete and download without touching the UI. Awake
 * initializes PictureModel so the cache folder exists before these static methods search it.
 */
using UnityEngine;
using System.Collections;
using System.IO;

public class iconSpriteInit : MonoBehaviour
{
    public static iconSpriteInit m_iconSpriteInit;
    string uerID;

    void Awake()
    {
        m_iconSpriteInit = this;
        PictureModel.singlen();
    }

    void Start()
    {

    }

    //-----------------------------
    public void setMember()
    {

    }
    /// <summary>
    /// 更新用户头像
    /// </summary>
    public static void checkAndDownImage(string netfileName, int userID, GameObject go)
    {

        // A missing or unreadable cache folder is swallowed here, leaving localName null as if
        // nothing were cached.
        string localName = null;
        try
        {
            string[] seekFile = Directory.GetFiles(PictureModel.selfIconPathNoName, userID + "$*");
            if (0 != seekFile.Length)
            {
                localName = Path.GetFileName(seekFile[0]);
            }
        }
        catch
        {

        }


        if (!string.IsNullOrEmpty(netfileName))
        {
            // A match means the cached copy is current: user 7 with "7$a.png" cached and server
            // name "7$a.png" uses it directly.
            if (netfileName == localName && !string.IsNullOrEmpty(localName))
            {
                go.GetComponent<UIExTexture>().textureName = localName;
            }
            else
            {
                ///删除缓存中的图片
                if (File.Exists(PictureModel.selfIconPathNoName + localName))
                {
                    File.Delete(PictureModel.selfIconPathNoName + localName);
                }
                else
                {
                    go.GetComponent<UIExTexture>().textureName = PictureModel.DEFINE_FILENAME;
                }


                Singleton<PictureChatManager>.instance.DownloadFile(netfileName);

                // Whatever ran above, the texture ends up named after the server's file: cached
                // "7$a.png" and server "7$b.png" delete the old copy and set "7$b.png".
                go.GetComponent<UIExTexture>().textureName = netfileName;
            }
        }
        else
        {
            // An empty server name means the default avatar. It is fetched only when not cached,
            // and the name is set at once without waiting for the download.
            if (!File.Exists(PictureModel.selfIconPathNoName + PictureModel.DEFINE_FILENAME))
            {
                Singleton<PictureChatManager>.instance.DownloadFile(PictureModel.DEFINE_FILENAME);
            }

            go.GetComponent<UIExTexture>().textureName = PictureModel.DEFINE_FILENAME;
        }

    }

    public void checkAndDownImage2(string netfileName, int userID, GameObject go)
    {
    }

    /// <summary>
    /// Starts the download, then polls once per frame until a file with that name exists in the
    /// cache folder, and only then applies it.
    /// </summary>
    private IEnumerator downAndUpdate(string netfileName, GameObject go)
    {
        Singleton<PictureChatManager>.instance.DownloadFile(netfileName);

        while (!File.Exists(PictureModel.selfIconPathNoName + netfileName))
        {
            yield return 1;
        }

        go.GetComponent<UIExTexture>().textureName = netfileName;
    }


    ///////////////////
    public static void onlyDown(string netfileName, int userID)
    {
        string localName = null;
        string[] seekFile = Directory.GetFiles(PictureModel.selfIconPathNoName, userID + "$*");
        if (0 != seekFile.Length)
        {
            localName = Path.GetFileName(seekFile[0]);
        }

        if (!string.IsNullOrEmpty(netfileName))
        {
            if (netfileName == localName && !string.IsNullOrEmpty(localName))
            {
            }
            else
            {
                //删除缓存中的图片
                if (File.Exists(PictureModel.selfIconPathNoName + localName))
                {
                    File.Delete(PictureModel.selfIconPathNoName + localName);
                }

                Singleton<PictureChatManager>.instance.DownloadFile(netfileName);
            }
        }

    }

}
