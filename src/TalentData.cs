/// <summary>
/// One talent of the player: its row and its saved level (0 means not learned).
/// </summary>
public class TalentData
{
    public TalentTemplate template { get; private set; }
    public int level { get; private set; }

    public TalentData(TalentTemplate t, int talentLevel)
    {
        template = t;
        level = talentLevel;
    }
}
