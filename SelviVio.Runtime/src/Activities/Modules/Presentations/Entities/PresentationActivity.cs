/*
 * Activity entity that fetches a presentation's slide list while the activity is running. It
 * downloads the text file at the settings' SlidesUrl, keeps each trimmed, non-empty line as one
 * slide, and hands the list to the presentations module. A failed download is retried after
 * _tryingInterval seconds for as long as the activity keeps running. Finishing the activity
 * reports it to the module as finished.
 */
using System;
using System.Collections.Generic;
using SelviVio.Runtime.Activities.Entities;
using SelviVio.Runtime.Activities.Modules.Presentations.Model.Data;
using SelviVio.Runtime.Core.Models.Activities;
using SelviVio.Runtime.Core.Models.Activities.Enumerations;
using SelviVio.Runtime.Core.Services.Loading;
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;

namespace SelviVio.Runtime.Activities.Modules.Presentations.Entities {
    public class PresentationActivity : ActivityWithSettings<PresentationSettings> {
        private readonly List<string> _slides = new List<string>();
        [SerializeField]
        private float _tryingInterval = 3f;

        public override ActivityKind ActivityKind => ActivityKind.Presentation;

        /// <summary>
        /// The download and retry callbacks check this again, because the activity may stop before
        /// they run.
        /// </summary>
        private bool IsRunning =>
            ActivitiesModel.GetActivityState(_activityId) == ActivityState.Running;

        protected override void StartActivityRunning() {
            base.StartActivityRunning();
            StartLoadingIfCan();
        }

        protected override void FinishActivityRunning() {
            base.FinishActivityRunning();
            PresentationsModule.HandlePresentationFinished(_activityId);
        }

        private void StartLoadingIfCan() {
            // An empty or null URL means nothing is loaded and no retry is scheduled.
            if (IsRunning && !string.IsNullOrEmpty(Settings.SlidesUrl)) {
                LoadingService.Load(Settings.SlidesUrl, LoadingHandler, LoadingFailHandler);
            }
        }

        private void LoadingHandler(string text) {
            if (IsRunning) {
                // Splits on '\n' only. The Trim in UpdateSlides then removes a trailing '\r', so
                // "a.png\r\n\r\nb.mp4" gives the two slides "a.png" and "b.mp4".
                var lines = text.Split("\n"[0]);
                UpdateSlides(lines);
                PresentationsModule.HandlePresentationLoaded(_activityId, _slides);
            }
        }

        private void LoadingFailHandler() {
            if (IsRunning) {
                // The retry goes through StartLoadingIfCan, so it checks the running state and URL
                // again before loading.
                CoroutinesUtil.CallAfter(_tryingInterval, this, StartLoadingIfCan);
            }
        }

        private void UpdateSlides(IEnumerable<string> lines) {
            // The list is cleared and refilled in place, and this same instance is what
            // HandlePresentationLoaded receives.
            _slides.Clear();
            foreach (string line in lines) {
                string trimmedLine = line.Trim();

                if (trimmedLine.Length > 0) {
                    _slides.Add(trimmedLine);
                }
            }
        }
    }
}
