/*
 * Storage types of fields, as passed to the Where, And and Or overloads. Binary (14) is declared
 * out of numeric order. Four names alias CharBTR (0) and BtrTimestamp aliases TimeStamp (20), so
 * ToString on 0 or 20 may return any of the names that share the value.
 */
namespace Telvorix.Core.Data.BtrieveClient.Metadata.Enums
{
    /// <summary>
    /// Constantes para tipos dos campos.
    /// </summary>
    public enum FieldDefinition
    {
        CharBTR = 0,

        IntegerBTR = 1,

        FloatBTR = 2,

        Date = 3,

        Time = 4,

        DecimalBTR = 5,

        Money = 6,

        Logical = 7,

        Numeric = 8,

        BFloat = 9,

        LString = 10,

        ZString = 11,

        Currency = 19,

        TimeStamp = 20,

        WString = 25,

        WZString = 26,

        Binary = 14,

        E_STRING = CharBTR,

        ALPHANUMERIC = CharBTR,

        DEFINABLE = CharBTR,

        BtrVariant = CharBTR,

        BtrTimestamp = TimeStamp
    }
}
