/*
 * Shows a JSON string as an expandable tree beside a text box that displays the selected node's
 * tag. On load, DisplayTreeView parses the string under a synthetic Root node, and AddNode
 * recursively builds the child nodes. Selecting a node copies its tag into the text box and stores
 * the node in _currentNode. The search button starts from that node, searches depth-first, and
 * selects the first node whose text contains the trimmed query, ignoring case.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Newtonsoft.Json.Linq;

namespace LogViewer
{
	/// <summary>
	/// Display a JSON structure in a tree view.
	/// </summary>
	public partial class JsonEntityView : Form
	{
		/// <summary>
		/// Raw JSON given at construction; when it is null the tree stays empty, so the search
		/// handler returns early.
		/// </summary>
		private readonly string _json;

		private TreeNode _currentNode;
		public JsonEntityView(string json)
		{
			_json = json;
			InitializeComponent();
		}



		#region Handle Events

		private void JsonEntityView_Load(object sender, EventArgs e)
		{
			if (_json == null)
			{
				return;
			}

			try
			{
				DisplayTreeView();
			}
			catch (Exception)
			{
			}
		}

		private void JsonEntityView_Resize(object sender, EventArgs e)
		{
			// Splits the form's outer size in half: at a width of 801 the tree gets 400, and the
			// text box starts at 401 with a width of 400.
			treeView.Size = new System.Drawing.Size(Size.Width / 2, Size.Height);

			jsonText.Location = new System.Drawing.Point(Size.Width / 2 + 1, 0);
			jsonText.Size = new System.Drawing.Size((Size.Width - (Size.Width / 2 + 1)), Size.Height);
		}

		private void treeView_AfterSelect(object sender, TreeViewEventArgs e)
		{
			// A tag holds either a JToken or a property's JSON text, so ToString shows JSON; a
			// node with no tag shows <null>.
			jsonText.Text = e.Node.Tag?.ToString() ?? "<null>"; 
			_currentNode = e.Node;
		}

		/// <summary>
		/// The search looks below the current node, then below each following sibling. At the last
		/// sibling it wraps to the root node once. It stops after a second wrap or on coming back to
		/// the start.
		/// </summary>
		private void searchButton_Click(object sender, EventArgs e)
		{
			if (string.IsNullOrWhiteSpace(searchText.Text))
			{
				return;
			}

			if (treeView.Nodes.Count == 0)
			{
				return;
			}

			if (_currentNode == null)
			{
				_currentNode = treeView.Nodes[0];
			}

			var startNode = _currentNode;
			var wrapped = false;
			// If the search starts at Root and it is the only top-level node, a failed pass sets
			// wrapped, returns to Root and stops.
			while (!SearchNodes(startNode, searchText.Text.Trim()))
			{
				if (startNode.NextNode == null)
				{
					if (wrapped)
					{
						break;
					}

					wrapped = true;
				}

				startNode = startNode.NextNode ?? treeView.Nodes[0];
				if (startNode == _currentNode)
				{
					break;
				}
			}
		}

		private bool SearchNodes(TreeNode currentNode, string value)
		{
			if (string.IsNullOrWhiteSpace(value))
			{
				return false;
			}

			// Only descendants are tested, never the start node itself; setting SelectedNode fires
			// AfterSelect, so the next click searches below the match.
			foreach (TreeNode childNode in currentNode.Nodes)
			{
				if (childNode.Text?.ToLowerInvariant().Contains(value.ToLowerInvariant()) ?? false)
				{
					treeView.SelectedNode = childNode;
					return true;
				}

				if (SearchNodes(childNode, value))
				{
					return true;
				}
			}

			return false;
		}

		#endregion

		#region Populate TreeView

		private void DisplayTreeView()
		{
			treeView.BeginUpdate();

			try
			{
				treeView.Nodes.Clear();

				// JObject.Parse throws when the text is not a single JSON object, such as a
				// top-level array, and the catch then shows the raw text.
				var jsonObject = JObject.Parse(_json);

				// We need to have a Root, because the returned Json object
				// Doesn't really have a root element.
				TreeNode mainNode = treeView.Nodes[treeView.Nodes.Add(new TreeNode("Root"))];
				mainNode.Tag = jsonObject;
				AddNode(jsonObject, mainNode);

				treeView.ExpandAll();
				treeView.TopNode = mainNode;
				// Selecting Root fires AfterSelect, which fills the text box with the whole object
				// and makes Root the search start.
				treeView.SelectedNode = mainNode;
			}
			catch (Exception)
			{
				jsonText.Text = _json + "\n\nUnable to parse json";
			}
			finally
			{
				treeView.EndUpdate();

				// if the treeview is not focused, select text doesnt work
				treeView.Select();
			}
		}

		#endregion

		#region Helpers


		/// <summary>
		/// A property whose value is a non-empty object or array gets a name node and recurses; any
		/// other property becomes a single "name : value" leaf. Example: {"a":1,"b":[7]} gives Root
		/// &gt; "a : 1" and Root &gt; "b" &gt; "0" &gt; "7".
		/// </summary>
		private void AddNode(JToken token, TreeNode inTreeNode)
		{
			if (token == null)
			{
				return;
			}

			if (token is JValue)
			{
				// Reached only for array elements, because scalar property values are labelled
				// inline without recursion.
				TreeNode valueNode = inTreeNode.Nodes[inTreeNode.Nodes.Add(new TreeNode(token.ToString()))];
				valueNode.Tag = token;
			}
			else if (token is JObject jsonObject)
			{
				foreach (var property in jsonObject.Properties())
				{
					if (property.Value.HasValues)
					{
						TreeNode propertyParentNode = inTreeNode.Nodes[inTreeNode.Nodes.Add(new TreeNode(property.Name))];
						// Stores the property's JSON text as a string, while array items store the
						// token itself.
						propertyParentNode.Tag = property.ToString();
						AddNode(property.Value, propertyParentNode);
					}
					else
					{
						TreeNode propertyNode = inTreeNode.Nodes[inTreeNode.Nodes.Add(new TreeNode(property.Name + " : " + GetDisplayValue(property)))];
						propertyNode.Tag = property.ToString();
					}
				}
			}
			else if (token is JArray jsonArray)
			{
				for (int i = 0; i < jsonArray.Count; i++)
				{
					TreeNode arrayItemNode = inTreeNode.Nodes[inTreeNode.Nodes.Add(new TreeNode(i.ToString()))];
					arrayItemNode.Tag = jsonArray[i];
					AddNode(jsonArray[i], arrayItemNode);
				}

			}
		}

		/// <summary>
		/// Builds the inline label for a property without child values, including empty objects and
		/// arrays. Strings, GUIDs, URIs and time spans are quoted, and dates use the universal
		/// sortable pattern. Numbers, arrays, raw and byte values are returned unchanged, and
		/// string results become tokens through implicit conversion.
		/// </summary>
		private static JToken GetDisplayValue(JProperty property)
		{
			JToken tag;

			switch (property.Value.Type)
			{
				case JTokenType.None:
					tag = "none";
					break;
				case JTokenType.Object:
					tag = "{" + property.Value + "}";
					break;
				case JTokenType.Array:
					return property.Value;
				case JTokenType.Constructor:
					tag = property.Value + ".ctor";
					break;
				case JTokenType.Property:
					tag = "{" + property.Value + "}";
					break;
				case JTokenType.Comment:
					tag = "// " + property.Value;
					break;
				case JTokenType.Integer:
					return property.Value;
				case JTokenType.Float:
					return property.Value;
				case JTokenType.String:
					tag = "\"" + property.Value + "\"";
					break;
				case JTokenType.Boolean:
					tag = (bool)property.Value ? "true" : "false";
					break;
				case JTokenType.Null:
					tag = "null";
					break;
				case JTokenType.Undefined:
					tag = "undefined";
					break;
				case JTokenType.Date:
					tag = "\"" + ((DateTime)property.Value).ToString("u") + "\"";
					break;
				case JTokenType.Raw:
					return property.Value;
				case JTokenType.Bytes:
					return property.Value;
				case JTokenType.Guid:
					tag = "\"" + property.Value + "\"";
					break;
				case JTokenType.Uri:
					tag = "\"" + property.Value + "\"";
					break;
				case JTokenType.TimeSpan:
					tag = "\"" + property.Value + "\"";
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}

			return tag;
		}
		#endregion
	}
}
