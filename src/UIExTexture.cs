using System.IO;
using UnityEngine;

/// <summary>
/// A UITexture that shows a picture from the avatar cache folder by file name. The file may
/// still be downloading when the name is set; it is shown as soon as it is there.
/// </summary>
public class UIExTexture : UITexture
{
    private string _textureName;
    private bool _pending;

    public string textureName
    {
        get { return _textureName; }
        set
        {
            _textureName = value;
            _pending = !string.IsNullOrEmpty(value);
            TryLoad();
        }
    }

    void Update()
    {
        if (_pending) TryLoad();
    }

    private void TryLoad()
    {
        string path = PictureModel.selfIconPathNoName + _textureName;
        if (!File.Exists(path)) return;
        _pending = false;
        mainTexture = Singleton<IOImageFile>.instance.showPictureWithFile(path);
    }
}
