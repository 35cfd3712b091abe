/*
 * Tests drive Form1 through its real controls, with no public test hooks. Each test shows its form
 * through Show, which records it so Dispose can stop its player and free it. Controls are found by
 * walking the whole control tree, and the private LibVLC player is read by reflection. Because
 * playback starts asynchronously, checks poll with Until, which pumps the message loop. The
 * assembly attribute runs the tests one at a time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using LibVLCSharp.Shared;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PororoCustomPlayer.Tests
{
    /// <summary>Each job through Form1 as Program builds it, shown so the video panel has a window.</summary>
    public class Form1Tests : IDisposable
    {
        /// <summary>
        /// The idle title, compared exactly, so it must match Form1's text character for character,
        /// emoji included.
        /// </summary>
        private const string Prompt = "🐧 뽀로로 플레이어 - 파일을 선택하거나 드래그하세요.";
        /// <summary>
        /// Resolved against the test output directory, so clip.mp4 must be copied beside the test
        /// assembly.
        /// </summary>
        private static readonly string Clip = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "clip.mp4");
        /// <summary>
        /// Every form opened through Show, kept so Dispose can stop each player and dispose each
        /// form.
        /// </summary>
        private readonly List<Form1> forms = new List<Form1>();

        [Fact]
        public void StartPromptsForAFileAndShowsBothButtons()
        {
            Form1 form = Show(new Form1(new string[0]));

            Assert.Equal(Prompt, Title(form).Text);
            Assert.NotNull(ButtonOf(form, "📁 파일 선택"));
            Assert.NotNull(ButtonOf(form, "▶ 재생 / 일시정지"));
        }

        [Fact]
        public void CommandLinePathPlaysWithQuotesStrippedAndAMissingOneIsIgnored()
        {
            // A path to a file that does not exist should leave the prompt showing and load no
            // media.
            Form1 missing = Show(new Form1(new[] { "no-such-clip.mp4" }));
            Assert.Equal(Prompt, Title(missing).Text);
            Assert.Null(Player(missing).Media);

            // Nothing plays before the window is shown, else LibVLC opens a window of its own.
            Form1 form = new Form1(new[] { "\"" + Clip + "\"" });
            Assert.Null(Player(form).Media);
            AssertPlaysClip(Show(form));
        }

        [Fact]
        public void PlayPauseButtonTogglesAndDoesNothingWithNothingLoaded()
        {
            Form1 empty = Show(new Form1(new string[0]));
            ButtonOf(empty, "▶ 재생 / 일시정지").PerformClick();
            Assert.False(Player(empty).IsPlaying);
            Assert.Null(Player(empty).Media);

            Form1 form = Show(new Form1(new[] { Clip }));
            AssertPlaysClip(form);
            ButtonOf(form, "▶ 재생 / 일시정지").PerformClick();
            Assert.True(Until(() => Player(form).State == VLCState.Paused));
            ButtonOf(form, "▶ 재생 / 일시정지").PerformClick();
            Assert.True(Until(() => Player(form).IsPlaying));
        }

        [Fact]
        public void DropAcceptsOnlyFilesAndPlaysTheFirst()
        {
            DropForm form = (DropForm)Show(new DropForm());
            Assert.Equal(DragDropEffects.None, form.RaiseDragEnter(new DataObject(DataFormats.Text, Clip)));

            // The clip comes first. The second entry is the test assembly itself, a file that
            // surely exists, so only the order decides which one plays.
            var files = new DataObject(DataFormats.FileDrop, new[] { Clip, typeof(Form1Tests).Assembly.Location });
            Assert.Equal(DragDropEffects.Copy, form.RaiseDragEnter(files));
            form.RaiseDragDrop(files);
            AssertPlaysClip(form);
        }

        [Fact]
        public void FileChosenInTheDialogPlays()
        {
            Form1 form = Show(new Form1(new string[0]));
            // The file dialog is modal, so PerformClick below blocks until it closes. This timer
            // fires inside the dialog's own message loop to fill it in and accept it.
            var timer = new System.Windows.Forms.Timer { Interval = 500 };
            timer.Tick += (s, e) =>
            {
                timer.Stop();
                // The newest open form is taken to be the dialog.
                Form dialog = Application.OpenForms.Cast<Form>().Last();
                // The path goes into whichever combo box holds focus. Single throws if none has
                // focus, or if more than one does.
                All(dialog).OfType<ComboBox>().Single(c => c.Focused).Text = Clip;
                ((Button)dialog.AcceptButton).PerformClick();
            };
            timer.Start();
            ButtonOf(form, "📁 파일 선택").PerformClick();

            AssertPlaysClip(form);
        }

        public void Dispose()
        {
            foreach (Form1 form in forms)
            {
                // The player is stopped before the form is disposed.
                Player(form).Stop();
                form.Dispose();
            }
        }

        /// <summary>Raises the drag events as Windows Forms does for a drag over the window.</summary>
        private class DropForm : Form1
        {
            public DropForm() : base(new string[0]) { }

            public DragDropEffects RaiseDragEnter(IDataObject data)
            {
                DragEventArgs e = Args(data);
                OnDragEnter(e);
                return e.Effect;
            }

            public void RaiseDragDrop(IDataObject data) => OnDragDrop(Args(data));

            /// <summary>
            /// The allowed effects are All and the effect starts as None. RaiseDragEnter therefore
            /// reports None unless Form1's handler sets an effect.
            /// </summary>
            private static DragEventArgs Args(IDataObject data) =>
                new DragEventArgs(data, 0, 0, 0, DragDropEffects.All, DragDropEffects.None);
        }

        /// <summary>The title names the clip, and the player plays it with a picture (a video output).</summary>
        private static void AssertPlaysClip(Form1 form)
        {
            Assert.Equal("▶ 현재 재생 중: clip.mp4", Title(form).Text);
            // VoutCount above zero means LibVLC has created a video output, so a picture is shown,
            // not only audio.
            Assert.True(Until(() => Player(form).IsPlaying && Player(form).VoutCount > 0));
        }

        private Form1 Show(Form1 form)
        {
            forms.Add(form);
            form.Show();
            return form;
        }

        /// <summary>
        /// Checks up to 100 times, 50 ms apart (about 5 s), running pending UI messages each time.
        /// It returns the result of one final check.
        /// </summary>
        private static bool Until(Func<bool> condition)
        {
            for (int i = 0; i < 100 && !condition(); i++)
            {
                Application.DoEvents();
                Thread.Sleep(50);
            }
            return condition();
        }

        /// <summary>
        /// Depth-first and recursive, yielding each control before its children.
        /// </summary>
        private static IEnumerable<Control> All(Control parent) =>
            parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));

        /// <summary>
        /// Single fails the test if the form has no label, or more than one.
        /// </summary>
        private static Label Title(Form1 form) => All(form).OfType<Label>().Single();

        private static Button ButtonOf(Form1 form, string text) => All(form).OfType<Button>().Single(b => b.Text == text);

        /// <summary>
        /// Bound to the private field name. If the field is renamed, GetField returns null and the
        /// cast fails at run time.
        /// </summary>
        private static MediaPlayer Player(Form1 form) =>
            (MediaPlayer)typeof(Form1).GetField("_mediaPlayer", BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(form)!;
    }
}
