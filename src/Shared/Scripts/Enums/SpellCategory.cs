namespace Welvalin.Shared.Scripts.Enums
{
    public enum SpellCategory
    {
        None = 0,
        Bombing = 1,
        Wall = 2,
        SlowTime = 3,
        Earthshake = 4
    }
}
