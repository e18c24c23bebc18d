/// <summary>
/// Holds a level template fixed at construction, plus settable previous and next level links.
/// </summary>
public class Level
{
    public Level last { get; set; }
    public Level next { get; set; }

    public LevelTemplate template { get; private set; }

    public Level(LevelTemplate levelTemplate)
    {
        this.template = levelTemplate;
    }
}
