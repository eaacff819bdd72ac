/*
 * Checks that an activities admin can point a presentation at a text file of slide locations and
 * then page through the slides. The file lists one plain local path and one file URI. After the
 * admin wakes the activity, the world's screen shows the first slide, and the presenter's next
 * button moves it to the second. ScreenSlide reads the texture size of the RawImage under the
 * presentation visualizer, so the two slides are told apart by their pixel sizes, 64×48 and 80×60.
 */
using System;
using System.IO;
using SelviVio.Runtime.Activities.Modules.Presentations.Components.Visualizers;
using SelviVio.Runtime.Core.Constants;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.App.AppDriver;
using static Game.Tests.App.GameDriver;
using Object = UnityEngine.Object;

namespace Game.Tests.Activities
{
    /// <summary>
    /// A presentation run by an admin: its slides listed in a local file, shown on the screen in the world and paged
    /// from the presenter's panel.
    /// </summary>
    public class PresentationTests : EngineTest
    {
        /// <summary>
        /// The size of the slide that the world's screen shows, or null while it shows none.
        /// </summary>
        private static (int, int)? ScreenSlide()
        {
            // Each null-conditional step gives null when there is no visualizer, no RawImage or no
            // texture, and the method then returns null.
            Texture slide = Object.FindObjectOfType<PresentationVisualizer>()?.GetComponentInChildren<RawImage>()?.texture;
            return slide == null ? ((int, int)?)null : (slide.width, slide.height);
        }

        [Fact]
        public void Presentation_SlidesListedInALocalFile_ShowOnTheWorldsScreen_AndThePresenterPagesThem()
        {
            string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            string first = Path.Combine(folder, "1.png"), second = Path.Combine(folder, "2.png"), list = Path.Combine(folder, "slides.txt");
            File.WriteAllBytes(first, new Texture2D(64, 48).EncodeToPNG());
            File.WriteAllBytes(second, new Texture2D(80, 60).EncodeToPNG());
            File.WriteAllText(list, first + "\n" + new Uri(second).AbsoluteUri + "\n");
            EnterGame(Roles(PlayerRoleIds.ActivitiesAdmin));
            Press(KeyCode.O);
            Click("buttonActivitiesPresentation");
            Click("itemPrefab/buttonSettings");
            Fill("PresentationSettingsSubview/buttonSend", ("PresentationSettingsSubview/inputFieldSlidesUrl", list));
            Click("PresentationSettingsSubview/buttonBackground");
            // Once the settings are sent but before the activity is woken, the presenter's button
            // is not shown and the screen shows no slide.
            Assert.False(IsShown("PresentationButtonItem/button"));
            Assert.Null(ScreenSlide());

            Click("itemPrefab/buttonWakeUp");
            Wait(2);
            Click("adminParentSubview/buttonBackground");
            Click("PresentationButtonItem/button");
            // The first listed file is the one shown first.
            Assert.Equal((64, 48), ScreenSlide());

            Click("presentationsTopSubview/buttonNext");
            Wait(1);
            // The folder is removed after the one-second wait but before the checks, so the second
            // slide must already have been read during that wait.
            Directory.Delete(folder, true);
            // The index reads as current over total, here the second of two listed slides.
            Assert.Equal("2 / 2", Text("presentationsTopSubview/textSlideIndex"));
            Assert.Equal((80, 60), ScreenSlide());
        }
    }
}
