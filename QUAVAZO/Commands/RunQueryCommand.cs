/*
 * Carries a query code plus parameter values keyed by name, each one value or a list.
 */
using lorlaVel.Commands;
using QUAVAZO.Common;

namespace QUAVAZO.Commands;

public class RunQueryCommand : Command
{
    public RunQueryCommand()
    {
        // The constructor fills the dictionary so a new command starts with an empty map instead
        // of null.
        ParameterValues = new Dictionary<string, SingleOrList>();
    }

    public string? QueryCode { get; set; }
    public Dictionary<string, SingleOrList> ParameterValues { get; set; }
}
