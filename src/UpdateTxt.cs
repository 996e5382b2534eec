/*
 * Lazily created singleton that keeps text in one file under the persistent data path. CreateFile
 * replaces any existing file with the given text, LoadFile returns the file's lines or null, and
 * DeleteFile removes the file. The class does not derive from MonoBehaviour, so Unity never calls
 * its Awake.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System;

public class UpdateTxt  {
	
	private static UpdateTxt instance;
	private string filename = "UpdateTxt.txt"; //文件名

    private ArrayList updateTxt;  //获取的资源列表

	ArrayList arrlist = new ArrayList();

    public static UpdateTxt getInstance
    {
        get
        {
            if (instance == null)
            {
                instance = new UpdateTxt();
            }
            return instance;
        }

    }

	void Awake () {

	}

	/// <summary>
	/// 创建一个文件，并写入情报
	/// </summary>
	public void CreateFile(string info){
        FileInfo fi = new FileInfo(Application.persistentDataPath + "//" + filename);
        if (fi.Exists)
        {
            DeleteFile();
        }
        StreamWriter sw = fi.CreateText();
		// WriteLine adds a line terminator, but ReadLine does not return an empty entry for a
		// final terminator, so LoadFile gives back just the lines of info.
		sw.WriteLine(info);
		sw.Close();
		sw.Dispose ();
	}

	/// <summary>
	/// 读取文件
	/// </summary>
    public ArrayList LoadFile()
    {
        StreamReader sr = null;
        try
        {
            sr = File.OpenText(Application.persistentDataPath + "//" + filename);
        }
        catch (Exception)
        {
            // Any failure to open, such as a missing file, yields null rather than an empty list,
            // so callers must check for it.
            return null;
        }
        string readstr;
        // Each call builds a new list, so lists returned earlier are not changed.
        arrlist = new ArrayList();

        while ((readstr = sr.ReadLine()) != null)
        {
            arrlist.Add(readstr);
        }
        sr.Close();
        sr.Dispose();
        return arrlist;


    }

	/// <summary>
	/// 删除文件
	/// </summary>
	public void DeleteFile(){
        File.Delete(Application.persistentDataPath + "//" + filename);
        
	}
}
