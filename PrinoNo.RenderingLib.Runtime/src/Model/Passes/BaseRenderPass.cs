/*
 * Base for URP render passes: the sealed Execute takes a pooled command buffer, lets the subclass
 * record into it inside a profiling scope named after the pass, then submits, clears and returns
 * the buffer to the pool.
 */
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;

namespace PrinoNo.RenderingLib.Runtime.Model.Passes
{
    public abstract class BaseRenderPass : ScriptableRenderPass
    {
        protected BaseRenderPass(RenderPassEvent evt, string nameSuffix = "")
        {
            renderPassEvent = evt;
            // The name uses the runtime subclass type, so a DispatchPass at AfterRenderingOpaques
            // with no suffix is sampled as "DispatchPass.AfterRenderingOpaques.".
            profilingSampler =
                new ProfilingSampler($"{GetType().Name}.{evt}.{nameSuffix}");
        }

        public sealed override void Execute(ScriptableRenderContext context, ref RenderingData renderingData)
        {
            var cmd = CommandBufferPool.Get();

            using (new ProfilingScope(cmd, profilingSampler))
            {
                Execute(cmd, ref renderingData);
            }

            context.ExecuteCommandBuffer(cmd);
            cmd.Clear();
            CommandBufferPool.Release(cmd);
        }

        protected abstract void Execute(
            CommandBuffer cmd,
            ref RenderingData renderingData
        );
    }
}
