namespace Telvorix.Core.Data.BtrieveClient.Extensions
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Linq.Expressions;
	using System.Reflection;
	using System.Text;
	using System.Text.RegularExpressions;
	using Config;
	using Metadata;
	using Metadata.Enums;
	using Metadata.Mapping;

	/// <summary>
	///     The BTR field extensions.
	/// </summary>
	public static class BtrFieldExtensions
	{
		#region Variables

		/// <summary>
		///     The extend key type.
		/// </summary>
		private const byte ExtendKeyType = 15;

		#endregion

		#region Methods

		/// <summary>
		///     Wheres the specified operator.
		/// </summary>
		/// <param name="field">The field.</param>
		/// <param name="operator">The operator.</param>
		/// <param name="value">The value.</param>
		/// <param name="definition">The definition.</param>
		/// <param name="condition">The condition.</param>
		/// <returns>The BtrCondition.</returns>
		public static BtrCondition Where(this BtrField field, BtrOperator @operator, string value, FieldDefinition definition, Condition condition)
		{
			// The null-conditional comparison is false when either side is null, so a null value
			// or field passes through unpadded.
			if (@field?.Size > value?.Length)
			{
				// Pads on the right with spaces up to the field size; longer values are not cut
				// here.
				string par = new string(' ', @field.Size - value.Length);
				value += par;
			}

			return new BtrCondition(field, definition, condition, @operator, value);
		}

		public static IEnumerable<BtrCondition> Where<TEntity>(this IEnumerable<BtrField> conditions, TEntity entity) where TEntity : class, new()
		{
			var typeEntity = typeof(TEntity);
			int tmCon = conditions.Count();
			for (int i = 0; i < tmCon; i++)
			{
				var condition = conditions.ElementAt(i);
				// Every condition except the last is linked with OR; only the last gets AND.
				var cond = (tmCon == i + 1) ? Condition.AND : Condition.OR;

				// A property missing on TEntity, or a null property value, gives a null value,
				// which Where leaves unpadded.
				yield return condition.Where(BtrOperator.Igual, typeEntity.GetProperty(condition.Field.Trim())?.GetValue(entity)?.ToString(), FieldDefinition.LString, cond);
			}
		}

		/// <summary>
		///     Datas the buffer.
		/// </summary>
		/// <param name="select">The select.</param>
		/// <param name="conditions">The conditions.</param>
		/// <param name="quantityRecords">The quantity records.</param>
		/// <param name="tamanhoBufferTotal">The tamanhoBufferTotal.</param>
		/// <param name="maxSize">Size of the maximum.</param>
		/// <returns>The byte buffer.</returns>
		public static byte[] DataBuffer(this IEnumerable<BtrField> select, IEnumerable<BtrCondition> conditions, int quantityRecords, ref uint tamanhoBufferTotal, int maxSize)
		{
			// Header is 8 + sum(7 + Tamanho) over the conditions + 4 + 4 per field. Each returned
			// record takes 6 + sum of field sizes, and the reply is 2 + records × that. E.g. two
			// conditions of size 10, fields of 4, 8 and 20, 50 records: header 58, record 38,
			// reply 1902, total 1902.
			var countFields = select.Count();
			var tamanhoBufferConditions = conditions.Sum(c => 7 + c.Tamanho);
			var lengthSelect = (4) * countFields;
			var tamanhoBufferRegistros = select.Sum(e => e.Size);
			// A nonzero maxSize overrides quantityRecords as the record count.
			var qtdeReg = maxSize == 0 ? quantityRecords : maxSize;
			ushort tamanhoBufferHeader = (ushort)(8 + tamanhoBufferConditions + 4 + lengthSelect);
			ushort tamanhoBuffer = (ushort)(6 + tamanhoBufferRegistros);
			uint tamanhoBufferRetorno = (uint)(2 + qtdeReg * tamanhoBuffer);

			// The buffer carries both the request header and the reply, so the larger size wins.
			tamanhoBufferTotal = tamanhoBufferHeader > tamanhoBufferRetorno ? tamanhoBufferHeader : tamanhoBufferRetorno;

			if (tamanhoBufferTotal > BtrConstants.MaxSize)
			{
				// Over BtrConstants.MaxSize the record count is refitted to 32765 bytes; e.g.
				// record size 38 gives 862 records and a reply of 2 + 862 × 38 = 32758.
				qtdeReg = (ushort)(32765 / tamanhoBuffer);
				tamanhoBufferRetorno = (uint)(2 + qtdeReg * tamanhoBuffer);
				tamanhoBufferTotal = tamanhoBufferHeader > tamanhoBufferRetorno ? tamanhoBufferHeader : tamanhoBufferRetorno;
			}


			Queue<byte> builder = new Queue<byte>();
			// The write order is the buffer layout: header length, start marker, 0xffff, condition
			// count, conditions, record count, field count, field list.
			builder.Add(BitConverter.GetBytes(tamanhoBufferHeader), 2);
			builder.Add(Encoding.Default.GetBytes(StartSearch.UC.ToString()));
			builder.Add(BitConverter.GetBytes((ushort)0xffff), 2);
			builder.Add(BitConverter.GetBytes(conditions.Count()), 2);
			builder.Add(conditions);
			builder.Add(BitConverter.GetBytes(qtdeReg), 2);
			builder.Add(BitConverter.GetBytes(countFields), 2);
			builder.Add(select);
			return builder.ToArray();
		}

		/// <summary>
		///     Filters the specified fields.
		/// </summary>
		/// <typeparam name="TEntity">The type of the entity.</typeparam>
		/// <param name="fields">The fields.</param>
		/// <param name="props">The props.</param>
		/// <returns>The BTR field.</returns>
		public static IEnumerable<BtrField> Filter<TEntity>(this IEnumerable<BtrField> fields, IEnumerable<Expression<Func<TEntity, object>>> props) where TEntity : class, new()
		{
			// Only fields whose trimmed Field matches a selected member name are kept, sorted by
			// Order; members without a field drop out.
			return props.Join(fields, p => p.GetMemberName(), f => f.Field.Trim(), (p, f) => f).OrderBy(o => o.Order).ToList();
		}

		/// <summary>
		///     Selecteds the specified list BTR fields.
		/// </summary>
		/// <typeparam name="TEntity">The type of the entity.</typeparam>
		/// <param name="fields">The fields.</param>
		/// <returns>The BTR fields.</returns>
		public static BtrField[] Selected<TEntity>(this IEnumerable<BtrField> fields)
		{
			var typeEntity = typeof(TEntity).GetProperties();
			// Keeps fields that map to a public property of TEntity, in the order of fields.
			return fields.Join(typeEntity, m => m.Field.Trim(), p => p.Name, (m, p) => m).ToArray();
		}

		/// <summary>
		///     Creates the index.
		/// </summary>
		/// <param name="keys">The keys.</param>
		/// <param name="fields">The fields.</param>
		/// <param name="keyFlags">The key flags.</param>
		public static void CreateIndex(this Queue<KeySpecType> keys, IEnumerable<BtrField> fields, KeyFlags keyFlags)
		{
			keys = keys ?? new Queue<KeySpecType>();
			if (fields.Any())
			{
				// Only the first matching field becomes a key segment; further fields with the
				// same name are ignored.
				var field = fields.First();
				if (field != null)
				{
					var keyspec = new KeySpecType
					{
						KeyPosition = field.Position,
						KeyLength = field.Size,
						Reserved1 = new byte[4],
						Reserved2 = new byte[2]
					};
					keyspec.KeyFlags += (short)keyFlags.GetHashCode();
					// The extended key type is set only when the flags equal FLAGAUT exactly;
					// combined flags do not get it.
					if (keyFlags == KeyFlags.FLAGAUT)
					{
						keyspec.ExtendKeyType = ExtendKeyType;
					}

					keys.Enqueue(keyspec);
				}
			}
		}

		/// <summary>
		///     Converts the specified fields.
		/// </summary>
		/// <typeparam name="TEntity">The type of the entity.</typeparam>
		/// <param name="fields">The fields.</param>
		/// <param name="entity">The entity.</param>
		/// <param name="len">The length.</param>
		/// <returns>The buffer string.</returns>
		public static string Convert<TEntity>(this IEnumerable<BtrField> fields, TEntity entity, ushort len)
		{

			var typeEntity = typeof(TEntity);
			// Buffer length is the sum of field sizes, capped at len.
			int length = fields.Sum(e => e.Size);
			if (len < length)
			{
				length = len;
			}

			string buffer = new string(' ', length);
			fields.OrderBy(o => o.Order).ToList().ForEach(field =>
		   {
			   var prop = typeEntity.GetProperty(field.Field.Trim());
			   // Position is 1-based. Fields that would end past len stay as blanks.
			   if (prop != null && field.Position - 1 + field.Size <= len)
			   {
				   string value = prop.ConvertValueToString(prop.GetValue(entity));
				   // Values longer than the field are cut to its size before padding, so every
				   // field keeps its width.
				   if (value.Length > field.Size)
					   value = string.Join(string.Empty, value.Take(field.Size));
				   // An unset PaddingChar pads with spaces.
				   var paddingChar = field.PaddingChar == default(char) ? ' ' : field.PaddingChar;
				   if (field.Pad == PadPosition.Left)
					   value = value.PadLeft(field.Size, paddingChar);
				   else
					   value = value.PadRight(field.Size, paddingChar);
				   // Replacing exactly Size characters at the field offset keeps the buffer length
				   // unchanged.
				   buffer = buffer.Remove(field.Position - 1, field.Size)
					   .Insert(field.Position - 1, value);
			   }
		   });
			return buffer;
		}

		/// <summary>
		///     Converts the specified fields.
		/// </summary>
		/// <param name="fields">The fields.</param>
		/// <param name="updateValues">The update values.</param>
		/// <param name="len">The length.</param>
		/// <returns>The buffer string.</returns>
		public static string Convert(this IEnumerable<BtrField> fields, IEnumerable<UpdateValue> updateValues, ushort len)
		{
			// Same layout as the entity overload, but values come from updateValues matched by
			// trimmed Field; fields without an update stay blank.
			int length = fields.Sum(e => e.Size);
			if (len < length)
			{
				length = len;
			}

			string buffer = new string(' ', length);
			fields.OrderBy(o => o.Order).ToList().ForEach(field =>
			{
				// The first update with a matching name wins; later duplicates are ignored.
				var up = updateValues.FirstOrDefault(u => u.Field.Field.Trim() == field.Field.Trim());
				if (up != null && field.Position - 1 + field.Size <= len)
				{
					string value = up.Value;
					if (value.Length > field.Size)
						value = string.Join(string.Empty, value.Take(field.Size));
					var paddingChar = field.PaddingChar == default(char) ? ' ' : field.PaddingChar;
					if (field.Pad == PadPosition.Left)
						value = value.PadLeft(field.Size, paddingChar);
					else
						value = value.PadRight(field.Size, paddingChar);
					buffer = buffer.Remove(field.Position - 1, field.Size)
						.Insert(field.Position - 1, value);
				}
			});
			return buffer;
		}

		/// <summary>
		///     Gets the keys.
		/// </summary>
		/// <param name="btrFile">The BTR file.</param>
		/// <returns>The keys.</returns>
		public static Queue<KeySpecType> GetKeys(this BtrFile btrFile)
		{
			// One KeySpecType per segment, in index order and then segment order.
			var keys = new Queue<KeySpecType>();
			if (btrFile != null)
			{
				foreach (var btrIndex in btrFile.Index)
				{
					// Here the split comes before the regex, so a "(" suffix is removed from each
					// segment separately.
					var fieldNames = btrIndex.Field.Split('+').Select(i => Regex.Replace(i, @"\(.+", string.Empty).Trim()).ToArray();
					var last = fieldNames.Length - 1;
					for (int ind = 0; ind < fieldNames.Length; ind++)
					{
						// Only the last segment of an index lacks the SEGMENT flag, which marks
						// where that key ends.
						var keyflag = btrIndex.GetKeyFlags(last, ind);
						keys.CreateIndex(
							btrFile.Fields.Where(e =>
							e.FieldName == fieldNames[ind].Trim()), keyflag);
					}
				}
			}

			return keys;
		}

		/// <summary>
		///     Gets the keys.
		/// </summary>
		/// <typeparam name="TEntity">The type of the entity.</typeparam>
		/// <param name="btrFile">The BTR file.</param>
		/// <param name="keyNumber">The key number.</param>
		/// <returns>The keys.</returns>
		public static IEnumerable<Tuple<BtrField, PropertyInfo>> GetKeys<TEntity>(this BtrFile btrFile, short keyNumber) where TEntity : class, new()
		{
			btrFile = btrFile ?? new BtrFile();
			// keyNumber is a 0-based position in Index, not the Order value.
			var fieldValues = btrFile.Index.ElementAt(keyNumber).Field.Split('+').Select(i => Regex.Replace(i, @"\(.+", string.Empty)
							.Trim()).ToArray();
			var fields = btrFile.Fields;
			var type = typeof(TEntity);
			// Yields at most one pair per segment, in segment order; segments without a field or
			// matching property are skipped.
			foreach (var fieldName in fieldValues)
			{
				var values = fields.Join(fieldValues, f => f.FieldName.Trim(), p => p.Trim(), (f, p) => new { field = f, value = p })
					.Join(type.GetProperties(), a => a.field.Field.Trim(), f => f.Name, (a, f) => new { a, f })
					.Where(a => a.a.field.FieldName.Trim() == fieldName.Trim())
					.Select(a => new Tuple<BtrField, PropertyInfo>(a.a.field, a.f)).ToList();
				if (values.Any())
					yield return values.FirstOrDefault();
			}
		}

		/// <summary>
		///     Selecteds the index.
		/// </summary>
		/// <param name="btrFile">The BTR file.</param>
		/// <param name="keyNumber">The key number.</param>
		/// <returns>The BTR field.</returns>
		public static IEnumerable<BtrField> SelectedIndex(this BtrFile btrFile, short keyNumber)
		{
			btrFile = btrFile ?? new BtrFile();
			var fieldValues = btrFile.Index.ElementAt(keyNumber)
				.Field.Split('+')
				.Select(i => Regex.Replace(i, @"\(.+", string.Empty)
					.Trim())
				.ToArray();
			var fields = btrFile.Fields;
			// Segments without a field of that name are skipped, so the result can be shorter than
			// the key.
			foreach (var item in fieldValues)
			{
				var field = fields.FirstOrDefault(p => p.FieldName.Trim() == item.Trim());
				if (field != null)
					yield return field;
			}
		}

		/// <summary>
		///     Gets the key flags.
		/// </summary>
		/// <param name="btrIndex">The BTR index.</param>
		/// <param name="length">The length.</param>
		/// <param name="index">The index.</param>
		/// <returns>The key flags.</returns>
		private static KeyFlags GetKeyFlags(this BtrIndex btrIndex, int length, int index)
		{
			// SEGMENT marks every segment except the last.
			KeyFlags keyflag = length == index ? KeyFlags.None : KeyFlags.SEGMENT;
			if (btrIndex.Duplicate && btrIndex.Modificable)
			{
				return KeyFlags.MODIFICABLE | KeyFlags.DUPLICATE | keyflag;
			}
			if (btrIndex.Duplicate)
			{
				return KeyFlags.DUPLICATE | keyflag;
			}
			if (btrIndex.Modificable)
			{
				return KeyFlags.MODIFICABLE | keyflag;
			}
			return keyflag;
		}

		#endregion
	}
}
