/*
 * Composite format strings with one {0} slot; SpriteFormat builds a TextMeshPro sprite tag.
 */
namespace SelviVio.Runtime.App.Constants
{
    public static class Strings
    {
        public const string ProgressFormat = "{0} %";
        public const string SpriteFormat = "<sprite={0}>";
    }
}
