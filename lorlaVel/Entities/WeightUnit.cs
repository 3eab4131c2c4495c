/*
 * Units of a weight with explicit values; NotSpecified is 0, the default.
 */
namespace lorlaVel.Entities
{
    public enum WeightUnit
    {
        NotSpecified = 0,
        Pounds = 1,
        Kilograms = 2
    }
}
