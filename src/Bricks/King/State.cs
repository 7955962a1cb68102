namespace Welvalin.Bricks.King
{
    public enum State
    {
        None,
        MoveLeft,
        MoveCenter,
        MoveRight,
        MoveBack,
        Idle,
        Jump,
        AntibonusSkill,
        SupperHitSkill,
        RecoveryBricksSkill,
        FogSkill,
        Wait
    }
}
