/*
 * Two states, Active and Inactive; Active, declared first, is 0.
 */
namespace lorlaVel.Entities
{
    public enum Status
    {
        Active,
        Inactive
    }
}
