/*
 * Loads Star.bytes from the Data folder, gives its bytes to StarLevelManager, and releases the
 * asset.
 */
using UnityEngine;

public class StarLevelText : MonoBehaviour
{
    private const string textName = "Star.bytes";
	void Start ()
    {
        // The folder must be set before LoadAsset because the asset manager instance is shared.
        Singleton<AssetManager<TextAsset>>.instance.folder = "Data"; //加载text的时候要指定文件夹
        Singleton<AssetManager<TextAsset>>.instance.LoadAsset(this, textName, OnTextLoadFinish);         
	}

    private void OnTextLoadFinish(TextAsset asset, object[] args)
    {      
        TextAsset myText = asset;
        if (myText != null)
        {
            Singleton<StarLevelManager>.instance.streamReader = myText.bytes;      
            myText = null;
            Singleton<AssetManager<TextAsset>>.instance.Unload(textName, OnTextLoadFinish);          
        }      
    }

    void OnDestroy()
    {
        // Also unloads on destroy, in case the load had not finished yet.
        Singleton<AssetManager<TextAsset>>.instance.Unload(textName, OnTextLoadFinish);  
    }
}
