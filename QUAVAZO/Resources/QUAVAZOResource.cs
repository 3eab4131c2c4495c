/*
 * A named resource entity with a description, optional status, element code, element binding and a
 * list of parameter values.
 */
using System.Collections.Generic;

namespace QUAVAZO.Resources
{
    public class QUAVAZOResource : lorlaVel.lorlaVelReferenceEntity, IVSFResource
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public lorlaVel.Entities.Status? Status { get; set; }
        public string ElementCode { get; set; }
        public ElementBinding ElementBinding { get; set; }
        private ICollection<Common.QUAVAZOParameterValue> _parameters = new List<Common.QUAVAZOParameterValue>();
        public ICollection<Common.QUAVAZOParameterValue> Parameters
        {
            get => _parameters;
            // Assigning null stores a new empty list, so Parameters is never null and callers can
            // add to it without checking.
            set => _parameters = value ?? new List<Common.QUAVAZOParameterValue>();
        }
    }
}
