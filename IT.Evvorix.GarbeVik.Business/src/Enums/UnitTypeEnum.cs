/*
 * Unit of a measured value, with Unknown as the zero default.
 */
namespace IT.Evvorix.GarbeVik.Business.Enums
{
    public enum UnitTypeEnum
    {
        Unknown,
        Fahrenheit,
        Celsius,
        Voltage,
    }
}
