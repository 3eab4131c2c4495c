/*
 * Reads log file Guids from a text box, looks up their access URLs in one service call, then
 * downloads each file and deserializes it as a JSON array of log events. The caller's list is
 * changed in place: it is cleared only after the lookup succeeds and is then filled file by file.
 * If loading stops partway, the events read so far remain. The progress bar advances one step for
 * each returned file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using lorlaVel.Platform.Entities;
using lorlaVel.SCM.Client;
using lorlaVel.SCM.Client.Logs;
using lorlaVel.Utilities;
using Newtonsoft.Json;

namespace LogViewer
{
	public partial class LoadFromFileUidsDialog : Form
	{
		#region Fields

		private readonly List<LogEvent> _logs;
		private SCMService _scmService;
		private List<string> _logFileUrls;

		#endregion

		#region Constructors and Destructors
		public LoadFromFileUidsDialog(SCMService scmService, List<LogEvent> logs)
		{
			_scmService = scmService;

			if (logs == null)
			{
				throw new ArgumentNullException(nameof(logs));
			}

			_logFileUrls = new List<string>();
			_logs = logs;

			InitializeComponent();
		}

		#endregion


		#region Helpers
		private void ClearButton_Click(object sender, EventArgs e)
		{
			tbLogFileUids.Lines = null;
		}
		#endregion


		#region Event Handlers

		/// <summary>
		/// The button's DialogResult is OK, so the dialog closes after this handler returns,
		/// including after an early return or an error.
		/// </summary>
		private void OkButton_Click(object sender, EventArgs e)
		{
			bool cancel = false;
			_logFileUrls.Clear();

			int readCount = 0;
			var lines = tbLogFileUids.Lines.Where(line => !string.IsNullOrWhiteSpace(line)).ToList();
			int items = lines.Count();
			if (items == 0)
			{
				return;
			}

			loadFilesProgressBar.Minimum = 1;
			loadFilesProgressBar.Maximum = items;
			loadFilesProgressBar.Value = 1;
			IEnumerable<LogFileInfo> logFiles;

			try
			{
				var logFileUids = new List<Guid>();
				foreach (string item in lines)
				{
					// Blank lines are skipped; a malformed line throws here and aborts the load
					// before _logs is cleared.
					logFileUids.Add(Guid.Parse(item));
				}

				// Any failure in parsing or in the lookup reaches the catch below, which returns
				// with _logs untouched.
				logFiles = AsyncHelper.RunSync(() => _scmService.LogsResource.GetLogFilesByUidsAsync(new GetLogFilesCommand() { LogFileUids = logFileUids}));
			}
			catch (Exception exception)
			{
				MessageBox.Show(
					"Failed to get log file access urls from SCM service (" + exception.Message + ").",
					"Error: Load Logs from Url",
					MessageBoxButtons.OK);

				return;
			}

			// Cleared only once URLs are in hand, so a failed lookup keeps the previous events.
			_logs.Clear();
			foreach (LogFileInfo item in logFiles)
			{
				try
				{
					loadFilesProgressBar.Value = ++readCount;

					using (var webClient = new WebClient())
					{
						string text = webClient.DownloadString(item.FileAccessUrl);
						if (text != null)
						{
							IEnumerable<LogEvent> newLogs = JsonConvert.DeserializeObject<IEnumerable<LogEvent>>(text);
							_logs.AddRange(newLogs);
						}
					}
				}
				catch (Exception exception)
				{
					// Answering No stops reading the remaining files; Yes skips only this file.
					if (
						MessageBox.Show(
							"Failed to read log file (" + exception.Message + ").  Do you want to continue reading other files?" + "   \n   Log File Url: "
							+ item.FileAccessUrl + ".", 
							"Error: Load Logs from Url",
							MessageBoxButtons.YesNo) != DialogResult.Yes)
					{
						cancel = true;
					}
				}

				if (cancel)
				{
					break;
				}
			}
		}

		#endregion
	}
}
