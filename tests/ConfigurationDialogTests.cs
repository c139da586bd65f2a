/*
 * Drives the exporter's configuration dialog from inside a test. A Windows Forms timer polls for
 * the visible dialog, sets its drop-down lists by control name and clicks OK or Cancel, while the
 * call to ShowConfiguration keeps the test waiting. The tests then check three things: choices
 * confirmed with OK change the bytes of the next export, Cancel keeps the very same configuration
 * object, and a configuration of another type shows no dialog.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Rendalor.SELNOVAN.CombiTest.ReportExport;
using Xunit;

namespace Rendalor.SELNOVAN.CombiTest.PlugIn.Tests
{
    public class ConfigurationDialogTests
    {
        /// <summary>
        /// xUnit builds a new class instance for each test, so every test gets a fresh exporter and
        /// no chosen configuration carries over.
        /// </summary>
        private readonly CSVReportExporter exporter = TestData.Exporter(new List<string>());

        public ConfigurationDialogTests()
        {
            // Invariant culture keeps the expected text independent of the machine, for example
            // 0.5 is written with a dot.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        }

        /// <summary>Answers the configuration dialog with the given action once it is shown.</summary>
        private static System.Windows.Forms.Timer Answer(Action<Form> answer)
        {
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer() { Interval = 50 };
            // A Windows Forms timer raises Tick on its own thread only while that thread pumps
            // messages, so the answer runs while the dialog is up.
            timer.Tick += (sender, e) =>
            {
                Form form = Application.OpenForms.OfType<CSVReportExporterConfigurationForm>().FirstOrDefault(f => f.Visible);
                if (form != null)
                {
                    // Stopped before answering, so a dialog still visible on the next tick is not
                    // answered a second time.
                    timer.Stop();
                    answer(form);
                }
            };
            timer.Start();
            return timer;
        }

        private static void Choose(Form form, string comboBox, object item)
        {
            ((ComboBox)form.Controls[comboBox]).SelectedItem = item;
        }

        [Fact]
        public void ChoicesTakenOnOkAreUsedByTheNextExport()
        {
            string path = Path.Combine(TestData.NewFolder(), "report.csv");
            // Disposing the timer keeps it from answering a dialog opened by a later test.
            using (Answer(form =>
            {
                Choose(form, "delimiterComboBox", CSVReportExporterDelimiterListSeparator.Semicolon);
                Choose(form, "listSeparatorComboBox", CSVReportExporterDelimiterListSeparator.Colon);
                Choose(form, "newLineComboBox", CSVReportExporterNewLine.CRLF);
                Choose(form, "encodingComboBox", Encoding.Unicode);
                ((Button)form.AcceptButton).PerformClick();
            }))
            {
                exporter.ShowConfiguration(exporter.Configuration);
            }

            Assert.Equal(ReportExportStatus.Succeeded, exporter.StartExport(TestData.Reports(), path, ExportMethod.Direct));
            // Worked expectation: every comma becomes ';', the channel lists, now '1;5' and '2;6',
            // take the chosen ':' separator, and each \n becomes \r\n.
            string expected = TestData.ExpectedCsv.Replace(',', ';').Replace("1;5", "1:5").Replace("2;6", "2:6").Replace("\n", "\r\n");
            Assert.Equal(Encoding.Unicode.GetPreamble().Concat(Encoding.Unicode.GetBytes(expected)), File.ReadAllBytes(path));
        }

        [Fact]
        public void CancelKeepsTheConfiguration()
        {
            object configuration = exporter.Configuration;
            using (Answer(form =>
            {
                Choose(form, "delimiterComboBox", CSVReportExporterDelimiterListSeparator.Tab);
                ((Button)form.CancelButton).PerformClick();
            }))
            {
                exporter.ShowConfiguration(configuration);
            }

            // Same compares references, so even an equal copy replacing the object would fail.
            Assert.Same(configuration, exporter.Configuration);
        }

        [Fact]
        public void NoDialogForAConfigurationOfAnotherType()
        {
            bool shown = false;
            using (Answer(form => { shown = true; form.Close(); }))
            {
                // A string stands where a configuration is expected; the timer still polls, so any
                // dialog shown would set the flag.
                exporter.ShowConfiguration("another exporter's configuration");
            }

            Assert.False(shown);
        }
    }
}
