/*
 * Fills the comment-prompt text with the reward value and records which of three buttons the
 * player pressed, writing the choice and time through JumpToCommentClientFile. Only "comment now"
 * also sends a request and jumps out.
 */
using UnityEngine;
using System;

public class JumpToComment : EventBehaviour
{

    /// <summary>
    /// Start formats the localized text with GlobalManager.commentRewardValue.
    /// </summary>
    public UILabel descriptionText;

	// Use this for initialization
	void Start ()
    {
        //弹窗文本（用代码赋值）
        descriptionText.text = string.Format(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_996], new object[]{Singleton<GlobalManager>.instance.commentRewardValue.ToString()});
    }
	
	// Update is called once per frame
	void Update () {

    }
 

    //现在评论按钮
    void ClickCommentNow()
    {
        //统计：玩家点击立即评论按钮
        Singleton<ClientSocket>.instance.SendMessage((short)SocketReqMsg.ACCNT_MSG, (byte)CmdAccnt.JUMP_TO_COMMENT_REQ);

        // Choice codes: 1 means comment now, 2 means later, 3 means refuse. The same index and
        // time are stored on the singleton and then passed to WriteCommentFile.
        Singleton<JumpToCommentClientFile>.instance.clickIndex = 1;
        Singleton<JumpToCommentClientFile>.instance.clickTime = DateTime.Now;
        Singleton<JumpToCommentClientFile>.instance.WriteCommentFile(Singleton<JumpToCommentClientFile>.instance.clickIndex, Singleton<JumpToCommentClientFile>.instance.clickTime);

        // The jump target is the localized string stored under the key "IOS_APP_STROE".
        Singleton<JumpToCommentClientFile>.instance.JumpNow(UserMgr.getInstance.languageReader["IOS_APP_STROE"]);

    }

    //稍后评论按钮
    void ClickLater()
    {
        // Stores the choice without sending any message.
        Singleton<JumpToCommentClientFile>.instance.clickIndex = 2;
        Singleton<JumpToCommentClientFile>.instance.clickTime = DateTime.Now;
        Singleton<JumpToCommentClientFile>.instance.WriteCommentFile(Singleton<JumpToCommentClientFile>.instance.clickIndex, Singleton<JumpToCommentClientFile>.instance.clickTime);
       
    }

    //拒绝评论按钮
    void ClcikRefuse()
    {
        // Same as ClickLater, with code 3.
        Singleton<JumpToCommentClientFile>.instance.clickIndex = 3;
        Singleton<JumpToCommentClientFile>.instance.clickTime = DateTime.Now;
        Singleton<JumpToCommentClientFile>.instance.WriteCommentFile(Singleton<JumpToCommentClientFile>.instance.clickIndex, Singleton<JumpToCommentClientFile>.instance.clickTime);
       
    }

}
