// 대체 구현(stand-in): SQL Server Compact(System.Data.SqlServerCe)는 이 플랫폼용으로 제공되지 않는다.
// DbSqlCe 와 Database 가 호출하는 멤버만 두고, 실제 처리는 SQLite(Microsoft.Data.Sqlite)에 넘긴다.
using System;
using System.Data;
using System.Data.Common;
using System.Globalization;
using Microsoft.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeConnection : SqliteConnection
    {
        /// <summary>
        /// SQL CE 처럼 연결 풀을 쓰지 않음 (닫으면 파일도 닫힘)
        /// </summary>
        public override string ConnectionString
        {
            get { return base.ConnectionString; }
            set { base.ConnectionString = new SqliteConnectionStringBuilder(value) { Pooling = false }.ToString(); }
        }

        /// <summary>
        /// 연결후 SQLite 에 없는 SQL 함수(LAST_INSERT_ID, LEN, ISNUMERIC) 등록
        /// </summary>
        public override void Open()
        {
            base.Open();

            CreateFunction("LAST_INSERT_ID", () => SQLitePCL.raw.sqlite3_last_insert_rowid(Handle));
            CreateFunction("LEN", (string _value) => _value == null ? (int?)null : _value.TrimEnd(' ').Length);
            CreateFunction("ISNUMERIC", (string _value) =>
                double.TryParse(_value, NumberStyles.Any, CultureInfo.InvariantCulture, out _) ? 1 : 0);
        }

        /// <summary>
        /// TABLES, COLUMNS 스키마는 SQLite 카탈로그에서 구함. restrictions[2] 는 테이블 이름
        /// </summary>
        public override DataTable GetSchema(string _collectionName, string[] _restrictionValues)
        {
            string sql;

            if (string.Equals(_collectionName, "TABLES", StringComparison.OrdinalIgnoreCase))
            {
                sql = "SELECT m.name AS TABLE_NAME FROM sqlite_master m";
            }
            else if (string.Equals(_collectionName, "COLUMNS", StringComparison.OrdinalIgnoreCase))
            {
                sql = "SELECT m.name AS TABLE_NAME, p.name AS COLUMN_NAME FROM sqlite_master m JOIN pragma_table_info(m.name) p";
            }
            else
            {
                return base.GetSchema(_collectionName, _restrictionValues);
            }

            string tableName = _restrictionValues != null && _restrictionValues.Length > 2 ? _restrictionValues[2] : null;

            using (SqliteCommand cmd = CreateCommand())
            {
                cmd.CommandText = sql + " WHERE m.type = 'table' AND m.name NOT LIKE 'sqlite_%'"
                    + " AND (@tableName IS NULL OR m.name = @tableName)";
                cmd.Parameters.AddWithValue("@tableName", (object)tableName ?? DBNull.Value);

                DataTable dt = new DataTable(_collectionName);
                using (SqliteDataReader reader = cmd.ExecuteReader())
                {
                    dt.Load(reader);
                }
                return dt;
            }
        }
    }

    public sealed class SqlCeEngine : IDisposable
    {
        private readonly string m_connectionString;

        public SqlCeEngine(string _connectionString)
        {
            m_connectionString = _connectionString;
        }

        /// <summary>
        /// DB 파일 생성
        /// </summary>
        public void CreateDatabase()
        {
            // Opening the connection creates the file when it is missing and just opens it when it
            // exists. SQL Server Compact's CreateDatabase throws when the file already exists.
            using (SqlCeConnection conn = new SqlCeConnection { ConnectionString = m_connectionString })
            {
                conn.Open();
            }
        }

        /// <summary>
        /// 붙잡은 자원이 없음
        /// </summary>
        public void Dispose()
        {
        }
    }

    public sealed class SqlCeParameter : SqliteParameter
    {
        public SqlCeParameter()
        {
        }

        public SqlCeParameter(string _parameterName, object _value) : base(_parameterName, _value)
        {
        }

        public SqlCeParameter(string _parameterName, SqlDbType _dbType) : base(_parameterName, ToSqliteType(_dbType))
        {
        }

        public SqlCeParameter(string _parameterName, SqlDbType _dbType, int _size) : base(_parameterName, ToSqliteType(_dbType), _size)
        {
        }

        private static SqliteType ToSqliteType(SqlDbType _dbType)
        {
            switch (_dbType)
            {
                case SqlDbType.Int:
                case SqlDbType.BigInt:
                    return SqliteType.Integer;
                // Decimal is bound as SQLite REAL, a double, so values lose the exact decimal
                // precision a SQL Server Compact decimal parameter keeps.
                case SqlDbType.Decimal:
                    return SqliteType.Real;
                case SqlDbType.Binary:
                    return SqliteType.Blob;
                default:
                    return SqliteType.Text;
            }
        }
    }

    public sealed class SqlCeDataAdapter : DbDataAdapter
    {
        public SqlCeDataAdapter(string _selectCommandText, SqlCeConnection _connection)
        {
            SelectCommand = _connection.CreateCommand();
            SelectCommand.CommandText = _selectCommandText;
        }
    }
}
