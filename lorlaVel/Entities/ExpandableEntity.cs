using lorlaVel.Reporting;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Reflection;

namespace lorlaVel.Entities
{
    [JsonConverter(typeof(ExpandableEntityConverter))]
    [System.Text.Json.Serialization.JsonConverter(typeof(ExpandableEntitySystemTextJsonConverter))]
    public class ExpandableEntity : ILoadEntity, System.ICloneable
    {
        /// <summary>
        /// Cache PropertyInfo for single-collection derived classes
        /// </summary>
        private static readonly ConcurrentDictionary<Type, PropertyInfo> _singleCollectionPropertyCache =
            new ConcurrentDictionary<Type, PropertyInfo>();

        /// <summary>
        /// Cache type converters to avoid repeated lookups
        /// </summary>
        private static readonly ConcurrentDictionary<Type, TypeConverter> _typeConverterCache =
            new ConcurrentDictionary<Type, TypeConverter>();

        /// <summary>
        /// Cache for all public PropertyInfo on derived type (case-insensitive name lookup).
        /// Avoids repeated GetProperty() reflection calls.
        /// </summary>
        private static readonly ConcurrentDictionary<Type, Dictionary<string, PropertyInfo>> _allPropertiesCache =
            new ConcurrentDictionary<Type, Dictionary<string, PropertyInfo>>();

        /// <summary>
        /// Cache compiled property getter delegates to avoid repeated reflection for property access.
        /// </summary>
        internal static readonly ConcurrentDictionary<(Type type, string propertyName), Func<object, object>> _propertyGetterCache =
            new ConcurrentDictionary<(Type, string), Func<object, object>>();

        /// <summary>
        /// Cache compiled property setter delegates to avoid repeated reflection for property setting.
        /// </summary>
        internal static readonly ConcurrentDictionary<(Type type, string propertyName), Action<object, object>> _propertySetterCache =
            new ConcurrentDictionary<(Type, string), Action<object, object>>();

        /// <summary>
        /// Cache compiled constructor delegates to avoid repeated reflection for object creation.
        /// </summary>
        internal static readonly ConcurrentDictionary<Type, Func<object>> _constructorCache =
            new ConcurrentDictionary<Type, Func<object>>();

        /// <summary>
        /// Property names that are internal plumbing and must NOT leak through GetProperties or IsStandardProperty.
        /// </summary>
        private static readonly HashSet<string> _excludedPropertyNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            nameof(CustomFields), nameof(CustomFieldList), "Item", "Protos", "Values",
            "ExtensionData", "NewtonsoftExtensionData"
        };

        /// <summary>
        /// Cache for compiled standard property metadata per derived type.
        /// Stores both the PropertyInfo array and a HashSet of names for O(1) lookup.
        /// </summary>
        private static readonly ConcurrentDictionary<Type, (PropertyInfo[] properties, HashSet<string> names)> _standardPropertiesCache =
            new ConcurrentDictionary<Type, (PropertyInfo[], HashSet<string>)>();

        /// <summary>
        /// Per-instance cached InstanceType
        /// </summary>
        private Type _instanceType;

        /// <summary>
        /// Per-instance cached standard properties array (lazy-initialized from _standardPropertiesCache)
        /// </summary>
        private PropertyInfo[] _standardPropertyInfo;

        /// <summary>
        /// Cache, per type, of the writable collection properties whose items have Code and Value
        /// properties. Used to expand flat JSON objects ("Property": {...}) into item arrays
        /// so Newtonsoft.Json can deserialize them.
        /// </summary>
        private static readonly ConcurrentDictionary<Type, Dictionary<string, (PropertyInfo prop, Type itemType)>> _objectToArrayPropertiesCache =
            new ConcurrentDictionary<Type, Dictionary<string, (PropertyInfo, Type)>>();

        /// <summary>
        /// Get reference to all the fields/properties this object currently has
        /// </summary>
        [ReportColumn(Internal = true, Order = 5000)]
        [Newtonsoft.Json.JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        [NotMapped]
        public IReadOnlyList<CustomField> CustomFieldList
        {
            get
            {
                // This builds a new list on every read. Changing the returned list does not change
                // CustomFields.
                return CustomFields
                    .Select(kvp => new CustomField { Code = kvp.Key, Value = kvp.Value })
                    .ToList();
            }
            set
            {
                // Setting the list merges into CustomFields and never clears it. Entries with
                // blank codes are skipped, and later duplicates overwrite earlier ones.
                if (value == null)
                    return;

                foreach (var field in value)
                {
                    if (!string.IsNullOrWhiteSpace(field.Code))
                        CustomFields[field.Code] = field.Value;
                }
            }
        }

        /// <summary>
        /// Get reference to all the fields/properties this object currently has
        /// </summary>
        [ReportColumn(Internal = true, Order = 5001)]
        [HotChocolate.GraphQLIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        [JsonIgnore]
        [NotMapped]
        public Dictionary<string, object> CustomFields { get; private set; }

        /// <summary>
        ///     Default constructor
        /// </summary>
        public ExpandableEntity()
        {
            // Keys ignore case, so "Code" and "code" name the same custom field.
            CustomFields = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        }

        public void AddCustomField(string fieldCode, object value) => CustomFields[fieldCode] = value;

        public void RemoveCustomField(string fieldCode) => CustomFields.Remove(fieldCode);

        public void ClearCustomFields()
        {
            CustomFields.Clear();
        }

        /// <summary>
        /// Merges all properties from the source, including those should
        /// be loaded into 'CustomFields' and properties that may have
        /// been exposed as first-class properties in child classes.
        /// </summary>
        /// <param name="source"></param>
        public virtual void LoadFrom(ExpandableEntity source)
        {
            if (source == null)
                return;

            foreach (var kvp in source.GetProperties(true))
            {
                // Writes go through the indexer, so each name lands on a matching writable
                // property of this type, with conversion, or otherwise in CustomFields.
                this[kvp.Key] = kvp.Value;
            }
        }

        /// <summary>
        /// Throws if entity is null, since its CustomFields are read before the null check in
        /// MergePropertiesFrom.
        /// </summary>
        public void MergeCustomFieldsFrom(ExpandableEntity entity)
            => MergePropertiesFrom(entity.CustomFields);

        /// <summary>
        /// If the properties dictionary is null or the same instance as 'CustomFields',
        /// this method won't make any changes.
        /// </summary>
        /// <param name="properties"></param>
        public void MergePropertiesFrom(IDictionary<string, object> properties)
        {
            if (properties == null)
                return;

            // Merging a dictionary into itself is skipped. Writing into CustomFields while
            // enumerating it would throw.
            if (ReferenceEquals(CustomFields, properties))
                return;

            foreach (var item in properties)
                CustomFields[item.Key] = item.Value;
        }

        private Type InstanceType
        {
            get
            {
                if (_instanceType == null)
                    _instanceType = GetType();
                return _instanceType;
            }
        }

        private (PropertyInfo[] properties, HashSet<string> names) GetStandardPropertiesMetadata()
        {
            return _standardPropertiesCache.GetOrAdd(InstanceType, type =>
            {
                // Plumbing members such as the indexer "Item" and CustomFields are dropped, so
                // they never appear as standard properties or get copied by LoadFrom.
                var properties = type.GetProperties(BindingFlags.Instance | BindingFlags.Public)
                    .Where(f => !_excludedPropertyNames.Contains(f.Name))
                    .ToArray();
                // Names are matched without regard to case, the same way as CustomFields and the
                // property lookup.
                var names = new HashSet<string>(properties.Select(p => p.Name), StringComparer.OrdinalIgnoreCase);
                return (properties, names);
            });
        }

        /// <summary>
        /// Cached standard property info for the current instance type.
        /// </summary>
        protected PropertyInfo[] StandardPropertyInfo
        {
            get
            {
                if (_standardPropertyInfo == null)
                    _standardPropertyInfo = GetStandardPropertiesMetadata().properties;
                return _standardPropertyInfo;
            }
        }

        [Newtonsoft.Json.JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        [HotChocolate.GraphQLIgnore]
        public object this[string key]
        {
            get
            {
                // Standard properties take priority. A custom field with the same name as a
                // readable property is never returned here.
                if (GetStandardProperty(key, out var value))
                    return value;

                if (CustomFields.TryGetValue(key, out value))
                    return value;
                
                return null;
            }
            set
            {
                // Names with no writable property, including read-only properties, are stored as
                // custom fields.
                if (!SetStandardProperty(key, value))
                    CustomFields[key] = value;
            }
        }

        public bool TryGetProperty(string key, out object value)
        {
            if (GetStandardProperty(key, out value))
                return true;

            return CustomFields.TryGetValue(key, out value);
        }

        [HotChocolate.GraphQLIgnore]
        public IEnumerable<KeyValuePair<string, object>> GetProperties(bool includeStandardFields = false)
        {
            // This stays null when standard fields are excluded, which skips the duplicate check
            // below.
            HashSet<string> emittedNames = null;

            if (includeStandardFields)
            {
                emittedNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

                foreach (var prop in StandardPropertyInfo)
                {
                    var getter = GetCompiledGetter(InstanceType, prop);
                    emittedNames.Add(prop.Name);
                    yield return new KeyValuePair<string, object>(prop.Name, getter(this));
                }
            }

            if (CustomFields != null)
            {
                foreach (var kvp in CustomFields)
                {
                    // A custom field whose key matches a standard property, in any case, is not
                    // emitted. The standard value shown above takes its place.
                    if (emittedNames != null && emittedNames.Contains(kvp.Key))
                        continue;

                    yield return kvp;
                }
            }
        }

        [HotChocolate.GraphQLIgnore]
        public bool Contains(KeyValuePair<string, object> item, bool includeStandardProperties = false)
        {
            // Only the key is checked. The value in item is ignored.
            if (CustomFields.ContainsKey(item.Key))
                return true;

            if (includeStandardProperties)
                return IsStandardProperty(item.Key);

            return false;
        }

        public void LoadValueProperties(ExpandableEntity source)
        {
            var properties = source.GetProperties(true);

            foreach (var kvp in properties)
            {
                if (!string.IsNullOrWhiteSpace(kvp.Key))
                {
                    // "ExternalIds" is always left out of the copy.
                    if (kvp.Key == "ExternalIds")
                        continue;

                    // The descriptor always exists, so the null check never triggers. Its type
                    // comes from the current value, so a property whose value is null counts as
                    // object and is still copied.
                    var propertyDescriptor = source.GetPropertyDescriptor(kvp.Key);

                    if (propertyDescriptor == null)
                    {
                        throw new lorlaVelException("Property descriptor for '{0}' not found for entity type {1}",
                            kvp.Key, GetType().Name);
                    }

                    // Only scalar, string or object-typed values are copied. Other reference
                    // values, such as lists or nested entities, are skipped.
                    if (propertyDescriptor.PropertyType.IsEnum || propertyDescriptor.PropertyType.IsValueType)
                        this[kvp.Key] = kvp.Value;
                    else if (propertyDescriptor.PropertyType == typeof(string))
                        this[kvp.Key] = kvp.Value;
                    else if (propertyDescriptor.PropertyType == typeof(object))
                        this[kvp.Key] = kvp.Value;
                }
            }
        }

        public bool IsStandardProperty(string name)
        {
            return GetStandardPropertiesMetadata().names.Contains(name);
        }

        /// <summary>
        /// Finds a property by name using a per-type cached property list.
        /// Avoids repeated GetProperty() reflection calls on the hot path.
        /// </summary>
        private static PropertyInfo GetCachedPropertyInfo(Type type, string name)
        {
            // When names clash only in case, the later property in reflection order wins the slot.
            var dict = _allPropertiesCache.GetOrAdd(type, t =>
            {
                var result = new Dictionary<string, PropertyInfo>(StringComparer.OrdinalIgnoreCase);
                foreach (var p in t.GetProperties(BindingFlags.Instance | BindingFlags.Public))
                {
                    if (p.GetIndexParameters().Length == 0)
                        result[p.Name] = p;
                }
                return result;
            });
            return dict.TryGetValue(name, out var prop) ? prop : null;
        }

        /// <summary>
        /// Gets or creates a compiled getter delegate for a property, avoiding repeated reflection.
        /// </summary>
        internal static Func<object, object> GetCompiledGetter(Type type, PropertyInfo property)
        {
            // Getters are keyed by type and name. For example, a derived type that hides a
            // property by name shares one entry per declaring lookup type.
            var key = (type, propertyName: property.Name);
            return _propertyGetterCache.GetOrAdd(key, k =>
            {
                var instanceParam = System.Linq.Expressions.Expression.Parameter(typeof(object), "obj");
                var typedInstance = System.Linq.Expressions.Expression.Convert(instanceParam, type);
                var getter = System.Linq.Expressions.Expression.Property(typedInstance, property);
                var convert = System.Linq.Expressions.Expression.Convert(getter, typeof(object));
                var lambda = System.Linq.Expressions.Expression.Lambda<Func<object, object>>(convert, instanceParam);
                return lambda.Compile();
            });
        }

        /// <summary>
        /// Gets or creates a compiled setter delegate for a property, avoiding repeated reflection.
        /// </summary>
        internal static Action<object, object> GetCompiledSetter(Type type, PropertyInfo property)
        {
            var key = (type, propertyName: property.Name);
            return _propertySetterCache.GetOrAdd(key, k =>
            {
                var instanceParam = System.Linq.Expressions.Expression.Parameter(typeof(object), "obj");
                var valueParam = System.Linq.Expressions.Expression.Parameter(typeof(object), "value");
                var typedInstance = System.Linq.Expressions.Expression.Convert(instanceParam, type);
                // The value is cast to the property type when the delegate runs. A value that does
                // not fit throws InvalidCastException, and a null aimed at a non-nullable value
                // type throws NullReferenceException.
                var typedValue = System.Linq.Expressions.Expression.Convert(valueParam, property.PropertyType);
                var setter = System.Linq.Expressions.Expression.Property(typedInstance, property);
                var assign = System.Linq.Expressions.Expression.Assign(setter, typedValue);
                var lambda = System.Linq.Expressions.Expression.Lambda<Action<object, object>>(assign, instanceParam, valueParam);
                return lambda.Compile();
            });
        }

        /// <summary>
        /// Gets or creates a compiled constructor delegate for a type, avoiding repeated reflection.
        /// </summary>
        internal static Func<object> GetCachedConstructor(Type type)
        {
            return _constructorCache.GetOrAdd(type, t =>
            {
                // Expression.New needs a public parameterless constructor. Types without one throw
                // when this delegate is built.
                var newExpr = System.Linq.Expressions.Expression.New(t);
                var convertExpr = System.Linq.Expressions.Expression.Convert(newExpr, typeof(object));
                var lambda = System.Linq.Expressions.Expression.Lambda<Func<object>>(convertExpr);
                return lambda.Compile();
            });
        }

        /// <summary>
        /// Gets or caches a type converter for the specified type
        /// </summary>
        private static TypeConverter GetCachedTypeConverter(Type type)
        {
            return _typeConverterCache.GetOrAdd(type, t => TypeDescriptor.GetConverter(t));
        }

        /// <summary>
        /// Finds out information about a property via reflection, then
        /// returns true if this instance has a matching named property.
        /// </summary>
        /// <remarks>
        /// This method should only be used internally, use the index getter method to read standard properties on this object.
        /// </remarks>
        /// <param name="name"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        protected bool GetStandardProperty(string name, out object result)
        {
            // Matching ignores case, and any public readable instance property counts, indexers
            // aside, including those listed in the excluded set.
            var prop = GetCachedPropertyInfo(InstanceType, name);
            if (prop != null && prop.CanRead)
            {
                var getter = GetCompiledGetter(InstanceType, prop);
                result = getter(this);
                return true;
            }

            result = null;
            return false;
        }

        /// <summary>
        /// Finds out information about a property via reflection, then attempts to set the value
        /// by type converting the value into the correct destination type before setting it via reflection.
        /// </summary>
        /// <remarks>
        /// This method should only be used internally, use the index setter method to store standard properties on this object.
        /// </remarks> 
        /// <param name="name"></param>
        /// <param name="value"></param>
        protected bool SetStandardProperty(string name, object value)
        {
            var prop = GetCachedPropertyInfo(InstanceType, name);
            if (prop == null || !prop.CanWrite)
                return false;

            // Handle array types specially
            if (prop.PropertyType.IsArray)
            {
                var elementType = prop.PropertyType.GetElementType();

                // Strings are IEnumerable<char>, so they are excluded here. Otherwise a string
                // would be split into one array element per character.
                if (value is IEnumerable enumerable && !(value is string))
                {
                    // Handle JArray -> typed array deserialization
                    if (value is Newtonsoft.Json.Linq.JArray jArray)
                    {
                        // A failed or null typed deserialization is not fatal. The code then falls
                        // back to converting each element one by one with ConvertValue.
                        try
                        {
                            var deserialized = jArray.ToObject(prop.PropertyType);
                            if (deserialized != null)
                            {
                                var setter = GetCompiledSetter(InstanceType, prop);
                                setter(this, deserialized);
                                return true;
                            }
                        }
                        catch
                        {
                            // Fall through to standard handling
                        }
                    }

                    // The source is copied into an array first, so its length is known before the
                    // typed array is created.
                    var valueArray = enumerable.Cast<object>().ToArray();
                    var convertedArray = Array.CreateInstance(elementType, valueArray.Length);
                    for (int i = 0; i < valueArray.Length; i++)
                    {
                        convertedArray.SetValue(ConvertValue(valueArray[i], elementType), i);
                    }
                    var arraySetter = GetCompiledSetter(InstanceType, prop);
                    arraySetter(this, convertedArray);
                    return true;
                }
            }
            // Handle List<T> types specially
            else if (prop.PropertyType.IsGenericType &&
                     prop.PropertyType.GetGenericTypeDefinition() == typeof(List<>))
            {
                var elementType = prop.PropertyType.GetGenericArguments()[0];

                if (value is IEnumerable enumerable && !(value is string))
                {
                    // A fresh List instance is built and assigned each time. The existing list on
                    // the property is replaced, not added to.
                    var listInstance = (System.Collections.IList)Activator.CreateInstance(prop.PropertyType);

                    // If value is a JArray, try direct deserialization first
                    if (value is Newtonsoft.Json.Linq.JArray innerArray)
                    {
                        try
                        {
                            var deserialized = innerArray.ToObject(prop.PropertyType);
                            if (deserialized != null)
                            {
                                var setter = GetCompiledSetter(InstanceType, prop);
                                setter(this, deserialized);
                                return true;
                            }
                        }
                        catch
                        {
                            // Fall through to standard handling
                        }
                    }

                    foreach (var item in enumerable)
                    {
                        listInstance.Add(ConvertValue(item, elementType));
                    }
                    var listSetter = GetCompiledSetter(InstanceType, prop);
                    listSetter(this, listInstance);
                    return true;
                }
            }

            // Values that already fit the property type, and null, skip conversion and go straight
            // to the setter. A null aimed at a non-nullable value-type property sets its default.
            if (value == null && prop.PropertyType.IsValueType && Nullable.GetUnderlyingType(prop.PropertyType) == null)
                value = Activator.CreateInstance(prop.PropertyType);
            else if (value != null && !prop.PropertyType.IsInstanceOfType(value))
            {
                // Fast path: use cached TypeConverter when source type can convert
                var typeConverter = GetCachedTypeConverter(prop.PropertyType);
                // A TypeConverter is tried before ConvertValue because it handles common primitive
                // and string conversions without a JSON round trip.
                if (typeConverter != null && typeConverter.CanConvertFrom(value.GetType()))
                {
                    value = typeConverter.ConvertFrom(value);
                }
                else
                {
                    // Fall back to ConvertValue for complex conversions
                    value = ConvertValue(value, prop.PropertyType);
                }
            }

            var propertySetter = GetCompiledSetter(InstanceType, prop);
            propertySetter(this, value);

            return true;
        }

        /// <summary>
        /// Transforms a JToken to expand "Property": {...} into "Property": [{Code, Value}, ...]
        /// for writable collection properties whose items have Code and Value properties.
        /// </summary>
        /// <param name="token">The JSON token to transform</param>
        /// <param name="targetType">The destination type being deserialized into</param>
        /// <returns>Transformed JToken with expanded array properties</returns>
        private static Newtonsoft.Json.Linq.JToken TransformForDeserialization(Newtonsoft.Json.Linq.JToken token, Type targetType)
        {
            if (token == null || targetType == null)
                return token;

            // Only transform JObject (a flat property-to-value map).
            if (!(token is Newtonsoft.Json.Linq.JObject obj) || !targetType.IsClass || targetType == typeof(string))
                return token;

            // Only writable generic ICollection, IList, List or IEnumerable properties qualify,
            // and their item type must have both Code and Value properties, matched without regard
            // to case.
            var collectionPropertyMap = _objectToArrayPropertiesCache.GetOrAdd(targetType, t =>
            {
                var map = new Dictionary<string, (PropertyInfo prop, Type itemType)>(StringComparer.OrdinalIgnoreCase);
                foreach (var prop in t.GetProperties(BindingFlags.Instance | BindingFlags.Public))
                {
                    if (!prop.CanWrite) continue;
                    var propType = prop.PropertyType;
                    if (!propType.IsGenericType) continue;
                    var genDef = propType.GetGenericTypeDefinition();
                    if (genDef != typeof(ICollection<>) && genDef != typeof(IList<>) &&
                        genDef != typeof(List<>) && genDef != typeof(IEnumerable<>)) continue;
                    var itemType = propType.GetGenericArguments()[0];
                    var hasCode = itemType.GetProperty("Code", BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase) != null;
                    var hasValue = itemType.GetProperty("Value", BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase) != null;
                    if (!hasCode || !hasValue) continue;
                    map[prop.Name] = (prop, itemType);
                }
                return map;
            });

            var result = new Newtonsoft.Json.Linq.JObject();
            foreach (var property in obj.Properties())
            {
                var value = property.Value;

                // A Code/Value collection serialized as a flat object {"Key": "Value"}
                // is converted to a [{Code, Value}] array so Newtonsoft.Json can deserialize it.
                if (collectionPropertyMap.TryGetValue(property.Name, out var mapEntry)
                    && value is Newtonsoft.Json.Linq.JObject flatObj)
                {
                    var newArray = new Newtonsoft.Json.Linq.JArray();
                    foreach (var flatProp in flatObj.Properties())
                    {
                        // Each flat pair becomes one item. For example, {"A":1,"B":2} becomes
                        // [{"Code":"A","Value":1},{"Code":"B","Value":2}].
                        var newItem = new Newtonsoft.Json.Linq.JObject
                        {
                            ["Code"] = flatProp.Name,
                            ["Value"] = flatProp.Value
                        };
                        newArray.Add(newItem);
                    }
                    result[property.Name] = newArray;
                }
                else if (value is Newtonsoft.Json.Linq.JObject valueObj)
                {
                    // Recursively process nested objects
                    var nestedPropertyType = targetType.GetProperty(property.Name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                    if (nestedPropertyType != null)
                    {
                        result[property.Name] = TransformForDeserialization(valueObj, nestedPropertyType.PropertyType);
                    }
                    else
                    {
                        result[property.Name] = value;
                    }
                }
                else if (value is Newtonsoft.Json.Linq.JArray arrayValue)
                {
                    // Process arrays - recursively transform each item
                    var propType = targetType.GetProperty(property.Name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                    // Only generic collection properties recurse. A property declared as an array
                    // is not generic, so its items are copied as they are.
                    if (propType != null && propType.PropertyType.IsGenericType)
                    {
                        var itemType = propType.PropertyType.GetGenericArguments().FirstOrDefault();
                        if (itemType != null && itemType.IsClass && itemType != typeof(string))
                        {
                            var newArray = new Newtonsoft.Json.Linq.JArray();
                            foreach (var item in arrayValue)
                            {
                                newArray.Add(TransformForDeserialization(item, itemType));
                            }
                            result[property.Name] = newArray;
                        }
                        else
                        {
                            result[property.Name] = value;
                        }
                    }
                    else
                    {
                        result[property.Name] = value;
                    }
                }
                else
                {
                    result[property.Name] = value;
                }
            }
            return result;
        }

        /// <summary>
        /// Type-converts a value of any type to a destination type.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <returns></returns>
        private object ConvertValue(object value, Type targetType)
        {
            // null check
            if (value == null)
                return null;

            // Exact string match fast-path (avoids expensive JSON serialization)
            if (targetType == typeof(string))
                return value.ToString();

            // Already the target type — skip all conversion paths
            if (targetType.IsInstanceOfType(value))
                return value;

            // String containing JSON for a complex type (e.g., "{...}" or "[...]" -> object type)
            if (value is string strValue && targetType.IsClass && targetType != typeof(string))
            {
                try
                {
                    return JsonConvert.DeserializeObject(strValue, targetType);
                }
                catch
                {
                    // Not valid JSON, continue to other conversions
                }
            }

            // Many cases go through here, lets try to delegate to .NET (it should hit here often)
            if (value is IConvertible)
            {
                try
                {
                    // Nullable targets convert to their underlying type. For example, int?
                    // converts through int, and the boxed int is then accepted by the int? setter.
                    var nullableTargetType = Nullable.GetUnderlyingType(targetType) ?? targetType;

                    // Enum.ToObject takes numeric values only. A string enum name (or a JValue)
                    // makes it throw ArgumentException, caught below so that the case-insensitive
                    // enum parsing further down is reached.
                    if (nullableTargetType.IsEnum)
                        return Enum.ToObject(nullableTargetType, value);

                    return Convert.ChangeType(value, nullableTargetType);
                }
                catch (Exception e) when (e is InvalidCastException || e is ArgumentException)
                {
                }
            }
            
            // Use cached type converter
            var typeConverter = GetCachedTypeConverter(targetType);
            if (typeConverter != null && typeConverter.CanConvertFrom(value.GetType()))
                return typeConverter.ConvertFrom(value);

            // Determine if target type is a collection (array or enumerable)
            // Note: strings are IEnumerable but should be treated as scalar values
            var isCollectionType = targetType.IsArray ||
                                   (typeof(IEnumerable).IsAssignableFrom(targetType) && targetType != typeof(string));

            // A one-item list bound for a scalar target is reduced to its only item. For example,
            // [5] converted to int is handled as 5. Lists with zero or several items pass through
            // unchanged.
            var valueEnumerable = value as IList;
            if (!isCollectionType && valueEnumerable != null && valueEnumerable.Count == 1)
            {
                value = valueEnumerable[0];
            }

            // Handle JToken values
            if (value is Newtonsoft.Json.Linq.JToken jToken)
            {
                // Unwrap JProperty if present
                if (jToken is Newtonsoft.Json.Linq.JProperty jProp)
                {
                    value = jProp.Value;
                    jToken = jProp.Value;
                }

                // Unwrap the value from JValue
                if (jToken is Newtonsoft.Json.Linq.JValue jTokenValue)
                {
                    var unwrappedValue = jTokenValue.Value;

                    if (unwrappedValue != null && targetType.IsInstanceOfType(unwrappedValue))
                        return unwrappedValue;

                    // Try to convert the unwrapped value
                    if (unwrappedValue is IConvertible)
                    {
                        try
                        {
                            var nullableTargetType = Nullable.GetUnderlyingType(targetType) ?? targetType;

                            // Enum names from JSON strings are matched without regard to case
                            // here, and numeric JSON values fall through to Convert.ChangeType.
                            if (nullableTargetType.IsEnum && unwrappedValue is string enumString)
                                return Enum.Parse(nullableTargetType, enumString, ignoreCase: true);

                            return Convert.ChangeType(unwrappedValue, nullableTargetType);
                        }
                        catch
                        {
                            // Continue with other conversions
                        }
                    }

                    // If unwrapped value is a JSON string for a complex type, try deserializing it
                    if (unwrappedValue is string unwrappedStr && targetType.IsClass && targetType != typeof(string))
                    {
                        try
                        {
                            return JsonConvert.DeserializeObject(unwrappedStr, targetType);
                        }
                        catch
                        {
                            // Not valid JSON, continue
                        }
                    }

                    // Update value to unwrapped version for further processing
                    value = unwrappedValue ?? value;
                }

                // Handle JSON arrays when target is NOT a collection type
                if (jToken is Newtonsoft.Json.Linq.JArray jArray)
                {
                    if (!isCollectionType && targetType.IsClass && targetType != typeof(string))
                    {
                        // Only for types that wrap a single collection property.
                        var collectionProp = _singleCollectionPropertyCache.GetOrAdd(targetType, t =>
                        {
                            var candidates = t.GetProperties()
                                .Where(p => p.CanWrite
                                            && typeof(IEnumerable).IsAssignableFrom(p.PropertyType)
                                            && p.PropertyType != typeof(string))
                                .Take(2)
                                .ToList();
                            return candidates.Count == 1 ? candidates[0] : null;
                        });

                        if (collectionProp != null)
                        {
                            // This type wraps a single collection — unwrap the array into it
                            var wrapperJson = new Newtonsoft.Json.Linq.JObject
                            {
                                [collectionProp.Name] = jArray
                            };
                            value = wrapperJson;
                            jToken = wrapperJson;
                        }
                    }
                }
            }

            // Use Newtonsoft.Json's serializer to deserialize the value.
            // Pre-process the token to expand flat Code/Value collection objects into arrays.
            try
            {
                // If we have a JToken, transform it to expand array properties
                if (value is Newtonsoft.Json.Linq.JToken jTokenValue)
                {
                    // The flat-object expansion runs only when the value is still a JToken here. A
                    // plain dictionary or POCO is serialized as it stands and gets no Code/Value
                    // rewrite.
                    value = TransformForDeserialization(jTokenValue, targetType);
                }

                // Serialize and deserialize with transformed input
                var json = value is Newtonsoft.Json.Linq.JToken token
                    ? token.ToString(Formatting.None)
                    : JsonConvert.SerializeObject(value);
                return JsonConvert.DeserializeObject(json, targetType);
            }
            catch (Exception ex)
            {
                // Only the first 100 characters of the value's text go into the message, so a
                // large payload does not flood the exception text.
                throw new InvalidCastException(
                    $"Cannot convert value of type {value?.GetType()?.Name ?? "null"} to {targetType.Name}. Value: {value?.ToString()?.Substring(0, Math.Min(100, value?.ToString()?.Length ?? 0))}",
                    ex);
            }
        }

        public object Clone()
        {
            // Shallow copy for a deep enough copy
            var entity = (ExpandableEntity)MemberwiseClone();

            // The new dictionary keeps case-insensitive keys. Without it the clone would share its
            // CustomFields dictionary with the original through MemberwiseClone.
            var clonedFields = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            foreach (var field in CustomFields)
            {
                var clone = field.Value as System.ICloneable;
                // Only ICloneable values are copied. Other reference values stay shared between
                // the original and the clone.
                clonedFields[field.Key] = clone != null ? clone.Clone() : field.Value;
            }
            entity.CustomFields = clonedFields;

            return entity;
        }

        [HotChocolate.GraphQLIgnore]
        public List<PropertyDescriptor> GetPropertyDescriptors()
        {
            var list = new List<PropertyDescriptor>();
            var properties = GetProperties(true);

            if (properties != null)
            {
                foreach (var property in properties)
                {
                    if (!string.IsNullOrWhiteSpace(property.Key))
                        list.Add(new ExpandablePropertyDescriptor(this, property.Key));
                }
            }

            return list;
        }

        [HotChocolate.GraphQLIgnore]
        public PropertyDescriptor GetPropertyDescriptor(string propertyName)
            => new ExpandablePropertyDescriptor(this, propertyName);

        private class ExpandablePropertyDescriptor : PropertyDescriptor
        {
            private readonly ExpandableEntity _entity;
            private readonly string _name;

            public ExpandablePropertyDescriptor(ExpandableEntity entity, string name)
                : base(name, null)
            {
                _entity = entity;
                _name = name;
            }

            /// <summary>
            /// The reported type follows the current value, so it can change after each write, and
            /// a null value reports object.
            /// </summary>
            public override Type PropertyType => _entity[_name]?.GetType() ?? typeof(object);
            public override void SetValue(object component, object value) => _entity[_name] = value;
            public override object GetValue(object component) => _entity[_name];
            public override bool IsReadOnly => false;
            /// <summary>
            /// The component argument is ignored. Every call reads and writes the entity captured
            /// in the constructor.
            /// </summary>
            public override Type ComponentType => null;
            public override bool CanResetValue(object component) => false;
            public override void ResetValue(object component) { }
            public override bool ShouldSerializeValue(object component) => true;
            public override string Category => string.Empty;
            public override string Description => string.Empty;
        }
    }
}
