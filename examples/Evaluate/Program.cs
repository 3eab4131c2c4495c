// Evaluates one DSL expression: Evaluate "<expression>" [name=value ...]
using System.Globalization;
using QUAVAZO.DSL;
using QUAVAZO.DSL.Handlerbars;
using QUAVAZO.DSL.Runtime;

// With no arguments the program prints its usage and exits with code 1.
if (args.Length == 0)
{
    Console.Error.WriteLine("usage: Evaluate \"<expression>\" [name=value ...]");
    return 1;
}

var engine = new QuavazoDslEngine(templateResolver: new HandlebarsTemplateResolver(), spec: null);
var context = new QuavazoEvaluationContext();
foreach (var pair in args.Skip(1))
{
    var parts = pair.Split('=', 2);
    // The first parse that succeeds decides the type: long, then double, then bool, else the text.
    // For example "5" gives 5L, "2.5" gives 2.5 and "true" gives true, read in the invariant
    // culture.
    object value = long.TryParse(parts[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out var l) ? l
        : double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d
        : bool.TryParse(parts[1], out var b) ? b
        : parts[1];
    context.SetParameter(parts[0], value);
}

Console.WriteLine(engine.Evaluate(args[0], context));
return 0;
