/*
 * Four parameter error kinds: required, invalid type, invalid value or unknown.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using QUAVAZO.Common;

namespace QUAVAZO.Elements;

public enum ParameterErrorType
{
    Required,
    InvalidType,
    InvalidValue,
    UnknownParameter
}
