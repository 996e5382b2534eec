/*
 * Moves the followed object to the mouse position at the bat's depth every frame, and hides the
 * combo display and resets the count once more than a second has passed since the last counted
 * hit. The trigger enter and exit callbacks only set flags, and OnGUI counts a hit once both are
 * set. For each counted hit it resets the flags, records the time, spawns a short-lived effect and
 * raises a global counter. From the second hit within the window onward, the combo label shows and
 * its number rolls from the previous count to the new one.
 */
using UnityEngine;

public class TriggerTouch : MonoBehaviour
{
    public Camera camera;//使用主摄像机
    public GameObject go;//跟随鼠标移动的物体
    public UILabel label;//hit几连击 的label
    private bool HitEnter=false;//是否开始撞击
    private bool HitExit=false;//结束撞击
    private ushort Combo=0;//连击数，算法是 
                            //a.当两次的时间少于小于1秒则Combo
                            //  当Combo大于2时,显示 hit combo label
                            //b.当两次间隔时间大于1秒则 combo=0
    private float PreTime;//hit后   保存起开始时间
    public GameObject Hit;//combo标签
	public GameObject HitsAnim;//数字
    private GameObject eft;
    public Transform bat;
 
    void Start()//初始化设置
    {
        HitEnter = false;
        HitExit = false;
        Combo = 0;
    }
    void Update()
    {
        //改变棒球  
        go.transform.position = camera.ScreenToWorldPoint(
            new Vector3(Input.mousePosition.x, Input.mousePosition.y, bat.position.z));//获得鼠标的三维坐标
        // PreTime starts at 0, so the combo display is hidden once the game has run for more than
        // a second.
        if (Time.time - PreTime > 1.0f)//两次撞击间隔超过1秒
        {
            Hit.SetActive(false);
            HitsAnim.SetActive(false);
            Combo = 0;//累加器  
        }
        if (Application.platform == RuntimePlatform.Android)//在安卓手机上监控"返回键"                          
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                System.Diagnostics.Process.GetCurrentProcess().Kill();
            }
        }
    }

 
    //当碰撞结束时
    void  OnTriggerExit(Collider other)
    { 
        HitExit = true;
    }
    //开始碰撞时
    void OnTriggerEnter(Collider other)
    { 
        HitEnter = true;
    }

   
    void OnGUI()
    {
        // A hit counts only after the collider has both entered and left the trigger; the toggles
        // below return both flags to false.
        if (HitEnter == true && HitExit == true)//控制逻辑
        {
            // Example: the first hit makes Combo 1 and shows nothing, and a second hit within a
            // second makes it 2, which shows the label and rolls the number from 1 to 2.
            if ((++Combo) > 1)
            {
                Hit.SetActive(true);
                HitsAnim.SetActive(true);
                PlayHitsAnim(Combo);
            }
            HitEnter = !HitEnter;
            HitExit = !HitExit;
            PreTime = Time.time;
            eft = (GameObject)Instantiate(Resources.Load("Effect/spi"));
            eft.transform.position = Hit.transform.position;
            Destroy(eft,2f);
			
            UserMgr.getInstance.wComboHit++;
        }
    }

 
    void PlayHitsAnim(int times)
    {
        TweenRoll tr = HitsAnim.GetComponent<TweenRoll>();
        tr.from = times-1;
        tr.to = times;
        tr.Reset();
        tr.Play(true);
    }
}
