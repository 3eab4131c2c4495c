/*
 * Names a parameter group by a required key, with an optional parent group string.
 */
namespace QUAVAZO.Common;

public class ParameterGroup
{
    public string Key { get; set; } = null!;
    public string? Name { get; set; }
    public string? Label { get; set; }
    public string? Description { get; set; }
    public string? ParentGroup { get; set; }
}
