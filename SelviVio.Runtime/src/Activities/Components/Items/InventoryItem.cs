/*
 * Shows one inventory item of the component's activity: its current count and two circle graphics
 * filled from production and can-apply progress. Update polls the item data every frame but writes
 * to the UI only when a value changed, using the cached last values. Pressing the button, or any
 * user action from InputModule when that option is set, applies the item through InventoryModel if
 * it can be applied.
 */
using SelviVio.Runtime.Activities.Models.Inventory;
using SelviVio.Runtime.Activities.Models.Inventory.Interfaces;
using SelviVio.Runtime.Libs.InputLib.Modules.Input;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using PrinoNo.UILib.Runtime.Components.Graphics;

namespace SelviVio.Runtime.Activities.Components.Items
{
    public class InventoryItem : BaseActivityComponent
    {
        /// <summary>
        /// Starts below any real count so the first Update always writes the text.
        /// </summary>
        int _lastCurrentNum = int.MinValue;
        IInventoryItemReadonly _itemData;
        int _lastProductionAngle;
        int _lastCanApplyAngle;

        [SerializeField]
        int _itemId;

        [SerializeField]
        BaseCircleGraphic _circleProductionProgress;

        [SerializeField]
        BaseCircleGraphic _circleCanApplyProgress;
        
        [SerializeField]
        TMP_Text _textCurrentNum;

        [SerializeField]
        Button _buttonApply;

        [SerializeField]
        GameObject _gameObjectNumContainer;

        [SerializeField]
        bool _useUserAction;

        void OnEnable()
        {
            InitValues();
            InitNumContainerState();
            AddHandlers();
        }

        void OnDisable()
        {
            RemoveHandlers();
        }

        void Update()
        {
            UpdateCurrentNumIfNeed();
            UpdateProgressIfNeed(_circleProductionProgress, _itemData.ProductionProgress,
                ref _lastProductionAngle);
            UpdateProgressIfNeed(_circleCanApplyProgress, _itemData.CanApplyProgress,
                ref _lastCanApplyAngle);
        }

        void InitValues()
        {
            _itemData = InventoryModel.GetInventoryItem(ActivityId, _itemId);
            // Cached angles are seeded from what the graphics already show, so unchanged progress
            // causes no write.
            _lastProductionAngle = (int) _circleProductionProgress.AngleFill;
            _lastCanApplyAngle = (int) _circleCanApplyProgress.AngleFill;
        }

        void InitNumContainerState()
        {
            // The count is hidden for items that can hold at most one.
            _gameObjectNumContainer.SetActive(_itemData.MaxNum > 1);
        }

        void AddHandlers()
        {
            _buttonApply.onClick.AddListener(HandleClickOrUserAction);
            if (_useUserAction)
                InputModule.OnUserActionChanged += UserActionHandler;
        }

        void RemoveHandlers()
        {
            _buttonApply.onClick.RemoveListener(HandleClickOrUserAction);
            if (_useUserAction)
                InputModule.OnUserActionChanged -= UserActionHandler;
        }

        void UpdateCurrentNumIfNeed()
        {
            int currentNum = _itemData.CurrentNum;
            if (currentNum == _lastCurrentNum)
                return;
            _textCurrentNum.text = currentNum.ToString();
            _lastCurrentNum = currentNum;
        }

        void UserActionHandler()
        {
            // Acts only when some user action is active after the change, so a change to none does
            // nothing.
            if (InputModule.IsAnyUserAction)
                HandleClickOrUserAction();
        }

        void HandleClickOrUserAction()
        {
            if (_itemData.CanApply)
                InventoryModel.ApplyInventoryItem(ActivityId, _itemId);
        }

        static void UpdateProgressIfNeed(BaseCircleGraphic circle, float progress, ref int lastAngle)
        {
            // Progress becomes whole degrees by truncation: 0.5 gives 180, 0.999 gives 359, so
            // changes under one degree cause no redraw.
            int angle = (int) (progress * 360f);
            if (angle == lastAngle)
                return;
            circle.AngleFill = angle;
            lastAngle = angle;
        }
    }
}
