using UnityEngine;

public class PanelError : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {
        GetComponent<TweenPosition>().eventReceiver = gameObject;
    }

    // Update is called once per frame
    void Update()
    {

    }

    void Close()
    {
        Destroy(gameObject);

    }
}
