using System.Collections.Generic;
using QUAVAZO.Common;

namespace QUAVAZO.Elements
{
    /// <summary>
    /// Holds the results of parameter resolution and any validation errors.
    /// </summary>
    public class ParameterResolutionResult
    {
        public ICollection<QUAVAZOParameterValue> Parameters { get; set; } = new List<QUAVAZOParameterValue>();

        /// <summary>
        /// Errors is settable; assigning null makes IsValid throw.
        /// </summary>
        public IList<ParameterValidationError> Errors { get; set; } = new List<ParameterValidationError>();

        /// <summary>
        /// True when there are no validation errors.
        /// </summary>
        public bool IsValid => Errors.Count == 0;

    }
    public class ParameterValidationError
    {
        public string ParameterCode { get; set; }
        public string Message { get; set; }
        public ParameterErrorType ErrorType { get; set; }

        /// <summary>
        /// Format example: "Amount: Value is required".
        /// </summary>
        public override string ToString() => $"{ParameterCode}: {Message}";
    }
}
