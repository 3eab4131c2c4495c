/*
 * Pairs a label with a value of type T, which Json.NET carries as ValueType plus a JSON text
 * payload in place of the value itself. An incoming payload is held as text and parsed into Value
 * only on the first read.
 */
using Newtonsoft.Json;

namespace lorlaVel.Entities
{
    public class TypedNameValuePair<T>
    {
        private T _value;
        private string _serializedValue;

        public string Label { get; set; }

        [JsonProperty(Order = 1)]
        public System.Type ValueType { get; set; }

        [JsonIgnore]
        public T Value
        {
            get
            {
                // A payload that was set is parsed once, on the first read after it.
                if (_serializedValue != null)
                {
                    // Parsing waits until this read, so ValueType may arrive before or after the
                    // payload; the parsed object is then cast to T.
                    this._value = (T) JsonConvert.DeserializeObject(this._serializedValue, this.ValueType);
                    _serializedValue = null;
                }
                return this._value;
            }
            set { _value = value; _serializedValue = null; }
        }

        public string SerializedPayload
        {
            get
            {
                // Reading Value here parses any pending payload, so serializing re-encodes it.
                if (Value != null)
                    return JsonConvert.SerializeObject(Value);
                return null;
            }
            set { _serializedValue = value; }
        }

        public TypedNameValuePair()
        {
            this.ValueType = typeof(T);
        }

        public TypedNameValuePair(string label, T value)
        {
            Label = label;
            ValueType = typeof(T);
            Value = value;
        }
    }
}
