using lorlaVel.Entities;
using lorlaVel.Extensions;
using QUAVAZO.Common;
using QUAVAZO.DataDictionary;

namespace QUAVAZO.Elements;

/// <summary>
/// Aggregates the data dictionary, elements grouped by element type name, and sources; call
/// ResolveSolution once after loading so fields and derivation are filled in.
/// </summary>
public class ResolvedSolution : lorlaVel.IEntity
{
    public string quavazoVersion { get; set; } = "1.0";
    public Guid Uid { get; set; }
    public int ClientId { get; set; }
    public QUAVAZODataDictionary DataDictionary { get; set; }
    /// <summary>
    /// Keyed by element type name such as "Container"; GetElement&lt;T&gt; looks up by
    /// typeof(T).Name, so keys must match class names exactly.
    /// </summary>
    public IDictionary<string, IList<QUAVAZOElement>> Elements { get; set; }
    public IList<SolutionSource> Sources { get; set; }

    /// <summary>
    /// Lazily built lookup for fast element-by-element-code resolution (ref).
    /// Safe to recompute after ResolveSolution.
    /// </summary>
    private Dictionary<string, (string ElementType, QUAVAZOElement Element)> _elementsByCode = null;

    /// <summary>
    /// Built on first access and cached; code lookups are case-sensitive (ordinal), and elements
    /// added after the first lookup are not seen until the cache is cleared.
    /// </summary>
    protected Dictionary<string, (string ElementType, QUAVAZOElement Element)> ElementsByCode
    {
        get => _elementsByCode ??= IndexElements();
    }

    public ResolvedSolution()
    {
        DataDictionary = new QUAVAZODataDictionary();
        Elements = new Dictionary<string, IList<QUAVAZOElement>>();
        Sources = new List<SolutionSource>();
    }

    /// <summary>
    /// Returns null when the type has no collection or no element has the code; otherwise returns a
    /// new T loaded from the first match, not the stored element.
    /// </summary>
    public T GetElement<T>(string code) where T : class, IVSFEntity, new()
    {
        var ret = default(T);
        if (Elements.TryGetValue(typeof(T).Name, out var elements))
        {
            var element = elements
                .Where(e => e.Code == code)
                .FirstOrDefault();
            if (element != default)
            {
                ret = new T();
                ret.LoadFrom(element);
            }
        }
        return ret;
    }
    
    /// <summary>
    /// Gets the element type (e.g., "Container", "SqlDataSource") for a given element code.
    /// Used when resolving element references to populate the Route element type.
    /// </summary>
    /// <param name="elementCode">The element code to look up</param>
    /// <returns>The element type string, or null if not found</returns>
    public string GetElementTypeByElementCode(string elementCode)
    {
        if (ElementsByCode.TryGetValue(elementCode, out var entry))
            return entry.ElementType;
        return null;
    }

    /// <summary>
    /// Retrieves an element by its unique code identifier.
    /// </summary>
    /// <param name="elementCode">The unique code identifier for the element</param>
    /// <returns>The element, or null if not found</returns>
    public QUAVAZOElement GetElementByElementCode(string elementCode)
    {
        if(ElementsByCode.TryGetValue(elementCode, out var entry))
            return entry.Element;
        return null;
    }

    /// <summary>
    /// Resolve all references in the solution, including:
    /// - Fields within entities and elements to their corresponding definitions in the data dictionary.
    /// - Element derivation, merging each derived element with its base elements.
    /// </summary>
    /// <exception cref="QUAVAZOException"></exception>
    public void ResolveSolution()
    {
        // Nothing increments warnings here, so only errors affect the outcome.
        int errors = 0;
        int warnings = 0;
        foreach (var entity in DataDictionary.Entities)
        {
            // A null field map becomes empty rather than being resolved, so later clones of entity
            // fields never hit null.
            if (entity.Value.Fields == null)
                entity.Value.Fields = new Dictionary<string, FieldReference>();
            else
                errors += DataDictionary.ResolveFields(entity.Value.Fields);
        }

        // Derivation runs before field resolution so inherited fields are resolved along with the
        // element's own ones.
        ResolveDerivation();

        foreach (var collection in Elements)
        {
            foreach (var element in collection.Value)
            {
                errors += ResolveElement(collection.Key, element);
            }
        }

        // Every element is processed first so the error count covers the whole solution before
        // throwing.
        if (errors > 0)
        {
            Console.Error.WriteLine($"ResolveSolution Failed - # Errors: {errors} - # Warnings: {warnings}");
            throw new QUAVAZOException("Failure resolving solution");
        }
        if (warnings > 0)
            Console.WriteLine($"ResolveSolution partially failed - # Warnings: {warnings}");
    }



    /// <summary>
    /// Returns the number of unresolved fields; throws at once when the entity type or element type
    /// it depends on is missing.
    /// </summary>
    private int ResolveElement(string elementType, QUAVAZOElement element)
    {
        int errors = 0;
        if (element is IEntityFieldReference efr)
        {
            // Only an empty field set is filled from the entity definition; any explicit field
            // blocks the whole copy.
            if (efr.Fields == null || !efr.Fields.Any())
            {
                if (efr.Fields == null)
                    efr.Fields = new Dictionary<string, FieldReference>();
                // Load fields from entity definition
                if (efr.EntityType.IsNotNullOrWhiteSpace())
                {
                    var entityDef = DataDictionary.GetEntityDefinition(efr.EntityType);
                    if (entityDef != null)
                    {
                        // Fields are cloned so later resolution on this element does not alter the
                        // shared entity definition.
                        foreach (var field in entityDef.Fields)
                            efr.Fields.Add(field.Key, field.Value.Clone() as FieldReference);
                    }
                    else
                    {
                        throw new QUAVAZOException("Entity Definition not found: " + element.Code + "." + efr.EntityType);
                    }
                }
            }
            errors += DataDictionary.ResolveFields(efr.Fields);
        }
        else
        {
            if (element.Fields == null || !element.Fields.Any())
            {
                if (element.Fields == null)
                    element.Fields = new Dictionary<string, FieldReference>();
                // Elements that describe another element type get the four common identity fields;
                // Uid is display-only while the others are input.
                if (element.TryGetProperty("ElementType", out var elementTypeObject))
                {
                    // The referenced type must have its own collection in Elements, otherwise
                    // resolution fails.
                    if (Elements.TryGetValue(elementTypeObject.ToString(), out var list))
                    {

                        element.Fields.Add("Uid", new FieldReference
                        {
                            Code = "Uid",
                            Usage = FieldUsage.Display,
                            Searchable = true
                        });
                        element.Fields.Add("Code", new FieldReference
                        {
                            Code = "Code",
                            Usage = FieldUsage.Input,
                            Searchable = true
                        });
                        element.Fields.Add("Name", new FieldReference
                        {
                            Code = "Name",
                            Usage = FieldUsage.Input,
                            Searchable = true
                        });
                        element.Fields.Add("Description", new FieldReference
                        {
                            Code = "Description",
                            Usage = FieldUsage.Input,
                            Searchable = true
                        });
                    }
                    else
                    {
                        throw new QUAVAZOException("Unable to resolve field references.  Element type not found: " + element.Code + "." + elementTypeObject.ToString());
                    }
                }

            }
            errors += DataDictionary.ResolveFields(element.Fields);
        }
        return errors;
    }

    /// <summary>
    /// Post-merge pass that resolves <see cref="QUAVAZOElement.DerivesFrom"/> references.
    /// For each derived element, walks the chain of bases, merging in parameters,
    /// customFields, fields, and outputs with design-time override semantics:
    /// only explicitly-overridden properties on the derived element win over the base
    /// (ref 8.1.1 - Shallow Derivation).
    /// </summary>
    private void ResolveDerivation()
    {
        // Each derived element rebuilds its full chain, but each element is merged with its base
        // once only, however many chains pass through it.
        var merged = new HashSet<QUAVAZOElement>(ReferenceEqualityComparer.Instance);
        foreach (var collection in Elements)
        {
            foreach (var element in collection.Value)
            {
                if (element.DerivesFrom is null)
                    continue;

                // Walk the chain from the most-base ancestor down to the derived element,
                // so each merge step uses the already-merged state of the previous level.
                var chain = BuildDerivationChain(element);
                // Merging starts at index 1 so each level receives the already-merged state of its
                // parent; for chain A, B, C, B gets A first, then C gets the merged B.
                for (int i = 1; i < chain.Count; i++)
                    if (merged.Add(chain[i]))
                        MergeFromBase(chain[i], chain[i - 1]);
            }
        }

        // DerivesFrom resolution may add parameters/outputs but not elements,
        // so the element index is still valid — but invalidate to be safe.
        _elementsByCode = null;
    }

    /// <summary>
    /// Builds a derivation chain from the most-base ancestor to the derived element,
    /// detecting circular derivation chains (ref - Draft 8.1.1).
    /// </summary>
    /// <param name="derived">The element whose DerivesFrom chain to walk.</param>
    /// <returns>Ordered chain from root-most base down to <paramref name="derived"/>.</returns>
    /// <exception cref="QUAVAZOException">
    ///   Thrown when a base element cannot be found or a circular chain is detected.
    /// </exception>
    private List<QUAVAZOElement> BuildDerivationChain(QUAVAZOElement derived)
    {
        var chain = new List<QUAVAZOElement> { derived };
        // Codes are compared case-insensitively here although the element index is case-sensitive,
        // so "a" deriving from "A" counts as a cycle.
        var visited = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { derived.Code };
        var current = derived;

        while (current.DerivesFrom is not null)
        {
            var baseCode = current.DerivesFrom;
            // A code seen twice means a loop; the message lists the path from the derived element
            // through its bases to the repeated code, e.g. "A -> B -> A".
            if (!visited.Add(baseCode))
            {
                var path = string.Join(" -> ", chain.Select(e => e.Code)) + " -> " + baseCode;
                throw new QUAVAZOException($"Circular element derivation detected: {path}");
            }

            var baseElement = GetElementByElementCode(baseCode);
            if (baseElement is null)
                throw new QUAVAZOException($"Base element '{baseCode}' not found for derived element '{current.Code}'");

            chain.Add(baseElement);
            current = baseElement;
        }

        chain.Reverse(); // root-most ancestor first
        return chain;
    }

    /// <summary>
    /// Merges parameters, customFields, fields, and outputs from a base element into
    /// a derived element. The derived element's explicit values always take precedence
    /// over base values (ref 8.1.1 - Shallow Derivation: design-time merge).
    /// </summary>
    private static void MergeFromBase(QUAVAZOElement derived, QUAVAZOElement baseElement)
    {
        MergeParameters(derived, baseElement);
        MergeCustomFields(derived, baseElement);
        MergeFields(derived, baseElement);
        MergeOutputs(derived, baseElement);
        
        // Empty strings count as unset, so a derived element cannot blank a base name or
        // description.
        if (string.IsNullOrEmpty(derived.Name)) 
            derived.Name = baseElement.Name;
        if (string.IsNullOrEmpty(derived.Description)) 
            derived.Description = baseElement.Description;
        // Constraints, defaults and agent instructions are taken whole from the base when null,
        // not merged key by key.
        derived.Constraints ??= baseElement.Constraints;
        derived.Defaults ??= baseElement.Defaults;
        derived.AgentInstructions ??= baseElement.AgentInstructions;
    }

    /// <summary>
    /// Merges parameters from a base element into a derived element.
    ///
    /// We control the ordering of parameters by building a new list. The base element's
    /// parameters are processed first, with any derived overrides (e.g. Required, Default) 
    /// applied in place. Then derived-only parameters (e.g. child-defined parameters) 
    /// are appended, preserving the derived element's declared ordering.
    /// </summary>
    private static void MergeParameters(QUAVAZOElement derived, QUAVAZOElement baseElement)
    {
        // ToDictionary throws if the derived element has two parameters whose codes differ only by
        // case.
        var derivedByCode = derived.Parameters.ToDictionary(
            p => p.Code, p => p, StringComparer.OrdinalIgnoreCase);

        var merged = new List<QUAVAZOParameter>();

        // Process base parameters first 
        foreach (var baseParam in baseElement.Parameters)
        {
            var clone = CloneParameter(baseParam);
            if (derivedByCode.TryGetValue(baseParam.Code, out var derivedParam))
            {
                // Apply derived overrides only where explicitly set
                if (derivedParam.Default != null) clone.Default = derivedParam.Default;
                // Required can only be switched on by the derived element; a false value never
                // clears a base true.
                if (derivedParam.Required) clone.Required = derivedParam.Required;
                if (derivedParam.Label is not null) clone.Label = derivedParam.Label;
                if (derivedParam.HelpText is not null) clone.HelpText = derivedParam.HelpText;
                if (derivedParam.AgentInstructions is not null) clone.AgentInstructions = derivedParam.AgentInstructions;
            }
            merged.Add(clone);
        }

        // Append derived-only parameters
        foreach (var derivedParam in derived.Parameters)
        {
            if (!baseElement.Parameters.Any(bp =>
                    string.Equals(bp.Code, derivedParam.Code, StringComparison.OrdinalIgnoreCase)))
            {
                // Derived-only parameters are added as-is, not cloned, and follow all base
                // parameters in declared order.
                merged.Add(derivedParam);
            }
        }

        derived.Parameters = merged;
    }

    /// <summary>
    /// Merges customFields from a base element into a derived element.
    /// List values are concatenated (base first, then derived), following the same
    /// pattern used by agents. Scalar values are replaced by the derived element.
    /// </summary>
    private static void MergeCustomFields(QUAVAZOElement derived, QUAVAZOElement baseElement)
    {
        // Base keys are looked up exactly as stored in the dictionary, so key case follows that
        // dictionary's comparer.
        foreach (var baseKvp in baseElement.CustomFields)
        {
            if (derived.CustomFields.TryGetValue(baseKvp.Key, out var derivedValue))
            {
                // Both sides have the key
                if (IsListValue(baseKvp.Value) && IsListValue(derivedValue))
                {
                    // Concatenate lists: base first, then derived
                    derived.CustomFields[baseKvp.Key] = ConcatenateLists(baseKvp.Value, derivedValue);
                }
                // Otherwise derived wins (already set)
            }
            else
            {
                // Key only in base - carry it over
                derived.CustomFields[baseKvp.Key] = baseKvp.Value;
            }
        }
    }

    /// <summary>
    /// Merges field references from a base element into a derived element.
    /// Fields only present in the base are carried over.
    /// </summary>
    private static void MergeFields(QUAVAZOElement derived, QUAVAZOElement baseElement)
    {
        // Base field references are shared, not copied, so resolving them later changes the base
        // element's entries too.
        foreach (var baseField in baseElement.Fields)
        {
            if (!derived.Fields.ContainsKey(baseField.Key))
                derived.Fields[baseField.Key] = baseField.Value;
        }
    }

    /// <summary>
    /// Merges outputs from a base element into a derived element.
    /// Outputs are structural declarations (what an element emits), not configuration.
    /// Child outputs with the same code as a base output take precedence.
    /// </summary>
    private static void MergeOutputs(QUAVAZOElement derived, QUAVAZOElement baseElement)
    {
        // Output codes are matched case-insensitively, so "Total" in the derived element hides a
        // base "total".
        var derivedCodes = new HashSet<string>(
            derived.Outputs.Select(o => o.Code), StringComparer.OrdinalIgnoreCase);

        foreach (var baseOutput in baseElement.Outputs)
        {
            if (!derivedCodes.Contains(baseOutput.Code))
                derived.Outputs.Add(baseOutput);
        }
    }

    /// <summary>
    /// Creates a shallow clone of a parameter (no other element references the result, 
    /// so sharing a reference would not introduce aliasing, but cloning keeps the 
    /// merge logic self-contained).
    /// </summary>
    private static QUAVAZOParameter CloneParameter(QUAVAZOParameter source)
    {
        return new QUAVAZOParameter
        {
            Code = source.Code,
            Label = source.Label,
            HelpText = source.HelpText,
            Type = source.Type,
            Target = source.Target,
            Field = source.Field,
            Format = source.Format,
            Usage = source.Usage,
            Required = source.Required,
            MultiSelect = source.MultiSelect,
            MaxSelections = source.MaxSelections,
            Values = source.Values,
            Default = source.Default,
            Source = source.Source,
            AgentInstructions = source.AgentInstructions,
            Group = source.Group
        };
    }

    /// <summary>
    /// Returns true if the object is IList.
    /// </summary>
    private static bool IsListValue(object value)
    {
        return value is System.Collections.IList;
    }

    /// <summary>
    /// Creates a new list combining the items from the base list followed by the items
    /// from the derived list.
    /// </summary>
    private static object ConcatenateLists(object baseList, object derivedList)
    {
        // The result is always a new List<object>, whatever list types the two inputs were.
        var result = new List<object>();
        foreach (var item in (System.Collections.IEnumerable)baseList)
            result.Add(item);
        foreach (var item in (System.Collections.IEnumerable)derivedList)
            result.Add(item);
        return result;
    }

    /// <summary>
    /// Indexes all elements by code, returning which element type owns each code along with the element itself.
    /// Duplicate codes generate a warning and the later element replaces the earlier one.
    /// The element type (collection key) is needed to populate Route.ElementType during reference resolution.
    /// </summary>
    private Dictionary<string, (string ElementType, QUAVAZOElement Element)> IndexElements()
    {
        var index = new Dictionary<string, (string ElementType, QUAVAZOElement Element)>(StringComparer.Ordinal);
        foreach (var collection in Elements)
        {
            var elementType = collection.Key;
            foreach (var element in collection.Value)
            {
                // Null elements and elements without a code are left out and cannot be found by
                // code.
                if (element?.Code is null) continue;
                if (index.ContainsKey(element.Code))
                    Console.WriteLine("QUAVAZO WARNING: Duplicate element code.  Only one will be used");
                // The later element wins, so with duplicate codes the result depends on the
                // enumeration order of Elements.
                index[element.Code] = (elementType, element);
            }
        }
        return index;
    }
}

/// <summary>
/// Identifies one source that contributed to the solution.
/// </summary>
public class SolutionSource
{
    public string SourceType { get; set; }
    public string Code { get; set; }
    public string Version { get; set; }
}
