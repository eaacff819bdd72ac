/*
 * Releases a GraphicsBuffer and nulls the caller's variable, so a repeated call on the same
 * variable does nothing.
 */
using UnityEngine;

namespace PrinoNo.RenderingLib.Runtime.Model.Utils
{
    public static class GraphicsBufferUtil
    {
        public static void Release(ref GraphicsBuffer buffer)
        {
            if (buffer is null)
            {
                return;
            }

            buffer.Release();
            buffer = null;
        }
    }
}
