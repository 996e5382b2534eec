/// <summary>One queued loudspeaker or banner text of CycleText (type 255 marks a reset slot).</summary>
public class AnnouncementText
{
    public string text;
    public int type;
}
