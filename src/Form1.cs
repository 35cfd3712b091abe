/*
 * Builds a single-window video player in code: a title label on top, a button bar at the bottom
 * and a black panel that the LibVLC media player draws into. A file can arrive in three ways: as
 * the first command-line argument, from the open-file dialog, or by dropping it on the window.
 * Each way ends in LoadAndPlayVideo, which updates the title and starts playback. The LibVLC
 * instance and its player are created once in InitCustomNativeUI and shared by every handler.
 * Core.Initialize runs in the constructor before that method, so the native library is ready when
 * they are created.
 */
using System;
using System.Windows.Forms;
using System.IO;
using LibVLCSharp.Shared;

namespace PororoCustomPlayer
{
    public class Form1 : Form
    {
        /// <summary>
        /// Null only until InitCustomNativeUI runs, and checked before each use; it is disposed
        /// after the player in the FormClosed handler.
        /// </summary>
        private LibVLC? _libVLC;
        private MediaPlayer? _mediaPlayer;

        private Panel videoPanel;
        private Panel controlPanel;
        private Label lblTitle;
        private Button btnPlayPause;
        private Button btnSelect;
        /// <summary>
        /// Set from the arguments even when that file does not exist; LoadAndPlayVideo overwrites
        /// it only for a file that exists.
        /// </summary>
        private string currentVideoPath = "";

        public Form1(string[] args)
        {
            // 1. 내부 컨트롤 초기화
            videoPanel = new Panel();
            controlPanel = new Panel();
            lblTitle = new Label();
            btnPlayPause = new Button();
            btnSelect = new Button();

            // 2. Core 초기화
            Core.Initialize();

            InitCustomNativeUI();

            // 3. 명령줄 인수로 들어온 파일 처리
            if (args != null && args.Length > 0)
            {
                // Trim removes any leading and trailing double or single quotes, so "clip.mp4" in
                // quotes becomes clip.mp4; a path that does not exist is kept but not played, and
                // the window opens with its prompt.
                currentVideoPath = args[0].Trim('"', '\'');
                // Played once the form loads, when the panel's handle exists and is attached to the player.
                if (File.Exists(currentVideoPath))
                {
                    this.Load += (s, e) => LoadAndPlayVideo(currentVideoPath);
                }
            }
        }

        private void InitCustomNativeUI()
        {
            // 기본 창 스타일 설정
            this.Text = "🐧 pororo player 1.0";
            this.Size = new System.Drawing.Size(850, 650);
            this.StartPosition = FormStartPosition.CenterScreen;
            this.BackColor = System.Drawing.Color.FromArgb(224, 242, 254); // 은은한 스카이블루
            lblTitle.Dock = DockStyle.Top;
            lblTitle.Height = 45;
            lblTitle.Text = "🐧 뽀로로 플레이어 - 파일을 선택하거나 드래그하세요.";
            lblTitle.Font = new System.Drawing.Font("맑은 고딕", 11, System.Drawing.FontStyle.Bold);
            lblTitle.ForeColor = System.Drawing.Color.White;
            lblTitle.BackColor = System.Drawing.Color.FromArgb(2, 132, 199);
            lblTitle.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.Controls.Add(lblTitle);
            controlPanel.Dock = DockStyle.Bottom;
            controlPanel.Height = 60;
            controlPanel.BackColor = System.Drawing.Color.FromArgb(186, 230, 253);

            // 파일 선택 버튼
            btnSelect.Text = "📁 파일 선택";
            btnSelect.Location = new System.Drawing.Point(20, 10);
            btnSelect.Size = new System.Drawing.Size(120, 40);
            btnSelect.Font = new System.Drawing.Font("맑은 고딕", 10, System.Drawing.FontStyle.Bold);
            btnSelect.BackColor = System.Drawing.Color.White;
            btnSelect.ForeColor = System.Drawing.Color.FromArgb(2, 132, 199);
            btnSelect.FlatStyle = FlatStyle.Flat;
            btnSelect.Cursor = Cursors.Hand;
            btnSelect.Click += BtnSelect_Click;

            // 재생/일시정지 버튼
            btnPlayPause.Text = "▶ 재생 / 일시정지";
            btnPlayPause.Location = new System.Drawing.Point(150, 10);
            btnPlayPause.Size = new System.Drawing.Size(150, 40);
            btnPlayPause.Font = new System.Drawing.Font("맑은 고딕", 10, System.Drawing.FontStyle.Bold);
            btnPlayPause.BackColor = System.Drawing.Color.FromArgb(56, 189, 248);
            btnPlayPause.ForeColor = System.Drawing.Color.White;
            btnPlayPause.FlatStyle = FlatStyle.Flat;
            btnPlayPause.Cursor = Cursors.Hand;
            btnPlayPause.Click += BtnPlayPause_Click;

            controlPanel.Controls.Add(btnSelect);
            controlPanel.Controls.Add(btnPlayPause);
            this.Controls.Add(controlPanel);
            videoPanel.Dock = DockStyle.Fill;
            videoPanel.BackColor = System.Drawing.Color.Black; // 비디오 출력 전용 다크 배경
            this.Controls.Add(videoPanel);

            // 미디어 플레이어 인스턴스화
            _libVLC = new LibVLC();
            _mediaPlayer = new MediaPlayer(_libVLC);

            // The player draws into the panel's native window, so the handle is attached only once
            // it exists; playback started before then has no surface yet.
            // On Linux (Mono) the handle is an X11 window and goes to XWindow; elsewhere it is an HWND.
            videoPanel.HandleCreated += (s, e) =>
            {
                if (_mediaPlayer != null)
                {
                    if (Environment.OSVersion.Platform == PlatformID.Unix)
                    {
                        // The pointer-sized handle is narrowed to the 32-bit value that the
                        // XWindow property takes.
                        _mediaPlayer.XWindow = (uint)videoPanel.Handle;
                    }
                    else
                    {
                        _mediaPlayer.Hwnd = videoPanel.Handle;
                    }
                }
            };

            // Playback is stopped before the player is disposed, and the player is disposed before
            // the LibVLC instance it was created from.
            this.FormClosed += (s, e) =>
            {
                _mediaPlayer?.Stop();
                _mediaPlayer?.Dispose();
                _libVLC?.Dispose();
            };

            // DragEnter accepts only file lists; for any other data the effect stays at none and
            // the drop is refused.
            this.AllowDrop = true;
            this.DragEnter += Form1_DragEnter;
            this.DragDrop += Form1_DragDrop;
        }

        private void LoadAndPlayVideo(string path)
        {
            // When the file is gone or the player does not exist yet, nothing changes: the title,
            // the stored path and the current playback all stay as they were.
            if (File.Exists(path) && _libVLC != null && _mediaPlayer != null)
            {
                currentVideoPath = path;
                lblTitle.Text = "▶ 현재 재생 중: " + Path.GetFileName(path);

                // LibVLC takes a URI, so a relative path is made absolute first; "clip.mp4"
                // becomes a file URI under the current directory.
                // The player keeps its own reference, so the wrapper is released when this method returns.
                using Media media = new Media(_libVLC, new Uri(Path.GetFullPath(path)));
                // Passing a new media to Play replaces whatever the player was showing before.
                _mediaPlayer.Play(media);
            }
        }

        private void BtnSelect_Click(object? sender, EventArgs e)
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                // The first entry limits the list to the three extensions; the second lets any
                // file through to LoadAndPlayVideo.
                dialog.Filter = "동영상 파일 (*.mp4;*.avi;*.mkv)|*.mp4;*.avi;*.mkv|모든 파일 (*.*)|*.*";
                // Cancelling closes the dialog without touching playback.
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    LoadAndPlayVideo(dialog.FileName);
                }
            }
        }

        private void BtnPlayPause_Click(object? sender, EventArgs e)
        {
            if (_mediaPlayer != null)
            {
                // Pauses while playing; otherwise, Play with no argument acts on the media last
                // given to the player.
                if (_mediaPlayer.IsPlaying)
                {
                    _mediaPlayer.Pause();
                }
                else
                {
                    _mediaPlayer.Play();
                }
            }
        }

        private void Form1_DragEnter(object? sender, DragEventArgs? e)
        {
            if (e != null && e.Data != null && e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                e.Effect = DragDropEffects.Copy;
            }
        }

        private void Form1_DragDrop(object? sender, DragEventArgs? e)
        {
            if (e != null && e.Data != null)
            {
                // The as cast yields null for any other data type, which the check below skips;
                // when several files are dropped, only the first is played.
                string[]? files = e.Data.GetData(DataFormats.FileDrop) as string[];
                if (files != null && files.Length > 0)
                {
                    LoadAndPlayVideo(files[0]);
                }
            }
        }
    }
}
