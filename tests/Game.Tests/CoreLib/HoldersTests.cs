/*
 * Checks that DataHolderUtil.GetAllFrom returns the data of DataHolder components under one object
 * in child order. Inactive children are included only on request, and holders outside that object
 * are ignored.
 */
using System.Linq;
using PrinoNo.CoreLib.Runtime.Patterns.DataHolder;
using UnityEngine;
using Xunit;

namespace Game.Tests.CoreLib
{
    public class HoldersTests : EngineTest
    {
        public class CardData { public string Text; }

        private class CardHolder : DataHolder<CardData> { }

        /// <summary>
        /// Sets the holder's _data text to the object's name, so the assertion can read the order
        /// off the texts.
        /// </summary>
        private static void AddCard(Transform parent, string text, bool active = true) =>
            NewObject(text, parent, active).AddComponent<CardHolder>()._data.Text = text;

        [Theory]
        [InlineData(false, "a,c")]
        [InlineData(true, "a,b,c")]
        public void GetAllFrom_CollectsDataInHierarchyOrder(bool includeInactive, string expected)
        {
            var container = NewObject("Cards");
            AddCard(container.transform, "a");
            AddCard(container.transform, "b", false);
            AddCard(container.transform, "c");
            AddCard(null, "elsewhere");

            var cards = DataHolderUtil.GetAllFrom<CardData>(container, includeInactive);

            Assert.Equal(expected, string.Join(",", cards.Select(c => c.Text)));
        }
    }
}
