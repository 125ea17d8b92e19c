/*
 * Picks a Btrieve key number for a set of field conditions and builds the key values for a chosen
 * key. GetKeyNumber prefers the first index whose fields all have conditions, then one with any
 * conditioned field, and returns its Order minus one, or -1. GetKey maps a key number back to an
 * index whose Order is keyNumber + 1, falling back to the first index, and yields one value per
 * key field in key order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telvorix.Core.Data.BtrieveClient.Metadata;
using Telvorix.Core.Data.BtrieveClient.Metadata.Mapping;
using System.Text.RegularExpressions;

namespace Telvorix.Core.Data.BtrieveClient.Extensions
{
   public static class BtrConditionExtensions
    {
       
        /// <summary>
        /// Devuelve los nombres de los campos (ordenados) para ser usados segun el keyNumber 
        /// </summary>
        public static IEnumerable<string> GetKey(this IEnumerable<BtrCondition> conditions, BtrFile file, short keyNumber)
        {
            // Key numbers are zero-based while Order is one-based, so key 0 matches Order 1.
            var c = file.Index.FirstOrDefault(i => i.Order == keyNumber + 1);

            if (c == null)
            {
                c = file.Index.FirstOrDefault();
            }

            if (c != null)
            {
                // Example: "Code+Name(desc)" becomes "Code+Name", giving Code then Name; names
                // with no matching file field are dropped by the join.
                foreach (var item in Regex.Replace(c.Field, @"\(.+", String.Empty).Split('+').Join(file.Fields, i => i.Trim(), f => f.FieldName, (i, f) => { 
                    
                    var condition =conditions.FirstOrDefault(c1=>c1.Field.FieldName == f.FieldName); 
                    // A field without a condition yields blanks of its Size, so Size 4 gives four
                    // spaces.
                    if(condition == null)
                        return new string(' ',f.Size);
                    return condition.Valor;
                }))
                    yield return item;
            }
        }

        /// <summary>
        /// Obtiene el número del índice que se debe usar para realizar este query.
        /// </summary>
        public static short GetKeyNumber(this IEnumerable<BtrCondition> conditions, IEnumerable<BtrIndex> indices)
        {
            var conditionsNames = conditions.Select(c => c.Field.FieldName).ToArray();

            // The first pass requires every index field to be conditioned.
            var index = indices
                .Select(s => new
                {
                    Field = Regex.Replace(s.Field, @"\(.+", String.Empty).Split('+'),
                    Order = (short)s.Order
                })
                .FirstOrDefault(i => i.Field.All(a => conditionsNames.Contains(a.Trim())));

            if (index != null)
                return (short)(index.Order - 1);


            // The second pass accepts an index that shares at least one field with the conditions.
            index = indices
                .Select(s => new
                {
                    Field = Regex.Replace(s.Field, @"\(.+", String.Empty).Split('+'),
                    Order = (short)s.Order
                })
                .FirstOrDefault(i => i.Field.Any(a => conditionsNames.Contains(a.Trim())));

            if (index != null)
                return (short)(index.Order - 1);

            // Reached when no index shares a field with the conditions or there are no indices.
            return -1;
        }
    }
}
