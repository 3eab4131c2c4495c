/*
 * Holds only a display string, set once at construction and read-only.
 */
namespace LogViewer
{
	public class SearchFilter
	{
		public SearchFilter(string display)
		{
			Display = display;
		}

		public string Display { get; }
	}
}
