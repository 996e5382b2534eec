// Plug-in stand-in (native photo picker bridge): the device gallery and camera are not here, so nothing is ever picked.
using UnityEngine;

public class ImagePicker
{
    /// <summary>1 opens the album, 2 the camera.</summary>
    public static void ImagePickerOpen(int type) { Debug.Log("ImagePicker: open " + type + ": no gallery on this device"); }

    /// <summary>True once a picked image has been saved as JPG; nothing is picked here.</summary>
    public static bool IsSaveImageJPGFinish() { return false; }
}
