namespace Welvalin.Level.Scenes.Scripts.Interfaces
{
}

namespace Welvalin.Balls.Scripts.Helper
{
}
