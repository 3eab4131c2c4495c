namespace LogViewer
{
	partial class MainForm
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.toolPanel = new System.Windows.Forms.Panel();
			this.btnViewEntity = new System.Windows.Forms.Button();
			this.cbFilter = new System.Windows.Forms.ComboBox();
			this.btnLoad = new System.Windows.Forms.Button();
			this.logGrid = new System.Windows.Forms.DataGridView();
			this.toolPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.logGrid)).BeginInit();
			this.SuspendLayout();
			// 
			// toolPanel
			// 
			this.toolPanel.Controls.Add(this.btnViewEntity);
			this.toolPanel.Controls.Add(this.cbFilter);
			this.toolPanel.Controls.Add(this.btnLoad);
			this.toolPanel.Dock = System.Windows.Forms.DockStyle.Top;
			this.toolPanel.Location = new System.Drawing.Point(0, 0);
			this.toolPanel.Name = "toolPanel";
			this.toolPanel.Size = new System.Drawing.Size(984, 36);
			this.toolPanel.TabIndex = 0;
			// 
			// btnViewEntity
			// 
			this.btnViewEntity.Location = new System.Drawing.Point(430, 6);
			this.btnViewEntity.Name = "btnViewEntity";
			this.btnViewEntity.Size = new System.Drawing.Size(98, 25);
			this.btnViewEntity.TabIndex = 2;
			this.btnViewEntity.Text = "View Entity";
			this.btnViewEntity.UseVisualStyleBackColor = true;
			this.btnViewEntity.Click += new System.EventHandler(this.ViewEntityButton_Click);
			// 
			// cbFilter
			// 
			this.cbFilter.DisplayMember = "Display";
			this.cbFilter.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbFilter.Location = new System.Drawing.Point(150, 7);
			this.cbFilter.Name = "cbFilter";
			this.cbFilter.Size = new System.Drawing.Size(260, 22);
			this.cbFilter.TabIndex = 1;
			this.cbFilter.SelectedIndexChanged += new System.EventHandler(this.FilterComboBox_SelectedIndexChanged);
			// 
			// btnLoad
			// 
			this.btnLoad.Location = new System.Drawing.Point(12, 6);
			this.btnLoad.Name = "btnLoad";
			this.btnLoad.Size = new System.Drawing.Size(120, 25);
			this.btnLoad.TabIndex = 0;
			this.btnLoad.Text = "Load by File Uids...";
			this.btnLoad.UseVisualStyleBackColor = true;
			this.btnLoad.Click += new System.EventHandler(this.LoadButton_Click);
			// 
			// logGrid
			// 
			this.logGrid.AllowUserToAddRows = false;
			this.logGrid.AllowUserToDeleteRows = false;
			this.logGrid.Dock = System.Windows.Forms.DockStyle.Fill;
			this.logGrid.Location = new System.Drawing.Point(0, 36);
			this.logGrid.Name = "logGrid";
			this.logGrid.ReadOnly = true;
			this.logGrid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.logGrid.Size = new System.Drawing.Size(984, 525);
			this.logGrid.TabIndex = 1;
			this.logGrid.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.ViewEntityButton_Click);
			// 
			// MainForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(984, 561);
			this.Controls.Add(this.logGrid);
			this.Controls.Add(this.toolPanel);
			this.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Name = "MainForm";
			this.Text = "Log Viewer";
			this.toolPanel.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.logGrid)).EndInit();
			this.ResumeLayout(false);

		}

		#endregion

		private System.Windows.Forms.Panel toolPanel;
		private System.Windows.Forms.Button btnLoad;
		private System.Windows.Forms.ComboBox cbFilter;
		private System.Windows.Forms.Button btnViewEntity;
		private System.Windows.Forms.DataGridView logGrid;
	}
}
