/*
 * Drives the program's windows and message boxes end to end, each test instance working in its own
 * fresh temporary folder. Boxes runs an action while a 200 ms timer closes every open form except
 * Form2 and records each one's caption and text. The text is read by reflection from a non-public
 * msgbox_text field, so these tests depend on the runtime's message-box form having that field.
 * Start runs the program's entry point with a single path argument and then checks the exact
 * sorted list of files left in the folder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace ESign.Tests
{
    public class JobTests
    {
        private const string Caption = "NORVOVAN.CA - Thông báo: ";
        private readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

        /// <summary>
        /// The WinForms timer ticks only while this thread pumps messages, as a modal message box
        /// does, so boxes shown on another thread are never seen.
        /// </summary>
        private static List<string> Boxes(Action action)
        {
            List<string> boxes = new List<string>();
            Timer timer = new Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => !(f is Form2)).ToList())
                {
                    boxes.Add(box.Text + ": " + box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box));
                    box.Close();
                }
            };
            timer.Start();
            action();
            timer.Stop();
            return boxes;
        }

        private string[] Start(string file, params string[] files)
        {
            List<string> boxes = Boxes(() => typeof(Form2).Assembly.EntryPoint.Invoke(null, new object[] { new[] { Path.Combine(dir, file) } }));
            // For example, Start("input.pdf", "input.pdf", "report.docx") requires exactly those
            // two names, so any leftover intermediate PDF fails the test.
            Assert.Equal(files, Directory.GetFiles(dir).Select(Path.GetFileName).OrderBy(f => f));
            return boxes.ToArray();
        }

        [Fact]
        public void MissingOrUnconvertibleFileIsRefused()
        {
            Assert.Equal(new[] { Caption + "Chưa chọn file để chuyển" }, Start("missing.docx"));
            File.WriteAllText(Path.Combine(dir, "notes.txt"), "notes");
            Assert.Equal(new[] { Caption + "Lỗi chuyển đổi file file/ File không đúng định dạng Word, Excel" }, Start("notes.txt", "notes.txt"));
        }

        [Fact]
        public void ConversionWindowConvertsWord()
        {
            File.Copy("report.docx", Path.Combine(dir, "report.docx"));
            Form2 form = new Form2();
            form.Show();
            form.Controls["txtFile"].Text = Path.Combine(dir, "report.docx");
            // PerformClick is passed as the action, so the convert handler runs on this thread and
            // the timer closes its result box.
            Assert.Equal(new[] { Caption + "Chuyển đổi thành công: " + Path.Combine(dir, "report.pdf") }, Boxes(((Button)form.Controls["btnConvert"]).PerformClick));
            Assert.StartsWith("%PDF", File.ReadAllText(Path.Combine(dir, "report.pdf")));
        }

        [Fact]
        public void SigningWithoutTokenKeepsInputsAndDropsIntermediatePdf()
        {
            File.Copy("report.docx", Path.Combine(dir, "report.docx"));
            Assert.Equal(new[] { Caption + "Ký số không thành công" }, Start("report.docx", "report.docx"));
            PdfSharp.Pdf.PdfDocument pdf = new PdfSharp.Pdf.PdfDocument();
            pdf.AddPage();
            pdf.Save(Path.Combine(dir, "input.pdf"));
            Assert.Equal(new[] { Caption + "Ký số không thành công" }, Start("input.pdf", "input.pdf", "report.docx"));
        }

        [Fact]
        public void SecondStartLeavesTheFirstWindow()
        {
            Process first = Process.Start("mono", "ESign.exe");
            System.Threading.Thread.Sleep(8000);
            // The second instance must exit within 30 s, while the first, given 8 s to start, must
            // still be running.
            Assert.True(Process.Start("mono", "ESign.exe").WaitForExit(30000));
            Assert.False(first.HasExited);
            first.Kill();
        }
    }
}
