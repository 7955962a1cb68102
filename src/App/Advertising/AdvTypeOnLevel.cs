namespace Welvalin.App.Advertising
{
    public enum AdvTypeOnLevel
    {
        ExtraStep = 0,
        FireBuff = 1,
        SpellBombing = 2,
        SpellWall = 3,
        SpellSlowTime = 4,
        SpellEarthshake = 5
    }
}
