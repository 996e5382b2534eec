/*
 * Reads image files fully into byte arrays or textures and writes byte arrays back to files, using
 * blocking FileStream calls.
 */
using UnityEngine;
using System.IO;
using System;

/*
 * 图片文件二进制获取工具类
 * 主要是 Android, IOS 文件夹目录读取
 */
public class IOImageFile : Singleton<IOImageFile> {

	public  static byte[] getImage2BtyeWithPath(string dataPath) {
		
		// A null or empty path falls back to targetPhoto.jpg in Application.persistentDataPath.
		if (string.IsNullOrEmpty(dataPath)) dataPath = Application.persistentDataPath + "/targetPhoto.jpg";
		
		System.IO.FileStream fs = new System.IO.FileStream(dataPath, FileMode.Open);
		
		byte[] bt = new byte[fs.Length];
		
		// A single Read of the whole length is used; Convert.ToInt32 throws for files larger than
		// int.MaxValue bytes.
		fs.Read(bt, 0, Convert.ToInt32(fs.Length));
		
		fs.Close();
		
		return bt;
		
	}
	
	/**
	 * 保存物品图片
	 * */
	public string savePictureByteToFile(byte[] picByte,string filename)
	{
		// The filename is appended directly to the prefix, so any separator must come from
		// PictureModel.selfIconPathNoName; FileMode.Create overwrites an existing file.
		string photoFilePath = PictureModel.selfIconPathNoName + filename;
		FileStream fs = new FileStream(photoFilePath, FileMode.Create);
		fs.Write(picByte,0,picByte.Length);
		fs.Close();
		return photoFilePath;
	}
		
	/*
	 * 显示图片
	 * 参数  路径
	 */
	public Texture2D showPictureWithFile(string filePath)
	{
		// Returns null for a missing file instead of throwing.
		if(!(File.Exists(filePath))){
			return null;
		}

		
		FileStream fs = new FileStream(filePath, FileMode.Open);
		
		byte[] bt = new byte[fs.Length];
		
		fs.Read(bt, 0, Convert.ToInt32(fs.Length));
		
		fs.Close();
		
		Texture2D texture = new Texture2D(4, 4);
		
		texture.LoadImage(bt);
		
		return texture;
		
	}
}
