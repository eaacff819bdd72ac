/*
 * Opens the link under a click on a TextMeshPro text, using the link ID as the URL:
 * Application.OpenURL on web builds, NativeBrowsing elsewhere.
 */
using UnityEngine;
using TMPro;
using UnityEngine.EventSystems;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;
using static SelviVio.Runtime.App.Subviews.Popups.BasicPopups;

namespace SelviVio.Runtime.App.Components
{
	public class TextLinkHelper : MonoBehaviour, IPointerClickHandler
	{
		[SerializeField]
		private TextMeshProUGUI _text;

		void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
		{
			int linkIndex =
				TMP_TextUtilities.FindIntersectingLink(_text, eventData.position, eventData.pressEventCamera);

			// A negative index means the click hit no link.
			if (linkIndex >= 0)
			{
				var linkInfo = _text.textInfo.linkInfo[linkIndex];
				OpenLink(linkInfo.GetLinkID());
			}
		}

		private static void OpenLink(string linkId)
		{
			if (ApplicationUtil.IsWeb)
			{
				Application.OpenURL(linkId);
			}
			else
			{
				NativeBrowsing.Show(linkId);
			}
		}
	}
}
