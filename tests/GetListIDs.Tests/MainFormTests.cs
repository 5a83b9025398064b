/*
 * Drives MainForm against the demo site file. A valid address fills the lists grid, and selecting
 * the second list fills the columns and forms grids. An empty address then shows the validation
 * message and leaves every grid empty.
 */
using System.Linq;
using System.Windows.Forms;
using GetListIDs;
using Xunit;

public class MainFormTests
{
    /// <summary>
    /// Turns one column into strings, one per row, so a whole grid compares as an array.
    /// </summary>
    static string[] Column(DataGridView grid, int column)
    {
        return grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells[column].Value.ToString()).ToArray();
    }

    [Fact]
    public void GetListsShowsTheListsAndTheSelectedListsColumnsAndForms()
    {
        using (MainForm form = new MainForm())
        {
            form.Show();
            form.siteAddressTextBox.Text = SPDataLayerTests.DemoSite.AbsoluteUri;
            form.getListsButton.PerformClick();
            Assert.Equal(new[] { "Messages", "Documents" }, Column(form.listsGrid, 0));
            // Setting CurrentCell raises SelectionChanged, which loads the Documents list's
            // columns and forms.
            form.listsGrid.CurrentCell = form.listsGrid.Rows[1].Cells[0];
            Assert.Equal(new[] { "FileLeafRef" }, Column(form.columnsGrid, 1));
            Assert.Equal(new[] { "/Documents/Forms/EditForm.aspx" }, Column(form.formsGrid, 0));
            Assert.Equal("", form.messageLabel.Text);

            form.siteAddressTextBox.Text = "";
            form.getListsButton.PerformClick();
            Assert.Equal("Please enter a valid site address.", form.messageLabel.Text);
            Assert.All(new[] { form.listsGrid, form.columnsGrid, form.formsGrid }, grid => Assert.Empty(grid.Rows));
        }
    }
}
