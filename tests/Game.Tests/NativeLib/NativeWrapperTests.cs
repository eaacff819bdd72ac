/*
 * Exercises the native wrapper and its button-driven components: permission requests answered on
 * later frames, the file chooser's empty result, a web view placed over a RectTransform and
 * removed on disable, and the file saver writing bytes or moving a file. Private fields are read
 * and written through reflection, and components are wired while their object is inactive.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using ICODES.STUDIO.WWebView;
using PrinoNo.NativeLib.Runtime;
using PrinoNo.NativeLib.Runtime.Components;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.NativeLib
{
    public class NativeWrapperTests : EngineTest
    {
        /// <summary>
        /// Reads and writes private instance fields by name; a wrong name makes GetField return
        /// null and the call throw.
        /// </summary>
        private static void SetField(object target, string name, object value) =>
            target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);

        private static T GetField<T>(object target, string name) =>
            (T)target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);

        /// <summary>
        /// The object starts inactive so that _button is in place before activation runs the
        /// component's enable logic.
        /// </summary>
        private static (GameObject, Button, T) WithButton<T>() where T : MonoBehaviour
        {
            var gameObject = NewObject(typeof(T).Name, active: false);
            var button = gameObject.AddComponent<Button>();
            var component = gameObject.AddComponent<T>();
            SetField(component, "_button", button);
            gameObject.SetActive(true);
            return (gameObject, button, component);
        }

        [Theory]
        [InlineData("Camera", false)]
        [InlineData("Microphone", false)]
        [InlineData("StorageWrite", true)]
        public void PermissionOfUnknownStatusIsRequestedAndAnsweredOnTheMainLoop(string permission, bool granted)
        {
            var answers = new List<bool>();
            Action onSuccess = () => answers.Add(true);
            Action onFail = () => answers.Add(false);

            switch (permission)
            {
                case "Camera": NativeWrapper.RequestCamera(onSuccess, onFail); break;
                case "Microphone": NativeWrapper.RequestMicrophone(onSuccess, onFail); break;
                default: NativeWrapper.RequestStorageWrite(onSuccess, onFail); break;
            }
            // Nothing is answered during the request call itself; the answer comes only once
            // frames have run.
            Assert.Empty(answers);

            EngineLoop.Frames(2);
            // Camera and microphone are refused and storage writing is granted, each answered
            // exactly once.
            Assert.Equal(new[] { granted }, answers);
        }

        [Fact]
        public void FileChooserAnswersEachClickWithAnEmptyPathWhileEnabled()
        {
            var (gameObject, button, chooser) = WithButton<NativeFileChooser>();
            var chosen = new List<string>();
            chooser.OnChosen += chosen.Add;

            button.onClick.Invoke();
            // A disable and enable cycle between the clicks shows that the chooser still answers
            // afterwards.
            gameObject.SetActive(false);
            gameObject.SetActive(true);
            button.onClick.Invoke();

            Assert.Equal(new[] { string.Empty, string.Empty }, chosen);
        }

        [Fact]
        public void WebViewIsShownOverTheRectAndRemovedOnDisable()
        {
            var area = new GameObject("Area", typeof(RectTransform));
            var rect = (RectTransform)area.transform;
            // With pivot zero, position (100, 200) is the rect's lower-left corner, and the
            // 800x400 size extends up and to the right from it.
            rect.pivot = Vector2.zero;
            rect.sizeDelta = new Vector2(800, 400);
            rect.position = new Vector3(100, 200, 0);
            var host = NewObject("Host", active: false);
            host.AddComponent<NativeWebView>().Set(rect, "https://example.invalid/page");

            host.SetActive(true);
            var view = area.GetComponent<WWebView>();
            Assert.NotNull(view);
            // The x margin is the left edge 100 and w is the bottom edge 200; the two middle
            // values are the gaps from the rect's far edges to the screen's edges.
            Assert.Equal(new Vector4(100, 480, 1020, 200), GetField<Vector4>(view, "_margin"));
            Assert.Equal("https://example.invalid/page", GetField<string>(view, "_url"));

            host.SetActive(false);
            EngineLoop.Frame();
            Assert.Null(area.GetComponent<WWebView>());
        }

        [Theory]
        [InlineData(true, false, true)]
        [InlineData(false, false, true)]
        [InlineData(false, true, false)]
        public void FileSaverWritesBytesOrMovesTheSourceFile(bool fromBytes, bool targetExists, bool saved)
        {
            // Each run works in its own temporary folder, which the finally block deletes whether
            // or not an assertion fails.
            var folder = Path.Combine(Path.GetTempPath(), "native-saver-" + Guid.NewGuid().ToString("N"));
            var source = Path.Combine(folder, "source.png");
            var target = Path.Combine(folder, "out", "saved.png");
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.WriteAllBytes(source, new byte[] { 9 });
            if (targetExists) File.WriteAllBytes(target, new byte[] { 0 });
            try
            {
                var (_, button, saver) = WithButton<NativeFileSaver>();
                var results = new List<bool>();
                saver.OnResult += results.Add;
                if (fromBytes) saver.Set(new byte[] { 1, 2 }, target);
                else saver.Set(source, target);

                button.onClick.Invoke();

                // Writing bytes saves them and keeps the source. Moving to a free path relocates
                // the source's single byte 9 and removes the source. Moving onto an existing file
                // reports false and leaves both files as they were.
                Assert.Equal(new[] { saved }, results);
                Assert.Equal(fromBytes ? new byte[] { 1, 2 } : targetExists ? new byte[] { 0 } : new byte[] { 9 }, File.ReadAllBytes(target));
                Assert.Equal(fromBytes || targetExists, File.Exists(source));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void FileSaverForgetsItsFileWhenDisabled()
        {
            var (gameObject, button, saver) = WithButton<NativeFileSaver>();
            var results = new List<bool>();
            saver.OnResult += results.Add;
            // Disabling and enabling drops the pending bytes, so the click raises no OnResult at
            // all, neither true nor false.
            saver.Set(new byte[] { 1 }, Path.Combine(Path.GetTempPath(), "never-" + Guid.NewGuid().ToString("N"), "x.bin"));

            gameObject.SetActive(false);
            gameObject.SetActive(true);
            button.onClick.Invoke();

            Assert.Empty(results);
        }
    }
}
