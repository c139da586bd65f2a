/******************************************************************************/
/// <summary>
///   Declaration of CSVReportExporterConfiguration class.
/// 
///   For holding configurable options set by the user.
/// 
/// </summary>
/******************************************************************************/
using System;
using System.Collections.Generic;
using System.Text;
using Rendalor.SELNOVAN.CombiTest.ReportExport;
using System.Globalization;

namespace Rendalor.SELNOVAN.CombiTest.PlugIn
{
    /// <summary>
    /// Chooses the character that separates fields, and the character that separates items within
    /// one list value; the exporter maps Comma, and any value not listed, to ",".
    /// </summary>
    public enum CSVReportExporterDelimiterListSeparator
    {
        Comma = 0,
        Semicolon,
        Colon,
        Tab
    }

    /// <summary>
    /// Line-ending choice; the exporter turns CR into "\r" and CRLF into "\r\n", and LF, or any
    /// value not listed, into "\n".
    /// </summary>
    public enum CSVReportExporterNewLine
    {
        CR = 0,
        LF,
        CRLF,
    }       
    
    /// <summary>
    /// Settings the exporter reads at the start of every export; there are only getters, so the
    /// options can change only by replacing the whole instance.
    /// </summary>
    public class CSVReportExporterConfiguration
    {
        private CSVReportExporterDelimiterListSeparator delimiter;
        private CSVReportExporterDelimiterListSeparator listSeparator;
        private CSVReportExporterNewLine newLine;
        private Encoding encoding;

        /// <summary>
        /// Constructor: Configures the delimiter and listseparator using the default Culture List Separator
        /// </summary>
        public CSVReportExporterConfiguration()
        {
            // The current culture's list separator picks the defaults. In every branch the list
            // separator differs from the delimiter. For example, "," gives a comma delimiter with
            // a semicolon list, and ";" gives a semicolon delimiter with a comma list.
            string localeListSeparator = CultureInfo.CurrentCulture.TextInfo.ListSeparator;
            if (localeListSeparator.Equals(CSVReportExporterStrings.Comma))
            {
                delimiter = CSVReportExporterDelimiterListSeparator.Comma;
                listSeparator = CSVReportExporterDelimiterListSeparator.Semicolon;
            }
            else if (localeListSeparator.Equals(CSVReportExporterStrings.Semicolon))
            {
                delimiter = CSVReportExporterDelimiterListSeparator.Semicolon;
                listSeparator = CSVReportExporterDelimiterListSeparator.Comma;
            }
            else if (localeListSeparator.Equals(CSVReportExporterStrings.Colon))
            {
                delimiter = CSVReportExporterDelimiterListSeparator.Colon;
                listSeparator = CSVReportExporterDelimiterListSeparator.Comma;
            }
            else if (localeListSeparator.Equals(CSVReportExporterStrings.Tab))
            {
                delimiter = CSVReportExporterDelimiterListSeparator.Tab;
                listSeparator = CSVReportExporterDelimiterListSeparator.Comma;
            }
            else
            {
                // Any other culture separator gets the same pair as ",", so rows stay
                // comma-separated.
                delimiter = CSVReportExporterDelimiterListSeparator.Comma;
                listSeparator = CSVReportExporterDelimiterListSeparator.Semicolon;
            }


            

            // LF is the line ending whatever the culture, and UTF-8 is the encoding.
            newLine = CSVReportExporterNewLine.LF; //LF for Unix, CR for Mac and CRLF for Windows
            encoding = Encoding.UTF8;
        }
        /// <summary>
        /// Takes both separators as given, with no check on them. The line ending and encoding are
        /// fixed at the same defaults as the parameterless constructor.
        /// </summary>
        public CSVReportExporterConfiguration(CSVReportExporterDelimiterListSeparator delimiter,
                                              CSVReportExporterDelimiterListSeparator listSeparator)
        {
            this.delimiter = delimiter;
            this.listSeparator = listSeparator;
            newLine = CSVReportExporterNewLine.LF;
            encoding = Encoding.UTF8;
        }

        /// <summary>
        /// Stores all four options exactly as passed; the exporter hands Encoding straight to its
        /// StreamWriter.
        /// </summary>
        internal CSVReportExporterConfiguration(CSVReportExporterDelimiterListSeparator delimiter,
                                              CSVReportExporterDelimiterListSeparator listSeparator,
                                              CSVReportExporterNewLine newLine,
                                              Encoding encoding)
        {
            this.delimiter = delimiter;
            this.listSeparator = listSeparator;
            this.newLine = newLine;
            this.encoding = encoding;   
        }

        #region Properties
        public CSVReportExporterDelimiterListSeparator Delimiter
        {
            get { return delimiter; }
        }
        
        public CSVReportExporterDelimiterListSeparator ListSeparator
        {
            get {return listSeparator;} 
        }

        public CSVReportExporterNewLine NewLine
        {
            get { return newLine; }
        }
        /// <summary>
        /// Used as the byte encoding when the exporter writes the output file.
        /// </summary>
        public Encoding Encoding
        {
            get { return encoding; }
        }
        #endregion
    
    }
}
