/*
 * Lets a user view and edit the EDI customers held in the exporter settings and write them back.
 * The settings are loaded once into the Settings field when the form is built, and each customer
 * fills a row of a three-column grid (name, folder, type). The type column cannot be edited in the
 * grid; it is set through the drop-down below it. Moving the current cell copies that row's type
 * into the drop-down, committing a drop-down choice writes it back into the current row, and Save
 * rebuilds Settings.Customers from the grid and persists it.
 */
using Common.Configurations;
using System;
using System.Linq;
using System.Resources;
using System.Windows.Forms;

namespace EdiExporter
{
    public enum CustomerEdiType
    {
        /// <summary>
        /// The drop-down offers these names as strings, and the grid stores the chosen name rather
        /// than a numeric value.
        /// </summary>
        Lorneren, Privibex, None
    }

    public class EdiCustomersSettingsForm : Form
    {
        private readonly EdiExporterSettings Settings = ConfigurationManager.GetEdiExporterSettings();
        private readonly DataGridView CustomersGrid = new DataGridView { Dock = DockStyle.Fill };
        private readonly ComboBox EdiTypeBox = new ComboBox { Dock = DockStyle.Bottom, DropDownStyle = ComboBoxStyle.DropDownList };

        public EdiCustomersSettingsForm()
        {
            Text = "EDI customers";
            Width = 640;
            CustomersGrid.Columns.Add("Name", "Name");
            CustomersGrid.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Folder", Width = 300 });
            // Column index 2 is read by both event handlers and by the save step, so the column
            // order here must not change.
            CustomersGrid.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "EdiType", ReadOnly = true });
            EdiTypeBox.Items.AddRange(Enum.GetNames(typeof(CustomerEdiType)));
            foreach (var Customer in Settings.Customers)
            {
                CustomersGrid.Rows.Add(Customer.Name, Customer.Folder, Customer.EdiType);
            }
            var SaveButton = new Button { Text = "Save", Dock = DockStyle.Bottom };
            SaveButton.Click += SaveButton_Click;
            CustomersGrid.CurrentCellChanged += CustomersGrid_CurrentCellChanged;
            EdiTypeBox.SelectionChangeCommitted += EdiTypeBox_SelectionChangeCommitted;
            Controls.Add(CustomersGrid);
            Controls.Add(new Label { Text = "EdiType of the selected customer:", Dock = DockStyle.Bottom });
            Controls.Add(EdiTypeBox);
            Controls.Add(SaveButton);
        }

        private void CustomersGrid_CurrentCellChanged(object sender, EventArgs e)
        {
            // With no current row the selected item is set to null, which clears the drop-down.
            EdiTypeBox.SelectedItem = CustomersGrid.CurrentRow?.Cells[2].Value;
        }

        private void EdiTypeBox_SelectionChangeCommitted(object sender, EventArgs e)
        {
            // The placeholder new row at the bottom of the grid is skipped, so picking a type
            // cannot write into it.
            if (CustomersGrid.CurrentRow != null && !CustomersGrid.CurrentRow.IsNewRow)
            {
                CustomersGrid.CurrentRow.Cells[2].Value = EdiTypeBox.SelectedItem;
            }
        }

        private void SaveButton_Click(object sender, EventArgs e)
        {
            // Commits any cell still being edited so that its text is included in the rows read
            // below.
            CustomersGrid.EndEdit();
            // Replaces the whole customer list in grid order and leaves out the placeholder row; a
            // cell that was never filled comes through as null.
            Settings.Customers = CustomersGrid.Rows.Cast<DataGridViewRow>().Where(R => !R.IsNewRow)
                .Select(R => new EdiCustomer { Name = (string)R.Cells[0].Value, Folder = (string)R.Cells[1].Value, EdiType = (string)R.Cells[2].Value })
                .ToList();
            ConfigurationManager.SaveEdiExporterSettings(Settings);
        }
    }
}
