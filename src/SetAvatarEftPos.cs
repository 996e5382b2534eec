using UnityEngine;

[ExecuteInEditMode]
public class SetAvatarEftPos : MonoBehaviour {
    public GameObject boneRoot;
    public GameObject go;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        if (boneRoot != null && go != null)
        {
            go.transform.position = boneRoot.transform.TransformPoint(boneRoot.transform.GetChild(0).localPosition);
        }
	}
}
