/*
 * Joins conditions. End (0) is default(Condition), and AND and OR are aliases of And and Or.
 */
namespace Telvorix.Core.Data.BtrieveClient.Metadata.Enums
{
    public enum Condition
    {
        End = 0,

        And = 1,

        Or = 2,

        AND = And,

        OR = Or
    }
}
