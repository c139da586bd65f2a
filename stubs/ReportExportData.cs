/******************************************************************************/
/// <summary>
///   Stand-in for the host test suite's report-export API: the report data the
///   host hands to an exporter, cut down to a few report properties.
/// </summary>
/******************************************************************************/
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Rendalor.SELNOVAN.CombiTest.ReportExport
{
    /// <summary>
    /// Names a report property and how it is exported.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ReportExportPropertiesAttribute : Attribute
    {
        public int PropertyOrder { get; set; }
        public String DisplayName { get; set; }
        public String ExportName { get; set; }
        public String ExportUnits { get; set; }
    }

    /// <summary>
    /// Which report properties are exported: one flag per property.
    /// </summary>
    public class ReportExportPropertiesConfiguration
    {
        [ReportExportProperties(PropertyOrder = 0, DisplayName = "Test Name", ExportName = "Test Name")]
        public bool Name { get; set; }

        [ReportExportProperties(PropertyOrder = 1, DisplayName = "Test Date", ExportName = "Date")]
        public bool Date { get; set; }

        [ReportExportProperties(PropertyOrder = 2, DisplayName = "Temperature", ExportName = "Temperature", ExportUnits = "°C")]
        public bool Temperature { get; set; }

        [ReportExportProperties(PropertyOrder = 3, DisplayName = "Channels", ExportName = "Channels")]
        public bool Channels { get; set; }
    }

    /// <summary>
    /// The properties of one report.
    /// </summary>
    public class ReportExportReportProperties
    {
        public String Key { get; set; }

        [ReportExportProperties(DisplayName = "Test Name")]
        public String Name { get; set; }

        [ReportExportProperties(DisplayName = "Test Date")]
        public DateTime Date { get; set; }

        [ReportExportProperties(DisplayName = "Temperature")]
        public double Temperature { get; set; }

        [ReportExportProperties(DisplayName = "Channels")]
        public int[] Channels { get; set; }

        /// <summary>
        /// Returns the named property's value as text; an array's items are joined by listSeparator.
        /// </summary>
        public String DefaultFormattedValue(String propertyName, String listSeparator)
        {
            object value = GetType().GetProperty(propertyName).GetValue(this, null);
            IEnumerable items = value as IEnumerable;
            if (items != null && !(value is String))
            {
                return String.Join(listSeparator, items.Cast<object>());
            }
            return Convert.ToString(value, CultureInfo.CurrentCulture);
        }
    }

    public class ReportExportProperties
    {
        public List<ReportExportReportProperties> Reports { get; } = new List<ReportExportReportProperties>();
        public ReportExportPropertiesConfiguration Configuration { get; } = new ReportExportPropertiesConfiguration();
    }

    /// <summary>
    /// The result values of one report.
    /// </summary>
    public class ReportExportResults
    {
        public List<object> Results { get; } = new List<object>();
    }

    public class ReportExportData
    {
        public ReportExportProperties Properties { get; } = new ReportExportProperties();

        /// <summary>
        /// The result column headers.
        /// </summary>
        public List<object> Headers { get; } = new List<object>();

        /// <summary>
        /// The results of each report, by the report's Key.
        /// </summary>
        public Dictionary<String, ReportExportResults> Results { get; } = new Dictionary<String, ReportExportResults>();
    }
}
