/*
 * Runs xUnit tests that drive the real Autovue form through FormDriver against the stub viewer and
 * check what the form shows: its notification lines, its window ID list and the viewer process.
 * Every test in the "Autovue" collection gets the same SharedViewer, whose Driver reopens a form
 * and viewer whenever the last one has died. Tests that need a fresh form or a particular viewer
 * start call shared.Close() first, because two form threads at once can crash Mono's X11 driver.
 * Event tests tick the event check boxes and then wait for the matching note.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace DotNetDemoApp.Tests
{
    /// <summary>
    /// What a user does with the real Autovue form, against the viewer stand-in that openAutovue
    /// starts from stubs/. The start itself and the buttons before the viewer is open are left
    /// out: the latter open a modal MessageBox.
    /// </summary>
    [Collection("Autovue")]
    public class AutovueTests
    {
        /// <summary>
        /// Sent unchanged in the first print case, which expects this exact text back followed by
        /// ,"false".
        /// </summary>
        private const string DefaultPrintOptions = "{\"printer\":\"PrimoPDF\",\"pages\":{\"choice\":\"2\",\"from\":\"1\",\"to\":\"1\"},\"paper\":{\"choice\":\"1\",\"orientation\":\"0\"},\"margins\":{\"top\":\".25\",\"bottom\":\".21\",\"left\":\".25\",\"right\":\".25\"},\"units\":\"1\"}";
        private readonly SharedViewer shared;

        public AutovueTests(SharedViewer shared)
        {
            this.shared = shared;
        }

        [Fact]
        public void FieldsComeBackAfterRestart_EmptyFieldKeepsDefault()
        {
            string[] edits = { "DDInstalDirEdit", "JSONRPCPortEdit", "VerboseEdit", "setFileEdit", "openMarkupEdit", "printFileEdit", "invokeActionEdit" };
            // The forms made here open no viewer; each is disposed, and so closed, before the next
            // one starts.
            shared.Close();
            using (FormDriver first = new FormDriver())
            {
                foreach (string edit in edits)
                    first.Type(edit, "cached " + edit);
                // Cleared last, so the second form is expected to show its default "DEBUG" rather
                // than an empty field.
                first.Type("VerboseEdit", "");
            }
            using (FormDriver second = new FormDriver())
            {
                foreach (string edit in edits.Where(e => e != "VerboseEdit"))
                    Assert.Equal("cached " + edit, second.Ui(() => second.Find(edit).Text));
                Assert.Equal("DEBUG", second.Ui(() => second.Find("VerboseEdit").Text));
            }
        }

        [Fact]
        public void OpenAutovueWithJavaConsoleStartsViewerAndOpensWindow()
        {
            shared.Close();
            // WithViewer finds a free port by binding a TcpListener to port 0 and releasing it,
            // then types the stub's bin folder and that port and clicks openAutovueButton.
            using (FormDriver form = FormDriver.WithViewer(javaConsole: true))
            {
                Assert.Contains(form.Notes(), n => n.EndsWith(": Connected"));
                Assert.EndsWith("java.exe", form.Viewer.StartInfo.FileName);
                Assert.False(form.Viewer.HasExited);
                // Exactly one window is listed, the current one, and its openWindow is the last
                // note.
                Assert.Equal(new[] { form.WindowID }, form.WindowIDs());
                Assert.Equal("openWindow on " + form.WindowID, form.Notes().Last());
            }
        }

        [Fact]
        public void SetFileLoadsIntoCurrentWindow_EmptyFieldSendsNothing()
        {
            FormDriver form = shared.Driver;
            // Check raises OnClick only when the box differs from the wanted state, so an already
            // ticked box is left as it is.
            form.Check("FileEventsCheckBox", true);
            form.Click("clearNotificationsButton");
            form.Type("setFileEdit", "");
            form.Click("setFileButton");
            // The stub queues events in call order and hands them out together, so once the
            // ONDOCUMENTCLOSED note is in, any ONFILELOADED from the empty click would already be
            // listed.
            form.Click("closeDocumentButton");
            form.WaitForNote("onFileEvent(" + form.WindowID + "): ONDOCUMENTCLOSED,");
            Assert.DoesNotContain(form.Notes(), n => n.Contains("ONFILELOADED"));
            form.Type("setFileEdit", "/samples/set filé.dwg");
            form.Click("setFileButton");
            form.WaitForNote("onFileEvent(" + form.WindowID + "): ONFILELOADED,upload:///samples/set filé.dwg");
        }

        [Fact]
        public void OpenMarkupReachesCurrentWindow()
        {
            FormDriver form = shared.Driver;
            form.Check("MarkupEventsCheckBox", true);
            form.Type("openMarkupEdit", "CSI_DocName=review");
            form.Click("openMarkupButton");
            form.WaitForNote("onMarkupEvent(" + form.WindowID + "): ONMARKUPOPENED,CSI_DocName=review");
        }

        /// <summary>
        /// Case 1 keeps the options as they are and lowercases FALSE. Case 2 drops the spaces
        /// outside strings but keeps "A 4", and takes a tab before the flag. Case 3 has no flag, so
        /// "false" is sent.
        /// </summary>
        [Theory]
        [InlineData(DefaultPrintOptions + " DefaultPrintSettings=FALSE", DefaultPrintOptions + ",\"false\"")]
        [InlineData("{ \"to\" : \"A 4\" }\tDefaultPrintSettings=true", "{\"to\":\"A 4\"},\"true\"")]
        [InlineData("{ \"units\": \"1\" }", "{\"units\":\"1\"},\"false\"")]
        public void PrintSendsStrippedOptionsDefaultFlagAndWindow(string options, string sent)
        {
            FormDriver form = shared.Driver;
            form.Type("printFileEdit", options);
            form.Click("printFileButton");
            // The note has to match exactly, with the current window ID quoted last.
            Assert.Contains("PrintOptions = " + sent + ",\"" + form.WindowID + "\"", form.Notes());
            Assert.DoesNotContain(form.Notes(), n => n.StartsWith("ProcessHTTPRequest Exception"));
        }

        [Fact]
        public void InvokeActionReachesCurrentWindow_EmptyFieldSendsNothing()
        {
            FormDriver form = shared.Driver;
            form.Click("clearNotificationsButton");
            form.Type("invokeActionEdit", "");
            form.Click("invokeActionButton");
            Assert.Empty(form.Notes());
            // After clearing, no note at all means the empty field sent nothing.
            form.Type("invokeActionEdit", "VueActionZoomFit");
            form.Click("invokeActionButton");
            Assert.Equal(new[] { "invokeAction: VueActionZoomFit on window " + form.WindowID }, form.Notes());
        }

        [Fact]
        public void CloseDocumentClosesCurrentWindowsDocument()
        {
            FormDriver form = shared.Driver;
            form.Check("FileEventsCheckBox", true);
            form.Type("setFileEdit", "/samples/closed.dwg");
            form.Click("setFileButton");
            form.Click("closeDocumentButton");
            // The stub's closeDocument reports the file that setFile last stored for that window,
            // so the loaded path comes back here.
            form.WaitForNote("onFileEvent(" + form.WindowID + "): ONDOCUMENTCLOSED,upload:///samples/closed.dwg");
        }

        [Fact]
        public void CloseWindowRetargetsLastWindow_ClosingLastTerminates()
        {
            FormDriver form = shared.Driver;
            // Taken now, because the Viewer property reads the library's process field and may
            // yield null once the viewer is gone.
            var viewer = form.Viewer;
            foreach (string window in new[] { "left", "right" })
            {
                form.Type("WindowIDComboBox", window);
                // A KeyPress of '\r' stands for Enter in the combo box, which is expected to open
                // a window under the typed ID.
                form.Raise("WindowIDComboBox", "OnKeyPress", new KeyPressEventArgs('\r'));
            }
            string[] windows = form.WindowIDs();
            // This closes the current window, "right", the last one opened. Afterwards the list is
            // expected to drop its last entry and "left" to become current.
            form.Click("closeAutovueButton");
            Assert.Contains("closeWindow on right", form.Notes());
            Assert.Equal(windows.Take(windows.Length - 1), form.WindowIDs());
            Assert.Equal("left", form.WindowID);
            // The array is read once, so there is one click per remaining window. Closing the last
            // one is expected to end the viewer.
            foreach (string window in form.WindowIDs())
                form.Click("closeAutovueButton");
            Assert.True(viewer.WaitForExit(5000));
            Assert.Equal("Disconnected: Autovue terminated", form.Notes().Last());
        }

        [Fact]
        public void TerminateEndsViewer()
        {
            FormDriver form = shared.Driver;
            // The process is taken before terminating, for the same reason as in the test above.
            var viewer = form.Viewer;
            form.Click("terminateButton");
            Assert.True(viewer.WaitForExit(5000));
            Assert.Empty(form.WindowIDs());
            Assert.Equal("Disconnected: Autovue terminated", form.Notes().Last());
        }

        [Fact]
        public void ExitTerminatesViewerAndSavesFields()
        {
            FormDriver form = shared.Driver;
            var viewer = form.Viewer;
            form.Type("invokeActionEdit", "saved on exit");
            form.Click("exitButton");
            // Disposing the driver here leaves it not Alive, so the next test's Driver opens a new
            // form and viewer.
            form.Dispose();
            Assert.True(viewer.WaitForExit(5000));
            // Index 6 is the seventh cache line, where invokeActionEdit's text is expected; it is
            // also seventh in the first test's edits list.
            Assert.Equal("saved on exit", File.ReadAllLines(FormDriver.CacheFile)[6]);
        }

        [Fact]
        public void NewWindowIDOpensWindow_PickedIDIsTarget()
        {
            FormDriver form = shared.Driver;
            string first = form.WindowIDs()[0];
            form.Type("WindowIDComboBox", "sheet12");
            form.Raise("WindowIDComboBox", "OnKeyPress", new KeyPressEventArgs('\r'));
            Assert.Contains("openWindow on sheet12", form.Notes());
            Assert.Contains("sheet12", form.WindowIDs());
            // An ID that only starts a listed one is new all the same.
            form.Type("WindowIDComboBox", "sheet1");
            form.Raise("WindowIDComboBox", "OnKeyPress", new KeyPressEventArgs('\r'));
            Assert.Contains("openWindow on sheet1", form.Notes());
            // Index 0 is the window the viewer opened with, which the form is expected to note as
            // current.
            form.Ui(() => ((ComboBox)form.Find("WindowIDComboBox")).SelectedIndex = 0);
            Assert.Equal("currentWindowID: " + first, form.Notes().Last());
            form.Check("FileEventsCheckBox", true);
            form.Type("setFileEdit", "/samples/picked.dwg");
            form.Click("setFileButton");
            form.WaitForNote("onFileEvent(" + first + "): ONFILELOADED,upload:///samples/picked.dwg");
        }

        [Theory]
        [InlineData("FileEventsCheckBox", "MarkupEventsCheckBox", "onFileEvent", "onMarkupEvent")]
        [InlineData("MarkupEventsCheckBox", "FileEventsCheckBox", "onMarkupEvent", "onFileEvent")]
        public void EventOfClearedBoxIsNotShown(string box, string clearedBox, string shown, string hidden)
        {
            FormDriver form = shared.Driver;
            form.Check(box, true);
            form.Check(clearedBox, true);
            // The stub queues an event only if its bit (1 for file events, 2 for markup events) is
            // set in the flags last given to setEventListener. Clearing the box must therefore
            // drop its bit.
            form.Check(clearedBox, false);
            form.Click("clearNotificationsButton");
            form.Type("setFileEdit", "/samples/events.dwg");
            form.Type("openMarkupEdit", "CSI_DocName=events");
            // The hidden type's event is made first, so it would show before the awaited one.
            string[] buttons = { "openMarkupButton", "setFileButton" };
            // For onFileEvent the order is openMarkup then setFile; for onMarkupEvent it is
            // reversed.
            foreach (string button in shown == "onFileEvent" ? buttons : buttons.Reverse())
                form.Click(button);
            form.WaitForNote(shown == "onFileEvent"
                ? "onFileEvent(" + form.WindowID + "): ONFILELOADED,upload:///samples/events.dwg"
                : "onMarkupEvent(" + form.WindowID + "): ONMARKUPOPENED,CSI_DocName=events");
            Assert.DoesNotContain(form.Notes(), n => n.StartsWith(hidden));
        }

        [Fact]
        public void ReopenedViewerSendsOnlyTheBoxesTickedSince()
        {
            FormDriver form = shared.Driver;
            var viewer = form.Viewer;
            form.Check("FileEventsCheckBox", true);
            // The file box is ticked on the old viewer only; the new viewer starts with no
            // listener and flags 0.
            form.Click("terminateButton");
            Assert.True(viewer.WaitForExit(5000));
            form.Click("openAutovueButton");
            form.Click("clearNotificationsButton");
            form.Check("MarkupEventsCheckBox", true);
            form.Type("setFileEdit", "/samples/reopened.dwg");
            form.Type("openMarkupEdit", "CSI_DocName=reopened");
            form.Click("setFileButton");
            form.Click("openMarkupButton");
            form.WaitForNote("onMarkupEvent(" + form.WindowID + "): ONMARKUPOPENED,CSI_DocName=reopened");
            // Only the markup box ticked after reopening is expected to take effect, so no file
            // event shows even though setFile ran first.
            Assert.DoesNotContain(form.Notes(), n => n.StartsWith("onFileEvent"));
        }

        [Fact]
        public void ClearEmptiesNotifications()
        {
            FormDriver form = shared.Driver;
            form.Type("invokeActionEdit", "VueActionZoomFit");
            // A plain invokeAction always adds a note, so there is something to clear.
            form.Click("invokeActionButton");
            Assert.NotEmpty(form.Notes());
            form.Click("clearNotificationsButton");
            Assert.Empty(form.Notes());
        }
    }
}
