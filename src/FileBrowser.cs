/*
 * Browses the device's picture folders and fills an NGUI grid with one entry per subfolder and one
 * image entry per listed picture file. Awake starts in the public DCIM folder with the pattern
 * *.jpg. Every directory change goes through SetNewDirectory, then SwitchDirectoryNow, which calls
 * ReadDirectoryContents to list bare names, BuildContent to wrap them as GUIContent, and creatItem
 * to rebuild the grid. Indexes into m_directories and m_nonMatchingFiles are what
 * CurrentDirectoryWith, CurrentImageDirectoryWith and GetSelectSocialPhotoPath take, and each
 * refresh replaces those arrays. Awake stores the component in a static field that GetInstance
 * returns.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System;
using System.Collections.Generic;

public class FileBrowser :MonoBehaviour {

    /// <summary>
    /// Used as the fixedHeight of the CentredText style.
    /// </summary>
    private const int CURRENT_DIR_HEIGHT = 50;
	
	//用来存储生成的 ITEM
	public GameObject ngui_grid;
	public GameObject ngui_UIDraggablePanel;
	public GameObject label;
	public GameObject itemPrefab;
	public GameObject imagePrefab;
    public UISprite backButtonImage;
	
    private PictureModel m_PictureModel;

    protected Texture2D m_directoryImage;
    protected string m_filePattern;

    protected FileBrowserType m_browserType;
    protected string m_currentDirectory;
    protected string m_newDirectory;
    protected string[] m_currentDirectoryParts;
    protected string[] m_directories;
    protected string[]m_nonMatchingDirectories;
    protected string[] m_files;
    protected string[] m_nonMatchingFiles;
    protected GUIContent[] m_filesWithImages;
    protected GUIContent[] m_nonMatchingFilesWithImages;   
    protected GUIContent[] m_directoriesWithImages;
    protected GUIContent[] m_nonMatchingDirectoriesWithImages;
    /// <summary>
    /// True when the current folder's own name fits SelectionPattern among its parent's subfolders;
    /// it is set to false at "/".
    /// </summary>
    protected bool m_currentDirectoryMatches;

    /// <summary>
    /// Selection indexes use -1 for nothing selected, and SwitchDirectoryNow resets all three
    /// because they point into the previous listing.
    /// </summary>
    protected int m_selectedFile;
    protected int m_selectedDirectory;
    protected int m_selectedNonMatchingDirectory;

    protected GUIStyle m_centredText;
	
	
	protected string m_name;
    protected Rect m_screenRect;
    protected Vector2 m_scrollPosition;
    protected FinishedCallback m_callback;

    public Texture2D imageDirectory;
    protected Texture2D m_fileImage;
    
    public delegate void FinishedCallback(string path);

	public void _showLabelWithString(string s){
		label.GetComponent<UILabel>().text = s;
	}

    void Awake () {
		
		instance = this;
		// Leaves a 10 pixel margin on each side, so a 1080x1920 screen gives a rect at (10,10)
		// sized 1060x1900.
		m_screenRect = new Rect(10, 10, Screen.width - 20, Screen.height - 20);
        m_browserType = FileBrowserType.File;
		// Type and pattern are set before the first directory read, so that read uses them.
		m_filePattern = "*.jpg";
		
		// Saves the panel's starting position and clip range so that creatItem can put the scroll
		// view back to this state after each rebuild.
		mallGridPositoin = ngui_UIDraggablePanel.GetComponent<UIPanel> ().transform.localPosition;
		mallGridClipRange = ngui_UIDraggablePanel.GetComponent<UIPanel> ().clipRange;

		/**
		 * Android 打开相册文件夹 
		 * **/
		AndroidJavaClass environment = new AndroidJavaClass("android.os.Environment");
		string strDIRECTORY_DCIM = environment.GetStatic<string>("DIRECTORY_DCIM");
		// getExternalStoragePublicDirectory turns the DCIM constant into a directory object, and
		// toString gives its absolute path.
		string path = environment.CallStatic<AndroidJavaObject> ("getExternalStoragePublicDirectory",strDIRECTORY_DCIM).Call<string> ("toString");
		// Switching at once reads the folder and builds the grid during Awake.
		SetNewDirectory(path);
		SwitchDirectoryNow ();	
	}

    /// <summary>
    /// Reads a fixed icon file under Application.dataPath into memory; LoadImage replaces the 4x4
    /// placeholder size with the size of the decoded image.
    /// </summary>
    private Texture2D showPictureWithFile()
    {
        string filePath = Application.dataPath + "/Resources/icon/picIco.dat";
        FileStream fs = new FileStream(filePath, FileMode.Open);
        byte[] bt = new byte[fs.Length];
        fs.Read(bt, 0, Convert.ToInt32(fs.Length));
        fs.Close();
        Texture2D texture = new Texture2D(4, 4);
        texture.LoadImage(bt);
        return texture;
    }
	
	/// <summary>
	/// Sets the new directory; it becomes the current directory when SwitchDirectoryNow is called.
	/// </summary>
	/// <param name="directory">Directory.</param>
	protected void SetNewDirectory(string directory) {
		m_newDirectory = directory;
	}
	
	/// <summary>
	/// Switchs the current directory to the new directory if it is different.
	/// </summary>
    protected void SwitchDirectoryNow()
    {
	    // Returns when no directory is pending or it equals the current one. ReadDirectoryContents
	    // clears m_newDirectory, so a second call without SetNewDirectory does nothing.
	    if (m_newDirectory == null || m_currentDirectory == m_newDirectory) {
	        return;
	    }
	    m_currentDirectory = m_newDirectory;

	    m_scrollPosition = Vector2.zero;
	    m_selectedDirectory = m_selectedNonMatchingDirectory = m_selectedFile = -1;
	    ReadDirectoryContents();
    }
	
    /// <summary>
    /// Gets the selection pattern. This is used to specify the files which appear in the file browser.
    /// </summary>
    /// <value>The selection pattern.</value>
    public string SelectionPattern {
        get {
            return m_filePattern;
        }

        set {
            m_filePattern = value;
            // Rereads the current directory at once, so m_currentDirectory must already be set
            // when this setter runs.
            ReadDirectoryContents();
        }
    }
	
    protected void ReadDirectoryContents() {
	    // The root folder gets a single empty part and never counts as matching, because it has no
	    // parent to search.
	    if (m_currentDirectory == "/") {
	        m_currentDirectoryParts = new string[] { string.Empty };
	        m_currentDirectoryMatches = false;
	    } else {
	        // For example, "/storage/DCIM" splits into "", "storage" and "DCIM"; the leading empty
	        // part comes from the first separator.
	        m_currentDirectoryParts = m_currentDirectory.Split(Path.DirectorySeparatorChar);
	        if (SelectionPattern != null) {
	            // For "/storage/DCIM/Camera", dir is "/storage/DCIM". GetDirectories returns full
	            // paths, so IndexOf compares them with the full current path.
	            string dir = Path.GetDirectoryName(m_currentDirectory);
	            string[] matching = new string[0];
	            if (dir != null) {
	                matching = Directory.GetDirectories(dir, SelectionPattern);
	            }
				m_currentDirectoryMatches = Array.IndexOf(matching, m_currentDirectory) >= 0;
	        } else {
	            m_currentDirectoryMatches = false;
	        }
	    }
		
	    // Subfolders are listed only for the File browser type; in every other case m_directories
	    // keeps whatever value it already had.
	    if (BrowserType == FileBrowserType.File ) {
	        m_directories = Directory.GetDirectories(m_currentDirectory);
	        m_nonMatchingDirectories = new string[0];
		}
		//将directories 截取 获取文件夹名称
		for (int z = 0; z < m_directories.Length; z++) {
			// Keeps only the last path segment, so "/storage/DCIM/Camera" becomes "Camera". With
			// no separator, LastIndexOf gives -1 and Substring(0) keeps the whole string.
			m_directories[z] = m_directories [z].Substring(m_directories[z].LastIndexOf(Path.DirectorySeparatorChar)+1);
	    }

	    // With no pattern, every file is listed and the second list is empty.
	    if (SelectionPattern == null) {
	        m_files = Directory.GetFiles(m_currentDirectory);
	        m_nonMatchingFiles = new string[0];
	    } else {
	        m_files = Directory.GetFiles(m_currentDirectory, SelectionPattern);
	        List<string> nonMatches = new List<string>();
	        foreach(string f in Directory.GetFiles(m_currentDirectory)) {
	            if (Array.IndexOf(m_files, f) >= 0) {
	                nonMatches.Add(f);
	            }
	        }
	        m_nonMatchingFiles = nonMatches.ToArray();
			// The entries are reduced to bare file names and sorted, in the same way as m_files
			// below.
			for (int z = 0; z < m_nonMatchingFiles.Length; z++) {
				m_nonMatchingFiles[z] = Path.GetFileName(m_nonMatchingFiles[z]);
		    }
	        Array.Sort(m_nonMatchingFiles);
	    }
		//将匹配的文件截取，只获取名称，不获取路径
	    for (int z = 0; z < m_files.Length; z++) {
			m_files[z] = Path.GetFileName(m_files[z]);
	    }
	    Array.Sort(m_files);
	
	    // BuildContent also rebuilds the grid, so every directory read changes what is on screen.
	    BuildContent();
	
	    // Clearing the pending directory lets the guard in SwitchDirectoryNow skip later calls
	    // that have no new target.
	    m_newDirectory = null;
	}
	
    protected void BuildContent() {	
		
	    m_directoriesWithImages = new GUIContent[m_directories.Length];
	    for (int i = 0; i < m_directoriesWithImages.Length; i++) {
	        // DirectoryImage may be null, and GUIContent then carries only the text.
	        m_directoriesWithImages[i] = new GUIContent(m_directories[i], DirectoryImage);
	    }
	    m_nonMatchingDirectoriesWithImages = new GUIContent[m_nonMatchingDirectories.Length];
	    for (int i = 0; i < m_nonMatchingDirectoriesWithImages.Length; i++) {
	        m_nonMatchingDirectoriesWithImages[i] = new GUIContent(m_nonMatchingDirectories[i], DirectoryImage);
	    }
	
	    m_filesWithImages = new GUIContent[m_files.Length];
	    for (int i = 0; i < m_filesWithImages.Length; i++) {
	        m_filesWithImages[i] = new GUIContent(m_files[i], FileImage);
	    }
	    // Allocated with null entries; loadBundleSongList fills index i once that picture has
	    // loaded.
	    m_nonMatchingFilesWithImages = new GUIContent[m_nonMatchingFiles.Length];
		
		// Because BuildContent runs again from the DirectoryImage and FileImage setters, changing
		// either icon also rebuilds the grid.
		creatItem ();
	}
	
	
	/*
	 * 显示预览大图
	 */
	private Texture2D showPictureWithFile(string  filePath)
	{
		// Like the parameterless overload, but reads any file path for a full-size preview; a
		// missing file makes the FileStream constructor throw.
		FileStream fs = new FileStream(filePath, FileMode.Open);
		
		byte[] bt = new byte[fs.Length];
		
		fs.Read(bt, 0, Convert.ToInt32(fs.Length));
		
		fs.Close();
		
		Texture2D texture = new Texture2D(4, 4);
		
		texture.LoadImage(bt);
		
		return texture;
		
	}

	
	/*
	 * 生成头像选择grid item
	 */
	public void creatItem(){
		
		foreach(Transform child in ngui_grid.gameObject.transform){
			
			// Destroy only takes effect at the end of the frame, so deactivating first hides the
			// old items at once.
			child.gameObject.SetActive(false);
			Destroy(child.gameObject);
			
		}
		
		int index = 0;
		foreach(GUIContent x in m_directoriesWithImages){
			
			// One folder item per entry; index is the position in m_directories.
			addItem(ngui_grid, index);
			
			index++;
		}
		
		int index1 = 0;
		foreach(GUIContent x in m_nonMatchingFilesWithImages){		
			
			_showLabelWithString("add image");
			
			// index1 is the position in m_nonMatchingFiles that addImage uses; index keeps
			// counting past the folders but is not passed on.
			addImage(ngui_grid, index1);
			
			index++;
			index1++;
		}
		
		
		// Disabling SpringPanel stops any running spring motion from moving the panel away from
		// the position restored below.
		SpringPanel panel = ngui_UIDraggablePanel.GetComponent<SpringPanel> ();
		if (panel) panel.enabled = false;
		
		ngui_UIDraggablePanel.GetComponent<UIPanel> ().transform.localPosition = mallGridPositoin;
		ngui_UIDraggablePanel.GetComponent<UIPanel> ().clipRange = mallGridClipRange;
		
		// Reposition lays the grid out now, and repositionNow asks NGUI for another layout on a
		// later update.
		ngui_grid.GetComponent<UIGrid> ().Reposition ();
		
		ngui_grid.GetComponent<UIGrid> ().repositionNow = true;
	}
	Vector3 mallGridPositoin;
	Vector4 mallGridClipRange;
	
	private void addItem(GameObject _grid,int index){
		GameObject _item = NGUITools.AddChild (_grid, itemPrefab);
		
		// Named for example "gridItem|3", where the number is the index into m_directories.
		_item.name = "gridItem|" + index;
		
		foreach(Transform child in _item.gameObject.transform){			
			if(child.gameObject.name == "GridItemName"){
				UILabel label = child.gameObject.GetComponent<UILabel>();
				// The label inside the prefab shows the bare folder name.
				label.text = m_directories[index];
			}
		}
	}
	
	private void addImage(GameObject _grid,int index){
		
		GameObject _item = NGUITools.AddChild (_grid, imagePrefab);		
		
		// Named for example "a.jpg|2", where the number after "|" is the index into
		// m_nonMatchingFiles.
		_item.name = m_nonMatchingFiles[index]+"|" + index;
		
		foreach(Transform child in _item.gameObject.transform){			
			if(child.gameObject.name == "GridItemName"){
				UILabel label = child.gameObject.GetComponent<UILabel>();
				label.text = m_nonMatchingFiles[index];
			}
		}
	}
	
	
    /// <summary>
    /// Gets or sets the current directory.
    /// </summary>
    /// <value>The current directory.</value>
    public string CurrentDirectory {
        get {
            return m_currentDirectory;
        }
        set {
            SetNewDirectory(value);
            SwitchDirectoryNow();
			
			// Path.GetDirectoryName returns null at a root, so the back button is greyed there and
			// shown at full colour everywhere else.
			if(Path.GetDirectoryName(m_currentDirectory) == null){
				
				backButtonImage.color = new Color(100f/255f,100f/255f,100f/255f,100f/255f);
			}else{
				backButtonImage.color = new Color(1,1,1,1f);
			}
        }
    }
   
	/// <summary>
	/// Switchs the c urrent directory with.
	/// </summary>
	/// <returns>choose the next directory</returns>
	/// <param name="i">The index.</param>
	public string CurrentDirectoryWith (int i) {
		// Enters subfolder i, so "/storage/DCIM" with "Camera" becomes "/storage/DCIM/Camera"; the
		// CurrentDirectory setter then rereads the folder and updates the back button.
		return CurrentDirectory = Path.Combine(m_currentDirectory, m_directories[i]);
	}

    //选择一张图片的路径
	public Texture2D CurrentImageDirectoryWith (int i) {

		m_PictureModel = PictureModel.singlen ();

		//获取图片二进制
		byte[] data = IOImageFile.getImage2BtyeWithPath(m_currentDirectory + "/" +m_nonMatchingFiles [i]);

		// LoadImage replaces the contents and size of the shared PictureModel texture in place
		// with the bytes of picture i.
		PictureModel.singlen().imageDirectory.LoadImage (data);

		return imageDirectory;
	}
    
    public string GetSelectSocialPhotoPath(int i)
    {
        // Joins the current folder and picture i with "/" to give a full file path.
        return m_currentDirectory + "/" + m_nonMatchingFiles[i];
    }
	
	/// <summary>
	/// back the curren directory with.
	/// </summary>
	/// <returns>back last directory</returns>
	public string backCurrentDirectoryWith () {

		
		// At a root the parent is null, so SetNewDirectory stores null, SwitchDirectoryNow returns
		// early, the folder stays the same and the back button stays greyed.
		return CurrentDirectory =   Path.GetDirectoryName (m_currentDirectory);
	}
	
	/*
	 * 下载, 并生成图片需要加入的东东
	 */
	private IEnumerator loadBundleSongList(string path,string name,UITexture item,int i)
	{
		
		string url = "file:///"+path+"/"+name;
		_showLabelWithString("load image");
		using (WWW www = new WWW(url))
		{
			// Yielding the WWW resumes this coroutine once the load has finished or failed.
			yield return www;
			
			if (www.error == null)
			{
				
				Texture2D tex = new Texture2D(4, 4);
				
				tex.LoadImage(www.bytes);
				
				// Stores the loaded picture as the thumbnail for index i, which fills the slot
				// BuildContent left null.
				m_nonMatchingFilesWithImages[i] = new GUIContent(m_nonMatchingFiles[i], tex);
				
				item.mainTexture = tex;
				
				item.gameObject.SetActive(false);
				
				// yield return 1 waits one frame, so the item is hidden for a frame before it is
				// shown again with the new texture.
				yield return 1;
				
				item.gameObject.SetActive(true);
			}
			else
			{
				// On failure the error text is shown in the label and the item keeps its prefab
				// texture.
				_showLabelWithString(www.error);
			}
		}
	}

	/// <summary>
	/// Whether this instance is file browser or just a directory finder.
	/// </summary>
	/// <value><c>true</c> if this instance is file browser; otherwise, <c>false</c>.</value>
	public FileBrowserType BrowserType { get { return m_browserType; } set { m_browserType = value; ReadDirectoryContents(); } }

    /// <summary>
    /// Gets or sets the folder image. This is displayed rather than the default for folders.
    /// </summary>
    /// <value>The directory image.</value>
    public Texture2D  DirectoryImage {
        get {
            return m_directoryImage;
        }
        set {
            // BuildContent reads the name arrays, so this setter needs a directory to have been
            // read first.
            m_directoryImage = value; BuildContent();
        }
    }
   
    protected Texture2D m_cutPicTexture;
    public Texture2D cutPicTexture
    {
        set
        {
            // A null value is stored as a fresh blank 4x4 texture.
            if (value != null)
            {
                m_cutPicTexture = value;
            }
            else
            {
                m_cutPicTexture = new Texture2D(4,4);
            }

        }

        get
        {

            if (m_cutPicTexture != null)
            {
                return m_cutPicTexture;
            }
            else
            {
                // While the field is null, each read returns a new 4x4 texture, and that texture
                // is not cached.
                return new Texture2D(4, 4);
            }
        }
    }
	/// <summary>
	/// Gets or sets the file image. This the generic file image which is displayed for all non specified file types.
	/// </summary>
	/// <value>The file image.</value>
	public Texture2D FileImage {
		get {
			return m_fileImage;
		}
		set {
			m_fileImage = value; BuildContent();
		}
	}

	protected GUIStyle CentredText {
		get {
			// Built on first access and cached; later reads return the same style.
			if (m_centredText == null) {
				m_centredText = new GUIStyle(GUI.skin.label);
				m_centredText.alignment = TextAnchor.MiddleCenter;
				m_centredText.fixedHeight = CURRENT_DIR_HEIGHT;
				m_centredText.fontSize = 20;
			}
			return m_centredText;
		}
	}

	/// <summary>
	/// Set in Awake, so GetInstance returns null before this component has awoken.
	/// </summary>
	private static FileBrowser instance;
	public  static FileBrowser GetInstance() {
		return instance;
	}
}
