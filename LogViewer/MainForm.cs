/*
 * Lists log events in a grid with one column per LogColumns value, and narrows them with a filter
 * combo box. The load button passes the shared _logs list to LoadFromFileUidsDialog, then
 * ShowFilters rebuilds the filters from the event types now in that list. Selecting a filter calls
 * ShowLogs, which redraws every row. Each row's Tag keeps its LogEvent, so a double-click or View
 * Entity can open that event's Entity value in a JsonEntityView.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using lorlaVel.Platform.Entities;
using lorlaVel.SCM.Client;

namespace LogViewer
{
	/// <summary>
	/// Holds the loaded LogEvents and shows those the selected Filter lets through, one column per
	/// LogColumns value.
	/// </summary>
	public partial class MainForm : Form
	{
		private readonly SCMService _scmService;
		private readonly List<LogEvent> _logs = new List<LogEvent>();

		public MainForm(SCMService scmService)
		{
			_scmService = scmService;
			InitializeComponent();

			foreach (LogColumns column in Enum.GetValues(typeof(LogColumns)))
			{
				logGrid.Columns.Add(column.ToString(), column.ToString());
			}

			ShowFilters();
		}

		public List<LogEvent> Logs => _logs;

		/// <summary>
		/// All events, then one filter per event type among the loaded events.
		/// </summary>
		private void ShowFilters()
		{
			cbFilter.Items.Clear();
			cbFilter.Items.Add(new Filter("All events", l => true));
			foreach (var eventType in _logs.Select(l => l.EventType).Distinct().OrderBy(t => t))
			{
				cbFilter.Items.Add(new Filter("Type: " + eventType, l => l.EventType == eventType));
			}

			// Clearing the items leaves the index at -1, so setting 0 raises SelectedIndexChanged,
			// and ShowLogs redraws the grid under "All events".
			cbFilter.SelectedIndex = 0;
		}

		private void ShowLogs()
		{
			var filter = (Filter)cbFilter.SelectedItem;
			// The renderers are taken in enum order, the same order the constructor added the
			// columns in, so each value lands under its own header.
			var columns = Enum.GetValues(typeof(LogColumns)).Cast<LogColumns>().Select(c => c.GetFunction()).ToList();

			logGrid.Rows.Clear();
			foreach (var log in _logs.Where(filter.Apply))
			{
				// Rows.Add returns the new row's index, and the Tag lets ViewEntityButton_Click
				// find the event behind the current row.
				var row = logGrid.Rows[logGrid.Rows.Add(columns.Select(f => (object)f(log)).ToArray())];
				row.Tag = log;
			}
		}

		private void LoadButton_Click(object sender, EventArgs e)
		{
			using (var dialog = new LoadFromFileUidsDialog(_scmService, _logs))
			{
				dialog.ShowDialog(this);
			}

			ShowFilters();
		}

		private void FilterComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			ShowLogs();
		}

		private void ViewEntityButton_Click(object sender, EventArgs e)
		{
			if (logGrid.CurrentRow?.Tag is LogEvent log)
			{
				new JsonEntityView(LogColumns.Entity.GetFunction()(log)).Show(this);
			}
		}
	}
}
