/*
 * Builds rich-text color markup for a held/needed count pair.
 */
namespace Welvalin.Map.InteractionObjects.UI
{
    public class UiTextColors
    {
        public const string DefaultText = "756E69";
        public const string EnoughResources = "00C024";
        public const string NotEnoughResources = "C4161C";

        /// <summary>
        /// For needed 5 and current 3, the held count uses NotEnoughResources and "/5" uses
        /// DefaultText; when current ≥ needed, both use EnoughResources.
        /// </summary>
        public static string CreateFormatedString(int needed, int current)
        {
            return $"<color=#{(needed <= current ? EnoughResources : NotEnoughResources)}>{current}</color><color=#{(needed <= current ? EnoughResources : DefaultText)}>/{needed}</color>";
        }
    }
}
