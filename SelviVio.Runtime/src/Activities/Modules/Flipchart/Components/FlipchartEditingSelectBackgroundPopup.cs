/*
 * Builds one selectable button per background sprite from a template button and tracks the chosen
 * index, with -1 meaning none. Initialize destroys the buttons from an earlier call, resets the
 * selection, clones the template under the template's own parent and hides every "Frame"
 * highlight. Clicking a button selects it, shows its frame and raises OnSpriteChanged.
 * SetNewSpriteWithoutNotify applies a selection received from elsewhere with the same highlight
 * but no event. The exit button only deactivates this popup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace SelviVio.Runtime.Activities.Modules.Flipchart.Components
{
    public class FlipchartEditingSelectBackgroundPopup : MonoBehaviour
    {
        [SerializeField] private Transform _buttonPrefab = default;
        [SerializeField] private Button _buttonExit = default;
        
        public int SelectedSprite { get; private set; } = -1;
        /// <summary>
        /// Starts with an empty handler, so raising the event never finds it without subscribers.
        /// </summary>
        public event Action<int> OnSpriteChanged = _ => { };
        
        private List<GameObject> _instantiatedButtons = new List<GameObject>();

        private void Awake()
        {
            _buttonExit.onClick.AddListener(OnButtonExitClick);
        }

        public void Initialize(Sprite[] spritesBackground)
        {
            foreach (var _button in _instantiatedButtons)
            {
                Destroy(_button);
            }
            _instantiatedButtons.Clear();

            SelectedSprite = -1;

            var counter = 0;
            
            foreach (var _sprite in spritesBackground)
            {
                var item = Instantiate(_buttonPrefab, _buttonPrefab.parent, false);
                item.GetComponent<Image>().sprite = _sprite;
                var button = item.GetComponent<Button>();
                
                // Each lambda gets its own copy of the index. Capturing counter itself would give
                // every button the loop's final value.
                var closureCounter = counter;
                button.onClick.AddListener(() => OnButtonClick(closureCounter, true));
                
                item.gameObject.SetActive(true);
                _instantiatedButtons.Add(item.gameObject);

                counter++;
            }

            DisableAllFrames();
        }

        private void DisableAllFrames()
        {
            foreach (var frame in _instantiatedButtons)
            {
                // Each button clone must have a child named "Frame" with an Image; its enabled
                // state is the selection highlight.
                frame.transform.Find("Frame").GetComponent<Image>().enabled = false;
            }
        }

        private void OnButtonClick(int index, bool notify)
        {
            // Choosing the current index again does nothing, so repeated syncs of the same value
            // neither redraw frames nor raise the event.
            if(SelectedSprite == index)
                return;

            SelectedSprite = index;
            
            DisableAllFrames();

            // After all frames are cleared, only the chosen button is highlighted. An index of -1
            // leaves none highlighted.
            if (index >= 0)
            {
                _instantiatedButtons[index].transform.Find("Frame").GetComponent<Image>().enabled = true;
            }

            if (notify)
            {
                OnSpriteChanged?.Invoke(SelectedSprite);
            }
        }

        public void SetNewSpriteWithoutNotify(int index)
        {
            OnButtonClick(index, false);
        }

        private void OnButtonExitClick()
        {
            gameObject.SetActive(false);
        }
    }
}
