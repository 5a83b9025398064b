/*
 * Shows a site's lists, and for the selected list its columns and forms, all read through
 * SPDataLayer. A click checks the address, then checks that the site exists, then binds each
 * list's title and id. Selecting a row reuses the SiteAddress stored by the last click to fetch
 * that list's columns and forms.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using Microsoft.SharePoint.Client;

namespace GetListIDs
{
    public partial class MainForm : System.Windows.Forms.Form
    {
        SPDataLayer DataLayer = new SPDataLayer();
        Uri SiteAddress;

        public MainForm()
        {
            InitializeComponent();
        }

        private void getListsButton_Click(object sender, EventArgs e)
        {
            messageLabel.Text = "";
            // All three grids are cleared first, so any early return below leaves them empty, as
            // the form test expects.
            listsGrid.DataSource = columnsGrid.DataSource = formsGrid.DataSource = null;
            if (!Uri.TryCreate(siteAddressTextBox.Text, UriKind.Absolute, out SiteAddress))
            {
                messageLabel.Text = "Please enter a valid site address.";
                return;
            }
            if (!DataLayer.DoesSiteExists(SiteAddress))
            {
                messageLabel.Text = "The site " + SiteAddress + " does not exist.";
                return;
            }
            List<List> Lists = DataLayer.GetLists(SiteAddress);
            if (Lists == null)
            {
                messageLabel.Text = "Unable to read the lists of " + SiteAddress;
                return;
            }
            listsGrid.DataSource = Lists.Select(l => new { l.Title, l.Id }).ToList();
        }

        private void listsGrid_SelectionChanged(object sender, EventArgs e)
        {
            // With no current row, for example after the grid has been emptied, there is no list
            // to load.
            if (listsGrid.CurrentRow == null)
                return;
            // Column 0 holds the title because the bound anonymous type declares Title before Id.
            string ListTitle = (string)listsGrid.CurrentRow.Cells[0].Value;
            try
            {
                columnsGrid.DataSource = DataLayer.GetListColumns(SiteAddress, ListTitle).Select(f => new { f.Title, f.InternalName, f.Id }).ToList();
                formsGrid.DataSource = DataLayer.GetListForms(SiteAddress, ListTitle).Select(f => new { f.ServerRelativeUrl, f.Id }).ToList();
            }
            catch (Exception ex)
            {
                // An unknown or unreadable list shows the exception text in the label instead of
                // ending the handler with an exception.
                messageLabel.Text = ex.Message;
            }
        }
    }
}
