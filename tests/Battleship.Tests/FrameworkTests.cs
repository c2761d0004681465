/*
 * Exercises framework services that the game itself never calls: the event bus, the scene's
 * message box and loading overlay, delayed coroutine execution, file storage with encryption,
 * PlayerPrefs serialization with save-version upgrades, and web GET. Each test starts a Play,
 * which uses a fresh save folder and captures console output into Output. Frames advance only
 * through "wait" lines, so coroutines, UI and callbacks move forward between the assertions. All
 * the tests share the engine's singletons, and the "Engine" collection runs them one at a time.
 */
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization.Formatters.Binary;
using FENLEREN.Core;
using FENLEREN.UI;
using FENLEREN.Utils;
using UnityEngine;
using Xunit;

namespace Battleship.Tests
{
    /// The framework calls the game itself does not make, each made by the test as a caller would,
    /// inside the started game.
    [Collection("Engine")]
    public class FrameworkTests
    {
        /// <summary>
        /// Lets the test register a listener by enum value, then reach it by sending the enum's
        /// name as a string.
        /// </summary>
        enum ETestEvent { ScoreChanged }

        [Fact]
        public void EventManagerSendsToRegisteredListenersUntilUnregistered()
        {
            // One second in, the main menu is not up yet, so Instance is still the null manager:
            // it takes the registration and the send but delivers nothing.
            new Play().Run("wait 1");
            Assert.IsType<NullEventManager>(EventManager.Instance);
            var dropped = new List<object>();
            EventManager.Instance.RegisterListener("ProfileSaved", dropped.Add);
            EventManager.Instance.SendEvent("ProfileSaved", "P0");
            Assert.Empty(dropped);

            // Once on the main menu, Instance is the real manager.
            Play play = Play.OnMainMenu();
            IEventManager events = EventManager.Instance;
            Assert.IsType<EventManager>(events);
            var byName = new List<object>();
            var byEnum = new List<object>();
            // Both listeners are kept in variables, so the very instance that was registered is
            // the one passed to unregister.
            UnityEngine.Events.UnityAction<object> nameListener = byName.Add;
            UnityEngine.Events.UnityAction<object> enumListener = byEnum.Add;
            events.RegisterListener("ProfileSaved", nameListener);
            events.RegisterListener(ETestEvent.ScoreChanged, enumListener);

            events.SendEvent("ProfileSaved", "P1");
            events.SendEvent(ETestEvent.ScoreChanged.ToString(), 7);
            // No listener has this name, so the manager logs the "has no receiver" line checked at
            // the end.
            events.SendEvent("Nobody");
            events.UnregisterListener("ProfileSaved", nameListener);
            events.UnregisterListener(ETestEvent.ScoreChanged, enumListener);
            // These sends come after unregistering and must not arrive, so each list holds only
            // its first value ("P1", 7).
            events.SendEvent("ProfileSaved", "P2");
            events.SendEvent(ETestEvent.ScoreChanged.ToString(), 8);

            Assert.Equal(new object[] { "P1" }, byName);
            Assert.Equal(new object[] { 7 }, byEnum);
            Assert.Contains("SendEvent 'Nobody' has no receiver!", play.Output.ToString());
        }

        [Fact]
        public void TheScenesMessageBoxClosesOnItsButtonAndItsLoadingOverlayShowsAndHides()
        {
            Play play = Play.OnMainMenu();
            // The name "Missing" gives no box, so the call returns null, while "Info" below opens
            // one.
            Assert.Null(MessageBoxController.Instance.ShowMessageBox("Missing", "text"));
            MessageBox box = MessageBoxController.Instance.ShowMessageBox("Info", "Profile saved", "Save");
            string clicked = null;
            box.OnButtonClicked += (mb, name) => clicked = name;
            // A short wait lets the box draw before Screen is read; the second argument is the
            // text and the third the title.
            play.Run("wait 0.1");
            Assert.Contains("Text: Profile saved", play.Screen);
            Assert.Contains("Title: Save", play.Screen);

            play.Run("tap OKButton");
            Assert.Equal("OK", clicked);
            // Unity's equality treats a destroyed object as null, so this confirms the button
            // closed and destroyed the box.
            Assert.True(box == null);
            Assert.DoesNotContain("Profile saved", play.Screen);

            GameObject overlay = LoadingOverlayController.Instance.transform.Find("DefaultOverlay").gameObject;
            // Showing the overlay with "Blocking" leaves DefaultOverlay inactive, while Show()
            // with no argument activates it after a frame's wait.
            LoadingOverlayController.Instance.Show("Blocking");
            Assert.False(overlay.activeSelf);
            LoadingOverlayController.Instance.Show();
            play.Run("wait 0.1");
            Assert.True(overlay.activeSelf);
            LoadingOverlayController.Instance.Hide();
            Assert.False(overlay.activeSelf);
        }

        [Fact]
        public void DelayedExecuteRunsTheActionThenTheCallbackAfterTheirWaits()
        {
            Play play = Play.OnMainMenu();
            var calls = new List<string>();
            // The action runs after 0.5 s, so at 0.4 s the list is empty and at 0.6 s it holds
            // only "action"; by 1.6 s the callback's 1 s wait has also passed.
            CoroutineExecutor.Instance.DelayedExecute(() => calls.Add("action"), 0.5f, () => calls.Add("callback"), 1f);

            play.Run("wait 0.4");
            Assert.Empty(calls);
            play.Run("wait 0.2");
            Assert.Equal(new[] { "action" }, calls);
            play.Run("wait 1");
            Assert.Equal(new[] { "action", "callback" }, calls);
        }

        [Fact]
        public void SecureStorageSavesLoadsAndDecryptsWhatItEncrypted()
        {
            Play play = Play.OnMainMenu();
            const string json = "{\"stars\":12}";

            // Save writes the file into the play's save folder; loading a name that was never
            // saved gives an empty string, not null.
            SecureStorage.Save("profile.sav", json);
            Assert.True(File.Exists(Path.Combine(play.SaveFolder, "profile.sav")));
            Assert.Equal(json, SecureStorage.Load("profile.sav"));
            Assert.Equal(string.Empty, SecureStorage.Load("none.sav"));

            string encrypted = SecureStorage.Encrypt(json);
            Assert.NotEqual(json, encrypted);
            Assert.Equal(json, SecureStorage.Decrypt(encrypted));
        }

        [Fact]
        public void PlayerPrefsSerializerSavesLoadsAndBringsOldSavesForward()
        {
            Play.OnMainMenu();
            var scores = new Dictionary<string, int> { { "won", 3 }, { "lost", 1 } };

            // The serializer stores the value under the encrypted key, not the plain one. The
            // check on that key only works because Encrypt gives the same output for the same
            // input each time.
            PlayerPrefsSerializer.Save("scores", scores);
            Assert.False(PlayerPrefs.HasKey("scores"));
            Assert.True(PlayerPrefs.HasKey(SecureStorage.Encrypt("scores")));
            Assert.Equal(scores, PlayerPrefsSerializer.Load<Dictionary<string, int>>("scores"));
            // A key that was never saved loads as null.
            Assert.Null(PlayerPrefsSerializer.Load<Dictionary<string, int>>("nothing"));

            // A save of the previous version: plain base64 under the plain key.
            var stream = new MemoryStream();
            // Builds a save in the previous version's form: BinaryFormatter bytes, base64-encoded,
            // under the plain key.
            new BinaryFormatter().Serialize(stream, new List<int> { 4, 2 });
            PlayerPrefs.SetString("fleet", Convert.ToBase64String(stream.ToArray()));
            // Sets the versions so Load treats the plain-key save as older and upgrades it. The
            // finally block puts them back to 1, 1 for later tests.
            PlayerPrefsSerializer.SetSaveVersions(1, 2);
            try
            {
                Assert.Equal(new List<int> { 4, 2 }, PlayerPrefsSerializer.Load<List<int>>("fleet"));
                // The first load removes the plain key; the second load still returns the list, so
                // the first one wrote it back in the current form.
                Assert.False(PlayerPrefs.HasKey("fleet"));
                Assert.Equal(new List<int> { 4, 2 }, PlayerPrefsSerializer.Load<List<int>>("fleet"));
            }
            finally
            {
                PlayerPrefsSerializer.SetSaveVersions(1, 1);
            }
        }

        [Fact]
        public void WebGetGivesThePageOrTheEmptyResult()
        {
            Play play = Play.OnMainMenu();
            // The listener answers a single request with the page and then closes the response.
            int port = _FreePort();
            using var server = new HttpListener();
            server.Prefixes.Add($"http://127.0.0.1:{port}/");
            server.Start();
            server.BeginGetContext(result =>
            {
                HttpListenerContext context = server.EndGetContext(result);
                byte[] page = System.Text.Encoding.UTF8.GetBytes("news of the fleet");
                context.Response.OutputStream.Write(page, 0, page.Length);
                context.Response.Close();
            }, null);

            string served = null;
            string failed = null;
            Web.Get($"http://127.0.0.1:{port}/news", text => served = text);
            // A second free port has nothing listening on it, so this request fails: its callback
            // gets an empty string and the game logs "returned error".
            Web.Get($"http://127.0.0.1:{_FreePort()}/news", text => failed = text);
            // The requests run in real time, beside the frames.
            for (int i = 0; i < 250 && (served == null || failed == null); i++)
            {
                // Each loop sleeps 20 ms of real time and then runs 0.1 s of frames. It stops once
                // both callbacks have arrived, or after 250 rounds (about 5 s of sleep).
                Thread.Sleep(20);
                play.Run("wait 0.1");
            }

            Assert.Equal("news of the fleet", served);
            Assert.Equal(string.Empty, failed);
            Assert.Contains("returned error", play.Output.ToString());
        }

        /// <summary>
        /// Binding to port 0 makes the system pick an unused loopback port; the listener is stopped
        /// so the caller can use that port number.
        /// </summary>
        static int _FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
