/*
 * Turns a whole config JSON document into a QUAVAZOConfig and back. ReadJson loads the object,
 * copies the header, then tests body properties in a fixed order and deserializes only the first
 * match into Definition: an element, a resource, one of three manifests, one data-dictionary
 * section or a schema. Data-dictionary keys get their first letter upper-cased and a blank Code
 * filled from the key. Elements and resources go through DeserializeElement or
 * DeserializeResource, where HandleSpecialQUAVAZOType turns loose Conditions and Query values into
 * typed objects. WriteJson writes the header and one body property picked by the runtime type of
 * Definition.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using lorlaVel.Entities;
using lorlaVel.Extensions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using QUAVAZO.Common;
using QUAVAZO.Elements;
using QUAVAZO.DataDictionary;
using QUAVAZO.DSL;
using QUAVAZO.Elements.Schema;
using QUAVAZO.Resources;

namespace QUAVAZO.Converters
{
    /// <summary>
    /// Reads a config document with a fixed header (quavazoVersion, type, metadata) and one body
    /// section, chosen by which property is present.
    /// </summary>
    public class QUAVAZOConfigJsonConverter : JsonConverter<QUAVAZOConfig>
    {
        /// <summary>
        /// When no body property matches, the result still carries the header and Definition is not
        /// assigned here, so a caller can get a config holding only version, type and metadata.
        /// </summary>
        public override QUAVAZOConfig ReadJson(
            JsonReader reader,
            Type objectType,
            QUAVAZOConfig existingValue,
            bool hasExistingValue,
            JsonSerializer serializer)
        {
            // A null or scalar document holds no config: its null reaches the callers' checks.
            if (reader.TokenType != JsonToken.StartObject)
            {
                // Skip moves past the token and, for an array, all of its children, leaving the
                // reader at the next value for the caller.
                reader.Skip();
                return null;
            }

            // Loading the whole object lets the branches below test properties regardless of their
            // order in the document.
            var jObject = JObject.Load(reader);

            // A missing header property leaves its value null; metadata goes through the same
            // serializer so its settings and converters apply.
            var quavazoHeader = new QUAVAZOConfig
            {
                quavazoVersion = jObject["quavazoVersion"]?.ToString(),
                Type = jObject["type"]?.ToString(),
                Metadata = jObject["metadata"]?.ToObject<Metadata>(serializer)
            };

            // Branch order sets precedence: a document with both element and resource is read as
            // an element, and every body property after the first match is ignored.
            if (jObject["element"] != null)
            {
                // The header is passed on because its Type picks the element class.
                quavazoHeader.Definition = DeserializeElement(quavazoHeader, jObject, serializer);
            }
            else if (jObject["resource"] != null)
            {
                quavazoHeader.Definition = DeserializeResource(quavazoHeader, jObject, serializer);
            }
            else if ((jObject["manifest"] != null || jObject["solutionManifest"] != null) &&
                     quavazoHeader.Type == typeof(SolutionManifest).Name)
            {
                // Manifest branches need the property and a type string equal, by case-sensitive
                // ==, to the class name; when both names are present "manifest" wins. Example:
                // type "SolutionManifest" with a "manifest" property lands here, while type
                // "solutionManifest" falls through to the later checks.
                quavazoHeader.Definition = jObject["manifest"]?.ToObject<SolutionManifest>(serializer) ??
                                       jObject["solutionManifest"]?.ToObject<SolutionManifest>(serializer);
            }
            else if ((jObject["manifest"] != null || jObject["resourceManifest"] != null) &&
                     quavazoHeader.Type == typeof(ResourceManifest).Name)
            {
                quavazoHeader.Definition = jObject["manifest"]?.ToObject<ResourceManifest>(serializer) ??
                                       jObject["resourceManifest"]?.ToObject<ResourceManifest>(serializer);
            }
            else if ((jObject["manifest"] != null || jObject["schemaManifest"] != null) &&
                     quavazoHeader.Type == typeof(SchemaManifest).Name)
            {
                quavazoHeader.Definition = jObject["manifest"]?.ToObject<SchemaManifest>(serializer) ??
                                       jObject["schemaManifest"]?.ToObject<SchemaManifest>(serializer);
            }
            else if (jObject["enumTypes"] != null)
            {
                // Each data-dictionary branch from here on builds a QUAVAZODataDictionary with
                // just one collection set.
                var enumTypes = jObject["enumTypes"]
                    .ToObject<Dictionary<string, EnumTypeDefinition>>(serializer);
                // Keys are re-cased before Code is filled, so an entry under "status" with no Code
                // ends up under key "Status" with Code "Status".
                var normalized = CapitalizeFirstCharKeys(enumTypes);
                // Fill the .Code from the key if missing
                if (normalized is not null)
                    foreach (var field in normalized)
                        if (field.Value.Code.IsNullOrWhiteSpace())
                            field.Value.Code = field.Key;

                quavazoHeader.Definition = new QUAVAZODataDictionary
                {
                    EnumTypes = normalized
                };
            }
            else if (jObject["objectTypes"] != null)
            {
                var objectTypes = jObject["objectTypes"]
                    .ToObject<Dictionary<string, ObjectTypeDefinition>>(serializer);
                var normalized = CapitalizeFirstCharKeys(objectTypes);
                // Fill the .Code from the key if missing
                if (normalized is not null)
                    foreach (var obj in normalized)
                    {
                        if (obj.Value.Code.IsNullOrWhiteSpace())
                            obj.Value.Code = obj.Key;
                        // Parameters inside each object type only get blank Codes filled from
                        // their keys; the keys of Fields themselves keep the case they had in the
                        // JSON.
                        FixupParameterReferences(obj.Value.Fields);
                    }

                quavazoHeader.Definition = new QUAVAZODataDictionary
                {
                    ObjectTypes = normalized
                };
            }
            else if (jObject["systemVariables"] != null)
            {
                var systemVars = jObject["systemVariables"]
                    .ToObject<Dictionary<string, SystemVariableDefinition>>(serializer);
                // System variables follow the enum path: re-cased keys and Code filled from the
                // key, with nothing nested touched.
                var normalized = CapitalizeFirstCharKeys(systemVars);
                // Fill the .Code from the key if missing
                if (normalized is not null)
                    foreach (var field in normalized)
                        if (field.Value.Code.IsNullOrWhiteSpace())
                            field.Value.Code = field.Key;

                quavazoHeader.Definition = new QUAVAZODataDictionary
                {
                    SystemVariables = normalized
                };
            }
            else if (jObject["fields"] != null)
            {
                var fieldDefs = jObject["fields"]
                    .ToObject<Dictionary<string, FieldDefinition>>(serializer);
                // Field definitions get the same treatment; unlike element and entity fields they
                // do not go through FixupFieldReferences.
                var normalized = CapitalizeFirstCharKeys(fieldDefs);
                // Fill the .Code from the key if missing
                if (normalized is not null)
                    foreach (var field in normalized)
                        if (field.Value.Code.IsNullOrWhiteSpace())
                            field.Value.Code = field.Key;

                quavazoHeader.Definition = new QUAVAZODataDictionary
                {
                    Fields = normalized
                };
            }
            else if (jObject["functions"] != null)
            {
                // Functions are the one section keyed by the whole name upper-cased rather than by
                // its first letter: "sumIf" becomes key "SUMIF", and Code "SUMIF" when Code is
                // blank.
                var functions = jObject["functions"]
                    .ToObject<Dictionary<string, FunctionDefinition>>(serializer);

                // Using OrdinalIgnoreCase comparer for case-insensitive dictionary keys
                // This simplifies lookups and makes the code case-agnostic
                quavazoHeader.Definition = new QUAVAZODataDictionary
                {
                    Functions = PreserveKeysAndSetCode(functions)
                };
            }
            else if (jObject["entities"] != null)
            {
                var entities = jObject["entities"]
                    .ToObject<Dictionary<string, EntityDefinition>>(serializer);

                // Fixup property names to the correct case
                FixupEntityDefinitionFields(entities);

                // Fields and relationships inside each entity are re-cased first, then the entity
                // keys themselves, then blank entity Codes are filled from the re-cased keys.
                var normalized = CapitalizeFirstCharKeys(entities);
                // Fill the .Code from the key if missing
                if (normalized is not null)
                    foreach (var entity in normalized)
                        if (entity.Value.Code.IsNullOrWhiteSpace())
                            entity.Value.Code = entity.Key;

                quavazoHeader.Definition = new QUAVAZODataDictionary
                {
                    Entities = normalized
                };
            }
            else if (jObject["resourceTypes"] != null)
            {
                var relTypes = jObject["resourceTypes"]
                    .ToObject<Dictionary<string, ResourceTypeDefinition>>(serializer);

                //Fixup property names to the correct case
                FixupEntityResourceTypeFields(relTypes);

                // Resource types get nested field re-casing like entities but have no
                // relationships step.
                var normalized = CapitalizeFirstCharKeys(relTypes);
                // Fill the .Code from the key if missing
                if (normalized is not null)
                    foreach (var rel in normalized)
                        if (rel.Value.Code.IsNullOrWhiteSpace())
                            rel.Value.Code = rel.Key;

                quavazoHeader.Definition = new QUAVAZODataDictionary
                {
                    ResourceTypes = normalized
                };
            }
            else if (jObject["schema"] != null)
            {
                // A schema is taken as is, with no key re-casing or Code fill.
                quavazoHeader.Definition = jObject["schema"]?.ToObject<SchemaDefinition>(serializer);
            }

            return quavazoHeader;
        }

        /// <summary>
        /// Uses the element class registered for the header type when there is one, else the
        /// generic QUAVAZOElement; a result that is not a QUAVAZOElement gives null.
        /// </summary>
        public IVSFElement DeserializeElement(
            QUAVAZOConfig configHeader,
            JObject obj,
            JsonSerializer serializer)
        {
            var serializerType = QUAVAZOConfig.GetNativeElementType(configHeader.Type);

            var token = obj["element"];
            var element =
                (serializerType != null
                    ? token!.ToObject(serializerType, serializer)
                    : token!.ToObject<QUAVAZOElement>(serializer)) as QUAVAZOElement;

            // Returning early also skips the field and special-type steps, so Definition becomes
            // null.
            if (element == null)
                return null;

            if (element.Fields != null)
            {
                // Field keys are re-cased and blank Codes filled only when the element has fields;
                // a null Fields stays null.
                element.Fields = CapitalizeFirstCharKeys(element.Fields);
                FixupFieldReferences(element.Fields);
            }

            // These run last, turning a Conditions or Query value held as a JObject or dictionary
            // into DSLConditions or InlineQuery; other values stay as they are.
            HandleSpecialQUAVAZOType<DSLConditions>("Conditions", element, serializer);
            HandleSpecialQUAVAZOType<InlineQuery>("Query", element, serializer);

            return element;
        }

        /// <summary>
        /// Mirrors DeserializeElement for the resource property, with QUAVAZOResource as the
        /// fallback and required result type, but with no field re-casing.
        /// </summary>
        public IVSFResource DeserializeResource(
            QUAVAZOConfig configHeader,
            JObject obj,
            JsonSerializer serializer)
        {
            var serializerType = QUAVAZOConfig.GetNativeElementType(configHeader.Type);

            var token = obj["resource"];
            var element =
                (serializerType != null
                    ? token!.ToObject(serializerType, serializer)
                    : token!.ToObject<QUAVAZOResource>(serializer)) as QUAVAZOResource;

            if (element == null)
                return null;

            HandleSpecialQUAVAZOType<DSLConditions>("Conditions", element, serializer);
            HandleSpecialQUAVAZOType<InlineQuery>("Query", element, serializer);

            return element;
        }

        /// <summary>
        /// Map the field of a QUAVAZO element or resource into the expected type
        /// </summary>
        /// <param name="fieldName"></param>
        /// <param name="element"></param>
        /// <param name="serializer"></param>
        /// <typeparam name="T"></typeparam>
        public void HandleSpecialQUAVAZOType<T>(
            string fieldName,
            ExpandableEntity element,
            JsonSerializer serializer)
        {
            // Only a JObject or a string-to-object dictionary is converted; a missing property or
            // any other value is left untouched.
            if (element.TryGetProperty(fieldName, out var objValue))
                switch (objValue)
                {
                    case JObject jsonValue:
                        {
                            element[fieldName] = jsonValue.ToObject<T>(serializer);
                            break;
                        }
                    // The dictionary goes through a JObject so its conversion to T uses the same
                    // serializer as the JObject case.
                    case IDictionary<string, object> dict:
                        {
                            // Convert dictionary object to JSON
                            element[fieldName] = JObject.FromObject(dict).ToObject<T>(serializer);
                            break;
                        }
                }
        }

        /// <summary>
        /// Builds a new case-sensitive dictionary with only each key's first character upper-cased,
        /// e.g. "objType" to "ObjType"; null input returns null. Keys that collide after this, such
        /// as "name" and "Name", make ToDictionary throw, and an empty key throws on the [0] index.
        /// </summary>
        private Dictionary<string, T> CapitalizeFirstCharKeys<T>(IDictionary<string, T> original)
        {
            return original?.ToDictionary(
                kvp => char.ToUpperInvariant(kvp.Key[0]) + kvp.Key.Substring(1),
                kvp => kvp.Value
            );
        }

        /// <summary>
        /// Unlike CapitalizeFirstCharKeys, a later key equal to an earlier one ignoring case
        /// overwrites it instead of throwing, and an existing Code is kept as written.
        /// </summary>
        private Dictionary<string, FunctionDefinition> PreserveKeysAndSetCode(IDictionary<string, FunctionDefinition> original)
        {
            if (original == null) return null;

            // Create case-insensitive dictionary
            var result = new Dictionary<string, FunctionDefinition>(StringComparer.OrdinalIgnoreCase);

            foreach (var kvp in original)
            {
                string key = kvp.Key.ToUpperInvariant();
                FunctionDefinition funcDef = kvp.Value;

                // Set Code from key if missing
                if (funcDef.Code.IsNullOrWhiteSpace())
                    funcDef.Code = key;

                result[key] = funcDef;
            }

            return result;
        }

        /// <summary>
        /// Works in place on the entity objects, re-casing each entity's Fields and filling their
        /// blank Codes; the outer entity keys are left for the caller to re-case.
        /// </summary>
        private void FixupEntityDefinitionFields(Dictionary<string, EntityDefinition> entities)
        {
            foreach (var entity in entities)
            {
                entity.Value.Fields = CapitalizeFirstCharKeys(entity.Value.Fields);
                FixupFieldReferences(entity.Value.Fields);

                // Relationships are rebuilt into a new RelationshipMap with
                // first-letter-capitalized keys only when non-empty; a null or empty map is kept.
                if (entity.Value.Relationships is { Count: > 0 })
                {
                    var fixedDict = new RelationshipMap();
                    foreach (var r in entity.Value.Relationships)
                    {
                        fixedDict[char.ToUpperInvariant(r.Key[0]) + r.Key.Substring(1)] = r.Value;
                    }

                    entity.Value.Relationships = fixedDict;
                }
            }
        }

        private void FixupEntityResourceTypeFields(Dictionary<string, ResourceTypeDefinition> resourceTypes)
        {
            foreach (var rt in resourceTypes)
            {
                // Same field step as for entities, with no relationship map on resource types.
                rt.Value.Fields = CapitalizeFirstCharKeys(rt.Value.Fields);
                FixupFieldReferences(rt.Value.Fields);
            }
        }

        /// <summary>
        /// Case needs to be fixed after deserialization so we don't have to build a custom contract resolver
        ///  for each and every type of object that has fields
        /// </summary>
        /// <param name="fields"></param>
        private void FixupFieldReferences(IDictionary<string, FieldReference> fields)
        {
            if (fields is null) return;

            foreach (var field in fields)
            {
                // Entries that already have a Code keep it, so a Code can differ from its
                // dictionary key.
                if (field.Value.Code.IsNullOrWhiteSpace())
                    field.Value.Code = field.Key.CapitalizeFirstLetter();
            }
        }

        
        /// <summary>
        /// Same Code fill as FixupFieldReferences, for parameter dictionaries such as object type
        /// fields.
        /// </summary>
        private void FixupParameterReferences(IDictionary<string, QUAVAZOParameter> parameters)
        {
            if (parameters is null) return;

            foreach (var param in parameters)
            {
                if (param.Value.Code.IsNullOrWhiteSpace())
                    param.Value.Code = param.Key.CapitalizeFirstLetter();
            }
        }

        /// <summary>
        /// Always writes version, type and metadata, then at most one body property chosen by the
        /// runtime type of Definition; a null or unmatched Definition leaves only the header.
        /// </summary>
        public override void WriteJson(JsonWriter writer, QUAVAZOConfig value, JsonSerializer serializer)
        {
            writer.WriteStartObject();

            writer.WritePropertyName("quavazoVersion");
            writer.WriteValue(value.quavazoVersion);

            writer.WritePropertyName("type");
            writer.WriteValue((string)value.Type);

            writer.WritePropertyName("metadata");
            serializer.Serialize(writer, value.Metadata);

            switch (value.Definition)
            {
                case QUAVAZOElement element:
                    writer.WritePropertyName("element");
                    serializer.Serialize(writer, element);
                    break;
                case QUAVAZOResource resource:
                    writer.WritePropertyName("resource");
                    serializer.Serialize(writer, resource);
                    break;
                // Manifests are written under their specific names, which ReadJson accepts only
                // when the type header equals the class name.
                case ResourceManifest resourceManifest:
                    writer.WritePropertyName("resourceManifest");
                    serializer.Serialize(writer, resourceManifest);
                    break;
                case SolutionManifest solutionManifest:
                    writer.WritePropertyName("solutionManifest");
                    serializer.Serialize(writer, solutionManifest);
                    break;
                case SchemaManifest schemaManifest:
                    writer.WritePropertyName("schemaManifest");
                    serializer.Serialize(writer, schemaManifest);
                    break;
                case SchemaDefinition schema:
                    writer.WritePropertyName("schema");
                    serializer.Serialize(writer, schema);
                    break;
                case QUAVAZODataDictionary dataDictionary:
                    // Only the first non-empty collection, in the same order ReadJson tests them,
                    // is written; any other filled collections are dropped, and a dictionary with
                    // all of them empty writes no body property.
                    if (dataDictionary.EnumTypes?.Count > 0)
                    {
                        writer.WritePropertyName("enumTypes");
                        serializer.Serialize(writer, dataDictionary.EnumTypes);
                    }
                    else if (dataDictionary.ObjectTypes?.Count > 0)
                    {
                        writer.WritePropertyName("objectTypes");
                        serializer.Serialize(writer, dataDictionary.ObjectTypes);
                    }
                    else if (dataDictionary.SystemVariables?.Count > 0)
                    {
                        writer.WritePropertyName("systemVariables");
                        serializer.Serialize(writer, dataDictionary.SystemVariables);
                    }
                    else if (dataDictionary.Fields?.Count > 0)
                    {
                        writer.WritePropertyName("fields");
                        serializer.Serialize(writer, dataDictionary.Fields);
                    }
                    else if (dataDictionary.Functions?.Count > 0)
                    {
                        writer.WritePropertyName("functions");
                        serializer.Serialize(writer, dataDictionary.Functions);
                    }
                    else if (dataDictionary.Entities?.Count > 0)
                    {
                        writer.WritePropertyName("entities");
                        serializer.Serialize(writer, dataDictionary.Entities);
                    }
                    else if (dataDictionary.ResourceTypes?.Count > 0)
                    {
                        writer.WritePropertyName("resourceTypes");
                        serializer.Serialize(writer, dataDictionary.ResourceTypes);
                    }

                    break;
            }

            writer.WriteEndObject();
        }
    }
}
