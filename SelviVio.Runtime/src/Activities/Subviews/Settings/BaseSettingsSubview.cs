/*
 * Provides the base for activity settings popups. The non-generic class stores the activity id,
 * shows its name and routes the send button to HandleSend. The generic class ties this to a
 * settings type T read from the activities model. On Init, the UI is filled from received
 * settings, or else from a default T while a request is made if the local admin settings allow it;
 * arriving data for the same activity then refreshes the UI. Sending copies the UI into Data,
 * redraws from it and sends it to the server behind a loading indicator.
 */
using static SelviVio.Runtime.App.Subviews.Popups.BasicPopups;
using SelviVio.Runtime.App.Utils;
using SelviVio.Runtime.Core.Models.Activities;
using SelviVio.Runtime.Core.Models.Activities.Data;
using SelviVio.Runtime.Core.Models.Activities.EnumAttributes;
using SelviVio.Runtime.Core.Models.Local.Data;
using SelviVio.Runtime.Core.Constants;
using SelviVio.Runtime.Core.Subviews;
using SelviVio.Runtime.Core.Systems.Communication;
using PrinoNo.EnumLib.Runtime.Model;
using UnityEngine;
using UnityEngine.UI;

namespace SelviVio.Runtime.Activities.Subviews.Settings
{
    public abstract class BaseSettingsSubview<T> : BaseSettingsSubview
        where T : BaseSettings, new()
    {
        /// <summary>
        /// One default instance per closed type T, shown before real settings arrive.
        /// </summary>
        private static readonly T DefaultData = new();

        /// <summary>
        /// Looked up from the model by ActivityId on every access, so Init must have set the id
        /// first.
        /// </summary>
        protected T Data => ActivitiesModel.GetSettings<T>(ActivityId);

        private static AdminSettingsData AdminSettings => Core.Models.Local.LocalModel.GetOrInit<AdminSettingsData>(DataIds.AdminSettings);

        #region MonoBehaviour

        protected override void OnEnable()
        {
            base.OnEnable();

            ActivitiesModel.DataEvents.AddHandler<T>(HandleData);
        }
        protected override void OnDisable()
        {
            base.OnDisable();

            ActivitiesModel.DataEvents.RemoveHandler<T>(HandleData);
        }

        #endregion

        #region Public

        public override void Init(int activityId)
        {
            // The base call sets ActivityId before the UI is filled from data that depends on it.
            base.Init(activityId);

            ProcessUIFromData();
        }

        #endregion

        #region Protected

        protected abstract void SetDataFromUI();

        protected sealed override void HandleSend()
        {
            SetDataFromUI();

            // Redrawing right after writing makes the UI show the values as stored in Data.
            UpdateUIFromData();

            Loading.ShowMinimal();

            CommunicationSystem.SendServerActivity(Data, PopupsUtil.ProcessSuccess, PopupsUtil.ProcessFail);
        }

        protected abstract void SetUIFromData(T data);

        #endregion

        #region Private

        /// <summary>
        /// Hides the loading indicator shown by RequestDataIfNeed when the request fails.
        /// </summary>
        private static void RequestFailHandler(PrinoNo.FirebaseLib.Runtime.Model.Enumerations.FirebaseFail fail)
        {
            Loading.Hide();
        }

        private void ProcessUIFromData()
        {
            if (ActivitiesModel.HasReceivedSettings(ActivityId))
            {
                UpdateUIFromData();
            }
            else
            {
                SetUIFromData(DefaultData);

                RequestDataIfNeed();
            }
        }
        private void RequestDataIfNeed()
        {
            if (AdminSettings.RequestActivitySettings)
            {
                Loading.ShowMinimal();

                CommunicationSystem.RequestActivity<T>(ActivityId, DataIds.ActivitySettings, RequestFailHandler);
            }
        }
        private void HandleData(T data)
        {
            // Handlers are registered per settings type, so data for other activities of the same
            // type also arrives here and is ignored.
            if (data.ActivityId == ActivityId)
            {
                PopupsUtil.ProcessSuccess();

                UpdateUIFromData();
            }
        }
        private void UpdateUIFromData()
        {
            SetUIFromData(Data);
        }

        #endregion
    }

    public abstract class BaseSettingsSubview : BasePopupSubview
    {
        [SerializeField]
        private Button _buttonSend;

        [SerializeField]
        private TMPro.TMP_Text _textName;

        public int ActivityId { get; private set; }

        #region Public

        public virtual void Init(int activityId)
        {
            ActivityId = activityId;

            _textName.text = EnumModel.GetEnumName<ActivityEnumAttribute>(activityId);
        }

        #endregion

        #region MonoBehaviour

        protected override void OnEnable()
        {
            base.OnEnable();

            _buttonSend.onClick.AddListener(HandleSend);
        }
        protected override void OnDisable()
        {
            base.OnDisable();

            _buttonSend.onClick.RemoveListener(HandleSend);
        }

        #endregion

        #region Protected

        protected abstract void HandleSend();

        #endregion
    }
}
