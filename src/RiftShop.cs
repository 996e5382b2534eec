/*
 * Each frame rewrites the label with UserMgr's RCash, prefixed by NGUI's white colour tag.
 */
using UnityEngine;

public class RiftShop : MonoBehaviour 
{
    public UILabel  RiftLabel;
    void Update()
    {
        RiftLabel.text = "[FFFFFF]" + UserMgr.getInstance.RCash.ToString();
    }
}
