/*
 * Creates chat bubbles under a UITable inside ChatPanel and exposes itself through a static
 * Instance, which Start sets, so Instance is null before then. SpawnChatBubble splits
 * "name:message" text at a colon and turns both parts into HTML through HtmlWord. It then adds the
 * left or right prefab as a child of the table, fills the new bubble, scales it to 0.8 and starts
 * SortChatBubble. SortChatBubble waits until the end of the frame and then calls Reposition on the
 * table, so the layout uses the new bubble's size.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;

public class ChatBubblePool : MonoBehaviour
{
    public GameObject BubbleLeftPrefab;
    public GameObject BubbleRightPrefab;
    public float ZOffSet;
    public float WOffSet;
    public int timeaccount = 0;
    public UITable Table;
    public UIAtlas GlobalAtlas;
    public HtmlContainer htmlContainer;

    public enum Align
    { 
        Left,
        Right
    }
    public static ChatBubblePool Instance
    {
        get
        {
            return m_Instance;
        }
    }
    public UIPanel ChatPanel;

    private static ChatBubblePool m_Instance;

    void Start()
    {
        m_Instance = this;

        Table = ChatPanel.GetComponentInChildren<UITable>();
    }

    public ChatBubble SpawnChatBubble(byte vip, byte vipNew, byte sendColor, string headPhoto, string text, string time, bool isleft = true)
    {
        HTMLEngine.HtEngine.RegisterDevice(new HTMLEngine.NGUI.NGUIDevice());
        
        string playerName = null;
        // A leading colon is skipped when the split point is chosen: ":abc:hi" gives index 4, so
        // the name is ":abc" and the text is "hi". With no second colon the search yields -1+1 =
        // 0, so the name becomes "" and the text is everything after the first character.
        int index = text.IndexOf(':');
        if (index == 0)
        {
            index = text.Substring(1, text.Length - 1).IndexOf(':') + 1; 
        }
        // When the text has no colon at all, playerName stays null and the whole text is used as
        // the message.
        if (index != -1)
        {
            playerName = text.Substring(0, index);
            text = text.Substring(index + 1, text.Length - index - 1);
        }
        string message = string.Empty;
        string name = string.Empty;
        // The color byte is incremented and cast back, so in the default unchecked context a
        // sendColor of 255 wraps to 0.
        message = HtmlWord.ParseSimpleLine(text, Color.red,vip,0,(byte)(sendColor+1));
        name = HtmlWord.TranlateHtmlName(playerName, Color.red,3,10,1);
        GameObject oBubble = null;
        ChatBubble oChatBubble = null;
        if (isleft)
        {
            if (BubbleLeftPrefab != null && Table != null)
            {
                oBubble = NGUITools.AddChild(Table.gameObject, BubbleLeftPrefab);
            }
        }
        else
        {
            if (BubbleRightPrefab != null && Table != null)
            {
                oBubble = NGUITools.AddChild(Table.gameObject, BubbleRightPrefab);
            }
        }
        // oBubble stays null when the chosen prefab or Table is unset, in which case this line
        // throws.
        oChatBubble = oBubble.GetComponent<ChatBubble>();
        oBubble.name = time;
        oChatBubble.SetBubble(headPhoto, name, message, time, playerName);
        oBubble.transform.localScale = Vector3.one * 0.8f;
        // Repositioning is deferred to SortChatBubble, which runs at the end of the frame after
        // the resize done in SetBubble.
        StartCoroutine(SortChatBubble());
        return oChatBubble;
    }

    public IEnumerator SortChatBubble()
    {
        yield return new WaitForEndOfFrame();
        if(Table != null)
        {
            Table.Reposition();
        }
        Debug.Log("SortChatBubble");
    }

    // DEBUG
    public void TestSpawn()
    {
        // The counter is incremented first, so each test bubble gets a distinct GameObject name
        // and time string.
        timeaccount++;
        SpawnChatBubble( 1, 1, 10, "temp", "test:hello world,heloo jksj ioakkcl;  pospe", timeaccount.ToString(), true);
    }

    public void TestSelefSpawn()
    {
        timeaccount++;
        SpawnChatBubble(1, 1, 10, "temp", "player2:nihao kjweiu hjhkawop skjkjktuioweimnemenhierl", timeaccount.ToString(), false);
    }
    /// <summary>
    /// This parameterless overload only logs and creates nothing.
    /// </summary>
    public void SpawnChatBubble()
    {
        Debug.Log("创建一个气泡");
    }
    public void ChangeBubble()
    {
        Debug.Log("气泡内容改变");
    }

    public void DeleteBubble()
    { 
        
        Debug.Log("删除一个气泡");
    }
}
