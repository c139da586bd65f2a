/*
 * Checks that a successful CSV export is opened with the executable found through the registry,
 * without any real spreadsheet program. The constructor writes a shell script under that
 * executable's file name that appends its first argument to opened.txt, marks it executable, and
 * registers its folder as the install root. OpenedFiles waits for that log, and the tests compare
 * the recorded paths with the exported ones.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Microsoft.Win32;
using Rendalor.SELNOVAN.CombiTest.ReportExport;
using Xunit;

namespace Rendalor.SELNOVAN.CombiTest.PlugIn.Tests
{
    /// <summary>
    /// Registers Excel, in the registry store that MONO_REGISTRY_PATH names, as a test-local
    /// executable that records the file it is given.
    /// </summary>
    public class DisplayTests
    {
        private readonly string folder = TestData.NewFolder();
        private readonly string opened;
        private readonly CSVReportExporter exporter = TestData.Exporter(new List<string>());

        public DisplayTests()
        {
            opened = Path.Combine(folder, "opened.txt");
            string excel = Path.Combine(folder, "EXCEL.EXE");
            // The script appends, so each launch adds one line and any unexpected opening shows up
            // as an extra path.
            File.WriteAllText(excel, "#!/bin/sh\necho \"$1\" >> \"" + opened + "\"\n");
            // WaitForExit ensures the script is executable before a test can launch it.
            Process.Start("chmod", "+x \"" + excel + "\"").WaitForExit();

            // Only the key's presence is needed, so it is closed at once.
            Registry.ClassesRoot.CreateSubKey("Excel.Application").Close();
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Office\16.0\Excel\InstallRoot"))
            {
                // The first test expects the launch command to be this folder joined with the
                // executable's file name.
                key.SetValue("Path", folder + "/");
            }
        }

        private string Export(string fileName)
        {
            string path = Path.Combine(folder, fileName);
            Assert.Equal(ReportExportStatus.Succeeded, exporter.StartExport(TestData.Reports(), path, ExportMethod.Direct));
            return path;
        }

        /// <summary>Waits for the recording executable and returns the paths it was given.</summary>
        private string[] OpenedFiles()
        {
            // Waits at most 200 × 50 ms, that is 10 seconds, for the first launch to create the
            // log.
            for (int wait = 0; wait < 200 && !File.Exists(opened); wait++)
            {
                Thread.Sleep(50);
            }
            // The extra pause lets any further, unwanted launches append too, so the assertion can
            // see them.
            Thread.Sleep(200);
            return File.ReadAllLines(opened);
        }

        [Fact]
        public void OpensTheExportedFileInExcel()
        {
            string path = Export("report.csv");

            exporter.DisplayExportedReport();

            Assert.Equal(Path.Combine(folder, "EXCEL.EXE"), exporter.DisplayExportedReportProcessCommmand);
            Assert.Equal(new[] { path }, OpenedFiles());
        }

        [Fact]
        public void OpensNothingForAnotherExtensionOrAFailedExport()
        {
            // Neither a .dat export nor a display after a failed export may open anything, even
            // though a .csv export succeeded just before the failure.
            Export("report.dat");
            exporter.DisplayExportedReport();
            Export("report.csv");
            exporter.StartExport(TestData.Reports(), Path.Combine(folder, "missing", "report.csv"), ExportMethod.Direct);
            exporter.DisplayExportedReport();

            // Only this last display may reach Excel
            string path = Export("report.TXT");
            // The upper-case .TXT export is expected to open, so the extension test has to ignore
            // case.
            exporter.DisplayExportedReport();

            Assert.Equal(new[] { path }, OpenedFiles());
        }
    }
}
