/*
 * Single-question picture poll in which each picture answer becomes a pooled item. Choosing one
 * locks the other items, shows that answer's own result text and reveals the OK button that closes
 * the popup. Nothing is sent anywhere; the result is shown only locally.
 */
using System.Collections.Generic;
using SelviVio.Runtime.Activities.Modules.Polls.Components.Items.Common;
using SelviVio.Runtime.Activities.Modules.Polls.Model.Data.Common;
using SelviVio.Runtime.Core.Modules.Localization.Components.Localizers;
using SelviVio.Runtime.Core.Subviews;
using UnityEngine;
using UnityEngine.UI;
using PrinoNo.CoreLib.Runtime.Patterns.Pool;

namespace SelviVio.Runtime.Activities.Modules.Polls.Subviews
{
    public class PicturesPollSubview : BasePopupSubview
    {
        [SerializeField] private Transform _transformItemsContainer=null;
        [SerializeField] private TextProLocalizer _textQuestion=null;
        [SerializeField] private TextProLocalizer _textResult=null;
        [SerializeField] private Button _buttonOk=null;
        [SerializeField] private PictureAnswerItem _itemPrefab=null;
        
        private readonly List<PictureAnswerItem> _items=new List<PictureAnswerItem>();
        
        private PicturesPollData _data;

        public void Show(PicturesPollData data)
        {
            _data = data;
            
            // The OK button and result text are reset before opening, so a reused popup starts
            // without the previous answer.
            _buttonOk.gameObject.SetActive(false);
            _textQuestion.ChangeId(_data._question);
            _textResult.ResetText();

            Show();
        }

        protected override void Awake()
        {
            // Bound here, once, so that repeated showings do not add more Hide listeners.
            _buttonOk.onClick.AddListener(Hide);
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            RecreateItems();
        }

        /// <summary>
        /// Empty override, so the base per-frame update never runs for this popup.
        /// </summary>
        protected override void Update()
        {
        }

        private void RecreateItems()
        {
            // Rebuilt on every enable from the current data. Item indexes match positions in
            // _pictureAnswers, so AnswerSelectedHandler can look results up by index.
            PoolPrefabs.ReleaseAndClear(_items,_itemPrefab, _transformItemsContainer);

            for (var i = 0; i < _data._pictureAnswers.Count; i++) AddItem(_data._pictureAnswers[i], i);
        }

        private void AddItem(PicturesPollData.PictureAnswer pictureAnswer,int index)
        {
            var pictureAnswerItem = PoolPrefabs.Get(_itemPrefab, _transformItemsContainer);
            pictureAnswerItem.Set(pictureAnswer._sprite,Color.white,index,AnswerSelectedHandler);
            _items.Add(pictureAnswerItem);
        }

        private void AnswerSelectedHandler(int index)
        {
            _items.FindAll(i => i.Index != index).ForEach(i=>i.TurnOffInteract());
            _textResult.ChangeId(_data._pictureAnswers[index]._result);
            _buttonOk.gameObject.SetActive(true);
        }
    }
}
