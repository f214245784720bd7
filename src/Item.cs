/// <summary>
/// One song's data: path, name, bmp, start time, diamonds, type name, version, theme and fullPath.
/// The theme starts at -1. UpdateBPM writes its bpm argument into bmp and replaces the start time.
/// </summary>
public class Item
{
    public string path;
    public string name;
    public float bmp;
    public float startTime;
    public int diamonds;
    public string type;
    public int version;
    public int theme = -1;
    public string fullPath;

    public Item()
    {
    }

    public Item(string path, string name, float bmp, float startTime, int diamonds, string type, int version)
    {
        this.path = path;
        this.name = name;
        this.bmp = bmp;
        this.startTime = startTime;
        this.diamonds = diamonds;
        this.type = type;
        this.version = version;
    }

    public void UpdateBPM(float bpm, float startTime)
    {
        bmp = bpm;
        this.startTime = startTime;
    }
}
