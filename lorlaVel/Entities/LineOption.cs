/*
 * A label and value pair, both strings, with only a parameterless constructor.
 */
namespace lorlaVel.Entities
{
	public class LineOption
	{
		public LineOption () { }

		public string Label { get; set; }
		public string Value { get; set; }
	}
}
