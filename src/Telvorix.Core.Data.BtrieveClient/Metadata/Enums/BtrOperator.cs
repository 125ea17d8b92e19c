/*
 * Comparison operators for conditions. Equal and GreaterThanOrEqual are aliases, so they share the
 * values 1 and 5.
 */
namespace Telvorix.Core.Data.BtrieveClient.Metadata.Enums
{
    public enum BtrOperator
    {
        None = 0,

        Igual ,

        MaiorQue , 

        MenorQue , 

        Diferente , 

        MaiorOuIgualQue, 

        MenorOuIgualQue,

        Equal = Igual,

        GreaterThanOrEqual = MaiorOuIgualQue
    }
}
