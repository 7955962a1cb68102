// The start: does the engine's part for the game (scenes, prefabs, frame loop, typed commands).
namespace Welvalin.Host
{
    public static class Program
    {
        public static void Main(string[] args)
        {
        }
    }
}
