/*
 * Lays out an emoticon picker and appends the chosen emoticon's code to a nearby chat input. If
 * the user's VIP level allows VIP emoticons, Start lifts the whole panel by 70. Otherwise it hides
 * the VIP group and fits the background to the normal group. After that, clicks arrive at
 * OnExpressionClick.
 */
using UnityEngine;

public class OnExpression : MonoBehaviour 
{
    UIInput inputLabel;
    Transform input;

	// Use this for initialization
	void Start () 
    {
        Transform trsVIP = transform.Find("Express/VIP");
        Transform trsNormal = transform.Find("Express/Normal");
        Transform trsBack = transform.Find("ExpressionBack");
        float expressionOffect = 15f;
        // The layout changes only when all three children are found.
        if (trsVIP != null && trsNormal != null && trsBack != null)
        {
            if (VIPManager.instance.isExpression[UserMgr.getInstance.byVIP])
            {
                transform.localPosition = new Vector3(0, transform.localPosition.y + 70, transform.localPosition.z);
            }
            else
            {
                trsVIP.gameObject.SetActive(false);

                // The background is scaled to the normal group's bounds plus 15 of padding. The
                // group is then placed below the background's position by half its own height.
                Bounds bound = NGUIMath.CalculateRelativeWidgetBounds(trsNormal);
                //设置背景框中的表情数量
                trsBack.localScale = new Vector3(bound.size.x + expressionOffect, bound.size.y + expressionOffect, 1);
                
                trsNormal.localPosition = new Vector3(trsBack.localPosition.x, trsBack.localPosition.y - bound.extents.y, trsBack.localPosition.z);
            }
        }
	}

    //表情被点击
    void OnExpressionClick(GameObject go)
    {
        // Three input locations under the grandparent are tried in order. The first one with a
        // UIInput receives "/" plus the clicked object's name. If none matches, the click does
        // nothing.
        input = transform.parent.parent.Find("Input");
        if (input != null)
        {
            inputLabel = input.GetComponent<UIInput>();
            if (inputLabel != null)
            {
                inputLabel.text += "/" + go.name;
                return;
            }
        }

        input = transform.parent.parent.Find("Chat Zoom/Input/Background");
        if (input != null)
        {
            inputLabel = input.GetComponent<UIInput>();
            if (inputLabel != null)
            {
                inputLabel.text += "/" + go.name;
                return;
            }
        }

        input = transform.parent.parent.Find("Input/Background");
        if (input != null)
        {
            inputLabel = input.GetComponent<UIInput>();
            if (inputLabel != null)
            {
                inputLabel.text += "/" + go.name;
                return;
            }
        }
    }
}
