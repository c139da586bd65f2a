/*
 * Shared fixtures and the core export tests; the other test files reuse TestData. TestData builds
 * two reports with three properties enabled and two result columns, and ExpectedCsv is the exact
 * text those reports give under invariant culture with a new exporter's configuration. The tests
 * cover export to a file and to memory, progress messages through ExportEvent, the header line
 * without result columns, cancelling from inside the event, file errors mapped to statuses, the
 * supported export methods and locale-based default separators.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using Rendalor.SELNOVAN.CombiTest.PlugIn;
using Rendalor.SELNOVAN.CombiTest.ReportExport;
using Xunit;

// The registry and the Windows Forms dialogs are shared by the whole process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Rendalor.SELNOVAN.CombiTest.PlugIn.Tests
{
    public static class TestData
    {
        /// <summary>
        /// Property header cells are quoted: the space of 'Test Name' appears as a line break, and
        /// units follow on a new line in brackets, as in 'Temperature\n(°C)'. Result headers and
        /// values are unquoted, and every line ends with a comma. Date is disabled, so it has no
        /// column. The channels 1 and 5 are joined with the default list separator ';'.
        /// </summary>
        public const string ExpectedCsv =
            "\"Test\nName\",\"Temperature\n(°C)\",\"Channels\",Voltage,Current,\n" +
            "\"Run 1\",\"21\",\"1;5\",231,0.5,\n" +
            "\"Run 2\",\"22\",\"2;6\",232,1,\n";

        /// <summary>
        /// One fixed time for every report, so the expected progress messages can be built from it.
        /// </summary>
        public static readonly DateTime Date = new DateTime(2026, 12, 1, 9, 30, 0);

        /// <summary>Two reports with name, temperature and channels enabled, two result columns.</summary>
        public static ReportExportData Reports()
        {
            ReportExportData data = new ReportExportData();
            // Date stays false, so it must not be exported although each report has one.
            data.Properties.Configuration.Name = true;
            data.Properties.Configuration.Temperature = true;
            data.Properties.Configuration.Channels = true;
            data.Headers.Add("Voltage");
            data.Headers.Add("Current");
            for (int run = 1; run <= 2; run++)
            {
                data.Properties.Reports.Add(new ReportExportReportProperties()
                {
                    Key = "R" + run, Name = "Run " + run, Date = Date, Temperature = 20 + run, Channels = new[] { run, run + 4 }
                });
                ReportExportResults results = new ReportExportResults();
                results.Results.Add(230 + run);
                // 0.5 × run gives 0.5 and 1, written '0.5' and '1' under invariant culture.
                results.Results.Add(0.5 * run);
                data.Results.Add("R" + run, results);
            }
            return data;
        }

        public static CSVReportExporter Exporter(List<string> messages)
        {
            CSVReportExporter exporter = new CSVReportExporter();
            exporter.ExportEvent += (sender, e) => messages.Add(e.Message);
            return exporter;
        }

        public static string NewFolder()
        {
            // A random folder per call keeps tests from sharing files; nothing deletes it
            // afterwards.
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            return folder;
        }
    }

    public class ExporterTests
    {
        private readonly List<string> messages = new List<string>();
        private readonly string folder = TestData.NewFolder();

        public ExporterTests()
        {
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        }

        [Fact]
        public void ExportsReportsToFile()
        {
            string path = Path.Combine(folder, "report.csv");

            Assert.Equal(ReportExportStatus.Succeeded, TestData.Exporter(messages).StartExport(TestData.Reports(), path, ExportMethod.Direct));

            Assert.Equal(TestData.ExpectedCsv, File.ReadAllText(path));
            // One message per report, in order, as 'Writing Report (i/n) name date'; the date text
            // comes from the current culture, here invariant.
            Assert.Equal(new[] { "Writing Report (1/2) Run 1 " + TestData.Date, "Writing Report (2/2) Run 2 " + TestData.Date }, messages);
        }

        [Fact]
        public void ExportsReportsToMemory()
        {
            // No handler is subscribed to ExportEvent
            CSVReportExporter exporter = new CSVReportExporter();

            // Without a path the CSV is kept in ExportedReport, whose ToString gives the text.
            Assert.Equal(ReportExportStatus.Succeeded, exporter.StartExport(TestData.Reports(), ExportMethod.Direct));

            Assert.Equal(TestData.ExpectedCsv, exporter.ExportedReport.ToString());
        }

        [Fact]
        public void PropertiesHeaderEndsItsLineWithoutCustomHeaders()
        {
            CSVReportExporter exporter = TestData.Exporter(messages);
            ReportExportData data = TestData.Reports();
            // With no result headers, the header line is expected to end right after the Channels
            // cell's comma.
            data.Headers.Clear();

            Assert.Equal(ReportExportStatus.Succeeded, exporter.StartExport(data, ExportMethod.Direct));

            Assert.Equal(TestData.ExpectedCsv.Replace("Voltage,Current,", ""), exporter.ExportedReport.ToString());
        }

        [Fact]
        public void CancelFromExportEventLeavesFileUntouched()
        {
            string path = Path.Combine(folder, "report.csv");
            // The earlier content shows whether a cancelled export wrote anything.
            File.WriteAllText(path, "earlier");
            CSVReportExporter exporter = new CSVReportExporter();
            // Cancels on the first progress message; the export must then report Cancelled and
            // leave the file as it was.
            exporter.ExportEvent += (sender, e) => exporter.CancelExport();

            Assert.Equal(ReportExportStatus.Cancelled, exporter.StartExport(TestData.Reports(), path, ExportMethod.Direct));

            Assert.Equal("earlier", File.ReadAllText(path));
        }

        [Fact]
        public void FileErrorsAreReported()
        {
            CSVReportExporter exporter = TestData.Exporter(messages);

            // A missing parent folder gives FileInvalidPath, while a path naming an existing
            // folder gives FileAccessFailed.
            Assert.Equal(ReportExportStatus.FileInvalidPath,
                         exporter.StartExport(TestData.Reports(), Path.Combine(folder, "missing", "report.csv"), ExportMethod.Direct));
            Assert.Equal(ReportExportStatus.FileAccessFailed, exporter.StartExport(TestData.Reports(), folder, ExportMethod.Direct));
        }

        [Fact]
        public void OnlyDirectExportIsSupported()
        {
            CSVReportExporter exporter = new CSVReportExporter();

            Assert.True(exporter.IsExportMethodSupported(ExportMethod.Direct));
            Assert.False(exporter.IsExportMethodSupported(ExportMethod.MailedReport));
            // An undefined enum value must also be refused.
            Assert.False(exporter.IsExportMethodSupported((ExportMethod)99));
        }

        [Theory]
        [InlineData("en-US", CSVReportExporterDelimiterListSeparator.Comma, CSVReportExporterDelimiterListSeparator.Semicolon)]
        [InlineData("de-DE", CSVReportExporterDelimiterListSeparator.Semicolon, CSVReportExporterDelimiterListSeparator.Comma)]
        public void DefaultsFollowTheLocaleListSeparator(string culture, CSVReportExporterDelimiterListSeparator delimiter,
                                                         CSVReportExporterDelimiterListSeparator listSeparator)
        {
            // en-US uses ',' as its list separator and de-DE uses ';', so the delimiter follows
            // the locale and the list separator takes the other character.
            Thread.CurrentThread.CurrentCulture = new CultureInfo(culture);

            CSVReportExporterConfiguration configuration = new CSVReportExporterConfiguration();

            Assert.Equal(delimiter, configuration.Delimiter);
            Assert.Equal(listSeparator, configuration.ListSeparator);
        }
    }
}
