/*
 * Turns lambda predicates into property and method names by walking their expression trees.
 * GetBinaryFields flattens each lambda's chain of && into one Filters per comparison, pairing the
 * name on its right with the name on its left. GetMemberName returns the single name of a member,
 * call or unary body, or for a binary body the names on one side, joined by '|' along an && chain.
 * Both lead into the private GetName overloads, which recurse through nested binaries until they
 * reach a method call, giving its method name, or a member access, giving its member name.
 */
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Telvorix.Core.Data.BtrieveClient.Metadata;
using Telvorix.Core.Data.BtrieveClient.Metadata.Enums;

namespace Telvorix.Core.Data.BtrieveClient.Extensions
{
    internal static class LambdaExpressionExtensions
    {
        /// <summary>
        /// Busca valores que estao separardor por and e interpola para criar um filtro
        /// usado no Pipeline
        /// </summary>
        /// <param name="lambdaExpressions"></param>
        /// <returns></returns>
        public static IEnumerable<Filters> GetBinaryFields(this LambdaExpression[] lambdaExpressions)
        {
            // A null array is treated as empty, so nothing is yielded, and lambdas whose body is
            // not a BinaryExpression add no filter. Output runs from the rightmost comparison to
            // the leftmost: a && b && c parses as (a && b) && c, so the filters come out as c,
            // then b, then a.
            lambdaExpressions = lambdaExpressions ?? new LambdaExpression[0];

            foreach (LambdaExpression lambdaExpression in lambdaExpressions)
            {
                //Get body of Expression
                Expression body = lambdaExpression.Body;

                BinaryExpression binaryExpression;
                //Verify if body expression is AndAlso
                if ((binaryExpression = body as BinaryExpression) != null && binaryExpression.NodeType == ExpressionType.AndAlso)
                {
                    // The top && node's right operand is the last comparison; both names are read
                    // from that comparison, Right from its right side and Left from its left side.
                    yield return new Filters { Right = binaryExpression.Right.GetName(LambdaPosition.Right), Left = binaryExpression.Right.GetName(LambdaPosition.Left) };

                    while (true)
                    {
                        //Convert left item to binayExpresion
                        binaryExpression = binaryExpression.Left as BinaryExpression;
                        // A left operand that is not a BinaryExpression, such as a bool member,
                        // ends the walk without a filter for it.
                        if (binaryExpression == null) break;

                        // When this node is another &&, its right operand is the next comparison;
                        // otherwise the node is itself the leftmost comparison.
                        ExpressionType nodeType = binaryExpression.NodeType;

                        //get last binary
                        Expression current = nodeType == ExpressionType.AndAlso ? binaryExpression.Right : binaryExpression;
                        yield return new Filters { Right = current.GetName(LambdaPosition.Right), Left = current.GetName(LambdaPosition.Left) };

                        // After a non-&& node there is nothing more to the left, and an && whose
                        // left is not binary also ends the chain.
                        if (nodeType != ExpressionType.AndAlso || !(binaryExpression.Left is BinaryExpression)) break;
                    }

                }
                else if ((binaryExpression = body as BinaryExpression) != null)
                {
                    // A single comparison without && gives exactly one filter.
                    yield return new Filters { Right = binaryExpression.GetName(LambdaPosition.Right), Left = binaryExpression.GetName(LambdaPosition.Left) };
                }
            }
        }

        /// <summary>
        /// Metodo responsavel por destrinchar o lambdaExpression e retandar o nome da 
        /// propriedade selcionada na primeira posição
        /// </summary>
        /// <param name="lambdaExpression"></param>
        /// <param name="position"></param>
        /// <returns></returns>
        public static string GetMemberName(this LambdaExpression lambdaExpression, LambdaPosition position)
        {
            if (lambdaExpression != null)
            {
                Expression body = lambdaExpression.Body;

                MemberExpression memberExpression;
                if ((memberExpression = body as MemberExpression) != null)
                {
                    return memberExpression.GetName();
                }

                if (body is MethodCallExpression)
                {
                    return (body as MethodCallExpression).GetName();
                }

                if (body is UnaryExpression)
                {
                    // A unary body appears, for instance, when a value-type member is boxed to
                    // object; the name comes from its operand.
                    return (body as UnaryExpression).GetName();
                }

                BinaryExpression binaryExpression;
                if ((binaryExpression = body as BinaryExpression) != null)
                {
                    if (binaryExpression.NodeType == ExpressionType.AndAlso)
                    {
                        List<string> strings = new List<string>();
                        ExpressionType nodeType = binaryExpression.NodeType;

                        // For x => x.A == x.B && x.C == x.D && x.E == x.F with position Right, the
                        // top node gives F, the loop adds D from the inner && and then B from the
                        // leftmost comparison, so the result is "F|D|B".
                        strings.Add(binaryExpression.GetName(position));
                        while (nodeType == ExpressionType.AndAlso && binaryExpression.Left is BinaryExpression)
                        {
                            binaryExpression = binaryExpression.Left as BinaryExpression;
                            nodeType = binaryExpression.NodeType;

                            strings.Add(binaryExpression.GetName(position));
                        }

                        return string.Join("|", strings);
                    }

                    return binaryExpression.GetName(position);
                }
            }

            // A null lambda, or a body of another kind such as a constant or parameter, gives an
            // empty string.
            return string.Empty;
        }

        /// <summary>
        /// Metodo responsavel por destrinchar o lambdaExpression e retandar o nome da 
        /// propriedade selcionada na primeira posição
        /// </summary>
        /// <param name="lambdaExpression"></param>
        /// <returns></returns>
        public static string GetMemberName(this LambdaExpression lambdaExpression)
        {
            // Body is neither Right nor Left, so for binary bodies the BinaryExpression overload
            // of GetName reads the left side.
            return lambdaExpression.GetMemberName(LambdaPosition.Body);
        }

        /// <summary>
        /// Captura o nome da propriedade da expressão
        /// </summary>
        /// <param name="expression"></param>
        /// <returns></returns>
        private static string GetName(this MemberExpression expression)
        {
            return expression.Member.Name;
        }

        /// <summary>
        /// Captura o nome da propriedade da expressão
        /// </summary>
        /// <param name="expression"></param>
        /// <returns></returns>
        private static string GetName(this MethodCallExpression expression)
        {
            return expression.Method.Name;
        }

        /// <summary>
        /// Captura o nome da propriedade da expressão
        /// </summary>
        /// <param name="expression"></param>
        /// <returns></returns>
        private static string GetName(this UnaryExpression expression)
        {
            MethodCallExpression methodCallExpression;
            // A call inside the unary node names its method; any other operand is cast to
            // MemberExpression, so it must be a member access.
            if ((methodCallExpression = expression.Operand as MethodCallExpression) != null)
            {
                return methodCallExpression.Method.Name;
            }

            return ((MemberExpression)expression.Operand).Member.Name;
        }

        /// <summary>
        /// Captura o nome da propriedade da expressão
        /// </summary>
        /// <param name="expression"></param>
        /// <param name="position"></param>
        /// <returns></returns>
        private static string GetName(this Expression expression, LambdaPosition position)
        {
            // Method calls give the method name and binaries recurse with the same position; any
            // other node is cast to MemberExpression, so comparison operands are expected to be
            // member accesses or calls.
            MethodCallExpression methodCallExpression;
            if ((methodCallExpression = expression as MethodCallExpression) != null)
            {
                return methodCallExpression.Method.Name;
            }

            BinaryExpression binaryExpression;
            if ((binaryExpression = expression as BinaryExpression) != null)
            {
                return binaryExpression.GetName(position);
            }

            return ((MemberExpression)expression).Member.Name;
        }

        /// <summary>
        /// Captura o nome da propriedade da expressão
        /// </summary>
        /// <param name="expression"></param>
        /// <param name="position"></param>
        /// <returns></returns>
        private static string GetName(this BinaryExpression expression, LambdaPosition position)
        {
            MethodCallExpression methodCallExpression;
            BinaryExpression binaryExpression;
            // Only Right selects the right operand; Left and Body both read the left one. Nested
            // binaries recurse on the same side, so x.A == (x.B + x.C) with Right gives C.
            if (position == LambdaPosition.Right)
            {
                if ((methodCallExpression = expression.Right as MethodCallExpression) != null)
                {
                    return methodCallExpression.Method.Name;
                }
                if ((binaryExpression = expression.Right as BinaryExpression) != null)
                {
                    return binaryExpression.GetName(position);
                }
 
                return ((MemberExpression)expression.Right).Member.Name;
            }

            if ((methodCallExpression = expression.Left as MethodCallExpression) != null)
            {
                return methodCallExpression.Method.Name;
            }
            if ((binaryExpression = expression.Left as BinaryExpression) != null)
            {
                return binaryExpression.GetName(position);
            }

            return ((MemberExpression)expression.Left).Member.Name;
        }
    }
}
