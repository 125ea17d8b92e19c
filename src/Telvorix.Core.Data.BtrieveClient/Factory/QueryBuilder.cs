/*
 * Interprets a small SQL-like text against a BtrFile's field list: select, update with set, and
 * insert into, each with an optional where clause ending in ';'. The parsed pieces go to an
 * IEntitiesBuilder and to the reader, update, insert and remove delegates set through the Add
 * methods. Each '?' is bound positionally from a queue of parameter strings, which Conditions,
 * UpdateValues and InsertValues dequeue as they meet fields, so the order in which they run
 * decides which value lands where. FileName extracts and caches the table name and sets the query
 * type that ExecuteNonQuery switches on.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using Telvorix.Core.Data.BtrieveClient.Extensions;
using Telvorix.Core.Data.BtrieveClient.Factory.Interfaces;
using Telvorix.Core.Data.BtrieveClient.Metadata;
using Telvorix.Core.Data.BtrieveClient.Metadata.Enums;
using Telvorix.Core.Data.BtrieveClient.Metadata.Mapping;

namespace Telvorix.Core.Data.BtrieveClient.Factory
{
	internal class QueryBuilder : IQueryBuilder
	{
		#region "Fields"
		private static Dictionary<string, BtrOperator> _operadores;
		private static Dictionary<string, Condition> _condicoes;
		private readonly string _query;

		private readonly IEntitiesBuilder _builder;
		/// <summary>
		/// Values for the '?' placeholders, each consumed once and in order; running the query a
		/// second time finds only what the first run left.
		/// </summary>
		private readonly Queue<string> _parameters;

		private Func<IEntitiesBuilder, IEnumerable<UpdateValue>, ExecuteResult> _update;
		private Func<IEntitiesBuilder, IEnumerable<UpdateValue>, ExecuteResult> _insert;
		private Func<IEntitiesBuilder, DataTable> _reader;
		private Func<IEntitiesBuilder, ExecuteResult> _remove;
		private string _tableName;

		private enum QueryType
		{
			None,
			Select,
			Update,
			Insert,
			Delete
		}

		private QueryType _queryType;
		#endregion

		#region "Constructors"

		static QueryBuilder()
		{
			// Carregar as expressões Btr.
			_operadores = new Dictionary<string, BtrOperator>
            {
                { "=", BtrOperator.Igual },
                { "!=", BtrOperator.Diferente },
                { ">=", BtrOperator.MaiorOuIgualQue },
                { ">", BtrOperator.MaiorQue },
                { "<=", BtrOperator.MenorOuIgualQue },
                { "<", BtrOperator.MenorQue },
            };
			_condicoes = new Dictionary<string, Condition>
			{
				{"and", Condition.And},
				{"or", Condition.Or},
				{";", Condition.End}
			};
		}
		private QueryBuilder(string query, Func<string, BtrFile> getFile, IEntitiesBuilder builder, params string[] parameters)
		{
			if (string.IsNullOrEmpty(query))
				throw new ArgumentException("A Query não pode ser nula ou vazia.");


			this._builder = builder;
			// Newlines become spaces so the '.'-based patterns below, which do not cross line
			// breaks, see the query as one line.
			this._query = query?.Replace(Environment.NewLine, " ");
			// FileName is read only when getFile is supplied; that read also caches the table name
			// and sets _queryType.
			this.File = getFile?.Invoke(this.FileName);
			parameters = parameters ?? new string[0];

			// The count of '?' characters must equal the parameter count. For example, 'where a =
			// ? and b > ?;' needs exactly two, and a null array counts as zero.
			if (query.Sum(q => q.Equals('?') ? 1 : 0) != parameters.Length)
				throw new ArgumentException("Quantidade de parametros é diferente da consulta.");

			this._parameters = new Queue<string>(parameters);
			
			// Until the Add methods replace them, writes return null and reads return an empty
			// DataTable.
			this._update = (a, b) => null;
			this._insert = (a, b) => null;
			this._reader = a => new DataTable();
			this._remove = a => null;
		}
		public static IQueryBuilder Create(string query, Func<string, BtrFile> getFile, IEntitiesBuilder builder, params string[] parameters)
		{
			return new QueryBuilder(query, getFile, builder, parameters);
		}
		#endregion

		public IQueryBuilder AddUpdate(Func<IEntitiesBuilder, IEnumerable<UpdateValue>, ExecuteResult> update)
		{
			this._update = update;
			return this;
		}
		public IQueryBuilder AddReader(Func<IEntitiesBuilder, DataTable> reader)
		{
			this._reader = reader;
			return this;
		}
		public IQueryBuilder AddInsert(Func<IEntitiesBuilder, IEnumerable<UpdateValue>, ExecuteResult> insert)
		{
			this._insert = insert;
			return this;
		}
		public IQueryBuilder AddRemove(Func<IEntitiesBuilder, ExecuteResult> remove)
		{
			this._remove = remove;
			return this;
		}
		public ExecuteResult ExecuteNonQuery()
		{
			switch (this._queryType)
			{
				case QueryType.Select:
					return this._remove(this._builder.SetFileName(this.FileName).SetCondition(this.Conditions()));

				case QueryType.Update:
				{
					// The set values are computed before Conditions, so the set clause's
					// parameters are dequeued first, matching its place before the where clause in
					// the text.
					var updateValues = this.UpdateValues();
					return this._update(this._builder.SetFileName(this.FileName).SetCondition(this.Conditions()), updateValues);
				}

				case QueryType.Insert:
					return this._insert(this._builder.SetFileName(this.FileName), this.InsertValues());

				default: return null;
			}
		}
		public DataTable ExecuteReader()
		{
			var builder = this._builder
				.SetFileName(this.FileName)
				.SetSelected(this.Selected())
				.SetCondition(this.Conditions());

			var result = this._reader(builder);
			return result;
		}

		#region "Auxiliares"
		private static bool TryRegex(string input, string pattern, out string value)
		{
			var matches = Regex.Match(input, pattern, RegexOptions.Multiline | RegexOptions.CultureInvariant | RegexOptions.IgnoreCase);
			value = matches.Value.Trim();

			return matches.Success;
		}

		#region "Where"

		private IEnumerable<BtrCondition> Conditions()
		{
			// The match is greedy, so everything from the first 'where' to the last ';' is taken;
			// a query without ';' yields no conditions.
			var regex = new Regex("(?<=where).*(?=(;))", RegexOptions.CultureInvariant | RegexOptions.IgnoreCase);
			var result = new Queue<BtrCondition>();

			if (this.File == null) return result;
			if (!regex.IsMatch(this._query)) return result;

			var whereTxt = (regex.Match(this._query).Value + ";").Trim();
			// Each operator character is backslash-escaped, so '>=' becomes '\>\=', and the
			// alternatives are joined with '|'.
			var rgxOp = string.Join("|", _operadores.Keys.Select(k => string.Join(string.Empty, k.Select(c => $"\\{ c }"))));
			var nomeCampo = ".*?(?=(" + rgxOp + "))";
			// Segments are cut at ' and ' and ' or ' (whitespace required on both sides) and at
			// ';'. whereTxt always ends with ';', so the final condition is closed.
			var matchs = Regex.Matches(whereTxt, @"(\sand\s|\sor\s|;)", (RegexOptions.CultureInvariant | RegexOptions.IgnoreCase | RegexOptions.Multiline));
			var idx = 0;

			for (var i = 0; i < matchs.Count; i++)
			{
				var match = matchs[i];
				var txt = whereTxt.Substring(idx, match.Index - idx).Trim();

				idx = match.Index + match.Length;

				var nomeCampoMarch = Regex.Match(txt, nomeCampo);


				if (!nomeCampoMarch.Success) continue;

				var opMatch = Regex.Match(txt, rgxOp);

				string valor;

				// The parameter is dequeued before the field lookup, so a segment with an operator
				// but an unknown field still consumes one value. The text after the operator is
				// never read.
				if (!opMatch.Success || !TryGetValue(out valor)) continue;

				var field = File.Fields.FirstOrDefault(c => c.Field.Trim() == nomeCampoMarch.Value.Trim());

				if (field == null) continue;

				// For 'a = ? and b > ?;', a is added with End, then its Condicao becomes And from
				// the separator after it; b keeps End because ';' follows it.
				result
					.Enqueue(field.Where(_operadores[opMatch.Value], valor, field.Definition ?? FieldDefinition.LString, Condition.End));

				var cond = _condicoes[match.Value.Trim().ToLowerInvariant()];

				if (cond != Condition.End)
					result.Last().Condicao = cond;

			}

			return result;
		}

		#endregion

		#region "Select"

		private IEnumerable<BtrField> Selected()
		{
			var regex = new Regex(@"(?<=(select))(\w|\d|\n|[().,\-:;@#$%^&*\[\]'+–/\/®°⁰!?{}|`~]|\s)+?(?=(from))", RegexOptions.CultureInvariant | RegexOptions.IgnoreCase);

			if (!regex.IsMatch(this._query))
				return File.Fields;

			if (regex.Match(this._query).Value.Contains('*'))
				return File.Fields;

			var itens = regex.Match(this._query).Value.Split(',')
				.Select(v => v.Trim())
				.ToArray();


			// Join keeps the file's field order, not the select list's order, and names not found
			// in the file are dropped.
			var result = File.Fields
				.Join(itens, f => f.Field.Trim(), v => v, (f, v) => f)
				.ToArray();

			return result;

		}

		#endregion

		#region "update"

		private IEnumerable<UpdateValue> UpdateValues()
		{
			var result = new Queue<UpdateValue>();

			if (this.File == null) return result;

			var regex = new Regex("(?<=set).*(?=(where))", RegexOptions.CultureInvariant | RegexOptions.IgnoreCase);
			if (!regex.IsMatch(this._query)) return result;

			// For 'set a = ?, b = ? where', removing spaces gives 'a=?,b=?'; appending ',' and
			// splitting on '=?,' yields 'a' and 'b'. Only assignments written as '= ?' are
			// recognised.
			var setText = regex.Match(this._query).Value.Replace(" ", string.Empty);

			var fields = (setText + ",").Split(new[] { "=?,"}, StringSplitOptions.RemoveEmptyEntries);

			if (!fields.Any()) return result;

			for (var i = 0; i < fields.Length; i++)
			{
				var itemUpdate = File.Fields
					.Where(f => f.Field.Trim() == fields[i])
					.Select(f => new UpdateValue(f))
					.FirstOrDefault();

				// The lookup runs first, so an unknown field name consumes no parameter.
				if (itemUpdate == null || !TryGetValue(out string valor)) continue;

				itemUpdate.AddValue(valor);

				result.Enqueue(itemUpdate);
			}

			return result;
		}
		private IEnumerable<UpdateValue> InsertValues()
		{
			var result = new Queue<UpdateValue>();

			if (this.File == null) return result;

			var regex = new Regex(@"(?<=\().*?(?=(values))", RegexOptions.CultureInvariant | RegexOptions.IgnoreCase);
			if (!regex.IsMatch(this._query)) return result;

			// For '(a, b) values', the captured 'a, b) ' becomes 'a,b,' and splits into 'a', 'b'
			// and an empty trailing entry that matches no field.
			var fields = (regex.Match(this._query).Value.Replace(" ", string.Empty).Replace(")", string.Empty) + ",").Split(',');
			
			if (!fields.Any()) return result;

			for (var i = 0; i < fields.Length; i++)
			{
				var itemUpdate = File.Fields
					.Where(f => f.Field.Trim() == fields[i])
					.Select(f => new UpdateValue(f))
					.FirstOrDefault();

				if (itemUpdate == null || !TryGetValue(out string valor)) continue;

				itemUpdate.AddValue(valor);

				result.Enqueue(itemUpdate);
			}

			return result;
		}

		#endregion

		private string FileName
		{
			get
			{
				if (!string.IsNullOrWhiteSpace(this._tableName)) return this._tableName;
				
				this._queryType = QueryType.Select;

				// A match on either of the first two patterns leaves the type as Select; the
				// update and into forms set their own type.
				if (this.TryRegex("(?<=from).*(?=(where))", out this._tableName)) return this._tableName;
				if (this.TryRegex("(?<=from).*(?=;)", out this._tableName)) return this._tableName;
				if (this.TryRegex("(?<=update).*(?=(set))", out this._tableName)) { this._queryType = QueryType.Update; return this._tableName; }
				if (this.TryRegex("(?<=into).*?(?=(\\())", out this._tableName)) { this._queryType = QueryType.Insert;  return this._tableName; }

				// Nothing matched, so _tableName is left empty and the type is None, which makes
				// ExecuteNonQuery return null.
				this._queryType = QueryType.None; 
				return this._tableName;
			}
		}

		private bool TryRegex(string pattern, out string value)
		{
			
			return TryRegex(this._query, pattern, out value);
		}
		private bool TryGetValue(out string value)
		{
			value = string.Empty;
			if (!this._parameters.Any()) return false;

			value = this._parameters.Dequeue();
			return true;
		}

		#endregion

		private BtrFile File { get; }
		
	}
}
