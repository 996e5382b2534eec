/*
 * When clicked while enabled, sends a message up the hierarchy. In the community hall state it
 * sends OnMonthTips with the PropsBorder item code; in any other state it sends OnVIPNEWItemClick
 * with this GameObject.
 */
using UnityEngine;

public class LiBaoTips : MonoBehaviour
{
    private PropsBorder m_Prop;
    void Start()
    {
        // Only the community hall branch reads m_Prop.
        m_Prop = GetComponent<PropsBorder>();
    }

    private void ShowLiBaoTips()
    {
        if (ModelLocator.getInstance.CurState == State.StateCommunityHall)
        {
            SendMessageUpwards("OnMonthTips", m_Prop.nItemCode);
        }
        else
        {
            SendMessageUpwards("OnVIPNEWItemClick", gameObject);
        }
    }
    void OnClick()
    {
        if (enabled)
        {

            ShowLiBaoTips();
        }
    }
}
