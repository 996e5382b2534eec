/*
 * Fills a chat bubble's name and message HTML widgets, then sizes the border to fit the message.
 * SetBubble assigns the HTML and send time, then calls ResizeTheBubble. ResizeTheBubble measures
 * the message widget's bounds, adds a clipping UIPanel of that size plus padding, and makes the
 * border's UIStretch fill that panel on both axes.
 */
using UnityEngine;

public class ChatBubble : MonoBehaviour {
    public UIExTexture m_HeadSprite;
    public UISprite m_MessageBorder;
    public NGUIHTML m_PlayerName;
    public NGUIHTML m_Message;
    public NGUILinkText m_NguiLink;
    public float textScale = 1.0f;

    /// <summary>
    /// Padding added to the measured message size: ZOffSet to the width and WOffSet to the height
    /// of the clip range.
    /// </summary>
    private float ZOffSet = 60;
    private float WOffSet = 25;
    private string m_SendTime;

    public void SetBubble(string headSprite,string htmlname,string htmlmessage,string time,string name,bool isleft = true)
    {
        try
        {
            m_PlayerName.html = htmlname;
            m_Message.html = htmlmessage;
            m_SendTime = time;
            
        }
        catch (UnityException ex)
        {
            Debug.Log("chat bubbule :" + ex.Message);
        }
        // Resizing sits outside the try block, so it still runs when one of the assignments above
        // throws a UnityException.
        ResizeTheBubble();
    }

    public void Reset()
    { 
    
    }
    public void ShowChatBubble()
    {
    }
    public void HideChatBubble()
    {
    }

    private void ResizeTheBubble()
    {
        Bounds oBounds = NGUIMath.CalculateRelativeWidgetBounds(m_Message.transform);
        UIPanel panel = m_Message.gameObject.AddComponent<UIPanel>();
        panel.clipping = UIDrawCall.Clipping.AlphaClip;
        // The clip size is the full bounds size plus padding: extents of 100 by 20 give a clip
        // range of 100*2+60 = 260 wide and 20*2+25 = 65 high.
        panel.clipRange = new Vector4(0, 0, oBounds.extents.x * 2 + ZOffSet, oBounds.extents.y * 2 + WOffSet);
        UIStretch stretch = m_MessageBorder.GetComponent<UIStretch>();
        stretch.panelContainer = panel;
        stretch.style = UIStretch.Style.Both;
        
    }
}
