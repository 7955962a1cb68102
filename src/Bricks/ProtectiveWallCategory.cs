namespace Welvalin.Bricks
{
    public enum ProtectiveWallCategory
    {
        None,
        Blue,
        DarkBlue,
        DarkPurple,
        Purple
    }
}
