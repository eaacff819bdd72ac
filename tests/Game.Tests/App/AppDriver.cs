using System;
using System.Linq;
using PrinoNo.AssFramework.Runtime.App.Screens;
using SelviVio.Runtime.Core.Services.Firebase;
using SelviVio.Runtime.Core.Services.Firebase.Model.Data;
using Start;
using TMPro;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Game.Tests.App
{
    /// <summary>
    /// Boots the program and uses its active screens as a user would. A path is a hierarchy path as the start's
    /// console shows it, or its end ("messagePopup/buttonOk", "buttonNext").
    /// </summary>
    public static class AppDriver
    {
        public const int FramesPerAction = 5;

        /// <summary>
        /// Starts the program as a new process would (the program's statics fresh, no account held from an earlier
        /// run); `server` changes the server's data after the shipped data is in and before the program reads it.
        /// </summary>
        public static void Boot(Action server = null)
        {
            ProgramStatics.Reset();
            typeof(FirebaseService).GetProperty(nameof(FirebaseService.Account)).SetValue(null, new AccountData());
            Startup.Boot();
            server?.Invoke();
            EngineLoop.Frames(FramesPerAction);
        }

        /// <summary>
        /// The names of the active screens (one while a single app shows its screens).
        /// </summary>
        public static string CurrentScreen =>
            string.Join(",", Object.FindObjectsOfType<BaseScreen>().Select(s => s.GetType().Name).OrderBy(n => n));

        public static void Click(string path)
        {
            Program.Click(Program.Find(path));
            EngineLoop.Frames(FramesPerAction);
        }

        public static void Type(string path, string text)
        {
            Program.Type(Program.Find(path), text);
        }

        /// <summary>
        /// Types into each (path, text) pair, then clicks the given button.
        /// </summary>
        public static void Fill(string button, params (string path, string text)[] fields)
        {
            foreach (var (path, text) in fields) Type(path, text);
            Click(button);
        }

        public static string Text(string path) => Program.Find(path).GetComponent<TMP_Text>().text;

        public static string InputText(string path) => Program.Find(path).GetComponent<TMP_InputField>().text;

        public static bool IsShown(string path)
        {
            try
            {
                return Program.Find(path) != null;
            }
            catch (ArgumentException)
            {
                return false;
            }
        }
    }
}
