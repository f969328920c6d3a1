/*
 * Each member's numeric value, negated, is the shift Utils.GetResource applies.
 */
namespace OdbcWrapper
{
    public enum ResourceMode
    {
        Mode86 = 86,
        Mode64 = 64
    }
}
