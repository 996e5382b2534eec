// Constants and enums of the room, dance round and results screens.

/// <summary>
/// Song choice of a room: one chosen song (NoRandom) or a random pick from a list.
/// Compared uncast with the byte ModelLocator.byIsMusicRand, so these are byte constants.
/// </summary>
public static class SongType
{
    public const byte NoRandom = 0x00;
    public const byte EASY = 0x01;
    public const byte DIFF = 0x02;
    public const byte NEW = 0x03;
    public const byte ALL = 0x04;
    /// <summary>The song list has not been asked for yet.</summary>
    public const byte NoSelect = 0xFF;
}

/// <summary>
/// Avatar slots (index into a user's defaultavatar) and sexes as the room packets carry them.
/// </summary>
public static class ITEM
{
    public enum AVATARTYPE
    {
        FOOT = 0,
        HAND = 1,
        COAT = 2,
        PANTS = 3,
        FACE = 4,
    }

    public enum SEXTYPE
    {
        FEMALE = 0,
        MALE = 1,
    }
}

/// <summary>State byte of a room slot.</summary>
public enum PlayerStateType : byte
{
    CONST_USERSTATE_EMPTY = 0,
    CONST_USERSTATE_USED = 1,
    CONST_USERSTATE_SITING = 2,
}

/// <summary>Avatar part index in the old speed-mode game (same layout as ITEM.AVATARTYPE).</summary>
public enum PLAYER_PART
{
    PART_SHOES = 0,
    PART_HAIR = 1,
    PART_COAT = 2,
    PART_PANTS = 3,
    PART_FACE = 4,
}

/// <summary>Round grade as the results packet carries it.</summary>
public enum enumPGrade : byte
{
    P_GRADE_S = 0,
    P_GRADE_A2,
    P_GRADE_A,
    P_GRADE_B2,
    P_GRADE_B,
    P_GRADE_C,
    P_GRADE_D,
}

/// <summary>Stars earned for a song in a round.</summary>
public enum enumStar : byte
{
    P_STAR_NONE = 0,
    P_STAR_1,
    P_STAR_2,
    P_STAR_3,
}

/// <summary>Guide/experience steps kept in ModelLocator's state bytes.</summary>
public enum EXPERIENCE_STATE : byte
{
    EXPERIENCE_STATE_PLAY_TUTORIAL = 0,
}

public static class Dance
{
    /// <summary>Arrow of a note; the value is the index of its key in DanceKeyboard.keys.</summary>
    public enum NoteType
    {
        Up = 0,
        Left = 1,
        Down = 2,
    }
}

/// <summary>Avatar part indexes used when dressing a model.</summary>
public static class ClothId
{
    public enum EClothClass
    {
        Coat = 2,
        Leg = 3,
    }

    public enum EClothContentId
    {
        /// <summary>The body's own trousers (the room uses -1 for "default pants" too).</summary>
        BottomNormal = -1,
    }
}

public static class DanceMgr
{
    /// <summary>Most dancers on a stage (DanceMode.maxRoles is at most 4).</summary>
    public const int MAX_ROLE_NUM = 4;
    /// <summary>danceType of a wedding room (ModelLocator.byRoomType 1).</summary>
    public const byte TYPE_MARRY = 1;
}

/// <summary>State kept by StateRoom between the song choice and its reply.</summary>
public class StateRoomData
{
    /// <summary>1 when the song was picked for the start button, 0 when picked on entering (retried on failure).</summary>
    public int selectMusicFlag;
}

/// <summary>
/// Room kinds as LookPlayerInformationManager names them, compared with the byte ModelLocator._byRoomType:
/// the same numbers as ModelLocator.ROOM_TYPE (4 dancers, the 2-dancer wedding room, 4 dancers).
/// </summary>
public static class RoomType
{
    public const byte Holdem = 0;
    public const byte Doudizhu = 1;
    public const byte Niuniu = 2;
}

/// <summary>An item's smallType modulo this is its avatar part (the siblings use % 100).</summary>
public enum SMALL_ITEM_BASE_VALUE
{
    SMALL_ITEM_BASE_VALUE = 100,
}
