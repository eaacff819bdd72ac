/*
 * Base for editor components that drive an AvatarPreview on the same GameObject. Subclasses supply
 * the avatar, parts, blend shapes and colors through virtual members. ProcessPreview passes them
 * to the preview in a fixed order and then renders it at the chosen LOD.
 */
using System;
using System.Collections.Generic;
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Model.DataHolders;
using SelviVio.Runtime.Libs.AvatarsLib.Modules.EditorAvatars.Model.Data;
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Attributes;
using PrinoNo.CoreLib.Runtime.Components.Common;

namespace SelviVio.Runtime.Libs.AvatarsLib.Modules.EditorAvatars.Components
{
    [RequireComponent(typeof(AvatarPreview))]
    public abstract class BaseWithPreview : AutoSetOnValidateMonoBehaviour
    {
        [SerializeField, AutoSet, HideInInspector] protected AvatarPreview _avatarPreview;

        /// <summary>
        /// The inspector limits this LOD index to 0 through 3, and ProcessPreview passes it
        /// unchanged to AvatarPreview.
        /// </summary>
        [Range(0f, 3f), SerializeField]
        private int _previewLod;

        /// <summary>
        /// Starts with one default PartData, so a fresh component previews a single part slot.
        /// </summary>
        [HideInInspector] public List<PartData> _previewParts = new() { new PartData() };

        protected bool WasDirty;

        protected abstract AvatarHolder PreviewAvatar { get; }

        protected virtual byte[] BlendShapes => Array.Empty<byte>();

        protected virtual List<PartData> Parts => _previewParts;

        protected virtual Color[] PreviewColors => Array.Empty<Color>();

        public virtual void ProcessPreview()
        {
            _avatarPreview.UpdateBlendShapes(BlendShapes);
            _avatarPreview.UpdateIfNeed(PreviewAvatar);
            _avatarPreview.UpdateIfNeed(Parts);
            _avatarPreview.ProcessPreview(_previewLod, PreviewColors);
        }
        
        public void ResetPreview()
        {
            _avatarPreview.ResetPreview();
        }
    }

}
