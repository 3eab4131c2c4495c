/*
 * Keeps camel-case property naming and attaches converters by declared property type:
 * QUAVAZOParameterValueConverter for a single QUAVAZOParameterValue or its ICollection or IList,
 * and AuthenticationConfigConverter for AuthenticationConfig.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System.Collections.Generic;
using System.Reflection;
using QUAVAZO.Common;
using QUAVAZO.Security;

namespace QUAVAZO.Converters
{
    public class QUAVAZOContractResolver : CamelCasePropertyNamesContractResolver
    {
        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            var property = base.CreateProperty(member, memberSerialization);

            // Apply converter for collections of QUAVAZOParameterValue
            if (property.PropertyType == typeof(ICollection<QUAVAZOParameterValue>) ||
                property.PropertyType == typeof(IList<QUAVAZOParameterValue>))
            {
                // Only exact declared types match: a property typed List<QUAVAZOParameterValue>
                // gets no converter here, even though the converter's CanConvert accepts it.
                property.Converter = new QUAVAZOParameterValueConverter();
            }
            else if (property.PropertyType == typeof(QUAVAZOParameterValue))
            {
                property.Converter = new QUAVAZOParameterValueConverter();
            }
            else if (property.PropertyType == typeof(AuthenticationConfig))
            {
                property.Converter = new AuthenticationConfigConverter();
            }

            return property;
        }
    }
}
