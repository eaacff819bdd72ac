/*
 * Render pass that hands its pooled, profiled command buffer to OnExecute subscribers, which do
 * the recording.
 */
using System;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;

namespace PrinoNo.RenderingLib.Runtime.Model.Passes
{
    public class DispatchPass : BaseRenderPass
    {
        /// <summary>
        /// Starts with a no-op handler, so Execute can invoke it when nothing has subscribed.
        /// </summary>
        public event Action<CommandBuffer> OnExecute = _ => { };

        public DispatchPass(RenderPassEvent evt) : base(evt)
        {
        }

        protected override void Execute(CommandBuffer cmd, ref RenderingData renderingData)
        {
            OnExecute(cmd);
        }
    }
}
