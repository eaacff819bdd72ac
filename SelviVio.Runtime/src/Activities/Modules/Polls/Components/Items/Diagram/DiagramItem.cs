/*
 * Draws a pie chart from a list of fractions. The previous wedges go back to the pool, then each
 * fraction gets a pooled image sized and rotated to follow the ones before it.
 */
using System.Collections.Generic;
using SelviVio.Runtime.Core.Constants;
using UnityEngine;
using UnityEngine.UI;
using PrinoNo.CoreLib.Runtime.Patterns.Pool;

namespace SelviVio.Runtime.Activities.Modules.Polls.Components.Items.Diagram
{
    public class DiagramItem : MonoBehaviour
    {
        [SerializeField] private Transform _transformItemsContainer;
        [SerializeField] private Image _itemPrefab;

        private readonly List<Image> _items = new List<Image>();

        public void FillWith(List<float> percents)
        {
            PoolPrefabs.ReleaseAndClear(_items, _itemPrefab, _transformItemsContainer);
            CreateItems(percents);
        }

        private void CreateItems(IReadOnlyList<float> percents)
        {
            float totalPercent = 0f;

            for (int i = 0; i < percents.Count; i++)
            {
                float percent = percents[i];
                var item = PoolPrefabs.Get(_itemPrefab, _transformItemsContainer, true);
                // Each wedge starts where the previous ones end. Fractions 0.5, 0.3 and 0.2 give
                // rotations of 0, 180 and 288 degrees about the back axis.
                item.transform.localEulerAngles = totalPercent * 360f * Vector3.back;
                // This uses the same palette indexing as DiagramLegendItem, so wedge i and legend
                // row i share a color.
                item.color = Colors.Palette[i % Colors.Palette.Length];
                item.fillAmount = percent;
                totalPercent += percent;
                _items.Add(item);
            }
        }
    }
}
