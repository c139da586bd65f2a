/******************************************************************************/
/// <summary>
///   Example host: does the host test suite's part for the CSV exporter plug-in.
///   It builds report data, exports it to the given path and shows the result.
///   Usage: Example.exe [--configure] exportPath
/// </summary>
/******************************************************************************/
using System;
using System.ComponentModel;
using System.Linq;
using Rendalor.SELNOVAN.CombiTest.PlugIn;
using Rendalor.SELNOVAN.CombiTest.ReportExport;

namespace Rendalor.SELNOVAN.CombiTest.Example
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string exportPath = args.LastOrDefault(arg => arg != "--configure");
            if (exportPath == null)
            {
                Console.Error.WriteLine("Usage: Example.exe [--configure] exportPath");
                return 2;
            }

            // Three reports with every property enabled, two result columns each
            ReportExportData data = new ReportExportData();
            ReportExportPropertiesConfiguration enabled = data.Properties.Configuration;
            enabled.Name = enabled.Date = enabled.Temperature = enabled.Channels = true;
            data.Headers.Add("Voltage");
            data.Headers.Add("Current");
            for (int run = 1; run <= 3; run++)
            {
                string key = "R" + run;
                data.Properties.Reports.Add(new ReportExportReportProperties()
                {
                    Key = key,
                    Name = "Run " + run,
                    Date = new DateTime(2026, 12, run, 9, 30, 0),
                    Temperature = 20.5 + run,
                    Channels = new int[] { run, run + 4 }
                });
                ReportExportResults results = new ReportExportResults();
                results.Results.Add(230 + run);
                results.Results.Add(0.25 * run);
                data.Results.Add(key, results);
            }

            CSVReportExporter exporter = new CSVReportExporter();
            exporter.ExportEvent += (sender, e) => Console.WriteLine(e.Message);
            if (args.Contains("--configure"))
            {
                exporter.ShowConfiguration(exporter.Configuration);
            }

            ReportExportStatus status = exporter.StartExport(data, exportPath, ExportMethod.Direct);
            Console.WriteLine("Export to {0}: {1}", exportPath, status);

            // The host shows the exported file after a successful export when the exporter can
            if (status == ReportExportStatus.Succeeded && exporter.CanDisplayExportedReport && exporter.DefaultDisplayExportedReport)
            {
                try
                {
                    exporter.DisplayExportedReport();
                }
                catch (Win32Exception e)
                {
                    Console.Error.WriteLine("Cannot display {0}: {1}", exportPath, e.Message);
                }
            }
            return status == ReportExportStatus.Succeeded ? 0 : 1;
        }
    }
}
