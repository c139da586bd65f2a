/******************************************************************************/
/// <summary>
///   Stand-in for the host test suite's report-export API: the base class that
///   the host loads report exporter plug-ins through. The host is not here.
/// </summary>
/******************************************************************************/
using System;
using System.Collections.Generic;

namespace Rendalor.SELNOVAN.CombiTest.ReportExport
{
    public enum ExportMethod
    {
        Direct = 0,
        MailedReport
    }

    public enum ReportExportStatus
    {
        Succeeded = 0,
        Cancelled,
        FileAccessFailed,
        FileInvalidPath
    }

    /// <summary>
    /// Carries a progress message from the exporter to the host.
    /// </summary>
    public class ReportExportEventArgs : EventArgs
    {
        public ReportExportEventArgs(String message)
        {
            Message = message;
        }

        public String Message { get; private set; }
    }

    /// <summary>
    /// The base class of every report exporter plug-in.
    /// </summary>
    public abstract class ReportExporter
    {
        public abstract event EventHandler<ReportExportEventArgs> ExportEvent;

        public abstract Dictionary<string, string> FileTypes { get; }
        public abstract String DefaultFileExtension { get; }
        public abstract String FormatName { get; }
        public abstract Object ExportedReport { get; }
        public abstract String FormatDescription { get; }
        public abstract bool CanExportReportProperties { get; }
        public abstract Boolean CanDisplayExportedReport { get; }
        public abstract bool DefaultDisplayExportedReport { get; }
        public abstract Boolean CanConfigure { get; }
        public abstract Object Configuration { get; }
        public abstract String DisplayExportedReportProcessCommmand { get; }

        public abstract Boolean IsExportMethodSupported(ExportMethod exportMethod);
        public abstract ReportExportStatus StartExport(ReportExportData reportExportData, String exportPath, ExportMethod exportMethod);
        public abstract ReportExportStatus StartExport(ReportExportData reportExportData, ExportMethod exportMethod);
        public abstract void CancelExport();
        public abstract void DisplayExportedReport();
        public abstract void ShowConfiguration(object configToShow);
    }
}
