using UnityEngine;

public class ForNetConnect : EventBehaviour
{
    public float timelast;
    public float timeinterval = 5f;
    // Use this for initialization
    void Start()
    {
        timelast = Time.time;
    }

    // Update is called once per frame
    void Update()
    {
        if (!UserMgr.getInstance.isbolt && Time.time - timelast > timeinterval)
        {
            Singleton<ClientSocket>.instance.SendMessage(600, 17, new object[] { });
            timelast = Time.time;
        }
    }
}
