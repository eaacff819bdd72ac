/*
 * Builds the diagram poll view. It gathers the suitable users' answers, restricted to the
 * configured teams when any are set, and turns them into per-answer shares. It then rebuilds one
 * legend row per answer and passes the same shares to the pie chart. The share list has one entry
 * per configured answer, which keeps legend index, answer text and wedge color aligned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelviVio.Runtime.Activities.Modules.Polls.Entities;
using SelviVio.Runtime.Activities.Modules.Polls.Model.Data.Settings;
using SelviVio.Runtime.Core.Models.Users.EnumAttributes;
using SelviVio.Runtime.Core.Modules.Localization.Components.Localizers;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Stored.User;
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Patterns.Pool;
using PrinoNo.CoreLib.Runtime.Utils.DotnetOnlyBased;
using PrinoNo.EnumLib.Runtime.Model.Interfaces;

namespace SelviVio.Runtime.Activities.Modules.Polls.Components.Items.Diagram
{
    public class DiagramVisualizerItem : BasePollVisualizerItem<DiagramPollActivity, DiagramPollSettings>, IWithEnumAttributes
    {
        [SerializeField] protected TextProLocalizer _textQuestion;
        [SerializeField] private Transform _transformItemsContainer;
        [SerializeField] private DiagramLegendItem _itemPrefab;
        [SerializeField] private DiagramItem _diagramItem;
        [PlayerRoleEnum]
        [SerializeField] private List<int> _teams;

        private readonly List<DiagramLegendItem> _items = new List<DiagramLegendItem>();

        protected override void UpdateView()
        {
            var userDataCollection = _teams?.Count > 0 ? GetSuitableUserDataCollectionFor(_teams) : GetSuitableUserDataCollection();
            var percents = GetPercents(userDataCollection);
            string[] answers = Settings.Answers;
            PoolPrefabs.ReleaseAndClear(_items, _itemPrefab, _transformItemsContainer);

            for (int i = 0; i < percents.Count; i++)
            {
                var item = PoolPrefabs.Get(_itemPrefab, _transformItemsContainer, false);
                item.Set(answers[i], i, percents[i]);
                _items.Add(item);
            }
            
            _textQuestion.ChangeId(Settings.Question);
            _diagramItem.FillWith(percents);
        }

        private List<float> GetPercents(IEnumerable<UniversalSessionUserData> userDataCollection)
        {
            float total = 0f;
            var percents = GetBlankPercents();

            foreach (var userData in userDataCollection)
            {
                if (userData.Data.IntArray == null)
                {
                    continue;
                }

                // Each int in a user's array is a mask, and every answer index that
                // BitMaskUtil.Contains reports for it counts once. One user can therefore count
                // toward several answers, and indices past the answer count are never tested.
                foreach (int answerIndex in userData.Data.IntArray.SelectMany(mask => Enumerable.Range(0, percents.Count).Where(i => BitMaskUtil.Contains(mask, i))))
                {
                    if (answerIndex < 0 || answerIndex >= percents.Count)
                    {
                        continue;
                    }

                    percents[answerIndex]++;
                    total++;
                }
            }

            // Shares are taken over all selections, not over voters. Masks marking answers 0 and 1
            // from one user and 0 from another give counts 2, 1, 0, a total of 3 and shares 0.667,
            // 0.333, 0. With no selections the zero list is returned, so there is no division by
            // zero.
            return total > 0f ? percents.ConvertAll(p => p / total) : percents;
        }

        private List<float> GetBlankPercents() => new List<float>(Array.ConvertAll(Settings.Answers, _ => 0f));
    }
}
