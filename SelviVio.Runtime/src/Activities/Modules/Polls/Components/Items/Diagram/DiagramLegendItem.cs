/*
 * One legend row of the poll diagram: a palette color chosen by index, the localized answer text,
 * and the answer's share as a percentage.
 */
using SelviVio.Runtime.Core.Constants;
using SelviVio.Runtime.Core.Modules.Localization.Components.Localizers;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SelviVio.Runtime.Activities.Modules.Polls.Components.Items.Diagram
{
    public class DiagramLegendItem : MonoBehaviour
    {
        [SerializeField] private Image _image;
        [SerializeField] private TMP_Text _textPercent;
        [SerializeField] private TextProLocalizer _textLegend;

        public void Set(string legend, int index, float percent)
        {
            _image.color = Colors.Palette[index % Colors.Palette.Length];
            _textLegend.ChangeId(legend);
            // percent is a fraction, so 0.1234 shows as 12.3%.
            _textPercent.text = $"{percent * 100f:f1}%";
        }
    }
}
