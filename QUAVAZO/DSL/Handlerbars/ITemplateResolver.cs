/*
 * Renders a template against a context and extracts the field paths it references.
 */
using System.Collections.Generic;

namespace QUAVAZO.DSL.Handlerbars;

public interface ITemplateResolver
{
    string Resolve(string template, object context);

    IReadOnlyList<string> ExtractFieldPaths(string template);
}
