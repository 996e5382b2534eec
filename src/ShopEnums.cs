/// <summary>Kind of a ranking prize (RK_GET_PRIZE_ACK).</summary>
public enum PRIZE_KIND : byte
{
    ITEM = 0,
    STAR = 1,
    COUPON = 2,
    COIN = 3,
}

/// <summary>Item codes of mail attachments that change the player's money or backpack.</summary>
public enum eShopEnum
{
    BACKPACK_SYSTEM_ITEM1 = 900008,
    FREE_WEDDING_ITEM = 900004,
}

/// <summary>State of one day of the seven-day sign-in gift.</summary>
public enum SevenGiftState
{
    SevenGiftState_CanNotSign = 0,
    SevenGiftState_CanSign = 1,
    SevenGiftState_Signed = 2,
    SevenGiftState_CanResign = 3,
}
