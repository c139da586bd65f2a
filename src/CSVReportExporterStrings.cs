/******************************************************************************/
/// <summary>
///   Declaration of constants used by CSVReportExporter
/// </summary>
/******************************************************************************/
using System;

namespace Rendalor.SELNOVAN.CombiTest.PlugIn
{
    /// <summary>
    /// These are the only delimiter and line-ending texts the exporter writes; the enum values in
    /// the configuration map onto them.
    /// </summary>
    public static class CSVReportExporterStrings
    {        
        // Delimiter characters
        //      -> all possible values for the delimiter & list separator
        private const String           CommaString                  = ",";
        private const String           SemicolonString              = ";";
        private const String           ColonString                  = ":";
        private const String           TabString                    = "\t";
        
        // End of Line characters
        //      -> Special characters for various operating systems
        private const String           CRString                     = "\r";      // \r for Mac
        private const String           CRLFString                   = "\r\n";    // \r\n for PC's
        /// <summary>
        /// A line feed only; this is the default for every configuration built without an explicit
        /// newline.
        /// </summary>
        private const String           LFString                     = "\n";      // \n for UNIX


        internal static String Comma { get { return CommaString; } }

        internal static String Semicolon { get { return SemicolonString; } }

        internal static String Colon { get { return ColonString; } }

        internal static String Tab { get { return TabString; } }

        internal static String CR { get { return CRString; } }

        internal static String CRLF { get { return CRLFString; } }
        
        internal static String LF { get { return LFString; } }
    }
}
