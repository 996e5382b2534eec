/*
 * Turns picture bytes into a texture on spawnObject's renderer by writing them to a file, reading
 * that file back and loading it with Texture2D.LoadImage. DownloadVoice is a coroutine that polls
 * a PictureChatManager record once per frame until it leaves InProgress, then shows the record's
 * bytes.
 */
using UnityEngine;
using System.Collections;
using System;
using System.IO;

public class SendPictureButtonEven : Singleton<SendPictureButtonEven>
{
    public GameObject spawnObject;

    private Texture2D lastPic;

    ///---------------------
    //将图片数据转换为字节
    private byte[] getImage2BtyeWithPath(string dataPath)
    {
        FileStream files = new FileStream(dataPath, FileMode.Open);
        byte[] imgByte = new byte[files.Length];

        files.Read(imgByte, 0, Convert.ToInt32(files.Length));
        files.Close();

        return imgByte;
    }

    /// <summary>
    /// Must be started as a coroutine with an index returned by Upload_Request.
    /// </summary>
    private IEnumerator DownloadVoice(int index)
    {
        while (Singleton<PictureChatManager>.instance[index].state == PictureChatManager.RecordState.InProgress)
        {
            yield return 1;
        }

        byte[] imageBtye = Singleton<PictureChatManager>.instance.getRecords(index);
        showPic(imageBtye);
    }

    private void showPic(byte[] imageBtye)
    {
        // Every call overwrites the same picIco.dat under Application.persistentDataPath, so only the latest
        // picture is kept there.
        string DEFINE_FILENAME = Application.persistentDataPath + "/picIco.dat";
        savePictureByteToFile(imageBtye, DEFINE_FILENAME);
        Texture2D pic = showPictureWithFile(DEFINE_FILENAME);
        spawnObject.GetComponent<Renderer>().material.mainTexture = pic;
        if (lastPic != null)
        {
            UnityEngine.Object.Destroy(lastPic);
        }
        lastPic = pic;
    }
    private string savePictureByteToFile(byte[] picByte, string Path)
    {
        // FileMode.Create truncates an existing file, so a shorter picture leaves no trailing
        // bytes from the previous one.
        FileStream bw = new FileStream(Path, FileMode.Create);
        bw.Write(picByte, 0, picByte.Length);
        bw.Close();
        return Path;
    }

    private void savePictureToFile(string readPath, string savePath)
    {
        FileStream files = new FileStream(readPath, FileMode.Open);
        byte[] imgByte = new byte[files.Length];
        files.Read(imgByte, 0, Convert.ToInt32(files.Length));
        files.Close();
        savePictureByteToFile(imgByte, savePath);
    }

    private Texture2D showPictureWithFile(string filePath)
    {
        FileStream files = new FileStream(filePath, FileMode.Open);
        byte[] imgByte = new byte[files.Length];

        files.Read(imgByte, 0, Convert.ToInt32(files.Length));
        files.Close();

        // The 4x4 size is a placeholder; LoadImage resizes the texture to the decoded image.
        Texture2D pic = new Texture2D(4, 4);
        pic.LoadImage(imgByte);

        return pic;
    }
}
