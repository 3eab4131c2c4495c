namespace LogViewer
{
	partial class JsonEntityView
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(JsonEntityView));
			this.treeView = new System.Windows.Forms.TreeView();
			this.jsonText = new System.Windows.Forms.TextBox();
			this.mainContainer = new System.Windows.Forms.SplitContainer();
			this.treeContainer = new System.Windows.Forms.SplitContainer();
			this.panel1 = new System.Windows.Forms.Panel();
			this.searchButton = new System.Windows.Forms.Button();
			this.searchText = new System.Windows.Forms.TextBox();
			((System.ComponentModel.ISupportInitialize)(this.mainContainer)).BeginInit();
			this.mainContainer.Panel1.SuspendLayout();
			this.mainContainer.Panel2.SuspendLayout();
			this.mainContainer.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.treeContainer)).BeginInit();
			this.treeContainer.Panel1.SuspendLayout();
			this.treeContainer.Panel2.SuspendLayout();
			this.treeContainer.SuspendLayout();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// treeView
			// 
			resources.ApplyResources(this.treeView, "treeView");
			this.treeView.Name = "treeView";
			this.treeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView_AfterSelect);
			// 
			// jsonText
			// 
			resources.ApplyResources(this.jsonText, "jsonText");
			this.jsonText.Name = "jsonText";
			// 
			// mainContainer
			// 
			resources.ApplyResources(this.mainContainer, "mainContainer");
			this.mainContainer.Name = "mainContainer";
			// 
			// mainContainer.Panel1
			// 
			this.mainContainer.Panel1.Controls.Add(this.treeContainer);
			// 
			// mainContainer.Panel2
			// 
			this.mainContainer.Panel2.Controls.Add(this.jsonText);
			// 
			// treeContainer
			// 
			resources.ApplyResources(this.treeContainer, "treeContainer");
			this.treeContainer.Name = "treeContainer";
			// 
			// treeContainer.Panel1
			// 
			this.treeContainer.Panel1.Controls.Add(this.panel1);
			// 
			// treeContainer.Panel2
			// 
			this.treeContainer.Panel2.Controls.Add(this.treeView);
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.SystemColors.Window;
			this.panel1.Controls.Add(this.searchButton);
			this.panel1.Controls.Add(this.searchText);
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Name = "panel1";
			// 
			// searchButton
			// 
			resources.ApplyResources(this.searchButton, "searchButton");
			this.searchButton.Name = "searchButton";
			this.searchButton.UseVisualStyleBackColor = true;
			this.searchButton.Click += new System.EventHandler(this.searchButton_Click);
			// 
			// searchText
			// 
			resources.ApplyResources(this.searchText, "searchText");
			this.searchText.Name = "searchText";
			// 
			// JsonEntityView
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.mainContainer);
			this.Name = "JsonEntityView";
			this.Load += new System.EventHandler(this.JsonEntityView_Load);
			this.Resize += new System.EventHandler(this.JsonEntityView_Resize);
			this.mainContainer.Panel1.ResumeLayout(false);
			this.mainContainer.Panel2.ResumeLayout(false);
			this.mainContainer.Panel2.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.mainContainer)).EndInit();
			this.mainContainer.ResumeLayout(false);
			this.treeContainer.Panel1.ResumeLayout(false);
			this.treeContainer.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.treeContainer)).EndInit();
			this.treeContainer.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this.ResumeLayout(false);

		}

		#endregion

		private System.Windows.Forms.TreeView treeView;
		private System.Windows.Forms.TextBox jsonText;
		private System.Windows.Forms.SplitContainer mainContainer;
		private System.Windows.Forms.SplitContainer treeContainer;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.TextBox searchText;
		private System.Windows.Forms.Button searchButton;
	}
}
