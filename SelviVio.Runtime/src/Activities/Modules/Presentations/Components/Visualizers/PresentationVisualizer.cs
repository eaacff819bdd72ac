/*
 * Shows one activity's presentation by feeding its slide list and its shared server record to a
 * SlideVisualizer. While enabled, it listens to two streams. Stored server activity data carries
 * the slide index, caption and timing. Volatile data carries the presenter's pointer. On enable it
 * prepares the local server record and pushes it through the same handler that server updates use,
 * so the first frame matches later updates. Both handlers ignore data that belongs to other
 * activity ids.
 */
using SelviVio.Runtime.Activities.Model.Utils;
using SelviVio.Runtime.Activities.Modules.Presentations.Model.Data;
using SelviVio.Runtime.Core.Models.Activities;
using SelviVio.Runtime.Core.Models.Activities.EnumAttributes;
using SelviVio.Runtime.Core.Systems.Communication;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Stored.Activity;
using UnityEngine;
using UnityEngine.Serialization;
using PrinoNo.EnumLib.Runtime.Model.Interfaces;

namespace SelviVio.Runtime.Activities.Modules.Presentations.Components.Visualizers {
    public sealed class PresentationVisualizer : MonoBehaviour, IWithEnumAttributes {
        [ActivityEnum]
        [FormerlySerializedAs("_gameId")]
        [SerializeField]
        private int _activityId;
        [FormerlySerializedAs("_slideItem")]
        [SerializeField]
        private SlideVisualizer _slideVisualizer;

        private void OnEnable() {
            CommunicationSystem.Data.AddHandler<PresentationVolatileData>(PresentationVolatileHandler);
            ActivitiesModel.DataEvents.AddHandler<UniversalServerActivityData>(PresentationServerHandler);
            StartVisualization();
        }

        private void OnDisable() {
            CommunicationSystem.Data.RemoveHandler<PresentationVolatileData>(PresentationVolatileHandler);
            ActivitiesModel.DataEvents.RemoveHandler<UniversalServerActivityData>(PresentationServerHandler);
        }

        private void StartVisualization() {
            // Gets the locally cached record for this activity, creating it if it does not exist
            // yet.
            var dataServer = ActivitiesModel.GetOrInitServer<UniversalServerActivityData>(_activityId, 0);

            // Data.Long holds the start id of the run that wrote the record. A mismatch means the
            // record is from an earlier run, so the index is reset to 0 and the caption to empty.
            if (dataServer.Data.Long != ActivityTimeUtil.GetActivityStartId(_activityId)) {
                dataServer.Data.IntArray = new[] {
                    0
                };
                dataServer.Data.StringArray = new[] {
                    string.Empty
                };
            }

            // Stamps the record with this id so that the handler call below passes its id check.
            dataServer.ActivityId = _activityId;
            PresentationServerHandler(dataServer);
        }

        private void PresentationServerHandler(UniversalServerActivityData data) {
            // Slides are fetched again on every update. They can be null until the module has
            // loaded them, and SlideVisualizer skips null or empty lists.
            if (data.ActivityId == _activityId) {
                var slides = PresentationsModule.GetSlidesOrNull(_activityId);
                _slideVisualizer.UpdateSlideView(slides, data);
            }
        }

        /// <summary>
        /// Pointer updates for other activities are dropped, so several visualizers can run side by
        /// side.
        /// </summary>
        private void PresentationVolatileHandler(PresentationVolatileData data) {
            if (data.ActivityId == _activityId) {
                _slideVisualizer.UpdatePointerView(data);
            }
        }
    }
}
