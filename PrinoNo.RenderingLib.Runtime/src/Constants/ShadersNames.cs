/*
 * Shader name strings in one place: the library's own Lit, Unlit and Billboard shaders, its
 * utility shaders under the Utils path, and the three stock Universal Render Pipeline shaders.
 */
namespace PrinoNo.RenderingLib.Runtime.Constants
{
    public static class ShadersNames
    {
        public const string BakeBillboard               = "selviVio/Utils/BakeBillboard";
        public const string Billboard                   = "selviVio/Billboard";
        public const string Blocker                     = "selviVio/Utils/Blocker";
        public const string CombineUniversalTexture     = "selviVio/Utils/CombineUniversalTexture";
        public const string SelviVioLit                  = "selviVio/Lit";
        public const string SelviVioUnlit                = "selviVio/Unlit";
        public const string UrpLit                      = "Universal Render Pipeline/Lit";
        public const string UrpUnlit                    = "Universal Render Pipeline/Unlit";
        public const string UrpSimpleLit                = "Universal Render Pipeline/Simple Lit";
    }
}
