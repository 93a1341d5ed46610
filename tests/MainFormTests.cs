/*
 * Exercises MainForm through reflection: each test creates and shows a fresh form, reads its
 * private status label and clicks its buttons by caption. With no game running, a scan leaves the
 * not-found message. Window actions with no chosen window leave the choose-first message. One test
 * starts a copy of a system binary named hl to check the static LooksLikeGame filter.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using NUnit.Framework;

namespace Cs16WindowSizer.Tests {
    // Drives the program's own MainForm: with no game window here, every scan finds none.
    [TestFixture, Apartment(System.Threading.ApartmentState.STA)]
    public class MainFormTests {
        private const string NotFound = "Окно игры не найдено — запусти CS 1.6 в оконном режиме";
        private const string ChooseFirst = "Сначала выбери окно игры и обнови список";

        /// <summary>
        /// Passing true makes a missing type throw when the fixture loads, instead of leaving
        /// FormType null.
        /// </summary>
        private static readonly Type FormType = Type.GetType("Cs16WindowSizer.MainForm, Program", true);
        private Form _form;

        [SetUp]
        public void Open() {
            // The true argument lets a non-public constructor be used.
            _form = (Form)Activator.CreateInstance(FormType, true);
            _form.Show();
        }

        [TearDown]
        public void Close() {
            _form.Dispose();
        }

        private string Status() {
            var label = (Label)FormType.GetField("_status", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(_form);
            return label.Text;
        }

        private void Click(string text) {
            // Single throws unless exactly one button placed directly on the form has this
            // caption; nested controls are not searched.
            _form.Controls.OfType<Button>().Single(b => b.Text == text).PerformClick();
        }

        [Test]
        public void StartScansForGameWindows() {
            Assert.That(Status(), Is.EqualTo(NotFound));
        }

        [Test]
        public void RefreshScansAgain() {
            // The choose-first status first replaces the not-found message, so seeing not-found
            // again after the refresh click shows that a fresh scan ran.
            Click("Применить размер");
            Assert.That(Status(), Is.EqualTo(ChooseFirst));
            Click("Обновить");
            Assert.That(Status(), Is.EqualTo(NotFound));
        }

        [TestCase("Применить размер")]
        [TestCase("Снять ограничения окна")]
        [TestCase("Вернуть обычную рамку")]
        public void WindowActionsNeedAChosenWindow(string button) {
            Click(button);
            Assert.That(Status(), Is.EqualTo(ChooseFirst));
        }

        [Test]
        public void LooksLikeGameTakesGameNamesOnly() {
            var looksLikeGame = FormType.GetMethod("LooksLikeGame", BindingFlags.NonPublic | BindingFlags.Static);
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string hl = Path.Combine(dir, "hl");
            // The copy runs as a process named hl, and the argument 30 keeps it alive through both
            // checks.
            File.Copy("/bin/sleep", hl);
            using (var game = Process.Start(new ProcessStartInfo(hl, "30") { UseShellExecute = false })) {
                try {
                    Assert.That(looksLikeGame.Invoke(null, new object[] { game }), Is.True);
                    Assert.That(looksLikeGame.Invoke(null, new object[] { Process.GetCurrentProcess() }), Is.False);
                } finally {
                    game.Kill();
                    // Waiting for exit lets the process end before the directory holding its file
                    // is deleted.
                    game.WaitForExit();
                    Directory.Delete(dir, true);
                }
            }
        }
    }
}
