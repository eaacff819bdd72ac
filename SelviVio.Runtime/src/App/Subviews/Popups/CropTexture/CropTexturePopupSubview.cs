/*
 * A popup that crops a texture to a target aspect ratio. Show fits the largest crop rectangle with
 * that ratio inside the texture, in normalized coordinates. Dragging moves the crop centre, and
 * the slider scales it down from that maximum. Each change passes through UpdateCrop, which clamps
 * the centre so the rectangle stays inside and resizes the on-screen frame. OK copies the region
 * to a new texture at the result size, passes it to the callback and hides the popup.
 */
using System;
using SelviVio.Runtime.Core.Subviews;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;
using PrinoNo.CoreLib.Runtime.Constants;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;
using PrinoNo.UILib.Runtime.Components.Helpers;

namespace SelviVio.Runtime.App.Subviews.Popups.CropTexture
{
	public class CropTexturePopupSubview : BasePopupSubview
	{
#region Inspector
		[SerializeField] private Button _buttonCancel;
		[SerializeField] private Button _buttonOk;
		[SerializeField] private DragHelper _dragHelper;
		[SerializeField] private RectTransform _transformCrop;
		[SerializeField] private RectTransform _transformCropParent;
		[SerializeField] private AspectRatioFitter _ratioFitter;
		[SerializeField] private RawImage _rawImage;
		[SerializeField] private Slider _sliderSize;
#endregion
		
#region Fields
		/// <summary>
		/// Crop centre, normalized to the texture.
		/// </summary>
		private Vector2 _cropPosition;
		/// <summary>
		/// Crop size as a fraction of the texture's width and height.
		/// </summary>
		private Vector2 _cropScale;
		/// <summary>
		/// The largest crop size that keeps the result's aspect ratio; the slider scales it.
		/// </summary>
		private Vector2 _maxCropScale;
		private Vector2Int _resultSize;
		private Texture _texture;
		private TextureFormat _textureFormat;
		private Action<Texture2D> _onCrop;
#endregion

#region Public methods
		public void Show(Texture texture, Vector2Int resultSize, Action<Texture2D> onCrop, TextureFormat format = TextureFormat.RGB24)
		{
			Vector2Int textureSize = texture.GetTextureSize();
			Vector2 widthRatio = (Vector2) resultSize / textureSize;

			_cropPosition = CoreLibValues.Half2;
			// For a 1000x500 texture and a 200x200 result, the ratio is (0.2, 0.4), so the scale
			// becomes (0.5, 1): a 500x500 square region.
			_cropScale = widthRatio / Mathf.Max(widthRatio.x, widthRatio.y);
			_maxCropScale = _cropScale;
			_resultSize = resultSize;
			_texture = texture;
			_textureFormat = format;
			_onCrop = onCrop;

			// The 1f makes this floating-point division: a 500x1000 texture gives 0.5 rather than
			// 0.
			_ratioFitter.aspectRatio = texture.width * 1f / texture.height;
			_rawImage.texture = texture;
			_sliderSize.value = 1f;

			Show();
			// Called after Show so that the parent rect size used for the frame is current.
			UpdateCrop();
		}
#endregion

#region Main Logic
		protected override void Awake()
		{
			base.Awake();
			
			_buttonCancel.onClick.AddListener(Hide);
			_buttonOk.onClick.AddListener(OkHandler);
			_dragHelper.OnDrag += DragHandler;
			_sliderSize.onValueChanged.AddListener(SliderHandler);
		}

		protected override void OnDisable()
		{
			base.OnDisable();

			// The texture references are dropped when the popup is disabled.
			_rawImage.texture = null;
			_texture = null;
		}
#endregion

#region Events
		private void DragHandler(UnityEngine.EventSystems.PointerEventData eventData, Vector2 a, Vector2 normalized)
		{
			// The drag's normalized point becomes the new centre; UpdateCrop then clamps it.
			_cropPosition = normalized;
			UpdateCrop();
		}
		
		private void SliderHandler(float value)
		{
			// Both axes scale by the same factor, so the aspect ratio is kept.
			_cropScale = _maxCropScale * value;
			UpdateCrop();
		}
#endregion

#region External events
		private void OkHandler()
		{
			_onCrop.SafeInvoke(GetCropped());
			Hide();
		}

		private void UpdateCrop()
		{
			// Half of the free margin on each axis. A scale of (0.5, 1) gives (0.25, 0): x may
			// move 0.25 to either side of Half2, and y is fixed at it.
			Vector2 delta = (Vector2.one - _cropScale) / 2;
			Vector2 min = CoreLibValues.Half2 - delta;
			Vector2 max = CoreLibValues.Half2 + delta;

			_cropPosition.x = Mathf.Clamp(_cropPosition.x, min.x, max.x);
			_cropPosition.y = Mathf.Clamp(_cropPosition.y, min.y, max.y);
			_transformCrop.sizeDelta = _transformCropParent.rect.size * _cropScale;
			_transformCrop.SetNormalizedPosition(_transformCropParent, _cropPosition);
		}
#endregion

#region Helpers
		private Texture2D GetCropped()
		{
			Vector2 textureCroppedSize = _cropScale;
			// Converts the centre to the region's lower-left corner by subtracting half its size.
			Vector2 textureCroppedPosition = _cropPosition - textureCroppedSize * 0.5f;

			return _texture.Copy(_resultSize, textureCroppedSize, textureCroppedPosition, _textureFormat, false);
		}
#endregion
	}
}
