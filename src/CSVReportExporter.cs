using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Security.Permissions;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;
using Rendalor.SELNOVAN.CombiTest.ReportExport;

namespace Rendalor.SELNOVAN.CombiTest.PlugIn
{
    /// <summary>
    /// Provides an implementation of the ReportExporter class for exporting report data to Comma Separated Value files.
    /// </summary>
    public class CSVReportExporter : ReportExporter
    {
        #region Private/Protected Variables and Constants

        private const String DefaultFileExt = ".csv";           // Define the default file extension

        private String delimiter = CSVReportExporterStrings.Comma;              //Properties delimiter
        private String listSeparator = CSVReportExporterStrings.Semicolon;       //Vectors/Arrays delimiter 
        private String newLine = CSVReportExporterStrings.LF;                    //New line delimiter
        private Encoding encoding = Encoding.UTF8;

        private bool cancelled;                                 //Flag to define if export method has been cancelled
        private String exportPath;                              //Holds the export path
        private StringBuilder output;                           // Used to hold result of export

        private CSVReportExporterConfiguration configuration;   // an instance of the configuration object

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the CSVReportExporter class
        /// </summary>
        public CSVReportExporter()
        {
            // Prepare the file writer
            Initialise();

            // Configure the file writer
            Configure();
        }

        #endregion

        #region Events

        /// <summary>
        /// Occurs to signal the progress of the export.
        /// </summary>
        public override event EventHandler<ReportExportEventArgs> ExportEvent;

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets a dictionary of supported file types. Key=file type name, Value=file extension
        /// </summary>
        public override Dictionary<string, string> FileTypes
        {
            get
            {
                return new Dictionary<string, string>()
                {
                    { "CSV", DefaultFileExt },
                    { "Text", ".txt" }
                };
            }
        }

        /// <summary>
        /// Gets the default file extension for created files.
        /// </summary>
        public override String DefaultFileExtension
        {
            get { return DefaultFileExt; }
        }

        /// <summary>
        /// Gets a string specifying the name of the format produced by this exporter
        /// </summary>
        public override String FormatName
        {
            get { return "CSV"; }
        }

        /// <summary>
        /// Gets the exported report for distribution
        /// </summary>
        public override Object ExportedReport
        {
            get { return output; }
        }

        /// <summary>
        /// Gets a description of the output format produced by this exporter
        /// </summary>
        public override String FormatDescription
        {
            get { return "Exports report data to Comma Separated Value files"; }
        }

        /// <summary>
        /// Returns a boolean indicating if the CSV report exporter can export report properties.
        /// </summary>
        public override bool CanExportReportProperties
        {
            get { return true; }
        }

        /// <summary>
        /// Return a flag to indicate if the exporter can display its export results
        /// </summary>
        public override Boolean CanDisplayExportedReport
        {
            get { return true; }
        }

        // Determines if the report should be automatically opened post report generation (default value)
        public override bool DefaultDisplayExportedReport
        {
            get { return true; }
        }

        /// <summary>
        /// Gets a flag to indicate if the report exporter has a configuration form
        /// </summary>
        public override Boolean CanConfigure
        {
            get { return false; }
        }

        /// <summary>
        /// Gets the exporters configuration
        /// </summary>
        public override Object Configuration
        {
            get { return configuration; }
        }

        /// <summary>
        /// Gets the process command required to display the export results
        /// </summary>
        public override String DisplayExportedReportProcessCommmand
        {
            get { return GetExcelPath(); }
        }

        #endregion

        #region Public Functions

        /// <summary>
        /// Checks which ExportMethods are supported by the exporter
        /// </summary>
        /// <param name="exportMethod">ExportMethod type to check for support</param>
        /// <returns>True if the ExportMethod is supported, otherwise false</returns>
        public override Boolean IsExportMethodSupported(ExportMethod exportMethod)
        {
            // Only direct export to a file is supported; mailed reports and any other method
            // report false.
            switch (exportMethod)
            {
                case ExportMethod.Direct:
                    return true;

                default: // Not supported
                case ExportMethod.MailedReport:
                    return false;
            }
        }

        /// <summary>
        /// Exports the report data to a file
        /// </summary>
        /// <param name="reportExportData">Data to export</param>
        /// <param name="exportPath">Full path of the file to export to</param>
        /// <param name="exportMethod">The report export method that is being called</param>
        /// <returns>A value from the ReportExportStatus enum</returns>
        public override ReportExportStatus StartExport(ReportExportData reportExportData, String exportPath, ExportMethod exportMethod)
        {
            // An open failure is mapped to a status value instead of throwing; each catch returns
            // before the writer is used, so it is never null below.
            StreamWriter writer = null;

            // Write the data to a StringBuilder.
            ReportExportStatus exportStatus = Export(reportExportData);
            if (exportStatus == ReportExportStatus.Succeeded)
            {
                // Write the data to the output file
                try
                {
                    // The file is truncated, not appended, so a shorter export never leaves stale
                    // rows from an earlier one at the end.
                    writer = new StreamWriter(exportPath, false, encoding); // False to overwrite the file
                }
                catch (UnauthorizedAccessException)
                {
                    return ReportExportStatus.FileAccessFailed;
                }
                catch (ArgumentException)
                {
                    return ReportExportStatus.FileInvalidPath;
                }
                catch (DirectoryNotFoundException)
                {
                    return ReportExportStatus.FileInvalidPath;
                }
                catch (IOException)
                {
                    return ReportExportStatus.FileInvalidPath;
                }

                // The whole report is built in memory by Export before the file is opened, so a
                // cancelled or failed build never touches the file on disk.
                writer.Write(output);
                writer.Close();
                // The path is stored only after a successful write; DisplayExportedReport checks
                // this path, so a failed export leaves nothing to display.
                this.exportPath = exportPath;
            }

            return exportStatus;
        }

        /// <summary>
        /// Exports the report data to an object that can be displayed
        /// </summary>
        /// <param name="reportExportData">Data to export</param>
        /// <param name="exportMethod">The report export method that is being called</param>
        /// <returns>A value from the ReportExportStatus enum</returns>
        public override ReportExportStatus StartExport(ReportExportData reportExportData, ExportMethod exportMethod)
        {
            // Nothing is written to disk here; the result is only reachable through
            // ExportedReport, and exportPath stays empty from Initialise.
            return Export(reportExportData);
        }

        /// <summary>
        /// Cancels any pending export
        /// </summary>
        /// <remarks>This method does not need to be implemented</remarks>
        public override void CancelExport()
        {
            cancelled = true;
        }

        [EnvironmentPermissionAttribute(SecurityAction.LinkDemand, Unrestricted = true)]
        /// <summary>
        /// Displays the report in an application appropriate to the type of exporter.
        /// If not possible, the call is ignored (equivalent to doing nothing).
        /// </summary>
        public override void DisplayExportedReport()
        {               
            // Nothing is opened if no file was written by the last successful StartExport, because
            // exportPath is empty then.
            if (File.Exists(exportPath))
            {
                bool displayable = false;
                string extension = Path.GetExtension(exportPath);

                // Only files with an extension from FileTypes are opened, compared ignoring case,
                // e.g. ".CSV" matches ".csv".
                foreach (var fileType in this.FileTypes)
                {
                    if (String.Equals(fileType.Value, extension, StringComparison.OrdinalIgnoreCase))
                    {
                        displayable = true;
                        break;
                    }
                }

                // File cannot be displayed if the file extension is not recognised
                if (!displayable)
                {
                    return;
                }

                // Display the file
                string excelPath = GetExcelPath();

                using (Process fileDisplayProcess = new Process())
                {
                    // GetExcelPath returns an empty string when no Excel install is found; the
                    // file is then opened through its file association instead.
                    if (!String.IsNullOrEmpty(excelPath))
                    {
                        // Display the file using MS Excel
                        fileDisplayProcess.StartInfo.FileName = excelPath;
                        // The path is quoted so a path that contains spaces reaches Excel as a
                        // single argument.
                        fileDisplayProcess.StartInfo.Arguments = String.Format("\"{0}\"", exportPath); 
                    }
                    else
                    {
                        // Display the file using the default program associated with the FileName extension
                        // e.g. notepad for '.txt'
                        fileDisplayProcess.StartInfo.FileName = String.Format("\"{0}\"", exportPath);
                    }

                    fileDisplayProcess.StartInfo.WindowStyle = ProcessWindowStyle.Normal;

                    fileDisplayProcess.Start();
                }
            }
        }

        /// <summary>
        /// Shows the configuration dialog for the report exporter.
        /// </summary>
        /// <param name="configToShow">the currently selected configuration to begin with</param>
        public override void ShowConfiguration(object configToShow)
        {
            // check the type of the config passed in
            CSVReportExporterConfiguration selectedConfig = null;
            if (configToShow == null)
            {
                // no configuration passed in so create one
                selectedConfig = new CSVReportExporterConfiguration();
            }
            else
            {
                // a configuration was passed in so use it
                selectedConfig = configToShow as CSVReportExporterConfiguration;
                // A configuration of another type is ignored and no dialog is shown.
                if (selectedConfig == null)
                {
                    return;
                }
            }

            // we now have our selected configuration so show the dialog box
            CSVReportExporterConfigurationForm propertiesForm = 
                new CSVReportExporterConfigurationForm(selectedConfig);

            // only save changes made if the user selected OK at the dialog box
            if (propertiesForm.ShowDialog() == DialogResult.OK)
            {
                // The configuration is replaced only on OK; cancelling the dialog leaves the
                // current one in effect.
                configuration = propertiesForm.Configuration;
            }
        }

        #endregion

        #region Private Functions

        private static string GetExcelPath()
        {
            string excelPath = string.Empty;

            // The Office registry tree is searched only when an Excel.Application class is
            // registered.
            if (IsExcelInstalled())
            {
                RegistryKey key =
                    Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Office");

                if (key != null)
                {
                    string[] versions = key.GetSubKeyNames();

                    foreach (string version in versions)
                    {
                        string[] keys = key.OpenSubKey(version).GetSubKeyNames();

                        foreach (string name in keys)
                        {
                            if (name.Equals(@"Excel", StringComparison.CurrentCultureIgnoreCase))
                            {
                                string[] subKeys =
                                    key.OpenSubKey(version).OpenSubKey(name).GetSubKeyNames();

                                foreach (string subKey in subKeys)
                                {
                                    if (subKey.Equals(@"InstallRoot", StringComparison.CurrentCultureIgnoreCase))
                                    {
                                        string[] valueNames = key.OpenSubKey(version).OpenSubKey(name).OpenSubKey(subKey).GetValueNames();

                                        foreach (string valueName in valueNames)
                                        {
                                            if (valueName.Equals(@"Path", StringComparison.CurrentCultureIgnoreCase))
                                            {
                                                // The first InstallRoot Path found across the Office
                                                // version keys wins; the value is used as a
                                                // directory prefix with EXCEL.EXE added straight
                                                // after it.
                                                excelPath = key.OpenSubKey(version).OpenSubKey(name).OpenSubKey(subKey).GetValue("Path").ToString() + @"EXCEL.EXE";
                                                return excelPath;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return string.Empty;
        }

        private static bool IsExcelInstalled()
        {
            using (RegistryKey key =
                Registry.ClassesRoot.OpenSubKey(@"Excel.Application"))
            {
                return key != null;
            }
        }

        /// <summary>
        /// Initialises the class vars
        /// </summary>
        private void Initialise()
        {
            this.cancelled = false;
            this.exportPath = string.Empty;
            this.output = new StringBuilder();
        }

        /// <summary>
        /// Configures the class
        /// </summary>
        private void Configure()
        {
            // We create a new configuration object here to begin with
            this.configuration = new CSVReportExporterConfiguration();
        }

        /// <summary>
        /// Applies the configured settings.
        /// Typically run before a report has been generated.
        /// </summary>
        private void ApplyConfiguration()
        {
            // Set the delimiter (list separator is same)
            switch (configuration.Delimiter)
            {
                // Unknown enum values fall back to the comma, like the default case.
                case CSVReportExporterDelimiterListSeparator.Colon: delimiter = CSVReportExporterStrings.Colon; break;
                case CSVReportExporterDelimiterListSeparator.Semicolon: delimiter = CSVReportExporterStrings.Semicolon; break;
                case CSVReportExporterDelimiterListSeparator.Tab: delimiter = CSVReportExporterStrings.Tab; break;
                case CSVReportExporterDelimiterListSeparator.Comma: default: delimiter = CSVReportExporterStrings.Comma; break;
            }

            // Set the list separator
            switch (configuration.ListSeparator)
            {
                case CSVReportExporterDelimiterListSeparator.Colon: listSeparator = CSVReportExporterStrings.Colon; break;
                case CSVReportExporterDelimiterListSeparator.Semicolon: listSeparator = CSVReportExporterStrings.Semicolon; break;
                case CSVReportExporterDelimiterListSeparator.Tab: listSeparator = CSVReportExporterStrings.Tab; break;
                case CSVReportExporterDelimiterListSeparator.Comma: default: listSeparator = CSVReportExporterStrings.Comma; break;
            }
            

            // Set the new line character
            switch (configuration.NewLine)
            {
                // Unknown enum values fall back to LF.
                case CSVReportExporterNewLine.CR: newLine = CSVReportExporterStrings.CR; break;
                case CSVReportExporterNewLine.CRLF: newLine = CSVReportExporterStrings.CRLF; break;
                case CSVReportExporterNewLine.LF: default: newLine = CSVReportExporterStrings.LF; break;
            }
            
            // Set the encoding
            encoding = configuration.Encoding;
            
        }

        /// <summary>
        /// Exports the given report data in CSV format
        /// </summary>
        private ReportExportStatus Export(ReportExportData reportExportData)
        {
            // Reset all properties of the CSV Report Exporter
            Initialise();
            // Take the configuration and apply it to the exporter
            ApplyConfiguration();

            // Get the total number of reports we need to export
            int reportCount = reportExportData.Properties.Reports.Count;

            // Initialise this value to zero, used to keep track of the number of the reports that have been exported
            int reportCounter = 0;

            // Write the report properties header
            string reportPropertiesHeaderString = GetReportPropertiesHeader(reportExportData.Properties.Configuration);
            if (!string.IsNullOrEmpty(reportPropertiesHeaderString))
            {
                // Below is actually a different trim method to .Trim(Char[] c)
                // The reason for the switch is because if the delimiter was a space (" "), then the results would have been corrupted. 
                // This fixes that. It shouldnt remove any information from a properly formated report properties output
                reportPropertiesHeaderString = reportPropertiesHeaderString.TrimEnd(delimiter.ToCharArray());  // remove the final trailing delimiter                                                                   
                output.AppendFormat("{0}{1}", reportPropertiesHeaderString, delimiter);

                // Without custom headers, the properties header ends the header line by itself
                if (reportExportData.Headers.Count == 0)
                {
                    output.Append(newLine);
                }
            }

            //Write the custom header
            if (reportExportData.Headers.Count != 0)
            {
                string headerOutput = string.Empty;

                // Each non-null header is written as its ToString text followed by the delimiter,
                // and null or empty headers add no cell.
                foreach (var items in reportExportData.Headers)
                {
                    if (items != null)
                    {
                        headerOutput = items.ToString(); //Create a string for an array of the header objects
                        headerOutput = headerOutput.TrimEnd(delimiter.ToCharArray());
                        if (!string.IsNullOrEmpty(headerOutput))
                        {
                            output.AppendFormat("{0}{1}", headerOutput, delimiter);                            
                        }
                    }

                    // Terminate the export if export has been cancelled
                    if (cancelled)
                    {
                        return ReportExportStatus.Cancelled;
                    }
                }

                //Split up header and results
                output.Append(newLine);                
            }

            // Write the rest of the report results
            foreach (ReportExportReportProperties reportProperty in reportExportData.Properties.Reports)
            {
                // Inform the testsuite of our progress
                ExportEvent?.Invoke(this, new ReportExportEventArgs(String.Format("Writing Report ({0}/{1}) {2} {3}", ++reportCounter, reportCount, reportProperty.Name, reportProperty.Date)));
                
                // Write the report properties of the current report as a single "row" or line of the file
                string reportPropertiesOutputString = GetReportPropertiesOutput(reportExportData.Properties.Configuration, reportProperty);
                if (!string.IsNullOrEmpty(reportPropertiesOutputString))
                {
                    // Below is actually a different trim method to .Trim(Char[] c)
                    // The reason for the switch is because if the delimiter was a space (" "), then the results would have been corrupted. 
                    // This fixes that. It shouldnt remove any information from a properly formated report properties output
                    reportPropertiesOutputString = reportPropertiesOutputString.TrimEnd(delimiter.ToCharArray());  // remove the final trailing delimiter                                                                   
                    output.AppendFormat("{0}{1}", reportPropertiesOutputString, delimiter);
                }

                // Write the report results of the current report as a single "row" or line of the file
                string exportedResult;
                // Every report key must be present in Results, otherwise the dictionary lookup
                // throws and the export does not finish.
                foreach (object objResult in reportExportData.Results[reportProperty.Key].Results)
                {
                    if (objResult != null)
                    {
                        exportedResult = objResult.ToString();
                        exportedResult = exportedResult.TrimEnd(delimiter.ToCharArray());  // remove the final trailing delimiter                              
                        if (!string.IsNullOrEmpty(exportedResult))
                        {
                            output.AppendFormat("{0}{1}", exportedResult, delimiter);
                        }
                    }

                    // Terminate the export if export has been cancelled
                    if (cancelled)
                    {
                        return ReportExportStatus.Cancelled;
                    }
                }

                // Write the new line delimiter once all the "row" data has been outputted to the file for this report
                output.Append(newLine);              
            }

            return ReportExportStatus.Succeeded;
        }

        /// <summary>
        /// Returns a string containing the header for the report properties, based on the given report export properties configuration.
        /// </summary>
        private string GetReportPropertiesHeader(ReportExportPropertiesConfiguration reportExportPropertiesConfiguration)
        {
            // Create a StringBuilder to hold the property CSV header
            StringBuilder csvHeader = new StringBuilder();

            // Get the attributes for the currently enabled report properties in the report properties configuration,
            // ordered by "PropertyOrder" so that they are in the same order as defined in "ReportExportPropertiesConfiguration.cs".
            IOrderedEnumerable<ReportExportPropertiesAttribute> orderedEnabledReportExportPropertiesAttributes =
                from propertyInfo in reportExportPropertiesConfiguration.GetType().GetProperties()
                where (propertyInfo.PropertyType == typeof(bool) &&
                       (bool)propertyInfo.GetValue(reportExportPropertiesConfiguration, null) == true &&
                       Attribute.GetCustomAttributes(propertyInfo).Any(x => x is ReportExportPropertiesAttribute))
                select
                (Attribute.GetCustomAttributes(propertyInfo).Where(x => x is ReportExportPropertiesAttribute).SingleOrDefault()
                 as ReportExportPropertiesAttribute) into result
                orderby result.PropertyOrder
                select result;

            // Write the property names (with units, where available) for each of the enabled properties
            foreach (ReportExportPropertiesAttribute propertyName in orderedEnabledReportExportPropertiesAttributes)
            {
                // Each name is quoted because spaces in it, and the units, are turned into the
                // newline sequence; the quotes keep that multi-line header within one cell.
                csvHeader.AppendFormat(
                    "\"{0}{1}\"{2}",
                    ReplaceWhiteSpaceWithNewLine(propertyName.ExportName),
                    String.IsNullOrEmpty(propertyName.ExportUnits) ? string.Empty : newLine + "(" + propertyName.ExportUnits + ")",
                    delimiter);
            }

            return csvHeader.ToString();
        }
        /// <summary>
        /// Returns a string containing the properties of the given report, based on the given report export properties configuration.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "This method would be more complex if linq was not used")]
        private string GetReportPropertiesOutput(ReportExportPropertiesConfiguration reportExportPropertiesConfiguration, ReportExportReportProperties reportExportReportProperties)
        {
            // Create a StringBuilder to hold the report's property CSV output
            StringBuilder csvOutput = new StringBuilder();

            // Get the attributes for the currently enabled report properties in the report properties configuration,
            // ordered by "PropertyOrder" so that they are in the same order as defined in "ReportExportPropertiesConfiguration.cs".
            IOrderedEnumerable<ReportExportPropertiesAttribute> orderedEnabledReportExportPropertiesAttributes =
                from propertyInfo in reportExportPropertiesConfiguration.GetType().GetProperties()
                where (propertyInfo.PropertyType == typeof(bool) &&
                       (bool)propertyInfo.GetValue(reportExportPropertiesConfiguration, null) == true &&
                       Attribute.GetCustomAttributes(propertyInfo).Any(x => x is ReportExportPropertiesAttribute))
                select
                (Attribute.GetCustomAttributes(propertyInfo).Where(x => x is ReportExportPropertiesAttribute).SingleOrDefault()
                 as ReportExportPropertiesAttribute) into result
                orderby result.PropertyOrder
                select result;

            // Get the report export property attributes for the given report
            var enabledReportExportPropertyAttributes =
                from propertyInfo in reportExportReportProperties.GetType().GetProperties()
                where Attribute.GetCustomAttributes(propertyInfo).Any(x => x is ReportExportPropertiesAttribute)
                select new
                {
                    Attribute =
                        Attribute.GetCustomAttributes(propertyInfo).Where(x => x is ReportExportPropertiesAttribute).
                        SingleOrDefault() as ReportExportPropertiesAttribute,
                    Property = propertyInfo,
                };

            // Get the currently enabled report export property values for the given report
            var enabledReportExportPropertyValues =
                from result1 in orderedEnabledReportExportPropertiesAttributes
                join result2 in enabledReportExportPropertyAttributes
                    on result1.DisplayName equals result2.Attribute.DisplayName
                select new
                {
                    // The list separator is passed in so that array values inside one cell are
                    // separated by a character different from the column delimiter.
                    Value = reportExportReportProperties.DefaultFormattedValue(result2.Property.Name, listSeparator),
                };

            // Write the values for each of the enabled properties
            foreach (var enabledReportExportPropertyValue in enabledReportExportPropertyValues)
            {
                csvOutput.AppendFormat("\"{0}\"{1}", enabledReportExportPropertyValue.Value.Replace("\"", "\"\""), delimiter);
            }

            return csvOutput.ToString();
        }

        // replace a space with a newline character
        private string ReplaceWhiteSpaceWithNewLine(string input)
        {
            // Every space becomes the configured newline sequence, e.g. "Test Name" with CRLF
            // becomes "Test\r\nName".
            return input.Replace(" ", newLine);
        }
        
        #endregion

    }
}
