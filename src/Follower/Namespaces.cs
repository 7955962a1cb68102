namespace Welvalin.Follower.Enums
{
}
