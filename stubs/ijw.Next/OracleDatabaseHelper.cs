// Stands in for the ijw.Next library (no registry serves it): runs the library's Oracle SQL on a
// SQLite file through Microsoft.Data.Sqlite, the connection string naming that file.
using ijw.Next.Log;
using Microsoft.Data.Sqlite;
using Oracle.ManagedDataAccess.Client;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace ijw.Next.DataAccess.Oracle.Core
{
    public class OracleDatabaseHelper
    {
        private readonly string _connectionString;
        private readonly ILogger _logger;

        public OracleDatabaseHelper(string connectionString, ILogger logger)
        {
            _connectionString = connectionString;
            _logger = logger;
        }

        public Task<List<T>> QueryEntitiesAsync<T>(string sql, params OracleParameter[] parameters) where T : new()
            => QueryEntitiesAsync(sql, () => new T(), parameters);

        public async Task<List<T>> QueryEntitiesAsync<T>(string sql, Func<T> create, params OracleParameter[] parameters)
        {
            using var connection = open();
            using var command = prepare(connection, sql, parameters);
            using var reader = await command.ExecuteReaderAsync();
            var properties = Enumerable.Range(0, reader.FieldCount)
                .Select(i => typeof(T).GetProperty(reader.GetName(i), BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase))
                .Select(p => p != null && p.CanWrite && p.GetCustomAttribute<IgnoreFillingAttribute>() == null ? p : null)
                .ToArray();
            var entities = new List<T>();
            while (await reader.ReadAsync())
            {
                var entity = create();
                for (int i = 0; i < properties.Length; i++)
                {
                    if (properties[i] != null && !reader.IsDBNull(i))
                    {
                        properties[i].SetValue(entity, convert(reader.GetValue(i), properties[i].PropertyType));
                    }
                }
                entities.Add(entity);
            }
            return entities;
        }

        /// <summary>
        /// Null when the query gives no row or SQL NULL.
        /// </summary>
        public async Task<T?> QueryScalarAsync<T>(string sql, params OracleParameter[] parameters) where T : struct
        {
            using var connection = open();
            using var command = prepare(connection, sql, parameters);
            var value = await command.ExecuteScalarAsync();
            return value == null || value is DBNull ? null : (T)convert(value, typeof(T));
        }

        public string QueryScalar(string sql, params OracleParameter[] parameters)
        {
            using var connection = open();
            using var command = prepare(connection, sql, parameters);
            var value = command.ExecuteScalar();
            return value == null || value is DBNull ? null : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        public int ExecuteNonQuery(string sql, params OracleParameter[] parameters)
        {
            using var connection = open();
            using var command = prepare(connection, sql, parameters);
            return command.ExecuteNonQuery();
        }

        private SqliteConnection open()
        {
            var connection = new SqliteConnection(_connectionString);
            connection.Open();
            return connection;
        }

        /// <summary>
        /// Oracle's "where rownum &lt;= N" becomes SQLite's "limit N"; each parameter binds as :NAME.
        /// </summary>
        private SqliteCommand prepare(SqliteConnection connection, string sql, OracleParameter[] parameters)
        {
            var command = connection.CreateCommand();
            // Oracle numbers rownum before an order by in the same query, but SQLite applies limit
            // after the ordering. Here the first N sorted rows come back.
            command.CommandText = Regex.Replace(sql, @"\bwhere\s+rownum\s*<=", "limit", RegexOptions.IgnoreCase);
            foreach (var p in parameters)
            {
                command.Parameters.AddWithValue(":" + p.ParameterName, p.Value ?? DBNull.Value);
            }
            _logger?.WriteTrace(command.CommandText);
            return command;
        }

        private static object convert(object value, Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            return type.IsInstanceOfType(value) ? value : Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }
}
