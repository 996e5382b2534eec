/*
 * Switches camera animation clips named "Camera_00" plus a number and sets the game-start camera
 * flag.
 */
using UnityEngine;

public class CameraControl : MonoBehaviour
{

    // Use this for initialization

    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }

    void CameraSwap(int currentCam)
    {
        UserMgr.getInstance.isGameStartCameraEnd = true;
        // 2 gives clip "Camera_002", which is made the default clip before playing.
        string clipName = "Camera_00" + currentCam;
        Animation anim = GetComponent<Animation>();
        anim.clip = anim.GetClip(clipName);
        anim.Play(clipName);
    }

    void NextSwap()
    {
        Animation anim = GetComponent<Animation>();
        string clipName = anim.clip.name;
        // Substring(9) skips "Camera_00", so the current clip's name must end in a number or
        // int.Parse throws.
        int currentCam = int.Parse(clipName.Substring(9));

        CameraSwap(currentCam + 1);
    }
}
