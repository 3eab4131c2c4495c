using lorlaVel.Entities;
using lorlaVel.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using QUAVAZO.Common;

namespace QUAVAZO.DataDictionary;
/// <summary>
/// Central lookup for types, fields, entities, resource types, system variables and functions.
/// Every map is keyed by code or name with the default case-sensitive comparer.
/// </summary>
public class QUAVAZODataDictionary : QUAVAZOEntity, IDataDictionary
{
    public Dictionary<string, EnumTypeDefinition> EnumTypes { get; set; }

    public Dictionary<string, ObjectTypeDefinition> ObjectTypes { get; set; }

    public Dictionary<string, SystemVariableDefinition> SystemVariables { get; set; }
    public Dictionary<string, FieldDefinition> Fields { get; set; }

    public Dictionary<string, EntityDefinition> Entities { get; set; }

    public Dictionary<string, ResourceTypeDefinition> ResourceTypes { get; set; }

    /// <summary>
    /// System function definitions keyed by function name.
    /// </summary>
    public Dictionary<string, FunctionDefinition> Functions { get; set; }

    /// <summary>
    /// All maps start empty, so the Get and TryGet methods work before anything is loaded.
    /// </summary>
    public QUAVAZODataDictionary()
    {
        EnumTypes = new Dictionary<string, EnumTypeDefinition>();
        ObjectTypes = new Dictionary<string, ObjectTypeDefinition>();
        SystemVariables = new Dictionary<string, SystemVariableDefinition>();
        Fields = new Dictionary<string, FieldDefinition>();
        Entities = new Dictionary<string, EntityDefinition>();
        ResourceTypes = new Dictionary<string, ResourceTypeDefinition>();
        Functions = new Dictionary<string, FunctionDefinition>();
    }

    /// <summary>
    /// Returns null when the name is unknown. A null name throws, as with any Dictionary lookup.
    /// </summary>
    public ObjectTypeDefinition GetObjectTypeDefinition(string typeName)
    {
        ObjectTypes.TryGetValue(typeName, out var typeDefinition);
        return typeDefinition;
    }

    public EnumTypeDefinition GetEnumTypeDefinition(string typeName)
    {
        EnumTypes.TryGetValue(typeName, out var typeDefinition);
        return typeDefinition;
    }
    /// <summary>
    /// Enums are checked before object types. A name present in both maps therefore resolves to the
    /// enum.
    /// </summary>
    public bool TryGetType(string typeName, out DataTypeDefinition typeDefinition)
    {
        if (EnumTypes.TryGetValue(typeName, out var enumDefinition))
        {
            typeDefinition = enumDefinition;
            return true;
        }
        if (ObjectTypes.TryGetValue(typeName, out var objectDefinition))
        {
            typeDefinition = objectDefinition;
            return true;
        }
        typeDefinition = null;
        return false;
    }

    public bool TryGetEnumType(string typeName, out EnumTypeDefinition enumType)
        => EnumTypes.TryGetValue(typeName, out enumType);

    /// <summary>
    /// Post-processes an entity dictionary from SerializeToJson, replacing Enum-typed
    /// field values (which arrive as ints) with their label strings so all consumers
    /// (DataExplorer, resolution, gateway) see human-readable values.
    /// </summary>
    public void ResolveEntityEnumValues(IDictionary<string, object> entityDict,
        IDictionary<string, FieldReference> fieldDefs)
    {
        // Null input on either side is treated as nothing to do. The entity dictionary is changed
        // in place.
        if (entityDict == null || fieldDefs == null) return;

        foreach (var kvp in fieldDefs)
        {
            var fieldRef = kvp.Value;
            const lorlaVel.Entities.FieldType EnumFieldType = lorlaVel.Entities.FieldType.Enum;
            // Only fields typed Enum that name a target enum are converted.
            if (fieldRef.Type != EnumFieldType || string.IsNullOrEmpty(fieldRef.Target))
                continue;

            // Fields that are absent or null in the entity are left as they are.
            if (!entityDict.TryGetValue(kvp.Key, out var rawValue) || rawValue == null)
                continue;

            // An unknown enum name leaves the raw value in place rather than failing.
            if (!TryGetEnumType(fieldRef.Target, out var enumDef))
                continue;

            // For example, a raw 3 with an enum entry (3, "Closed") becomes "Closed". An unmatched
            // 3 is rewritten as the string "3".
            var label = enumDef.ResolveLabel(rawValue);
            if (label != null)
                entityDict[kvp.Key] = label;
        }
    }

    public bool TryGetObjectType(string typeName, out ObjectTypeDefinition objectType)
        => ObjectTypes.TryGetValue(typeName, out objectType);

    /// <summary>
    /// Despite its name, this looks up SystemVariables and returns null when the name is unknown.
    /// </summary>
    public SystemVariableDefinition GetSpecialVariable(string typeName)
    {
        SystemVariables.TryGetValue(typeName, out var typeDefinition);
        return typeDefinition;
    }

    /// <summary>
    /// Gets a field definition by its code.
    /// </summary>
    public FieldDefinition GetFieldDefinition(string fieldCode)
        => Fields.TryGetValue(fieldCode, out var field) ? field : null;

    /// <summary>
    /// Gets an entity definition by its code.
    /// </summary>
    public EntityDefinition GetEntityDefinition(string entityCode) => Entities.TryGetValue(entityCode, out var definition) ? definition : null;

    /// <summary>
    /// Gets a resource type definition by its resource ref code.
    /// </summary>
    public ResourceTypeDefinition GetResourceTypeDefinition(string resourceTypeCode) => ResourceTypes.TryGetValue(resourceTypeCode, out var definition) ? definition : null;

    /// <summary>
    /// Gets a function definition by its function name.
    /// </summary>
    public FunctionDefinition GetFunctionDefinition(string functionName)
        => Functions.TryGetValue(functionName, out var definition) ? definition : null;

    /// <summary>
    /// Gets all functions that belong to a specific domain.
    /// </summary>
    public IEnumerable<FunctionDefinition> GetFunctionsByDomain(string domain)
        => Functions.Values.Where(f => string.Equals(f.Domain, domain, StringComparison.OrdinalIgnoreCase));

    /// <summary>
    /// Gets all functions that belong to a specific category (Keyboard, Mouse, Screen).
    /// </summary>
    public IEnumerable<FunctionDefinition> GetFunctionsByCategory(string category)
        => Functions.Values.Where(f => string.Equals(f.Category, category, StringComparison.OrdinalIgnoreCase));

    /// <summary>
    /// Exposes entity definitions through the IEntityDefinition interface. The out value is null on
    /// a miss.
    /// </summary>
    public bool TryGetEntity(string rootToken, out IEntityDefinition entity)
    {
        if (Entities.TryGetValue(rootToken, out var entityDef))
        {
            entity = entityDef;
            return true;
        }
        entity = null;
        return false;
    }

    public bool TryGetResourceType(string rootToken, out IResourceTypeDefinition resourceType)
    {
        if (ResourceTypes.TryGetValue(rootToken, out var resourceTypeDef))
        {
            resourceType = resourceTypeDef;
            return true;
        }
        resourceType = null;
        return false;
    }

    /// <summary>
    /// A null entity yields false rather than throwing.
    /// </summary>
    public bool TryNormalizeField(IEntityDefinition entity, string token, out IFieldReference field)
    {
        if (entity != null && entity.TryGetField(token, out var fieldRef))
        {
            field = fieldRef;
            return true;
        }
        field = null;
        return false;
    }

    /// <summary>
    /// Resolves all field references in a FieldReference dictionary against the data dictionary.
    /// For each field reference that has a Code, looks up the corresponding FieldDefinition
    /// in the data dictionary and populates the resolved metadata. For fields with an inline
    /// Type but no matching dictionary field, treats them as computed fields.
    /// </summary>
    /// <param name="fieldReferences">The field references to resolve, typically from ListView.Fields.</param>
    /// <returns>The number of field references that could not be resolved.</returns>
    public int ResolveFields(IDictionary<string, FieldReference> fieldReferences)
    {
        // Counts references that could not be resolved. Zero means every reference resolved.
        var resolved = 0;

        // Pre-pass: treat dotted keys on Source.None references as Entity-sourced.
        // e.g. "You.Address" → Entity="You", EntityField="Address", Source=Entity
        foreach (var kvp in fieldReferences)
        {
            var fieldRef = kvp.Value;
            // Splits at the first dot only. "A.B.C" becomes Entity "A" and EntityField "B.C". A
            // leading dot (index 0) is not split.
            var dotIdx = kvp.Key.IndexOf('.');
            // Must run before the main loop so the rewritten references take the entity path
            // below. An explicit Entity or Source is never overwritten.
            if (dotIdx > 0 && fieldRef.Source == FieldSource.Property && fieldRef.Entity == null)
            {
                fieldRef.Entity = kvp.Key.Substring(0, dotIdx);
                fieldRef.EntityField = kvp.Key.Substring(dotIdx + 1);
                fieldRef.Source = FieldSource.Entity;
            }
        }

        foreach (var kvp in fieldReferences)
        {
            var fieldRef = kvp.Value;

            // Each reference is routed by Source. References updated by the pre-pass arrive here
            // as Entity-sourced.
            if (fieldRef.Source == FieldSource.Computed)
            {
                // Computed field — requires inline Type, no dictionary lookup
                resolved += ResolveComputedField(kvp.Key, fieldRef);
            }
            else if (fieldRef.Source == FieldSource.Entity || fieldRef.Source == FieldSource.Collection)
            {
                // Entity-sourced or collection field — validate Entity, defer EntityField resolution
                resolved += ResolveEntitySourcedField(kvp.Key, fieldRef);
            }
            else
            {
                // Original path — unqualified dictionary field
                var fieldDef = GetFieldDefinition(fieldRef.Code);
                if (fieldDef != null)
                {
                    // A dictionary match wins even when an inline Type is also present.
                    fieldRef.ResolveField(fieldDef);
                }
                else if (fieldRef.Type.HasValue)
                {
                    // No dictionary field but inline Type present — treat as computed
                    resolved += ResolveComputedField(kvp.Key, fieldRef);
                }
                else if (GetEntityDefinition(fieldRef.Code) != null ||
                         GetResourceTypeDefinition(fieldRef.Code) != null)
                {
                    // Code refers to an entity or resource type — Entity-sourced object field
                    fieldRef.Entity = fieldRef.Code;
                    // Rewrites the reference in place. A later call on the same map will take the
                    // entity branch directly.
                    fieldRef.Source = FieldSource.Entity;
                    resolved += ResolveEntitySourcedField(kvp.Key, fieldRef);
                }
                else
                {
                    var message = $"ResolveFields - Field not found: {fieldRef.Code}";
                    Console.WriteLine(message);
                    // Asserts only in debug builds. In release the miss is just logged and
                    // counted.
                    System.Diagnostics.Debug.Assert(false, message);
                    resolved++;
                }
            }
        }

        return resolved;
    }

    /// <summary>
    /// Resolves a computed field (Source="Computed") — no dictionary lookup, populated from inline Type.
    /// </summary>
    private int ResolveComputedField(string fieldKey, FieldReference fieldRef)
    {
        // Without an inline type there is nothing to build a definition from, so this counts as
        // one failure.
        if (!fieldRef.Type.HasValue)
        {
            // Field specified in list view field reference without a type. Require field definition in FieldReference for computed fields.
            var message = $"ResolveFields - Computed field '{fieldKey}' requires an inline type";
            Console.WriteLine(message);
            System.Diagnostics.Debug.Assert(false, message);
            return 1;
        }


        // A synthetic definition is built from the inline data. Its handlebar is the field's own
        // code.
        var fieldDef = new FieldDefinition(fieldRef.Code, fieldRef.Type.Value, (EntityDefinition)null)
        {
            Handlebar = fieldRef.Code,
            Label = fieldRef.Label,
            HelpText = fieldRef.HelpText,
            Target = fieldRef.Target
        };

        fieldRef.ResolveField(fieldDef);
        return 0;
    }

    /// <summary>
    /// Resolves an entity-sourced field (Source="Entity") — looks up the base field (default Uid)
    /// from the dictionary and inherits Type, Label, HelpText, Target from it.
    /// The Entity value may be a relationship name (resolved at runtime) or a concrete type name.
    /// </summary>
    private int ResolveEntitySourcedField(string fieldKey, FieldReference fieldRef)
    {
        const lorlaVel.Entities.FieldType CollectionFieldType = lorlaVel.Entities.FieldType.Collection;

        // With no EntityField given, the entity's Uid field is used as the base. For example, the
        // key "Customer" with no dot resolves against "Uid".
        var baseFieldCode = fieldRef.EntityField ?? "Uid";

        var baseField = GetFieldDefinition(baseFieldCode);
        // The base field must exist in the global Fields map, not on the entity itself.
        if (baseField == null)
        {
            var message = $"ResolveFields - Base field '{baseFieldCode}' not found for entity-sourced field: {fieldKey}";
            Console.WriteLine(message);
            System.Diagnostics.Debug.Assert(false, message);
            return 1;
        }

        // Validate the Entity type name — warn when it is not a known entity
        if (fieldRef.Entity != null && GetEntityDefinition(fieldRef.Entity) == null)
        {
            // An unknown entity only produces a warning and still counts as resolved. The name may
            // be a relationship resolved later.
            Console.WriteLine($"ResolveFields - Warning: Entity '{fieldRef.Entity}' not found in data dictionary for field: {fieldKey}");
        }

        // Collection-sourced fields override Type to Collection
        if (fieldRef.Source == FieldSource.Collection)
        {
            // Inline Label and HelpText override the base field's values. Type is forced to
            // Collection, and Target is not copied.
            var collectionDef = new FieldDefinition(fieldRef.Code, CollectionFieldType, (EntityDefinition)null)
            {
                Handlebar = fieldRef.Code,
                Label = fieldRef.Label ?? baseField.Label,
                HelpText = fieldRef.HelpText ?? baseField.HelpText,
                Searchable = baseField.Searchable,
                Name = baseField.Name
            };
            fieldRef.ResolveField(collectionDef);
        }
        else
        {
            fieldRef.ResolveField(baseField);
        }
        return 0;
    }

    /// <summary>
    /// Returns null for an unknown entity code.
    /// </summary>
    public EntityHandlebar GetEntityHandlebars(string entityTypeCode)
    {
        var entityDefinition = GetEntityDefinition(entityTypeCode);
        if (entityDefinition == null)
            return null;

        var handlebars = new EntityHandlebar
        {
            EntityCode = entityTypeCode,
            Handlebar = entityDefinition.Handlebar
        };

        // Extract handlebars from field definitions referenced by this entity
        foreach (var fieldReference in entityDefinition.Fields.Values)
        {
            // Fields with no resolved definition, or a blank handlebar, are skipped. ResolvedField
            // must therefore be populated first for templates to appear.
            if (fieldReference.ResolvedField?.Handlebar.IsNotNullOrWhiteSpace() ?? false)
            {
                handlebars.FieldHandlebars.Add(new FieldHandlebar
                {
                    Code = fieldReference.Code,
                    Handlebar = fieldReference.ResolvedField.Handlebar,
                    FieldKind = HandlebarFieldKind.Scalar
                });

                // Each alias adds another entry with the same Code. Consumers must expect
                // duplicate codes.
                if (fieldReference.ResolvedField.Aliases != null)
                {
                    foreach (var alias in fieldReference.ResolvedField.Aliases)
                    {
                        handlebars.FieldHandlebars.Add(new FieldHandlebar
                        {
                            Code = fieldReference.Code,
                            Handlebar = alias,
                            FieldKind = HandlebarFieldKind.Scalar
                        });
                    }
                }
            }
        }

        return handlebars;
    }
}
