/*
 * Pairs a parameter code with an untyped value, which HotChocolate exposes as AnyType, and offers
 * a factory that builds it from a key and a value.
 */
using HotChocolate;
using HotChocolate.Types;

namespace QUAVAZO.Common;

public class QUAVAZOParameterValue
{
    public string Code { get; set; } = null!;
    [GraphQLType(typeof(AnyType))]
    public object? Value { get; set; }

    public static QUAVAZOParameterValue FromKeyValue(string key, object? value) => new QUAVAZOParameterValue
    {
        Code = key, Value = value
    };
}
