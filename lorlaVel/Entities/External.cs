/*
 * Summary of an externally held entity by external id and name; the derived summary adds a code.
 */
namespace lorlaVel.Entities
{
    public class ExternalEntitySummary : IlorlaVelEntityExternal
    {
        public string ExternalId { get; set; }
        public string Name { get; set; }
    }

    public class ExternalReferenceEntitySummary : ExternalEntitySummary
    {
        public string Code { get; set; }
    }
}
