using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Windows.Forms;
using lorlaVel.Platform.Entities;
using lorlaVel.SCM.Client;
using LogViewer;
using Tests;
using Xunit;

namespace LogViewer.Tests
{
	public class LogViewerTests
	{
		/// <summary>
		/// Reads a private field by name, so renaming a designer field breaks tests at run time,
		/// not compile time.
		/// </summary>
		private static T Field<T>(object form, string name) =>
			(T)form.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);

		/// <summary>
		/// With no args, passes (null, EventArgs.Empty) to fit the (object, EventArgs) handler
		/// signature.
		/// </summary>
		private static void Invoke(object form, string method, params object[] args) =>
			form.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, args.Length == 0 ? new object[] { null, EventArgs.Empty } : args);

		/// <summary>
		/// 19000 ticks is 1.9 ms, which the DurationMS column shows as "1".
		/// </summary>
		private static LogEvent Event(string type, string entity = null) => new LogEvent
		{
			ServerName = "web-01",
			ServerRole = "WebRole",
			EventArea = "Orders",
			EventType = type,
			Created = new DateTime(2026, 12, 1, 9, 15, 0),
			MessageDetail = new List<string> { "first", "second" },
			Duration = TimeSpan.FromTicks(19000),
			EntityValue = entity
		};

		[Fact]
		public void Dialog_LoadsLogFilesFromTheScmService()
		{
			using (var service = new StandIn("ScmService", "logs"))
			using (var http = new HttpClient())
			{
				var logs = new List<LogEvent> { Event("Old") };
				using (var dialog = new LoadFromFileUidsDialog(new SCMService(http, service.Url), logs))
				{
					// Blank lines are mixed in; only the two UIDs should produce requests.
					Field<TextBox>(dialog, "tbLogFileUids").Lines = new[] { "3f1c2a9e-7b4d-4e2a-9c61-0d5b8e2f4a10", "", "8d2e4b6f-1a3c-4f5e-8b7d-2c9e0a1f3b54", "" };
					// An error message box would wait for a click: close it, so the test fails instead.
					using (var closer = new Timer { Interval = 3000, Enabled = true })
					{
						// This Windows Forms timer ticks through the message loop, which a modal
						// message box keeps running.
						closer.Tick += (sender, args) => Application.OpenForms.Cast<Form>().Where(f => f != dialog).ToList().ForEach(f => f.Close());
						Invoke(dialog, "OkButton_Click");
					}
				}

				// The list started with an "Old" event, yet only loaded events remain, so loading
				// replaces earlier contents.
				Assert.Equal(new[] { "Information", "Error", "Warning" }, logs.Select(l => l.EventType));
				Assert.Equal("Order", logs[0].EntityTypeName);
				Assert.Equal(TimeSpan.FromSeconds(4), logs[2].Duration);
			}
		}

		[Fact]
		public void Columns_RenderEachLogEventValue()
		{
			var log = Event("Error", "{\"Code\":\"1001\"}");

			Assert.Equal("web-01", LogColumns.Server.GetFunction()(log));
			// Every line, the last included, is followed by a newline.
			Assert.Equal("first" + Environment.NewLine + "second" + Environment.NewLine, LogColumns.MessageDetail.GetFunction()(log));
			Assert.Equal("1", LogColumns.DurationMS.GetFunction()(log));
			// A null key shows as empty text while a null stack shows as "null": columns treat
			// null differently.
			Assert.Equal("", LogColumns.ClientAccessKeyUid.GetFunction()(log));
			Assert.Equal("null", LogColumns.Stack.GetFunction()(log));
			Assert.Equal("{\"Code\":\"1001\"}", LogColumns.Entity.GetFunction()(log));
		}

		[Fact]
		public void MainWindow_ShowsOneColumnPerLogColumnAndNarrowsByFilter()
		{
			// No load is triggered here, so the address is never contacted.
			using (var form = new MainForm(new SCMService(new HttpClient(), "http://127.0.0.1:1")))
			{
				form.Logs.AddRange(new[] { Event("Error"), Event("Information"), Event("Error") });
				// The constructor built filters from an empty list; rerunning ShowFilters picks up
				// the added events and redraws.
				form.GetType().GetMethod("ShowFilters", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, null);
				var grid = Field<DataGridView>(form, "logGrid");
				var filters = Field<ComboBox>(form, "cbFilter");

				Assert.Equal(Enum.GetValues(typeof(LogColumns)).Length, grid.Columns.Count);
				// AllowUserToAddRows is off, so no placeholder row inflates the count.
				Assert.Equal(3, grid.Rows.Count);
				Assert.Equal(new[] { "All events", "Type: Error", "Type: Information" }, filters.Items.Cast<Filter>().Select(f => f.Display));

				// Setting the index raises SelectedIndexChanged, which redraws the grid before the
				// next assert.
				filters.SelectedIndex = 1;
				Assert.Equal(2, grid.Rows.Count);
				Assert.Equal("Error", grid.Rows[0].Cells[LogColumns.Type.ToString()].Value);
			}
		}

		[Fact]
		public void JsonEntityView_BuildsItsTreeAndFindsANodeBySearch()
		{
			using (var view = new JsonEntityView("{\"Code\":\"1001\",\"Lines\":[{\"Sku\":\"TEA-1\"}],\"Total\":42.5}"))
			{
				view.Show();
				var tree = Field<TreeView>(view, "treeView");
				var root = tree.Nodes[0];

				Assert.Equal("Search", Field<Button>(view, "searchButton").Text);
				// Strings keep their quotes, numbers are bare, and an array node shows only its
				// name.
				Assert.Equal(new[] { "Code : \"1001\"", "Lines", "Total : 42.5" }, root.Nodes.Cast<TreeNode>().Select(n => n.Text));

				// Lower-case "sku" still finds "Sku".
				Field<TextBox>(view, "searchText").Text = "sku";
				Invoke(view, "searchButton_Click");
				Assert.Equal("Sku : \"TEA-1\"", tree.SelectedNode.Text);
				Assert.Contains("TEA-1", Field<TextBox>(view, "jsonText").Text);
			}
		}

		[Fact]
		public void JsonEntityView_SearchWrapsToTheRootWhenScrolled()
		{
			// Sixty extra fields make the tree taller than the view so it can scroll; Code is the
			// first child.
			var json = "{\"Code\":\"1001\"," + string.Join(",", Enumerable.Range(1, 60).Select(i => "\"F" + i + "\":" + i)) + "}";
			using (var view = new JsonEntityView(json))
			{
				view.Show();
				var tree = Field<TreeView>(view, "treeView");
				var last = tree.Nodes[0].LastNode;
				// Starting past the end forces the search to wrap back to the top.
				tree.TopNode = last;
				tree.SelectedNode = last;
				Assert.NotSame(tree.Nodes[0], tree.TopNode);

				Field<TextBox>(view, "searchText").Text = "code";
				Invoke(view, "searchButton_Click");
				Assert.Equal("Code : \"1001\"", tree.SelectedNode.Text);
			}
		}
	}
}
