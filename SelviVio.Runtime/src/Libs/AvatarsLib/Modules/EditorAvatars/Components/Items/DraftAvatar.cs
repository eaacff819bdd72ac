/*
 * Draft avatar item that previews all its assigned body pieces, clothes, haircuts and heads
 * together, using its own blend shapes. It also stores a body group, haircut and suit
 * probabilities between 0 and 1, and a generation roles mask.
 */
using System.Collections.Generic;
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Model.Data;
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Attributes;

namespace SelviVio.Runtime.Libs.AvatarsLib.Modules.EditorAvatars.Components.Items
{
    public class DraftAvatar : BaseItem<AvatarsAssetsData.DraftAvatarData>
    {
        public List<BodyPiece> _bodyPieces = new();
        
        public List<Clothing> _clothes = new();
        
        public List<Haircut> _haircuts = new();
        
        public List<Head> _heads = new();
        
        public BodyGroup _bodyGroup;
        
        [Range01]
        public float _haircutProbability = 1f;
        
        [Range01]
        public float _suitProbability = 0.2f;
        
        public long _generationPlayerRolesMask;
        
        protected override byte[] BlendShapes => _data._blendShapes;

        public override void ProcessPreview()
        {
            // Rebuilt from scratch on every call in a fixed order: body pieces, clothes, haircuts,
            // then heads. For example, two pieces with one part each plus one head with two parts
            // give 4 preview parts.
            _previewParts.Clear();
            _previewParts.AddRange(BaseAvatarItem<AvatarsAssetsData.BodyPieceData>.GetParts(_bodyPieces));
            _previewParts.AddRange(BaseAvatarItem<AvatarsAssetsData.ClothingData>.GetParts(_clothes));
            _previewParts.AddRange(BaseAvatarItem<AvatarsAssetsData.HaircutData>.GetParts(_haircuts));
            _previewParts.AddRange(BaseAvatarItem<AvatarsAssetsData.HeadData>.GetParts(_heads));
            
            base.ProcessPreview();
        }
    }
}
