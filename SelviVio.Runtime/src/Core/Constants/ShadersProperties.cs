/*
 * Caches shader property ids for three texture property names. Shader.PropertyToID returns the
 * same int for the same name within a run, and material setters that take the int skip a name
 * lookup on each call.
 */
using UnityEngine;

namespace SelviVio.Runtime.Core.Constants
{
    public static class ShadersProperties
    {
        private const string BaseMap = "_BaseMap";
        private const string DetailMask = "_DetailMask";
        private const string DetailAlbedoMap = "_DetailAlbedoMap";

        public static readonly int IdBaseMap = Shader.PropertyToID(BaseMap);
        public static readonly int IdDetailMask = Shader.PropertyToID(DetailMask);
        public static readonly int IdDetailAlbedoMap = Shader.PropertyToID(DetailAlbedoMap);
    }
}
