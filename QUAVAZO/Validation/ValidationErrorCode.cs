/*
 * Validation error codes, from missing sections and unknown properties through DSL and constraint
 * errors to schema violations. Only a Newtonsoft converter attribute is attached, so Newtonsoft
 * writes these values as names through StringEnumConverter.
 */
using System.Text.Json.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace QUAVAZO.Validation;

[Newtonsoft.Json.JsonConverter(typeof(StringEnumConverter))]
public enum ValidationErrorCode
{
    MissingSection,
    UnknownProperty,
    InvalidElementCode,
    MissingRequiredParameter,
    InvalidParameterType,
    InvalidEntityReference,
    InvalidEnumValue,
    InvalidDslSyntax,
    InvalidDslReference,
    UnsupportedOperator,
    ConstraintViolation,
    ExceedsMaxItems,
    NotAllowedForElement,
    DuplicateValue,
    MissingRequiredField,
    InvalidFieldValue,
    SchemaViolation
}
