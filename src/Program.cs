/*
 * A Windows Forms tool that finds running processes whose main window looks like a particular
 * game, lets the user pick one, and changes that window's size and frame style through user32
 * calls. Main starts MainForm, whose constructor builds the controls and then fills the window
 * list. Each action button reads the handle stored in the selected list item, confirms it with
 * IsWindow, edits the style bits and/or calls SetWindowPos, and reports the outcome through the
 * status label. Handles are captured only when the list is refreshed, so they can point at windows
 * that have since closed.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Cs16WindowSizer {
    internal static class Program {
        /// <summary>
        /// Windows Forms needs the UI thread to run in a single-threaded apartment.
        /// </summary>
        [STAThread]
        private static void Main() {
            Application.EnableVisualStyles();
            // This must run before any window is created, otherwise Windows Forms throws
            // InvalidOperationException.
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainForm());
        }
    }

    sealed class MainForm : Form {
        // стиль окна Win32
        private const int GWL_STYLE = -16;
        /// <summary>
        /// These bits are read and written through GWL_STYLE. ReleaseLimits clears both of them and
        /// RestoreFrame sets both of them.
        /// </summary>
        private const int WS_THICKFRAME = 0x00040000;
        private const int WS_MAXIMIZEBOX = 0x00010000;

        // SetWindowPos флаги
        private const uint SWP_NOSIZE = 0x0001;
        private const uint SWP_NOMOVE = 0x0002;
        private const uint SWP_NOZORDER = 0x0004;
        private const uint SWP_NOACTIVATE = 0x0010;
        /// <summary>
        /// After a style change, the system recalculates the frame only when a SetWindowPos call
        /// carries this flag. Without it, the new border does not show until something else redraws
        /// the frame.
        /// </summary>
        private const uint SWP_FRAMECHANGED = 0x0020;

        /// <summary>
        /// Sequential layout keeps the fields in the Win32 RECT order. GetWindowRect fills it with
        /// the outer window bounds in screen coordinates.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct RECT {
            public int Left, Top, Right, Bottom;
        }

        [DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        [DllImport("user32.dll")]
        private static extern bool SetWindowPos(IntPtr hWnd, IntPtr after, int x, int y, int cx, int cy, uint flags);

        [DllImport("user32.dll")]
        private static extern bool GetWindowRect(IntPtr hWnd, out RECT rect);

        [DllImport("user32.dll")]
        private static extern bool IsWindow(IntPtr hWnd);

        // цвета
        private static readonly Color Bg = Color.FromArgb(15, 19, 26);
        private static readonly Color Surface = Color.FromArgb(24, 30, 40);
        private static readonly Color Border = Color.FromArgb(45, 54, 68);
        private static readonly Color Ink = Color.FromArgb(233, 238, 247);
        private static readonly Color Muted = Color.FromArgb(141, 151, 168);
        private static readonly Color Accent = Color.FromArgb(124, 156, 255);
        private static readonly Color AccentInk = Color.FromArgb(10, 13, 19);

        /// <summary>
        /// Holds WindowItem objects only. Its text comes from WindowItem.ToString.
        /// </summary>
        private ComboBox _windows;
        private NumericUpDown _width;
        private NumericUpDown _height;
        private Label _status;

        public MainForm() {
            Text = "CS 1.6 Window Sizer";
            AutoScaleMode = AutoScaleMode.Dpi;
            // The layout in BuildUi uses pixel coordinates designed at 96 DPI. Dpi scaling
            // enlarges them proportionally on higher-DPI screens.
            AutoScaleDimensions = new SizeF(96F, 96F);
            ClientSize = new Size(392, 452);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            BackColor = Bg;
            ForeColor = Ink;
            Font = new Font("Segoe UI", 9.5F);

            // BuildUi must run first because RefreshWindows writes to _windows and _status, which
            // are null until BuildUi creates them.
            BuildUi();
            RefreshWindows();
        }

        private void BuildUi() {
            var title = new Label();
            title.Text = "CS 1.6 Window Sizer";
            title.Font = new Font("Segoe UI Semibold", 16F, FontStyle.Bold);
            title.ForeColor = Ink;
            title.AutoSize = true;
            title.Location = new Point(22, 20);

            var sub = new Label();
            sub.Text = "Снимает ограничения окна Counter-Strike 1.6";
            sub.ForeColor = Muted;
            sub.AutoSize = true;
            sub.Location = new Point(24, 58);

            var lblWindow = new Label();
            lblWindow.Text = "ОКНО ИГРЫ";
            lblWindow.Font = new Font("Segoe UI", 7.5F, FontStyle.Bold);
            lblWindow.ForeColor = Muted;
            lblWindow.AutoSize = true;
            lblWindow.Location = new Point(24, 98);

            _windows = new ComboBox();
            // A drop-down list accepts no typed text, so SelectedItem is either null or a
            // WindowItem.
            _windows.DropDownStyle = ComboBoxStyle.DropDownList;
            _windows.FlatStyle = FlatStyle.Flat;
            _windows.BackColor = Surface;
            _windows.ForeColor = Ink;
            _windows.Location = new Point(24, 118);
            _windows.Width = 246;

            var refresh = MakeButton("Обновить", 278, 117, 90, 30, false);
            refresh.Click += (s, e) => RefreshWindows();

            var lblSize = new Label();
            lblSize.Text = "РАЗМЕР ОКНА";
            lblSize.Font = new Font("Segoe UI", 7.5F, FontStyle.Bold);
            lblSize.ForeColor = Muted;
            lblSize.AutoSize = true;
            lblSize.Location = new Point(24, 168);

            _width = MakeNumber(24, 188, 110);
            // Minimum and Maximum are set before Value because Value must already lie within the
            // range. With the default maximum of 100, assigning 640 first would throw
            // ArgumentOutOfRangeException.
            _width.Minimum = 200;
            _width.Maximum = 3840;
            _width.Value = 640;

            var x = new Label();
            x.Text = "×";
            x.ForeColor = Muted;
            x.AutoSize = true;
            x.Font = new Font("Segoe UI", 11F);
            x.Location = new Point(141, 191);

            _height = MakeNumber(158, 188, 110);
            // The same ordering applies here: the range is widened before 480 is assigned.
            _height.Minimum = 200;
            _height.Maximum = 2160;
            _height.Value = 480;

            var apply = MakeButton("Применить размер", 24, 234, 344, 40, true);
            apply.Click += (s, e) => ApplySize();

            var release = MakeButton("Снять ограничения окна", 24, 286, 344, 38, false);
            release.Click += (s, e) => ReleaseLimits();

            var restore = MakeButton("Вернуть обычную рамку", 24, 332, 344, 38, false);
            restore.Click += (s, e) => RestoreFrame();

            var hint = new Label();
            hint.Text = "Запусти игру в оконном режиме, выбери её окно\nи задай любой размер — хоть 320×240.";
            hint.ForeColor = Muted;
            hint.AutoSize = true;
            hint.Font = new Font("Segoe UI", 8.3F);
            hint.Location = new Point(24, 382);

            _status = new Label();
            _status.Text = "Готово";
            _status.ForeColor = Muted;
            // With a fixed 344-pixel width, a long message is cut off inside the form instead of
            // growing past it.
            _status.AutoSize = false;
            _status.Location = new Point(24, 420);
            _status.Size = new Size(344, 20);
            _status.Font = new Font("Segoe UI", 8.3F);

            Controls.Add(title);
            Controls.Add(sub);
            Controls.Add(lblWindow);
            Controls.Add(_windows);
            Controls.Add(refresh);
            Controls.Add(lblSize);
            Controls.Add(_width);
            Controls.Add(x);
            Controls.Add(_height);
            Controls.Add(apply);
            Controls.Add(release);
            Controls.Add(restore);
            Controls.Add(hint);
            Controls.Add(_status);
        }

        /// <summary>
        /// Only sets appearance and placement. Each caller sets its own range, and must set it
        /// before assigning Value.
        /// </summary>
        private NumericUpDown MakeNumber(int left, int top, int width) {
            var n = new NumericUpDown();
            n.BorderStyle = BorderStyle.FixedSingle;
            n.BackColor = Surface;
            n.ForeColor = Ink;
            n.Location = new Point(left, top);
            n.Width = width;
            n.Font = new Font("Segoe UI", 11F);
            return n;
        }

        /// <summary>
        /// The primary flag switches to the accent fill, accent border and bold text. Other buttons
        /// get the surface fill with a plain border.
        /// </summary>
        private Button MakeButton(string text, int left, int top, int width, int height, bool primary) {
            var b = new Button();
            b.Text = text;
            b.Location = new Point(left, top);
            b.Size = new Size(width, height);
            b.FlatStyle = FlatStyle.Flat;
            b.FlatAppearance.BorderSize = 1;
            b.FlatAppearance.BorderColor = primary ? Accent : Border;
            b.BackColor = primary ? Accent : Surface;
            b.ForeColor = primary ? AccentInk : Ink;
            b.Font = new Font("Segoe UI Semibold", 9.3F, primary ? FontStyle.Bold : FontStyle.Regular);
            b.Cursor = Cursors.Hand;
            b.UseVisualStyleBackColor = false;
            return b;
        }

        /// <summary>
        /// The error flag chooses between a warm warning colour and the muted colour. The text is
        /// always replaced.
        /// </summary>
        private void SetStatus(string message, bool error) {
            _status.Text = message;
            _status.ForeColor = error ? Color.FromArgb(245, 169, 127) : Muted;
        }

        // определяем, похож ли процесс на игру
        private static bool LooksLikeGame(Process process) {
            // Matches the exact lowercased process name first, then falls back to substrings of
            // the window title. For example, a process named "HL" becomes "hl" and matches. The
            // catch returns false because reading these properties throws once the process has
            // exited.
            try {
                string name = process.ProcessName.ToLowerInvariant();
                if (name == "cs" || name == "hl" || name == "cstrike" || name == "cs16" || name == "hlds") {
                    return true;
                }
                // The null guard stops Contains from being called on null.
                string title = (process.MainWindowTitle ?? "").ToLowerInvariant();
                return title.Contains("counter-strike") || title.Contains("half-life") || title.Contains("cs 1.6");
            } catch {
                return false;
            }
        }

        private void RefreshWindows() {
            // The list is cleared first so that repeated refreshes do not duplicate entries.
            _windows.Items.Clear();
            int found = 0;

            Process[] processes;
            try {
                // If enumeration fails, the loop runs over an empty array and the "not found"
                // status is shown.
                processes = Process.GetProcesses();
            } catch {
                processes = new Process[0];
            }

            foreach (Process p in processes) {
                try {
                    // A zero handle means the process has no main window, so there is nothing to
                    // resize. A process that exits mid-loop throws here and is skipped by the
                    // empty catch.
                    if (p.MainWindowHandle == IntPtr.Zero) continue;
                    if (!LooksLikeGame(p)) continue;
                    string title = p.MainWindowTitle;
                    // If the title is empty, the executable name is used instead. A process "hl"
                    // with no title therefore shows as "hl.exe — hl.exe".
                    if (string.IsNullOrEmpty(title)) title = p.ProcessName + ".exe";

                    var item = new WindowItem();
                    item.Handle = p.MainWindowHandle;
                    item.Title = p.ProcessName + ".exe — " + title;
                    _windows.Items.Add(item);
                    found++;
                } catch {
                }
            }

            // Selecting the first match lets the action buttons work without a manual choice.
            if (found > 0) {
                _windows.SelectedIndex = 0;
                SetStatus("Найдено окон: " + found, false);
            } else {
                SetStatus("Окно игры не найдено — запусти CS 1.6 в оконном режиме", true);
            }
        }

        /// <summary>
        /// Returns IntPtr.Zero when nothing is selected, and every action treats that as "no
        /// window".
        /// </summary>
        private IntPtr SelectedHandle() {
            var item = _windows.SelectedItem as WindowItem;
            return item != null ? item.Handle : IntPtr.Zero;
        }

        private void ApplySize() {
            IntPtr handle = SelectedHandle();
            // IsWindow rejects handles whose window closed after the last refresh.
            if (handle == IntPtr.Zero || !IsWindow(handle)) {
                SetStatus("Сначала выбери окно игры и обнови список", true);
                return;
            }
            // NumericUpDown holds decimal values. With the default zero decimal places, the cast
            // does not lose any fraction.
            int w = (int)_width.Value;
            int h = (int)_height.Value;

            RECT rect;
            // The current rectangle supplies the top-left corner, so the window is resized in
            // place.
            GetWindowRect(handle, out rect);

            // SetWindowPos sizes the outer window, so 640×480 includes the frame and title bar
            // rather than only the client area.
            bool ok = SetWindowPos(handle, IntPtr.Zero, rect.Left, rect.Top, w, h,
                SWP_NOZORDER | SWP_NOACTIVATE | SWP_FRAMECHANGED);

            if (ok) {
                SetStatus("Размер изменён: " + w + "×" + h, false);
            } else {
                SetStatus("Не получилось изменить размер окна", true);
            }
        }

        /// <summary>
        /// Clears the resizable-frame and maximize-box bits, applies the frame change, and then
        /// resizes to the values in the two number boxes.
        /// </summary>
        private void ReleaseLimits() {
            IntPtr handle = SelectedHandle();
            if (handle == IntPtr.Zero || !IsWindow(handle)) {
                SetStatus("Сначала выбери окно игры и обнови список", true);
                return;
            }

            int style = GetWindowLong(handle, GWL_STYLE);
            // Masking with the complement clears only this bit and leaves every other style bit as
            // it was.
            style &= ~WS_THICKFRAME;
            style &= ~WS_MAXIMIZEBOX;
            // SetWindowLong returns the previous style, and a non-zero value is counted as
            // success.
            bool ok = SetWindowLong(handle, GWL_STYLE, style) != 0;

            // применяем изменения стиля
            ok &= SetWindowPos(handle, IntPtr.Zero, 0, 0, 0, 0,
                SWP_NOMOVE | SWP_NOSIZE | SWP_NOZORDER | SWP_FRAMECHANGED | SWP_NOACTIVATE);

            // задаём итоговый размер
            int w = (int)_width.Value;
            int h = (int)_height.Value;
            RECT rect;
            // The rectangle is read again after the frame change so the resize keeps the window's
            // current top-left corner.
            GetWindowRect(handle, out rect);
            // The &= accumulation reports failure if any step fails, but every later step still
            // runs after an earlier failure.
            ok &= SetWindowPos(handle, IntPtr.Zero, rect.Left, rect.Top, w, h, SWP_NOZORDER | SWP_NOACTIVATE | SWP_FRAMECHANGED);

            if (ok) {
                SetStatus("Ограничения сняты, окно " + w + "×" + h, false);
            } else {
                SetStatus("Не получилось снять ограничения окна", true);
            }
        }

        /// <summary>
        /// Sets the same two style bits that ReleaseLimits clears and refreshes the frame. Unlike
        /// ReleaseLimits, it does not change the window size.
        /// </summary>
        private void RestoreFrame() {
            IntPtr handle = SelectedHandle();
            if (handle == IntPtr.Zero || !IsWindow(handle)) {
                SetStatus("Сначала выбери окно игры и обнови список", true);
                return;
            }

            int style = GetWindowLong(handle, GWL_STYLE);
            // OR-ing a bit that is already set leaves the style unchanged, so repeated clicks are
            // harmless.
            style |= WS_THICKFRAME;
            style |= WS_MAXIMIZEBOX;
            bool ok = SetWindowLong(handle, GWL_STYLE, style) != 0;

            ok &= SetWindowPos(handle, IntPtr.Zero, 0, 0, 0, 0,
                SWP_NOMOVE | SWP_NOSIZE | SWP_NOZORDER | SWP_FRAMECHANGED | SWP_NOACTIVATE);

            if (ok) {
                SetStatus("Обычная рамка возвращена", false);
            } else {
                SetStatus("Не получилось вернуть обычную рамку", true);
            }
        }

        /// <summary>
        /// Pairs a window handle with its display text. The combo box shows the result of ToString.
        /// </summary>
        private sealed class WindowItem {
            public IntPtr Handle;
            public string Title;
            public override string ToString() { return Title; }
        }
    }
}
