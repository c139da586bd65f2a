/******************************************************************************/
/// <summary>
///   Declaration of CSVReportExporterConfigurationForm class.
/// 
///   The dialog in which the user chooses the configurable options.
/// 
/// </summary>
/******************************************************************************/
using System;
using System.Collections;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace Rendalor.SELNOVAN.CombiTest.PlugIn
{
    /// <summary>
    /// Shows a configuration's choices in drop-down lists; Configuration builds a new one from them.
    /// </summary>
    public class CSVReportExporterConfigurationForm : Form
    {
        #region Private Variables

        private ComboBox delimiterComboBox = new ComboBox() { Name = "delimiterComboBox" };
        private ComboBox listSeparatorComboBox = new ComboBox() { Name = "listSeparatorComboBox" };
        private ComboBox newLineComboBox = new ComboBox() { Name = "newLineComboBox" };
        private ComboBox encodingComboBox = new ComboBox() { Name = "encodingComboBox" };

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the form, preselecting the options of the given configuration
        /// </summary>
        public CSVReportExporterConfigurationForm(CSVReportExporterConfiguration configuration)
        {
            Text = "CSV Export Configuration";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ClientSize = new Size(290, 170);

            AddRow(0, "Delimiter:", delimiterComboBox,
                   Enum.GetValues(typeof(CSVReportExporterDelimiterListSeparator)), configuration.Delimiter);
            AddRow(1, "List separator:", listSeparatorComboBox,
                   Enum.GetValues(typeof(CSVReportExporterDelimiterListSeparator)), configuration.ListSeparator);
            AddRow(2, "New line:", newLineComboBox,
                   Enum.GetValues(typeof(CSVReportExporterNewLine)), configuration.NewLine);
            encodingComboBox.DisplayMember = "EncodingName";
            AddRow(3, "Encoding:", encodingComboBox,
                   new Encoding[] { Encoding.UTF8, Encoding.Unicode, Encoding.ASCII }, configuration.Encoding);

            Button okButton = new Button() { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(122, 135) };
            Button cancelButton = new Button() { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(203, 135) };
            Controls.Add(okButton);
            Controls.Add(cancelButton);
            AcceptButton = okButton;
            CancelButton = cancelButton;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets a new configuration made from the options chosen in the form
        /// </summary>
        public CSVReportExporterConfiguration Configuration
        {
            get
            {
                return new CSVReportExporterConfiguration(
                    (CSVReportExporterDelimiterListSeparator)delimiterComboBox.SelectedItem,
                    (CSVReportExporterDelimiterListSeparator)listSeparatorComboBox.SelectedItem,
                    (CSVReportExporterNewLine)newLineComboBox.SelectedItem,
                    (Encoding)encodingComboBox.SelectedItem);
            }
        }

        #endregion

        #region Private Functions

        /// <summary>
        /// Adds a labelled drop-down list holding the given items, with the selected one chosen
        /// </summary>
        private void AddRow(int row, string labelText, ComboBox comboBox, IEnumerable items, object selected)
        {
            Controls.Add(new Label() { Text = labelText, Location = new Point(12, 15 + row * 30), AutoSize = true });

            comboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBox.Location = new Point(120, 12 + row * 30);
            comboBox.Width = 158;
            foreach (object item in items)
            {
                comboBox.Items.Add(item);
            }
            comboBox.SelectedItem = selected;
            // An encoding that is not in the list is added, so the current choice is always shown.
            if (comboBox.SelectedIndex < 0)
            {
                comboBox.SelectedIndex = comboBox.Items.Add(selected);
            }
            Controls.Add(comboBox);
        }

        #endregion
    }
}
