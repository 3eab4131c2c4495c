namespace LogViewer
{
	partial class LoadFromFileUidsDialog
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LoadFromFileUidsDialog));
			this.btnReadLogFiles = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnClear = new System.Windows.Forms.Button();
			this.tbLogFileUids = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.loadFilesProgressBar = new System.Windows.Forms.ProgressBar();
			this.progressLabel = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// btnReadLogFiles
			// 
			this.btnReadLogFiles.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnReadLogFiles.Location = new System.Drawing.Point(391, 33);
			this.btnReadLogFiles.Name = "btnReadLogFiles";
			this.btnReadLogFiles.Size = new System.Drawing.Size(98, 25);
			this.btnReadLogFiles.TabIndex = 4;
			this.btnReadLogFiles.Text = "Read Log Files";
			this.btnReadLogFiles.UseVisualStyleBackColor = true;
			this.btnReadLogFiles.Click += new System.EventHandler(this.OkButton_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(391, 117);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(98, 23);
			this.btnCancel.TabIndex = 5;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.UseVisualStyleBackColor = true;
			// 
			// btnClear
			// 
			this.btnClear.Location = new System.Drawing.Point(391, 73);
			this.btnClear.Name = "btnClear";
			this.btnClear.Size = new System.Drawing.Size(98, 23);
			this.btnClear.TabIndex = 8;
			this.btnClear.Text = "Clear";
			this.btnClear.UseVisualStyleBackColor = true;
			this.btnClear.Click += new System.EventHandler(this.ClearButton_Click);
			// 
			// tbLogFileUids
			// 
			this.tbLogFileUids.Location = new System.Drawing.Point(12, 33);
			this.tbLogFileUids.Multiline = true;
			this.tbLogFileUids.Name = "tbLogFileUids";
			this.tbLogFileUids.Size = new System.Drawing.Size(359, 331);
			this.tbLogFileUids.TabIndex = 9;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label1.Location = new System.Drawing.Point(15, 12);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(177, 14);
			this.label1.TabIndex = 10;
			this.label1.Text = "Enter a List of Log File Uids:";
			// 
			// loadFilesProgressBar
			// 
			this.loadFilesProgressBar.Location = new System.Drawing.Point(78, 373);
			this.loadFilesProgressBar.Name = "loadFilesProgressBar";
			this.loadFilesProgressBar.Size = new System.Drawing.Size(293, 21);
			this.loadFilesProgressBar.TabIndex = 11;
			// 
			// progressLabel
			// 
			this.progressLabel.AutoSize = true;
			this.progressLabel.Location = new System.Drawing.Point(15, 376);
			this.progressLabel.Name = "progressLabel";
			this.progressLabel.Size = new System.Drawing.Size(57, 14);
			this.progressLabel.TabIndex = 12;
			this.progressLabel.Text = "Progress:";
			// 
			// LoadFromFileUidsDialog
			// 
			this.AcceptButton = this.btnReadLogFiles;
			this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(514, 404);
			this.Controls.Add(this.progressLabel);
			this.Controls.Add(this.loadFilesProgressBar);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.tbLogFileUids);
			this.Controls.Add(this.btnClear);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnReadLogFiles);
			this.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "LoadFromFileUidsDialog";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Load by File Uids";
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.Button btnReadLogFiles;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnClear;
		private System.Windows.Forms.TextBox tbLogFileUids;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ProgressBar loadFilesProgressBar;
		private System.Windows.Forms.Label progressLabel;
	}
}
