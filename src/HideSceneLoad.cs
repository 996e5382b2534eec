using UnityEngine;

/// <summary>
/// The cover shown while a scene loads. A scene sets ShowScene once it is ready, and the cover
/// hides itself. Msg sets NetBreak when the connection drops while no cover is up.
/// </summary>
public class HideSceneLoad : MonoBehaviour
{
    public static HideSceneLoad instance;
    public static bool ShowScene;
    public static bool NetBreak;

    void Awake()
    {
        instance = this;
        ShowScene = false;
    }

    void Update()
    {
        if (ShowScene)
        {
            gameObject.SetActive(false);
        }
    }

    void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }
}
