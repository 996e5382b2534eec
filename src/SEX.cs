// Gender codes as the server and UserMgr.Gender use them (see the Gender enum: Female 0, Male 1).
public enum SEX : byte
{
    FEMALE = 0,
    MALE = 1,
}
