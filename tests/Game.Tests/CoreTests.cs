/*
 * These tests check the message bus and the dialogs against the menus scene that the constructor
 * loads before each test. Listen puts a MessageListener on a new TestListener object and appends
 * the name of every message it hears to received, in arrival order. Tests compare received with an
 * expected sequence. Frames and EngineHost.Advance move time forward to release messages and
 * dialogs that wait for an update or for seconds.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The message bus and the dialogs (DialogManager -> "CreateDialog" -> DialogsActions -> the dialog prefab) in the menus scene.
    public class CoreTests : TestHost
    {
        readonly List<string> received = new List<string>();

        public CoreTests()
        {
            EngineHost.LoadScene(Scenes.First);
            // Four frames let the scene's objects start before any test posts or opens a dialog.
            Frames(4);
        }

        void Listen(params string[] messages)
        {
            MessageListener listener = new GameObject("TestListener").AddComponent<MessageListener>();
            // Each name gets its own action, and every action appends p.message, so one listener
            // serves all the names given.
            foreach (string m in messages) listener.AddMessageAction(m, p => received.Add(p.message));
        }

        [Fact]
        public void MessagesArriveByTheirMode()
        {
            Listen("now", "update", "late", "delayed");
            // Immediate is delivered inside PostMessage, while Update and LateUpdate wait for the
            // next frame. The delayed message needs one second of game time: nothing more after
            // 0.5 s, then it arrives by 1.1 s.
            MessengerService.Instance.PostMessage("now", MessageMode.Immediate);
            MessengerService.Instance.PostMessage("update", MessageMode.Update);
            MessengerService.Instance.PostMessage(new MessageParams("late"), MessageMode.LateUpdate);
            MessengerService.Instance.PostDelayedMessage("delayed", 1f);
            Assert.Equal(new[] { "now" }, received);
            Frames(1);
            Assert.Equal(new[] { "now", "update", "late" }, received);
            EngineHost.Advance(0.5f);
            Assert.Equal(3, received.Count);
            EngineHost.Advance(0.6f);
            Assert.Equal("delayed", received[3]);
        }

        [Fact]
        public void UnheardAndNamelessMessagesAndDestroyedListenersAreHarmless()
        {
            Listen("heard");
            MessengerService.Instance.PostMessage("nobody listens", MessageMode.Immediate);
            // A null name and a null params object must neither throw nor reach the listener.
            MessengerService.Instance.PostMessage((string)null, MessageMode.Immediate);
            MessengerService.Instance.PostMessage((MessageParams)null);
            Frames(1);
            Assert.Empty(received);
            // Destruction takes effect after a frame, after which "heard" reaches no one.
            Object.Destroy(GameObject.Find("TestListener"));
            Frames(1);
            MessengerService.Instance.PostMessage("heard", MessageMode.Immediate);
            Assert.Empty(received);
        }

        [Fact]
        public void ConfirmDialogShowsItsTextAndDeliversTheReplyOfThePressedButton()
        {
            Listen("yes", "no");
            // Each label is paired with the reply name that follows it: Delete posts "yes" and
            // Keep posts "no".
            DialogManager.Instance.ShowConfirm("Delete it?", "Delete", "yes", "Keep", "no");
            Frames(2);
            GameObject dialog = GameObject.Find("UI Root/ConfirmDialog(Clone)");
            Assert.Equal("Delete it?", dialog.GetComponent<BasicDialogActions>().messageLabel.text);
            Assert.Equal("Keep", dialog.GetComponent<BasicDialogActions>().cancelLabel.text);
            dialog.SendMessage("OnClickCancel");
            Frames(1);
            Assert.Equal(new[] { "no" }, received);
            Assert.Null(GameObject.Find("UI Root/ConfirmDialog(Clone)"));
        }

        [Fact]
        public void ChoiceDialogWithoutAReplyNameClosesQuietly()
        {
            MessageParams mp = new MessageParams("CreateDialog");
            mp["Prefab"] = MenusScene.ChoiceDialog();
            mp["Text"] = "Pick one";
            // The CreateDialog message carries the prefab and the text. The dialog exists under UI
            // Root right after the immediate post, with no frame run.
            MessengerService.Instance.PostMessage(mp, MessageMode.Immediate);
            GameObject dialog = GameObject.Find("UI Root/ChoiceDialog(Clone)");
            Assert.Equal("Pick one", dialog.GetComponent<ChoiceDialogActions>().messageLabel.text);
            dialog.SendMessage("OnClickChoiceOne"); // no ChoiceOneMessage: posts a null name
            Frames(1);
            Assert.Null(GameObject.Find("UI Root/ChoiceDialog(Clone)"));
        }

        [Fact]
        public void TimedDialogClosesItselfAfterItsSeconds()
        {
            Listen("timedDialogComplete");
            // With 2 seconds set, the dialog is still there at 1.5 s and gone by 2.2 s, having
            // posted timedDialogComplete once.
            DialogManager.Instance.ShowTimedDialog(2f, "Saved");
            Frames(2);
            Assert.NotNull(GameObject.Find("UI Root/TimedDialog(Clone)"));
            EngineHost.Advance(1.5f);
            Assert.NotNull(GameObject.Find("UI Root/TimedDialog(Clone)"));
            EngineHost.Advance(0.7f);
            Assert.Null(GameObject.Find("UI Root/TimedDialog(Clone)"));
            Assert.Equal(new[] { "timedDialogComplete" }, received);
        }

        [Fact]
        public void ImguiChoiceDialogButtonRunsItsActionWhenTapped()
        {
            bool left = false, right = false;
            DialogManager.Instance.ShowChoice("Share?", "Post to your wall", false, false, "Yes", () => left = true, "No", () => right = true);
            ChoiceDialog choice = DialogManager.Instance.GetDialog<ChoiceDialog>();
            Assert.Equal(1, DialogManager.Instance.ActiveDialogCount);
            // The button rect is relative to the dialog and the dialog to the overlay, so the
            // absolute center is the sum of the two positions and the button's center. Tap counts
            // y from the bottom, hence Screen.height - at.y.
            Rect overlay = choice.overlayARRect.GetRectAR(), box = choice.dialogARRect.GetRectAR(), no = choice.button2ARRect.GetRectAR();
            Vector2 at = overlay.position + box.position + no.center;
            EngineHost.Tap(new Vector2(at.x, Screen.height - at.y));
            Frames(1);
            Assert.True(right);
            Assert.False(left);
            Assert.False(choice.isActive());
        }
    }
}
