/*
 * Base for subviews that are shown and hidden by toggling their GameObject's active state. Hiding
 * therefore triggers OnDisable in derived classes. Awake can add a PaletteActivator and makes the
 * optional background button call Hide, so clicking outside the content closes the view.
 */
using UnityEngine;
using UnityEngine.UI;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;
using PrinoNo.UILib.Runtime.Components.Items;

namespace SelviVio.Runtime.Core.Subviews
{
	public abstract class BaseSubview : MonoBehaviour
	{
		[SerializeField] private bool _toAddPaletteActivator = true;
		
		[SerializeField] protected Button _buttonBackground;

		public void Show() => GameObjectUtil.EnsureState(gameObject, true);
		public void Hide() => GameObjectUtil.EnsureState(gameObject, false);

		protected virtual void Awake()
		{
			AddPaletteActivatorIfNeed();
			InitBackgroundButtonHandler();
		}
		
		private void AddPaletteActivatorIfNeed()
		{
			if (_toAddPaletteActivator)
			{
				gameObject.AddComponent<PaletteActivator>();
			}
		}

		private void InitBackgroundButtonHandler()
		{
			if (_buttonBackground != null)
			{
				_buttonBackground.onClick.AddListener(Hide);
			}
		}
	}
}
