/*
 * Lets the user drag a photo inside a crop frame, then copies out, rotates or uploads the image.
 * The photo lives in the shared PictureModel. picTextureInit takes its texture,
 * initImageProportion sizes picTexture so that its shorter side is KUANG, and Update drags it with
 * one finger while checkX and checkY keep the frame covered. getCutPoint turns the frame's bounds
 * into texture pixels in leftTopPoint and rightBottomPoint, and getCutTexture then copies that
 * region. New photos come from the Android camera activity or the iOS ImagePicker, and LoadPhoto
 * stores their texture and bytes in PictureModel, where updataImage uploads the bytes.
 */
using UnityEngine;
using System.Collections;
using System.IO;

/*
 * 图片裁剪
 * */

public class PicCutController : MonoBehaviour 
{	
	public GameObject cutWindow;
	public GameObject picTexture;
    public GameObject jianTou;
    public GameObject jianTou2;
	public UILabel Label;
	
	public GameObject mainPanel;

    /// <summary>
    /// IOS获取照片的button
    /// </summary>
    public GameObject iosFileBtn;
    Texture2D m_Texture2D;
    /// <summary>
    /// Set in Start, so getSenglen returns null until this component has started.
    /// </summary>
    static PicCutController m_PicCutController;

    public static PicCutController getSenglen()
    {
        return m_PicCutController;
    }

    //图片裁剪框大小
    static float KUANG = 230f;
	
	Vector2 pos1;
	Vector2 pos2;
	float magnitude;
	float new_magnitude;
	bool touchStart = false;

	/// <summary>
	/// Crop corners in texture pixels, with y measured downward from the top edge of the image;
	/// getCutPoint fills them.
	/// </summary>
	Vector2 leftTopPoint = new Vector2(0,0);
	Vector2 rightBottomPoint = new Vector2(0,0);
	
	//设置相机
	private Camera m_camera;
	//是否打开相机
	bool m_bIsOpenImagePick = false;

    bool r_flag = true;

	/// <summary>
	/// The picture's size in UI units, as measured by the last getCutPoint call.
	/// </summary>
	float with1 = 0f;
	float height1 = 0f;
	
	/// <summary>
	/// picTextureV3 is the scale recorded while no drag is under way; picTextureP3 is the picture's
	/// screen position when a drag starts.
	/// </summary>
	Vector3 picTextureV3;
	Vector3 picTextureP3;
	
	/// <summary>
	/// Screen position of the finger when the current drag started.
	/// </summary>
	Vector2 startPointV2 ;
	bool oneTouchStart;

    private void Awake()
    {
        // This subscription is removed in OnDestroy, so the static event no longer calls a
        // destroyed controller.
        PlatformListener.OnTakePhotoSuccessHandler += OnTakePhotoSuccessHandler;
        // Clearing the bytes means updataImage only uploads a photo loaded during this screen's
        // lifetime.
        PictureModel.singlen().imageStreaming = null;
    }
	
	void Start ()
	{
        iosFileBtn.SetActive(false);
        PictureModel.singlen();
        PictureModel.update();

        // The camera that draws this UI, used by Update for world and screen conversions.
        m_camera = NGUITools.FindInParents<Camera>(gameObject);

        m_PicCutController = this;

        picTextureInit(); 
	}

    private void OnDestroy()
    {
        PlatformListener.OnTakePhotoSuccessHandler -= OnTakePhotoSuccessHandler;
        PictureModel.singlen().imageStreaming = null;
    }

	public void picTextureInit(){

        // When no texture exists yet, this call only loads the saved icon into PictureModel. A
        // later call takes the else branch and displays it.
        if (PictureModel.singlen().imageDirectory == null)
        {
            PictureModel.singlen().imageDirectory = IOImageFile.instance.showPictureWithFile(PictureModel.selfIconPath);
        }
        else
        {
           
            m_Texture2D = PictureModel.singlen().imageDirectory;

            initImageProportion();

            picTexture.GetComponent<UITexture>().mainTexture = m_Texture2D;
        }
	}

    /// <summary>
    /// 初始化图片, 短边缩放为 KUANG
    /// </summary>
    void initImageProportion()
    {
        float w = m_Texture2D.width;

        float h = m_Texture2D.height;

        float W1 = w;
        float H1 = h;

        jianTou.SetActive(false);
        jianTou2.SetActive(false);
        // For example, 460x920 gives scale 0.5 and a 230x460 picture with jianTou shown, 1000x500
        // gives 460x230 with jianTou2 shown, and a square becomes 230x230 with neither arrow.
        if (w < h)
        {

            float scale = KUANG / w;

            W1 = KUANG;

            H1 = h * scale;
            jianTou.SetActive(true);
        }
        else if (w > h)
        {
            float scale = KUANG / h;

            H1 = KUANG;

            W1 = w * scale;
            jianTou2.SetActive(true);
        }
        else
        {
            float scale = KUANG / h;

            H1 = KUANG;

            W1 = w * scale;
        }

        // The size is applied one frame later by the coroutine below.
        StartCoroutine(cutUpdataWindow(W1, H1));

    }

    IEnumerator cutUpdataWindow(float w, float h)
    {
        yield return 1;
        // Centres the picture on the crop frame; localScale carries the displayed size in UI
        // units.
        picTexture.transform.position = cutWindow.transform.position;
        picTexture.transform.localScale = new Vector3(w, h, 1);
    }

	void updataImage() {

        byte[] imageBtye = PictureModel.singlen().imageStreaming;

        // Uploads only when LoadPhoto has stored non-empty bytes, and then closes the window
        // through PlayerInfo.
        if (imageBtye != null && imageBtye.Length > 0)
        {
            //上传头像
		    popBtye2Server(imageBtye);

		    PlayerInfo.senglen().SendMessage("CutWindowClose");
        }
		
	}


	/// <summary>
	/// 上传图片
	/// </summary>
	/// <param name="imageBtye">Image Data</param>
    private void popBtye2Server(byte[] imageBtye)
    {
        // For example, user index 12 at Time.time 3.5 gives "12$3.5.txt".
        string filaName = UserMgr.getInstance.UserIndex + "$" + Time.time  + ".txt";

        Singleton<PictureChatManager>.instance.Upload_Request(imageBtye, UserMgr.getInstance.iconUploadPath, filaName, null, 0xff);
    }

    /// <summary>
    /// 服务器返回code: 0 为通过
    /// </summary>
    /// <param name="msg"></param>
    public void msgOtherSetAck(Message msg)
    {

        msg.Clear();

        int mCode = 0;
        string oldFile = string.Empty;
        string strHeadTime = string.Empty;
        msg.Pop(ref mCode);

        if (mCode == 0)
        {
            // On success the old file name is read first and the new head time second, in this
            // order.
            msg.Pop(ref oldFile).Pop(ref strHeadTime);
            UserMgr.getInstance.StrHeadTime = strHeadTime;
            // The icon server's base path is built from the connected address on port 8001, and
            // each of the four listed addresses is mapped to a different host.
            string serPath = "http://"+Msg.address+":8001/SaveDir/allIcon/";
            if (Msg.address == "203.0.113.1")
            {
                serPath = "http://203.0.113.2:8001/SaveDir/allIcon/";
            }
            else if (Msg.address == "203.0.113.3")
            {
                serPath = "http://203.0.113.4:8001/SaveDir/allIcon/";
            }
            else if (Msg.address == "203.0.113.5")
            {
                serPath = "http://203.0.113.6:8001/SaveDir/allIcon/";
            }
            else if (Msg.address == "203.0.113.7")
            {
                serPath = "http://203.0.113.8:8001/SaveDir/allIcon/";
            }
            if (!string.IsNullOrEmpty(oldFile))
            {
                // The previous icon is deleted only when the server names one.
                SocialInfoManager.DeleteFile(serPath + oldFile);
            }
            
        }
    }

    IEnumerator updataIcon()
    {
        // Polls once per frame until the icon file named by StrHeadTime exists, then refreshes the
        // icons in PlayerInfo and StateCommunityHall.
        while (!File.Exists(PictureModel.selfIconPathNoName + UserMgr.getInstance.StrHeadTime))
        {
            yield return 1;
        }

        PlayerInfo.senglen().updataIcon();

        StateCommunityHall.instance.updataIcon();
    }

    /// <summary>
    /// 获取裁剪的图片
    /// </summary>
    /// <returns></returns>
    Texture2D getCutTexture()
    {

        int pointX = (int)leftTopPoint.x;
        int pointY = (int)leftTopPoint.y;
        
        // The crop size is the difference between the corners; for example, corners (100,50) and
        // (300,250) give a 200x200 texture.
        int height = (int)(rightBottomPoint.y - leftTopPoint.y);
        int width = (int)(rightBottomPoint.x - leftTopPoint.x);
        
        Color[] tempColor = new Color[(height + 1) * (width + 1)];

        Texture2D texture = new Texture2D(width, height);

        int tempStep = 0;

        // Source rows are counted from the bottom, so row = texture height - i. With height 1000,
        // pointY 100 and crop height 200, i runs from 300 to 101 and reads rows 700 to 899, bottom
        // row first, which is the order SetPixels fills.
        for (int i = pointY + height; i > pointY; i--)
        {

            for (int j = pointX; j < pointX + width; j++)
            {
                tempColor[tempStep] = m_Texture2D.GetPixel(j, m_Texture2D.height-i);
                tempStep++;
            }
        }

        texture.SetPixels(tempColor);
        texture.Apply();
        return texture;
    }

    

    /// <summary>
    /// Rotates the texture a quarter turn counterclockwise. Source pixel (x, y) goes to
    /// (height-1-y, x), so a 400x300 image becomes 300x400.
    /// </summary>
    Texture2D realXZinPixel()
    {
        int width = m_Texture2D.width;
        int height = m_Texture2D.height;

        
        Texture2D texture = new Texture2D(height, width);
        Color[] tempColor = new Color[(width + 1) * (height + 1)];

        int tempStep = 0;

        for (int i = 0; i < width; i++)
        {

            for (int j = height - 1; j >= 0; j--)
            {
                tempColor[tempStep] = m_Texture2D.GetPixel(i, j);
                tempStep++;
            }
        }

        texture.SetPixels(tempColor);
        texture.Apply();
        return texture;
    }

    void getCutPoint()
    {

        //获取遮罩图的范围大小 width =  251  height = 251
        Bounds parentBound = NGUIMath.CalculateRelativeWidgetBounds(cutWindow.transform.parent, cutWindow.transform, true, false);

        //获取图片大小占据的像素宽度
        Bounds selfBound = NGUIMath.CalculateRelativeWidgetBounds(picTexture.transform.parent, picTexture.transform, true, false);

        int imageWidth = m_Texture2D.width;
        int imageHeight = m_Texture2D.height;

        //picTexture 宽
        float withKuan = selfBound.max.x - selfBound.min.x;
        //picTexture 高

        float heitgthKuan = selfBound.max.y - selfBound.min.y;

        with1 = selfBound.max.x - selfBound.min.x;
        height1= selfBound.max.y - selfBound.min.y;

        //左上角x距离
        float leftTopPoint2bodyX = parentBound.min.x - selfBound.min.x;
        //左上角y距离
        float leftTopPoint2bodyY = selfBound.max.y - parentBound.max.y;
        //右上角x距离
        float rightBottomPoint2bodyX = parentBound.max.x - selfBound.min.x;
        //右下角y距离
        float rightBottomPoint2bodyY = selfBound.max.y - parentBound.min.y;

        // Offsets in UI units are scaled by texture pixels per UI unit. With a 920-pixel-wide
        // texture shown 460 units wide, a frame edge 100 units inside the picture's left edge
        // gives x = 200.
        leftTopPoint.x = leftTopPoint2bodyX * (imageWidth / withKuan);
        leftTopPoint.y = leftTopPoint2bodyY * (imageHeight / heitgthKuan);
        rightBottomPoint.x = rightBottomPoint2bodyX * (imageWidth / withKuan);
        rightBottomPoint.y = rightBottomPoint2bodyY * (imageHeight / heitgthKuan);


    }

    void xuanzhuan()
    {

        // After rotating, initImageProportion refits and recentres the picture and picks the arrow
        // for the new width and height.
        m_Texture2D = realXZinPixel();
        picTexture.GetComponent<UITexture>().mainTexture = m_Texture2D;

        initImageProportion();
    }

    void Update()
    {

        //没有点 缩放使用
        if (Input.touchCount == 1 && Input.GetTouch(0).phase == TouchPhase.Moved)
        {
            // On the first moved frame the else branch records the start points. On later frames
            // the picture follows the finger.
            if (oneTouchStart && !touchStart)
            {

                Vector2 pos0 = Input.GetTouch(0).position;

                float magnitude = (startPointV2 - pos0).magnitude;

                // The finger must move more than 10 screen pixels from its start point before the
                // picture moves.
                if (magnitude > 10f)
                {

                    Vector2 v0 = Input.GetTouch(0).position;

                    Vector3 presentV3 = m_camera.WorldToScreenPoint(picTexture.transform.position);

                    Vector3 newV3 = presentV3;

                    float offx = v0.x - startPointV2.x;
                    float offy = v0.y - startPointV2.y;
                    
                    // The picture moves half as far as the finger, so a 40 pixel swipe to the
                    // right moves it 20 pixels.
                    newV3.x = picTextureP3.x + offx / 2;
                    newV3.y = picTextureP3.y + offy / 2;

                    picTexture.transform.position = m_camera.ScreenToWorldPoint(newV3);

                    // If a move would uncover the frame, that axis goes back to its position from
                    // the previous frame, while the other axis keeps its new value.
                    if (!checkX())
                    {

                        newV3.x = presentV3.x;

                        picTexture.transform.position = m_camera.ScreenToWorldPoint(newV3);
                    }
                    if (!checkY())
                    {
                        newV3.y = presentV3.y;
                        picTexture.transform.position = m_camera.ScreenToWorldPoint(newV3);
                    }

                }
            }
            else
            {
                //第一根指头缩放使用
                picTextureP3 = m_camera.WorldToScreenPoint(picTexture.transform.position);
                startPointV2 = Input.GetTouch(0).position;

                oneTouchStart = true;
            }
        }
        else
        {
            // Any frame without exactly one moving finger ends the drag, so the next move starts a
            // new one.
            picTextureV3 = picTexture.transform.localScale;
            touchStart = false;
            oneTouchStart = false;
        }

        //图片选择
        if (m_bIsOpenImagePick)
        {
            // While a pick is pending, this polls once per frame and loads the photo as soon as
            // the saved JPG is ready.
            if (ImagePicker.IsSaveImageJPGFinish())
            {
                StartCoroutine(LoadPhoto());
                m_bIsOpenImagePick = false;
            }
        }
    }






    float getMinFloat(float a, float b)
    {
        if (a < b)
        {
            return a;
        }
        else
        {
            return b;
        }
    }



    /// <summary>
    /// 响应图片移动
    /// </summary>
    /// <returns>The x.</returns>
    bool checkX()
    {
        //获取遮罩图的范围大小 width =  251  height = 251
        Bounds parentBound = NGUIMath.CalculateRelativeWidgetBounds(cutWindow.transform.parent, cutWindow.transform, true, false);

        //获取图片大小占据的像素宽度
        Bounds selfBound = NGUIMath.CalculateRelativeWidgetBounds(picTexture.transform.parent, picTexture.transform, true, false);

        // Returns true only when the picture spans the whole frame horizontally; touching edges
        // count as covering.
        if (selfBound.min.x <= parentBound.min.x)
        {
            if (selfBound.max.x >= parentBound.max.x)
            {
                return true;
            }
        }
        return false;
    }

    bool checkY()
    {
        //获取遮罩图的范围大小 width =  251  height = 251
        Bounds parentBound = NGUIMath.CalculateRelativeWidgetBounds(cutWindow.transform.parent, cutWindow.transform, true, false);

        //获取图片大小占据的像素宽度
        Bounds selfBound = NGUIMath.CalculateRelativeWidgetBounds(picTexture.transform.parent, picTexture.transform, true, false);

        if (selfBound.min.y <= parentBound.min.y)
        {
            if (selfBound.max.y >= parentBound.max.y)
            {
                return true;
            }
        }

        return false;
    }


    #region 图片选择调用方法

	/// <summary>
	/// 打开系统图片选择
	/// </summary>
	/// <param name="type">1:相册; 2.photo相机</param>
	public void IosFileOpen(int type){
		ImagePicker.ImagePickerOpen (type);
	}
    /// <summary>
    /// 启动 相机图片
    /// </summary>
    void TakePhoto()
    {
        // The mode string passed to the camera activity depends on whether a social photo is being
        // selected.
        if(Singleton<SocialInfoManager>.instance.isSelectSocialPhoto)
        {
            StartPhoto("takeGet");
        }
        else
        {
            StartPhoto("takePhoto");
        }
    }
	
    /// <summary>
    /// 启动 相机图片
    /// </summary>
    void TakeSave()
    {
        StartPhoto("takeSave");
    }

    private void StartPhoto(string type)
    {
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        
        AndroidJavaClass jc1 = new AndroidJavaClass("com.unity3d.takephoto.TakePhotoActivity");

        // The Java activity gets the current Unity activity, the mode and the temp path from which
        // LoadPhoto later reads.
        jc1.CallStatic("TakePhoto",jo,type,Singleton<Config>.instance.photoTempPath,256,256);

        // Marks the client socket to keep running while the camera activity covers the app.
        Singleton<ClientSocket>.instance.background = true;
        Singleton<LogManager>.instance.DebugLog("Socket Run in Background");
    }
    #endregion

    private void OnTakePhotoSuccessHandler(string json)
    {
        if (Singleton<SocialInfoManager>.instance.isSelectSocialPhoto)
        {
            // Social photos are read from targetPhoto in persistentDataPath, and PlayerInfo
            // handles them; other photos are loaded here.
            Singleton<SocialInfoManager>.instance.TargetPhotoURL = "file:///" + Application.persistentDataPath + "/targetPhoto";
            PlayerInfo.senglen().imageEvent();
        }
        else
        {
            StartCoroutine(LoadPhoto());
        }
    }

    private IEnumerator LoadPhoto()
    {
        // Reads the photo the camera wrote to the configured temp path.
        using (WWW www = new WWW("File:///" + Singleton<Config>.instance.photoTempPath))
        {
            yield return www;
            if (string.IsNullOrEmpty(www.error))
            {
                // Stores both the decoded texture and the raw bytes: the texture for
                // picTextureInit and the bytes for updataImage's upload.
                PictureModel.singlen().imageDirectory = www.texture;
                PictureModel.singlen().imageStreaming = www.bytes;
            }
            else
            {
                Singleton<LogManager>.instance.DebugLogError(www.error);
            }
        }
    }
}
