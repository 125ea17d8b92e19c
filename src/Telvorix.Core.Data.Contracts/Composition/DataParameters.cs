/*
 * Describes one command parameter, either as a name, value and optional type, size and direction
 * or as an existing provider parameter, and adds it to a command. The descriptive form becomes a
 * parameter that the command creates itself.
 */
using System;
using System.Data;

namespace Telvorix.Core.Data.Contracts.Composition
{
    public class DataParameters
    {
        /// <summary>
        /// Set only by the wrapping constructor; when present, CreateParameter adds it unchanged
        /// and the descriptive properties stay unset.
        /// </summary>
        private readonly IDbDataParameter _parameter;

        public DataParameters(string parameterName, object value)
            : this(parameterName, value, null, null) { }

        public DataParameters(string parameterName, object value, DbType? type)
            : this(parameterName, value, type, null) { }

        public DataParameters(string parameterName, object value, DbType? type, int? size)
            : this(parameterName, value, type, size, null) { }

        public DataParameters(string parameterName, object value, DbType? type, int? size, ParameterDirection? direction)
        {
            ParameterName = parameterName;
            // A null value becomes DBNull.Value, so ("@id", null) still sends a database NULL
            // instead of leaving the value unset.
            Value = value ?? DBNull.Value;
            Type = type;
            Size = size;
            Direction = direction;
        }

        public DataParameters(IDbDataParameter parameter)
        {
            _parameter = parameter;
        }

        public string ParameterName { get; }
        public object Value { get; }
        public DbType? Type { get; }
        public int? Size { get; }
        public ParameterDirection? Direction { get; }

        public void CreateParameter(IDbCommand command)
        {
            if (_parameter != null)
            {
                command.Parameters.Add(_parameter);
                return;
            }

            var parameter = command.CreateParameter();
            // Type, direction and size are copied only when given, so omitted ones keep the
            // provider's defaults.
            if (Type.HasValue) parameter.DbType = Type.Value;
            if (Direction.HasValue) parameter.Direction = Direction.Value;
            parameter.Value = Value;
            parameter.ParameterName = ParameterName;
            if (Size.HasValue) parameter.Size = Size.Value;

            command.Parameters.Add(parameter);
        }
    }
}
