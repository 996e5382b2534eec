/*
 * Shows or hides a 3D backdrop behind the dance and remembers that choice for the user. On Awake
 * it publishes the saved hide flag as scene_flag and listens for SwitchScene events. The JSON show
 * value in each event loads or unloads the backdrop asset through AssetManager. CreateScene picks
 * the asset name and this object's position from the dance type and the model locator's scene
 * index, and OnSceneLoadFinish places the loaded object. OnDestroy unloads it and writes the last
 * visible state back to the user data.
 */
using UnityEngine;
using MyJSON;

public class DanceScene : MonoBehaviour
{
    private class SceneData
    {
        public string sceneName;
        public GameObject scene;

        /// <summary>
        /// True while the backdrop should be visible; the stored user flag uses the inverse
        /// encoding, 0 for shown and 1 for hidden.
        /// </summary>
        public bool showScene;
    }

    public string[] extraFields;
    public GameObject[] extraItems;

    private SceneData _sceneData = new SceneData();
    private string _sceneName
    {
        get { return _sceneData.sceneName; }
        set { _sceneData.sceneName = value; }
    }
    private GameObject _scene
    {
        get { return _sceneData.scene; }
        set { _sceneData.scene = value; }
    }
    private bool _showScene
    {
        get { return _sceneData.showScene; }
        set { _sceneData.showScene = value; }
    }

    void Awake()
    {
        EventControl<DanceControl, int>.instance.AddEventHanlder(DanceEvent.SwitchScene, SwitchScene);

        // The saved value is published here, so scene_flag is set before any SwitchScene event
        // arrives.
        EventControl<DanceControl, int>.instance.SetDanceData("scene_flag", UserMgr.getInstance._hideScene);
    }

    void Start()
    {
        _showScene = UserMgr.getInstance._hideScene == 0;
    }

    void OnDestroy()
    {
        // The backdrop is released first, then the visible state is converted back to the user
        // flag and persisted through the user manager.
        DestroyScene();

        UserMgr.getInstance._hideScene = _showScene ? (byte)0 : (byte)1;
        UserMgr.getInstance.WriteUserInfo();
    }

    void SwitchScene(object[] args)
    {
        string json = args[0] as string;

        var data = JsonMapper.ToObject(json);
        // The event payload is JSON with a boolean show field.
        var show = data["show"].ToBoolean();

        SwitchScene(show);
    }

    void SwitchScene(bool show)
    {
        if (show)
        {
            CreateScene();

            // scene_flag mirrors the user setting's encoding: 0 when shown, 1 when hidden.
            EventControl<DanceControl, int>.instance.SetDanceData("scene_flag", 0);
        }
        else
        {
            DestroyScene();

            EventControl<DanceControl, int>.instance.SetDanceData("scene_flag", 1);
        }
        _showScene = show;
    }

    private void CreateScene()
    {
        // Loads only when no backdrop exists and no name is set. The name is assigned before
        // LoadAsset, so a second show request made while the name is held does nothing.
        if (_scene == null && string.IsNullOrEmpty(_sceneName))
        {
            var danceType = EventControl<DanceControl, int>.instance.GetDanceData("danceType").ToByte();

            if (danceType == DanceMgr.TYPE_MARRY)
            {
                _sceneName = "weddinghall";

                transform.position = new Vector3(0, -0.3f, -0.8f);
            }
            else
            {
                // Offsets indexed directly by SceneIndex, so only indexes 0 to 5 have a position.
                var scenePositions = new[] {
                        new Vector3(0, -0.3f, -0.5f),
                        new Vector3(0, -0.1f, -0.5f),
                        new Vector3(0, -0.1f, 0),
                        new Vector3(0, -0.3f, 0),
                        new Vector3(0, -0.3f, -0.7f),
                        new Vector3(0, -0.3f, -1.5f)
                    };

                // Index 1 to 3 maps to Scene003 to Scene005 and index 4 to Scene002. Any other
                // index maps to the index plus one, such as 0 to Scene001 or 5 to Scene006.
                if (ModelLocator.getInstance.SceneIndex <= 3 && ModelLocator.getInstance.SceneIndex > 0)
                {
                    _sceneName = "Scene" + (ModelLocator.getInstance.SceneIndex + 2).ToString().PadLeft(3, '0');
                }
                else if (ModelLocator.getInstance.SceneIndex == 4)
                {
                    _sceneName = "Scene" + (ModelLocator.getInstance.SceneIndex - 2).ToString().PadLeft(3, '0');
                }
                else
                {
                    _sceneName = "Scene" + (ModelLocator.getInstance.SceneIndex + 1).ToString().PadLeft(3, '0');
                }
                transform.position = scenePositions[ModelLocator.getInstance.SceneIndex];
            }

            AssetManager<GameObject>.instance.folder = "Scene3D";
            AssetManager<GameObject>.instance.LoadAsset(this, _sceneName, OnSceneLoadFinish);
        }
    }

    private void DestroyScene()
    {
        if (_scene != null)
        {
            // Unity's overloaded equality makes a destroyed object compare equal to null, so
            // _scene need not be cleared for CreateScene to load again.
            GameObject.DestroyImmediate(_scene);
        }
        if (!string.IsNullOrEmpty(_sceneName))
        {
            // Unloading passes the same callback used for loading, and clearing the name
            // afterwards reopens the CreateScene guard.
            AssetManager<GameObject>.instance.Unload(_sceneName, OnSceneLoadFinish);
            _sceneName = null;
        }
    }

    private void OnSceneLoadFinish(GameObject asset, object[] args)
    {
        _scene = Resource.LoadGameObject(asset, gameObject, false);
        // The loaded object's local transform is reset to identity, discarding whatever offset,
        // rotation or scale the asset carried.
        _scene.transform.localPosition = Vector3.zero;
        _scene.transform.localEulerAngles = Vector3.zero;
        _scene.transform.localScale = Vector3.one;
    }
}
