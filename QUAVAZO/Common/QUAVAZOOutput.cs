/*
 * Describes one output by its code, label and type name, with optional help text.
 */
namespace QUAVAZO.Common;

public class QUAVAZOOutput
{
    public string Code { get; set; } = null!;
    public string Label { get; set; } = null!;
    public string? HelpText { get; set; }
    public string Type { get; set; } = null!;
}
