/*
 * Previews a body group by rebuilding its preview parts from its body pieces and then its heads,
 * before running the shared preview step.
 */
using System.Collections.Generic;
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Model.Data;

namespace SelviVio.Runtime.Libs.AvatarsLib.Modules.EditorAvatars.Components.Items
{
    public class BodyGroup : BaseItem<AvatarsAssetsData.BodyGroupData>
    {
        public List<BodyPiece> _bodyPieces = new();
        
        public List<Head> _heads = new();
        
        public override void ProcessPreview()
        {
            // Clearing first stops repeated calls from piling up duplicate parts.
            _previewParts.Clear();
            _previewParts.AddRange(BaseAvatarItem<AvatarsAssetsData.BodyPieceData>.GetParts(_bodyPieces));
            _previewParts.AddRange(BaseAvatarItem<AvatarsAssetsData.HeadData>.GetParts(_heads));
            
            base.ProcessPreview();
        }
    }
}
