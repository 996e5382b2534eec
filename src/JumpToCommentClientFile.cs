using System;
using System.IO;
using UnityEngine;

/*
 * Remembers the player's answer to the store-rating prompt (1 now, 2 later, 3 refuse) and when it
 * was given, in Comment.txt under persistentDataPath, and opens the store page.
 */
public class JumpToCommentClientFile : Singleton<JumpToCommentClientFile>
{
    public int clickIndex;
    public DateTime clickTime;

    public void WriteCommentFile(int clickIndex, DateTime clickTime)
    {
        File.WriteAllText(Application.persistentDataPath + "/Comment.txt",
            clickIndex + "\n" + clickTime.ToString("yyyy-MM-dd HH:mm:ss") + "\n");
    }

    public void JumpNow(string url)
    {
        Application.OpenURL(url);
    }
}
