using UnityEngine;
using System;
using System.Security.Cryptography;

internal enum Major
{
    UDP = 0,
    EH_BASE = 150,
    GW_BASE = 600,
    XG_BASE = 700,
    RM_BASE = 1000,
    GX_BASE = 1200,
    SH_BASE = 1500,
    ML_BASE = 1800,
    HO_BASE = 1900,
    RK_BASE = 2000,
    AV_BASE = 2100,
    LOTTERY_BASE = 2200,
    ACTIVITY_BASE = 2500,
    MG_BASE = 3000,
    TASK_BASE = 4000,
    ACHIEVEMENT_BASE = 4300,
    GUIDE_BASE = 4400,
    ACT_BASE = 4500,
    VIP_BASE = 4800,
    OTHER_BASE = 5000,
    FAMILY_BASE = 5500,
    SOCIAL_BASE = 6500,
    TUITU_BASE = 12000,
    CLEAN_BASE = 13000,
    FIRST_PAY_BASE = 14000,
    LANRARO_BASE = 200000,

} //enum Major

internal enum XG_BASE
{

    XG_CHARINFO_REQ = 0,
    XG_CHARINFO_ACK = 1,
    XG_ROOMALLINFO_REQ = 2,
    XG_ROOMALLINFO_ACK = 3,
    XG_ROOMCREATE_REQ = 4,
    XG_ROOMCREATEOK_ACK = 5,
    XG_ROOMCREATE_ACK = 6,
    XG_ROOMREMOVE_ACK = 7,
    XG_UPDATEROOMUSER_ACK = 8,
    XG_USERDETAIL_REQ = 9,
    XG_USERDETAIL_ACK = 10,
    XG_ROOMSTATE_ACK = 11,
    XG_USERLIST_REQ = 12,
    XG_USERLIST_ACK = 13,
    XG_CHATT_REQ = 14,
    XG_CHATT_ACK = 15,
    XG_NOTICEMSG_ACK = 16,
    XG_CHANNELOUT_REQ = 17,
    XG_CHANNELOUT_ACK = 18,
    XG_CHANNELADD_ACK = 19,
    XG_CHANNELLEAVE_ACK = 20,
    XG_FRIENDLIST_REQ = 21,
    XG_FRIENDLIST_ACK = 22,
    XG_FRIENDADD_REQ = 23,
    XG_FRIENDADD_ACK = 24,
    XG_FRIENDDEL_REQ = 25,
    XG_FRIENDDEL_ACK = 26,
    XG_SAVECONFIG_REQ = 27,
    XG_SAVECONFIG_ACK = 28,
    XG_BRING_FRIEND_REQ = 29,
    XG_BRING_FRIEND_ACK = 30,
    XG_CANCEL_BRING_REQ = 31,
    XG_CANCEL_BRING_ACK = 32,
    XG_BRING_INFO_REQ = 33,
    XG_BRING_INFO_ACK = 34,
    XG_XIAOLABA_REQ = 35,
    XG_XIAOLABA_ACK = 36,
    XG_DALABA_REQ = 37,
    XG_DALABA_ACK = 38,
    XG_EVERYDAY_SIGN_INFO_REQ = 39,
    XG_EVERYDAY_SIGN_INFO_ACK = 40,
    XG_EVERYDAY_SIGN_REQ = 41,
    XG_EVERYDAY_SIGN_ACK = 42,
    XG_GARDEN_INFO_REQ = 43,
    XG_GARDEN_INFO_ACK = 44,
    XG_GARDEN_UPDATE_REQ = 45,
    XG_GARDEN_UPDATE_ACK = 46,
    XG_GARDEN_FLOWER_INFO_REQ = 47,
    XG_GARDEN_FLOWER_INFO_ACK = 48,
    XG_GARDEN_FLOWER_GET_REQ = 49,
    XG_GARDEN_FLOWER_GET_ACK = 50,
    XG_GARDEN_FLOWER_UPDATE_REQ = 51,
    XG_GARDEN_FLOWER_UPDATE_ACK = 52,
    XG_GARDEN_MONEYBOX_REFRESH_REQ = 53,
    XG_GARDEN_MONEYBOX_REFRESH_ACK = 54,
    XG_GARDEN_MONEYBOX_SAVE_REQ = 55,
    XG_GARDEN_MONEYBOX_SAVE_ACK = 56,
    XG_GARDEN_MONEYBOX_UPDATE_REQ = 57,
    XG_GARDEN_MONEYBOX_UPDATE_ACK = 58,
    XG_GARDEN_SLOT_BUY_REQ = 59,
    XG_GARDEN_SLOT_BUY_ACK = 60,
    XG_GARDEN_GET_MATERIAL_REQ = 61,
    XG_GARDEN_GET_MATERIAL_ACK = 62,
    XG_GARDEN_GET_MATERIAL_OK_REQ = 63,
    XG_GARDEN_GET_MATERIAL_OK_ACK = 64,
    XG_GARDEN_COVER_MATERIAL_REQ = 65,
    XG_GARDEN_COVER_MATERIAL_ACK = 66,
    XG_GARDEN_UPDATE_TIME_REQ = 67,
    XG_GARDEN_UPDATE_TIME_ACK = 68,
    XG_GARDEN_FLOWER_STATE_REQ = 69,
    XG_GARDEN_FLOWER_STATE_ACK = 70,
    XG_GARDEN_MB_EXCHANGE_PCASH_REQ = 71,
    XG_GARDEN_MB_EXCHANGE_PCASH_ACK = 72,
    XG_GARDEN_PLANT_FLOWER_REQ = 73,
    XG_GARDEN_PLANT_FLOWER_ACK = 74,
    XG_GARDEN_QUICK_TIME_PILL_REQ = 75,
    XG_GARDEN_QUICK_TIME_PILL_ACK = 76,
    XG_GARDEN_MATERIAL_PAYPCASH_REQ = 77,
    XG_GARDEN_MATERIAL_PAYPCASH_ACK = 78,
    XG_NEWPLAYER_STEP_UPDATE_REQ = 79,
    XG_NEWPLAYER_STEP_UPDATE_ACK = 80,
    XG_USER_UPDATE_NOTIFY_ACK = 81,
    XG_INVITE_REQ = 82,
    XG_INVITE_ACK = 83,
    XG_SEND_FLOWER_REQ = 84,
    XG_SEND_FLOWER_ACK = 85,
    XG_EVERYDAY_SIGN_ADD_REQ = 86,
    XG_EVERYDAY_SIGN_ADD_ACK = 87,
    XG_SEARCH_AROUND_REQ = 88,
    XG_SEARCH_AROUND_ACK = 89,
    XG_GARDEN_HARVEST_FLOWER_REQ = 90,
    XG_GARDEN_HARVEST_FLOWER_ACK = 91,
    XG_PRIVATE_TALK_REQ = 92,
    XG_PRIVATE_TALK_ACK = 93,
    XG_PRIVATE_TALK_PATH_REQ = 94,
    XG_PRIVATE_TALK_PATH_ACK = 95,
    XG_NEW_PLAYER_INFO_REQ = 96,
    XG_NEW_PLAYER_INFO_ACK = 97,
    XG_NEW_PLAYER_UPDATE_REQ = 98,
    XG_NEW_PLAYER_UPDATE_ACK = 99,
    XG_GET_PRIZE_NOTICE_ACK = 100,
    XG_LEVEL_DISCOUNT_INFO_REQ = 101,
    XG_LEVEL_DISCOUNT_INFO_ACK = 102,
    XG_EVERYDAY_SIGN_PRIZE_INFO_REQ = 103,
    XG_EVERYDAY_SIGN_PRIZE_INFO_ACK = 104,
    XG_REFRESH_MB_REQ = 105,
    XG_REFRESH_MB_ACK = 106,
    XG_ORDER_SERIAL_REQ = 107,
    XG_ORDER_SERIAL_ACK = 108,
    XG_NOTICE_CONTENT_REQ = 109,
    XG_NOTCE_CONTENT_ACK = 110,
    XG_APPSTORE_PAY_REQ = 111,
    XG_APPSTORE_PAY_ACK = 112,
    XG_GET_NOW_MB_REQ = 113,
    XG_GET_NOW_MB_ACK = 114,
    XG_SDK_PAY_OK_ACK = 115,
    XG_GET_TYPE_PRIZE_REQ = 116,
    XG_GET_TYPE_PRIZE_ACK = 117,
    XG_NOTICE_STATE_REQ = 118,
    XG_CHECK_FIRST_PAY_REQ = 119,
    XG_CHECK_FIRST_PAY_ACK = 120,
    XG_BANNER_REQ = 121,
    XG_BANNER_ACK = 122,
    XG_PAY_ORDER_CHECK_REQ = 123,
    XG_PAY_ORDER_CHECK_ACK = 124,
    XG_DALABA_OK_ACK = 125,
    XG_OFFLINE_MESSAGE_REQ = 126,
    XG_OFFLINE_MESSAGE_ACK = 127,
    XG_CHATT_OFFLINE_RES_ACK = 128,
    XG_UPDATE_SATARFASHION_REQ = 129,
    XG_UPDATE_SATARFASHION_ACK = 130,
    XG_RANK_STARFAHSION_REQ = 131,
    XG_RANK_STARFAHSION_ACK = 132,
    XG_REWARD_STARFAHSION_REQ = 133,
    XG_REWARD_STARFAHSION_ACK = 134,
    XG_SYNC_TIME_REQ = 135,
    XG_SYNC_TIME_ACK = 136,
    XG_PAY_FINISH_REQ = 137,
    XG_PAY_FINISH_ACK = 138,
    XG_GVLIVE_REQ = 141,
    XG_GVLIVE_ACK = 142,
} //enum	XG_BASE

internal enum UDP
{
    UDP_VOICE_CHAT = 0,
} //enum UDP

internal enum RM_BASE
{
    RM_INTO_REQ,				// 10-10 (您可以进入房间的最佳请求)
    RM_INTO_ACK,				// 10-11 (进入某个房间的回答)
    RM_INTO_BROADCAST_ACK,		// 10-12 (其他玩家进入房间后你们收到的消息)
    RM_OUTOF_REQ,				// 10-13 (离开房间)
    RM_OUTOF_ACK,				// 10-14 (你可以离开房间的答案)
    RM_OUTOF_BROADCAST_ACK,     // 10-15 (其他玩家离开房间后你们收到的消息)
    RM_INTO_BEFORE_ACK,         // 10-06 (进入房间后会提前得到房间内的信息)
    RM_CHATT_REQ,               // 10-16 (房间内聊天)
    RM_CHATT_ACK,               // 10-17 (其他玩家在房间里聊天的消息)
    RM_AVATARCHANGE_ACK,        // 10-19 (改变角色部位后广播)
    RM_ALLINFO_REQ,             // 10-20 (所有信息请求)
    RM_ALLINFO_ACK,             // 10-21 (获取房间内最佳信息)
    RM_SLOTCTRL_REQ,            // 10-22 (确认插槽的状态)
    RM_SLOTCTRL_ACK,            // 10-23 (插槽的状态是许可的)
    RM_BAN_ACK,                 // 10-27 (屏蔽消息)
    RM_RMINTO_OK_REQ,           // 10-28 (处理房间最佳确认消息)
    RM_TALK_PATH_REQ,           // 10-29 (获取语音上传路径)
    RM_TALK_PATH_ACK,           // 10-30 (上传语音路径)
    RM_TALK_UPLOAD_REQ,         // 10-31 (语音上传)
    RM_TALK_UPLOAD_ACK,         // 32(其他玩家上传发言后得到的消息)
    RM_CHANGE_DJ_ACK,           // 10-33 (更改DJ)
    RM_LEVEL_UP_INFO_ACK,       // 10-34 (房间升级)
    RM_CHANGE_STATE_REQ,        // 10-35 (请求更改房间状态)
    RM_CHANGE_STATE_ACK,// 10-36 (房间状态变更)

} //enum	RM_BASE

internal enum MG_BASE
{
    MG_MRGAPP_REQ = 0,			// 申请登记请求 
    MG_MRGAPP_ACK = 1,			// 申请登记确认
    MG_MRGDIV_REQ = 2,			// 申请离婚请求
    MG_MRGDIV_ACK = 3,			// 申请离婚确认
    MG_MRGACP_REQ = 4,			// 接受应用请求
    MG_MRGACP_ACK = 5,			// 接受应用确认
    MG_CHANGERING_REQ = 6,  // 更换情侣戒指请求
    MG_CHANGERING_ACK = 7,  // 更换情侣戒指确认
    MG_ESCAPE_REQ = 8,          // TO DONG XI
    MG_ESCAPE_ACK = 9,          // TO DONG XI
    MG_CHECK_ROOM_REQ = 10, // 检查房间状态
    MG_CHECK_ROOM_ACK = 11, // 检查房间状态

} //enum	MG_BASE

internal enum ML_BASE
{
    ML_MAILLIST_REQ = 0,		// 查询邮件列表的请求
    ML_MAILLIST_ACK = 1,		// 查询邮件列表成功，返回邮件列表
    ML_MAILREAD_REQ = 2,		// 读邮件的请求
    ML_MAILREAD_ACK = 3,		// 读邮件成功，返回邮件
    ML_MAILPOST_REQ = 4,		// 写邮件的请求
    ML_MAILPOST_ACK = 5,		// 写邮件成功
    ML_MAILDELETE_REQ = 6,  // 删除邮件的请求
    ML_MAILDELETE_ACK = 7,  // 删除邮件成功
    ML_MAILDELETEALL_REQ = 8,	// 删除所有邮件的请求
    ML_MAILDELETEALL_ACK = 9,	// 删除所有邮件成功
    ML_MAILGETATTACH_REQ = 10,	    // 取附件的请求
    ML_MAILGETATTACH_ACK = 11,	    // 取附件成功
    ML_MAILSTATE_REQ = 12,// 更改邮件状态请求
    ML_MAILSTATE_ACK = 13,// 推送新邮件 

} //enum	ML_BASE

internal enum SH_BASE
{
    SH_BUYITEM_REQ = 0,			// 14-00 购买物品请求
    SH_BUYITEM_ACK = 1,			// 14-01 购买物品回馈
    SH_SENDITEM_REQ = 2,			// 14-02 赠送物品请求
    SH_SENDITEM_ACK = 3,			// 14-03 赠送物品回馈
    SH_BILL_REQ = 4,			// 14-04 账单查询请求
    SH_BILL_ACK = 5,			// 14-05 账单查询回馈
    SH_PAYBILL_REQ = 6,			// 14-06 账单支付请求
    SH_PAYBILL_ACK = 7,			// 14-07 账单支付回馈
    SH_BATCHBUY_REQ = 8,			// 14-08 批量购买请求
    SH_BATCHBUY_ACK = 9,			// 14-09 批量购买回馈
    SH_BUYITEM_3DAY_REQ = 10,			// 14-010 购买3天试用物品请求
    SH_BUYITEM_3DAY_ACK = 11,			// 14-011 购买3天试用物品回馈
    SH_GET_STARFAHSION_REQ = 12,   //14-12 获得商城时装列表
    SH_GET_STARFAHSION_ACK = 13,   //14-13 获得商城时装列表

} //enum SH_BASE

#if MAIN_COPIES // GW_BASE and AV_BASE are built from Protocal.cs
internal enum GW_BASE
{
    CG_SYNREQ,					// 06-00 网关同步
    GC_SYNREQ,					// 06-01 网关同步
    GW_ECHOREQ,					// 06-02 网关延迟
    WG_ECHOREQ,					// 06-03 网关延迟

} //enum	GW_BASE
#endif

internal enum RK_BASE
{
    RK_LV_RANK_REQ,         // 20-00 等级排序请求
    RK_LV_RANK_ACK,			// 20-01 等级排序回馈
    RK_ACHIEVE_REQ,         // 20-02 成就排序请求
    RK_ACHIEVE_ACK,         // 20-03 成就排序请求
    RK_FLOWER_CHARM_REQ,    // 20-04 鲜花魅力排行请求
    RK_FLOWER_CHARM_ACK,    // 20-05 鲜花魅力排行请求
    RK_SONGSTAR_REQ,        // 20-06 歌星排行
    RK_SONGSTAR_ACK,        // 20-07 歌星排行
    RK_GET_PRIZE_REQ,       // 20-08 领取排行奖励
    RK_GET_PRIZE_ACK,       // 20-09 领取排行奖励
    RK_COUPLE_VALUE_REQ,    // 20-10 情侣爱值排行
    RK_COUPLE_VALUE_ACK,    // 20-11 情侣爱值排行
    RK_CONSUME_REQ,         // 20-12 消费排行
    RK_CONSUME_ACK,         // 20-13 消费排行
    WEEK_RK_LV_REQ,         // 20-14 领袖排行
    WEEK_RK_LV_ACK,         // 20-15 领袖排行
    WEEK_RK_CHARM_REQ,      // 20-16 魅力排行
    WEEK_RK_CHARM_ACK,      // 20-17 魅力排行
    WEEK_RK_COUPLE_REQ,     // 20-18 甜心排行
    WEEK_RK_COUPLE_ACK,     // 20-19 甜心排行
    WEEK_RK_CONSUME_REQ,    // 20-20 贵族排行
    WEEK_RK_CONSUME_ACK,    // 20-21 贵族排行
    WEEK_RK_FAMILY_REQ,     // 20-22 族长排行
    WEEK_RK_FAMILY_ACK,     // 20-23 族长排行
    LAST_WEEK_RK_REQ,       // 20-24 上周排行
    LAST_WEEK_RK_ACK,       // 220-25 上周排行
    RK_STARFASHION_REQ,    //明星秀排行请求
    RK_STARFASHION_ACK,   //明星秀排行
} //enum	RK_BASE

#if MAIN_COPIES
internal enum AV_BASE
{
    AV_GIVE_ROOMOUT_REQ,        // 21-00 让房间委托请求
    AV_GIVE_ROOMOUT_ACK,        // 21-01 让房间委托确认
    AV_GIVE_CLOTH_REQ,          // 21-02 让布置=>被倾斜的人邀请请求
    AV_GIVE_CLOTH_ACK,          // 21-03 让布置=>被倾斜确认者的确认
    AV_GIVE_REJECT_ACK,         // 21-04 让拒绝=>让布置接受感激
    AV_TEASE_DANCE_REQ,         // 21-05 邀舞请求
    AV_TEASE_DANCE_ACK,         // 21-06 邀舞确认
    AV_TEASE_FLOWER_REQ,        // 21-07 送花请求
    AV_TEASE_FLOWER_ACK,        // 21-08 送花确认
    AV_TEASE_UP_LADDER_REQ,     // 21-09 上梯子请求
    AV_TEASE_UP_LADDER_ACK,     // 21-10 上梯子确认
    AV_TEASE_HAND_REQ,          // 21-11 牵手请求
    AV_TEASE_HAND_ACK,          // 21-12 牵手确认
    AV_GIVE_CLOTH_CANCEL_REQ,   // 21-13 让穿-取消穿衣
    AV_GIVE_CLOTH_CANCEL_ACK,   // 21-14 让穿-取消穿衣
    MATCH_MAKING_REQ,           // 21-15 许配
    MATCH_MAKING_ACK,           // 21-16 许配确认
    MM_INFO_REQ,        // 21-17 许配请求请求
    MM_INFO_ACK,        // 21-18 许配玩家信息显示确认
    MM_CHOICE_REQ,      // 21-19 许配请求确认请求
    MM_CHOICE_ACK,      // 21-20 许配请求确认确认
    MM_APPROVE_BE_USER, // 21-21 许配=>被告玩家接受考试
    MM_APPROVE_REQ,     // 21-22 许配=>请求者执行许可
    MM_APPROVE_ACK,     // 21-23 许配=>请求者允诺确认
    MM_APPROVE_RESULT,  // 21-24 许配=>许配结果
    MM_ANOTHER_HALF,    // 21-25 许配=>其他方的结果
    
    XIAOYAO_INFO_REQ,   // 21-36 逍遥游界面请求
    XIAOYAO_INFO_ACK,   // 21-36 逍遥游界面
    XIAOYAO_PLOT_DONE_REQ,   // 21-36
    XIAOYAO_PLOT_DONE_ACK,   // 21-36

    AV_BASE_COUNT,
}
#endif

internal enum OTHER_BASE
{
    OTHER_PAYPRIZE_INFO_REQ = 0,
    OTHER_PAYPRIZE_INFO_ACK = 1,
    OTHER_YKINFO_REQ = 2,
    OTHER_YKINFO_ACK = 3,
    OTHER_YK_GETMB_REQ = 4,
    OTHER_YK_GETMB_ACK = 5,
    SEVEN_DAY_GET_INFO_REQ = 6,
    SEVEN_DAY_GET_INFO_ACK = 7,
    SEVEN_DAY_SIGN_REQ = 8,
    SEVEN_DAY_SIGN_ACK = 9,
    SEVEN_DAY_ADD_SIGN_REQ = 10,
    SEVEN_DAY_ADD_SIGN_ACK = 11,
    SEVEN_DAY_GET_REWARD_REQ = 12,
    SEVEN_DAY_GET_REWARD_ACK = 13,
    XG_USER_SET_CITY_REQ = 14,
    XG_USER_SET_CITY_ACK = 15,
    XG_USER_SET_SIGN_REQ = 16,
    XG_USER_SET_SIGN_ACK = 17,
    XG_USER_SET_AGE_REQ = 18,
    XG_USER_SET_AGE_ACK = 19,
    XG_USER_SET_ZODIAC_REQ = 20,
    XG_USER_SET_ZODIAC_ACK = 21,
    XG_FRIEND_APPLY_LIST_REQ = 22,
    XG_FRIEND_APPLY_LIST_ACK = 23,
    XG_FRIEND_APPLY_REFUSE_REQ = 24,
    XG_FRIEND_APPLY_REFUSE_ACK = 25,
    XG_FRIEND_APPLY_ALL_DEL_REQ = 26,
    XG_FRIEND_APPLY_ALL_DEL_ACK = 27,
    MONTH_GIFT_GET_INGO_REQ = 28,
    MONTH_GIFT_GET_INGO_ACK = 29,
    MONTH_GIFT_GET_REWARD_REQ = 30,
    MONTH_GIFT_GET_REWARD_ACK = 31,
    OTHER_SET_HEAD_REQ = 32,
    OTHER_SET_HEAD_ACK = 33,
    OTHER_GET_HEAD_REQ = 34,
    OTHER_GET_HEAD_ACK = 35,
    COMPOSE_REWARD_GET_INFO_REQ = 36,
    COMPOSE_REWARD_GET_INFO_ACK = 37,
    COMPOSE_GET_REWARD_REQ = 38,
    COMPOSE_GET_REWARD_ACK = 39,
    COMPOSE_REFRESH_REWARD_REQ = 40,
    COMPOSE_REFRESH_REWARD_ACK = 41,
    COMPOSE_COMPLETE_TASK_REQ = 42,
    COMPOSE_COMPLETE_TASK_ACK = 43,
    RECOMMEND_FRIEND_LIST_REQ = 44,
    RECOMMEND_FRIEND_LIST_ACK = 45,
    TEASE_REQ = 46,
    TEASE_ACK = 47,
    VOICE_SIGN_REQ = 48,
    VOICE_SIGN_ACK = 49,
    ADD_PHOTO_REQ = 50,
    ADD_PHOTO_ACK = 51,
    LBS_REQ = 52,
    LBS_ACK = 53,
    PUSH_INFO_DETAIL_REQ = 54,
    PUSH_INFO_DETAIL_ACK = 55,
    DELETE_PHOTO_REQ = 56,
    DELETE_PHOTO_ACK = 57,
    USER_SOCIAL_INFO_REQ = 58,
    USER_SOCIAL_INFO_ACK = 59,
    UPDATE_SOCIAL_PHOTO_REQ = 60,
    UPDATE_SOCIAL_PHOTO_ACK = 61,
    UPLOAD_PHOTO_FINISH_REQ = 62,
    UPLOAD_PHOTO_FINISH_ACK = 63,
    PAY_INFO_REQ = 64,
    PAY_INFO_ACK = 65,
    PAY_BEFORE_REQ = 66,
    PAY_BEFORE_ACK = 67,
    COMPOSE_COMPLETE_ALL_TASK_REQ = 68,
    COMPOSE_COMPLETE_ALL_TASK_ACK = 69,
    IN_TOP_FAMILY_REQ = 70,
    IN_TOP_FAMILY_ACK = 71,
    ENTER_SHOP_LOG_REQ = 72,
    ENTER_SHOP_LOG_ACK = 73,
    OPEN_CHARGE_PAGE_REQ = 74,
    OPEN_CHARGE_PAGE_ACK = 75,
    CLICK_CHARGE_RANGE_REQ = 76,
    CLICK_CHARGE_RANGE_ACK = 77,
    OPEN_ACTIVITY_DETAIL_REQ = 78,
    OPEN_ACTIVITY_DETAIL_ACK = 79,
} //enum OTHER_BASE

internal enum SOCIAL_BASE
{
    SOCIAL_INFO_REQ = 0,
    SOCIAL_INFO_ACK = 1,
    SOCIAL_UNLOAD_VOICE_REQ = 2,
    SOCIAL_UNLOAD_VOICE_ACK = 3,
    SOCIAL_UNLOAD_PHOTO_REQ = 4,
    SOCIAL_UNLOAD_PHOTO_ACK = 5,
    SOCIAL_DEL_PHOTO_REQ = 6,
    SOCIAL_DEL_PHOTO_ACK = 7,
    SOCIAL_TEASE_REQ = 8,
    SOCIAL_TEASE_ACK = 9,
} //enum SOCIAL_BASE

internal enum TASK_BASE
{
    TASK_GET_LIST_REQ = 0,
    TASK_GET_LIST_ACK = 1,
    TASK_ACCEPT_REQ = 2,
    TASK_ACCEPT_ACK = 3,
    TASK_GET_REWARD_ERQ = 4,
    TASK_GET_REWARD_ACK = 5,
    TASK_GET_UNDONE_LIST_REQ = 6,
    TASK_GET_UNDONE_LIST_ACK = 7,
    DAILY_TASK_GET_LIST_REQ = 8,
    DAILY_TASK_GET_LIST_ACK = 9,
    DAILY_TASK_GET_REWARD_REQ = 10,
    DAILY_TASK_GET_REWARD_ACK = 11,
    DAILY_TASK_BUY_REQ = 12,
    DAILY_TASK_BUY_ACK = 13,
    DAILY_TASK_GET_FINISH_NUM_REQ = 14,
    DAILY_TASK_GET_FINISH_NUM_ACK = 15,
} //enum TASK_BASE

internal enum TUITU_BASE
{
    TUITU_START_REQ = 0,
    TUITU_START_ACK = 1,
    TUITU_FINISHLOADING_REQ = 2,
    TUITU_FINISHLOADING_ACK = 3,
    TUITU_END_REQ = 4,
    TUITU_END_ACK = 5,
    TUITU_RESET_REQ = 6,
    TUITU_RESET_ACK = 7,
    TUITU_REFRESH_REQ = 8,
    TUITU_REFRESH_ACK = 9,
    TUITU_NPC_DETAIL_REQ = 10,
    TUITU_NPC_DETAIL_ACK = 11,
    TUITU_BUY_REQ = 12,
    TUITU_BUY_ACK = 13,
} //enum TUITU_BASE

internal enum VIP_BASE
{
    GET_VIP_INFO_REQ = 0,
    GET_VIP_INFO_ACK = 1,
    GET_VIP_REWARD_REQ = 2,
    GET_VIP_REWARD_ACK = 3,
    GET_VIP_LEVEL_REQ = 4,
    GET_VIP_LEVEL_ACK = 5,
    BEFORE_TO_BE_VIP_REQ = 6,
    BEFORE_TO_BE_VIP_ACK = 7,
    GET_UC_VIP_SPECIFIC_REWARD_REQ = 8,
    GET_UC_VIP_SPECIFIC_REWARD_ACK = 9,
    GET_UC_VIP_REWARD_REQ = 10,
    GET_UC_VIP_REWARD_ACK = 11,
    GET_UC_FIRST_PAY_REWARD_REQ = 12,
    GET_UC_FIRST_PAY_REWARD_ACK = 13,
    GET_RECHARGE_VIP_INFO_REQ = 14,
    GET_RECHARGE_VIP_INFO_ACK = 15,
    GET_RECHARGE_VIP_REWARD_REQ = 16,
    GET_RECHARGE_VIP_REWARD_ACK = 17,
    GET_RECHARGE_VIP_NOTICE_REQ = 18,
    GET_RECHARGE_VIP_NOTICE_ACK = 19,
    VIP_BUY_ENERGY_REQ = 20,
    VIP_BUY_ENERGY_ACK = 21,
    VIP_GET_ENERGY_REQ = 22,
    VIP_GET_ENERGY_ACK = 23,
    VIP_GET_ENERGY_VALUE_REQ = 24,
    VIP_GET_ENERGY_VALUE_ACK = 25,
    VIP_GET_ENERGY_INFO_REQ = 26,
    VIP_GET_ENERGY_INFO_ACK = 27,
} //enum VIP_BASE

internal enum NewStep
{
    CheckIn,
    Lobby,
    CreateRoom,
    EnterRoom,
    Shoes,
    RightHand,
    Wing,
    Tail,
    Pack,
    Pate,
    Shoulder,
    Leg,
    Glasses,
    Horse,
    _Last,
};

internal enum Lobby
{
    _Last,
};

internal enum MatchMotionFlag
{
    Choose = 0,
    Approve,
    ChooseSuccess,
    ChooseFailure,
    ApproveSuccess,
    ApproveFailure,
    MatchSuccessLeft,
    MatchSuccessRight,
    SameSexEndLeft,
    SameSexEndRight,
    DifferentSexEndMotion,
    BackMaleToMale,
    BackMaleToFemale,
    BackFemaleToMale,
};

internal enum RoleEvent
{
    SignUp = 100,
};

internal enum StatisEvent
{
    DelayShow = 200,
};

public enum SceneId
{
    ChineseScn = 0,
    NewFieldScn,
    BearScn,
    ChristmasScn,
    BeautyScn,
    _Last
};

public enum SLOT_STATE
{
    SLOT_OPEN = 0,   // 被许可状态
    SLOT_USER = 1,   // 有人使用的状态
    SLOT_CLOSE = 2,   // 买的状态
    SLOT_BAN = 3,   // 封闭状态
}

public enum ROOM_STATE
{
    ROOM_EMPTY = 0,     //房间状态: 空	
    ROOM_WATING,	    //房间的状态：等待
    ROOM_PLAYING,	    //房间状态: 打游戏

}

public enum VIP
{
    xuanyin = 0, //参少卡
    huangjin = 1, //参少卡
    baijin = 2, //参少卡
    zuanshi = 3, //参少卡
    none = 4,

}
public enum VIP_LEVEL
{
    Level1 = 0,
    Level2,
    Level3,
    Level4,
    Level5,
    Level6,
    Level7,
    Level8,
    Level9,
    Level10,
    Level11,
    Level12,
    none,

}
public enum State
{
    StateUpdate = 0,
    StateLogin,
    StateShop,			// 玩家信息
    StateRoom,			// 房间
    StateLobbySel,      // 房间场景选择界面
    StateTeach,
    StateCommunityHall, // 社交大厅
    StatePlayer,
    StateLobby,			// 请留在房间大厅场景
    StateSelSong,		// 请在场景中选择歌曲
    StateGame,			// 游戏场景
    StateRank,			// 排序
    StateGarden,		// 花园
    StateMarry,			// 结婚
    StateNewPlayer,		// 新玩家
    NewDancer,
    StateFamily,		// 家族举报
    StateTalent,		// 艺人
    StateRift,          // 甜蜜小副
    StateRiftGame,      // 甜蜜小副游戏场景
    StateCompose,		// 合成
    StateAchievement,	// 成绩
    StateClubGame,		// 舞会小游戏场景
    _Last,
    StateNone = -1,
};

public enum ToolPart
{
    Function = 0,   // 功能道具（喇叭，送花，帮助·····）
    Accelerate,     // 蜂蜜
    Materials,      // 材料
    Pill,           // 药丸
    Flower,         // 种子
    Gift,   //送礼道具
    Transfer,///////////转帐
    SmallDeduction,
    BigDeduction,
    _Last,
} //enum ToolPart

public enum NumericType
{
    None = 0,
    Gold,
    Diamond,
    Charm,
    Heart,
    Exp,
    Hope,
    Energy,   //物力
    Star,
    _Last,
} //enum NumericType

public enum PlayerPart
{
    Hair = 0,	// 头
    Face,		// 脸
    Coat,		// 衣服
    Pants,		// 裤子
    Shoes,		// 鞋
    RightHand,	// 右手
    Wing,		// 翅膀
    Tail,		// 尾巴
    Pack,		//背包
    Pate,		//背包
    Shoulder,		//肩上
    Leg,		    //腿上
    Glasses,	    //眼睛
    Horse,		    //骑乘道具
    Mouth,          //嘴巴
    Mark,           //印记
    HandBand,       //手环
    FootHalo,       //脚环     
    Necklace,       //项链
    Item,           //道具 
    _Last,
}//enum PlayerPart

public enum NoticeDlgState
{
    STATE_OK_ONLY = 0,
    STATE_CHOOSE,
    STATE_NO_BTN,
}

public enum SendBehavior
{
    Constant = 0,
    RecordThenSend,
}

public enum SpeakerMode
{
    Local = 0,
    Remote,
}

namespace AnimationOrTween
{
    public enum Direction
    {
        Reverse = -1,
        Toggle = 0,
        Forward = 1,
    }
	
	// Determines how the disable condition should work
	public enum DisableCondition
	{
		DoNotDisable = 0,
		DisableAfterForward = 1,
		DisableAfterReverse = -1,
	}

	public enum EnableCondition
	{
		DoNothing = 0,
		EnableThenPlay = 1,
	}

	public enum Trigger
	{
		OnClick,        //0
		OnHover,        //1
		OnPress,        //2
		OnHoverTrue,    //3
		OnHoverFalse,   //4
		OnPressTrue,    //5
		OnPressFalse,   //6
		OnActivate,     //7
		OnActivateTrue, //8
		OnActivateFalse,    //9
		OnDoubleClick,  //10
		OnSelect,       //11
		OnSelectTrue,   //12
		OnSelectFalse,  //13
	}
}

namespace HTMLEngine
{
    public enum HtLogLevel
    {
        Debug = 0,
        Info,
        Warning,
        Error,
    }

    internal delegate void ObjectPoolHandler(PoolableObject obj);
}

namespace HTMLEngine.Core
{
    [Flags]
    internal enum DrawTextDeco
    {
        None = 0,
        Underline = 1,
        Strike = 2,
    }

    public enum DrawTextEffect
    {
        None = 0,
        Shadow,
        Outline,
    }

    [Flags]
    internal enum FontStyle
    {
        Normal = 0,
        Bold = 1,
        Italic = 2,
        Underline = 4,
        Strike = 8,
    }

    internal delegate bool ReaderDelegate(Reader reader);

    internal enum TextAlign
    {
        Left = 0,
        Right,
        Center,
        Justify,
    }

    internal enum VertAlign
    {
        Top = 0,
        Middle,
        Bottom,
    }
}

namespace MoPhoGames.USpeak.Codec
{
    public interface ICodec
    {
        byte[] Encode(short[] data);
        short[] Decode(byte[] data);
    }
}

namespace MoPhoGames.USpeak.Interface
{
    public interface ISpeechDataHandler
    {
        void USpeakOnSerializeAudio(byte[] data);
        void USpeakInitializeSettings(int data);
    }

    public interface IUSpeakTalkController
    {
        void OnInspectorGUI();
        bool ShouldSend();
    }
}
