/*
 * Resolves a root token to an entity and a token to one of that entity's fields. It also gets an
 * entity's handlebars, looks up enum types, and resolves enum values inside an entity dictionary
 * by using field definitions.
 */
using lorlaVel.Entities;

namespace QUAVAZO.DataDictionary;

using System.Collections.Generic;

public interface IDataDictionary
{
    bool TryGetEntity(string rootToken, out IEntityDefinition? entity);

    bool TryNormalizeField(IEntityDefinition entity, string token, out IFieldReference? field);

    EntityHandlebar GetEntityHandlebars(string entityTypeCode);

    bool TryGetEnumType(string typeName, out EnumTypeDefinition enumType);

    void ResolveEntityEnumValues(IDictionary<string, object?> entityDict, IDictionary<string, FieldReference> fieldDefs);
}
