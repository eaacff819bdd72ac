/*
 * Rebuilds a saved flipchart layout for display. It clears any cards left in the working zone,
 * then for each saved entry clones the chosen template card at its stored anchored position. The
 * entries are parallel lists: IndexesOfUserCards[k] picks the template, and CardsPositionsX/Y[k]
 * and CardsResults[k] belong to the k-th placed card. Correct and wrong markers and counts appear
 * only when results were recorded. The team name, the question and an optional background are then
 * set.
 */
using System.Collections.Generic;
using System.Linq;
using SelviVio.Runtime.Activities.Modules.Flipchart.Model.Data;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SelviVio.Runtime.Activities.Modules.Flipchart.Components
{
    public class FlipchartResultsVisualizer : MonoBehaviour
    {
        [SerializeField] private Transform _workingZoneParent = default;
        [SerializeField] private Image _backgroundImage = default;
        [SerializeField] private TMP_Text _textTeam = default;
        [SerializeField] private TMP_Text _textQuestion = default;
        [SerializeField] private TMP_Text _textCorrectsCount = default;
        [SerializeField] private TMP_Text _textWrongCount = default;
        [SerializeField] private GameObject _resultParent = default;

        private List<FlipchartCard> _initialCards;
        private FlipchartResultsData _data;

        public void Initialize(List<FlipchartCard> initialCards, Sprite[] backgrounds, string teamName, string question, 
            FlipchartResultsData data)
        {
            _initialCards = initialCards;
            _data = data;
            
            
            // Removes the cards from an earlier Initialize call. Unity's Destroy takes effect at
            // the end of the frame.
            foreach (var _card in _workingZoneParent.GetComponentsInChildren<FlipchartCard>())
            {
                Destroy(_card.gameObject);
            }

            // An empty results list means correctness was not counted, so the counters panel is
            // hidden and each card's result is set to null.
            var isShowingResults = _data.CardsResults.Count > 0;
            
            _resultParent.SetActive(isShowingResults);

            var counter = 0;
            foreach (var index in _data.IndexesOfUserCards)
            {
                var newCard = Instantiate(_initialCards[index], _workingZoneParent, false);

                var newCardRectTransform = newCard.GetComponent<RectTransform>();

                // Uses the same top-left anchors as the editor, so the stored anchored positions
                // land where the cards were placed.
                newCardRectTransform.anchorMin = Vector2.up;
                newCardRectTransform.anchorMax = Vector2.up;
                newCardRectTransform.anchoredPosition = new Vector2(_data.CardsPositionsX[counter], _data.CardsPositionsY[counter]);
                
                if (isShowingResults)
                {
                    newCard.SetResult(_data.CardsResults[counter]);
                }
                else
                {
                    newCard.SetResult(null);
                }

                counter++;
            }

            if (isShowingResults)
            {
                // Example: results [true, false, true] give 2 correct and 3 - 2 = 1 wrong.
                var correctsCount = _data.CardsResults.Count(r => r);
                _textCorrectsCount.text = correctsCount.ToString();
                _textWrongCount.text = (_data.CardsResults.Count - correctsCount).ToString();
            }

            // The background is hidden when there are no sprites or the saved index is -1.
            // Otherwise the saved index picks the sprite.
            if (backgrounds == null ||
                backgrounds.Length == 0 ||
                data.BackgroundSpriteIndex == -1)
            {
                _backgroundImage.enabled = false;
            }
            else
            {
                _backgroundImage.enabled = true;
                _backgroundImage.sprite = backgrounds[data.BackgroundSpriteIndex];
            }

            _textTeam.text = teamName;
            _textQuestion.text = question;
        }
    }
}
