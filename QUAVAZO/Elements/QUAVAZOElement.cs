/*
 * Base type for solution elements, adding field references, parameters, parameter groups, outputs,
 * constraints, defaults, agent instructions and the code of an element it derives from. The four
 * collections do not hold null: their setters swap a null assignment for a new empty collection,
 * so code that merges or iterates them can skip null checks.
 */
using lorlaVel.Entities;
using QUAVAZO.Common;
using QUAVAZO.DataDictionary;

namespace QUAVAZO.Elements
{
    public class QUAVAZOElement : QUAVAZOEntity, IVSFElement
    {
        public IDictionary<string, FieldReference> Fields
        {
            get => _fields;
            set => _fields = value ?? new Dictionary<string, FieldReference>();
        }
        /// <summary>
        /// Starts empty, so a new element has usable collections before any setter runs.
        /// </summary>
        private IDictionary<string, FieldReference> _fields = new Dictionary<string, FieldReference>();
        
        public ICollection<QUAVAZOParameter> Parameters {
            get => _parameters;
            set => _parameters = value ?? new List<QUAVAZOParameter>();
        }
        private ICollection<QUAVAZOParameter> _parameters = new List<QUAVAZOParameter>();
        
        public ICollection<ParameterGroup> ParameterGroups {
            get => _parameterGroups;
            set => _parameterGroups = value ?? new List<ParameterGroup>();
        }
        private ICollection<ParameterGroup> _parameterGroups = new List<ParameterGroup>();
        
        public ICollection<QUAVAZOOutput> Outputs
        {
            get => _outputs;
            set => _outputs = value ?? new List<QUAVAZOOutput>();
        }
        private ICollection<QUAVAZOOutput> _outputs = new List<QUAVAZOOutput>();
        
        /// <summary>
        /// Left null when unset, unlike the collections above.
        /// </summary>
        public ElementConstraints? Constraints { get; set; }
        public ElementDefaults? Defaults { get; set; }

        public AgentInstructions? AgentInstructions { get; set; }
        public string? DerivesFrom { get; set; }

        /// <summary>
        /// UX entities only - the top-level UX widget type for this entity.
        /// </summary>
        public ResourceEditorType? ResourceEditorType { get; set; }
    }
}
