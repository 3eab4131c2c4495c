using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace QUAVAZO.Validation
{
    /// <summary>
    /// Collects <see cref="ValidationError"/> entries and reports the overall validation result.
    /// </summary>
    public class ValidationResponse
    {
        /// <summary>
        /// A null Errors list counts as valid rather than throwing.
        /// </summary>
        public bool IsValid => Errors == null || Errors.Count == 0;
        public IList<ValidationError> Errors { get; set; } = new List<ValidationError>();
        public int ErrorCount => Errors?.Count ?? 0;

        public string Summary => IsValid
            ? "Validation passed."
            : $"{ErrorCount} validation error{(ErrorCount == 1 ? "" : "s")} found.";

        /// <summary>
        /// This assumes Errors is not null; setting it to null makes AddError and Merge throw.
        /// </summary>
        public void AddError(ValidationErrorCode code, string message, string path = null, string suggestion = null)
        {
            Errors.Add(new ValidationError
            {
                Code = code,
                Message = message,
                Path = path,
                Suggestion = suggestion
            });
        }

        public void Merge(ValidationResponse other)
        {
            // A null response or a null list merges nothing.
            if (other?.Errors == null) return;
            foreach (var err in other.Errors)
                Errors.Add(err);
        }

        /// <summary>
        /// Merges another response but tags each error with a source identifying which document it came from.
        /// Preserves existing Source values and stamps unattributed errors.
        /// </summary>
        public void Merge(ValidationResponse other, string source)
        {
            // The same error objects are shared with the other response, so setting Source here
            // also changes them there.
            if (other?.Errors == null) return;
            foreach (var err in other.Errors)
            {
                // A Source already set by a nested merge wins over this one.
                if (source != null && err.Source == null)
                    err.Source = source;
                Errors.Add(err);
            }
        }
    }

    /// <summary>
    /// An individual validation error with a stable code, human-readable message,
    /// and optional path and suggestion for remediation.
    /// </summary>
    public class ValidationError
    {
        /// <summary>
        /// Codes serialize as names, so renaming an enum member changes the output.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public ValidationErrorCode Code { get; set; }
        public string Message { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string Path { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string Suggestion { get; set; }

        /// <summary>
        /// Identifies the YAML document that produced this error.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string Source { get; set; }

        /// <summary>
        /// The path is shown only when set; Source and Suggestion never appear in this text.
        /// </summary>
        public override string ToString() => Path != null
            ? $"[{Code}] {Path}: {Message}"
            : $"[{Code}] {Message}";
    }
}
