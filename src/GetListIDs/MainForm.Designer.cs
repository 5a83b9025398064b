namespace GetListIDs
{
    partial class MainForm
    {
        private void InitializeComponent()
        {
            this.siteAddressTextBox = new System.Windows.Forms.TextBox();
            this.getListsButton = new System.Windows.Forms.Button();
            this.messageLabel = new System.Windows.Forms.Label();
            this.listsGrid = new System.Windows.Forms.DataGridView();
            this.columnsGrid = new System.Windows.Forms.DataGridView();
            this.formsGrid = new System.Windows.Forms.DataGridView();
            this.SuspendLayout();
            this.siteAddressTextBox.Location = new System.Drawing.Point(12, 12);
            this.siteAddressTextBox.Name = "siteAddressTextBox";
            this.siteAddressTextBox.Size = new System.Drawing.Size(1060, 20);
            this.getListsButton.Location = new System.Drawing.Point(1080, 10);
            this.getListsButton.Name = "getListsButton";
            this.getListsButton.Size = new System.Drawing.Size(100, 23);
            this.getListsButton.Text = "Get lists";
            this.getListsButton.Click += new System.EventHandler(this.getListsButton_Click);
            this.messageLabel.Location = new System.Drawing.Point(12, 40);
            this.messageLabel.Name = "messageLabel";
            this.messageLabel.Size = new System.Drawing.Size(1168, 20);
            this.listsGrid.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.listsGrid.Location = new System.Drawing.Point(12, 64);
            this.listsGrid.Name = "listsGrid";
            this.listsGrid.Size = new System.Drawing.Size(580, 480);
            this.listsGrid.SelectionChanged += new System.EventHandler(this.listsGrid_SelectionChanged);
            this.columnsGrid.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.columnsGrid.Location = new System.Drawing.Point(600, 64);
            this.columnsGrid.Name = "columnsGrid";
            this.columnsGrid.Size = new System.Drawing.Size(580, 236);
            this.formsGrid.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.formsGrid.Location = new System.Drawing.Point(600, 308);
            this.formsGrid.Name = "formsGrid";
            this.formsGrid.Size = new System.Drawing.Size(580, 236);
            this.ClientSize = new System.Drawing.Size(1192, 556);
            this.Controls.Add(this.siteAddressTextBox);
            this.Controls.Add(this.getListsButton);
            this.Controls.Add(this.messageLabel);
            this.Controls.Add(this.listsGrid);
            this.Controls.Add(this.columnsGrid);
            this.Controls.Add(this.formsGrid);
            this.Name = "MainForm";
            this.Text = "GetListIDs";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        public System.Windows.Forms.TextBox siteAddressTextBox;
        public System.Windows.Forms.Button getListsButton;
        public System.Windows.Forms.Label messageLabel;
        public System.Windows.Forms.DataGridView listsGrid;
        public System.Windows.Forms.DataGridView columnsGrid;
        public System.Windows.Forms.DataGridView formsGrid;
    }
}
