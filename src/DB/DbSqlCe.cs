/*
 * Adapts the shared Database base class to a SQL Server Compact database file. The constructor
 * puts a SqlCeConnection into the inherited DbConnX, and the adapters, schema lookups and scalar
 * commands later in the class all work through that connection, so it must be set before anything
 * else runs. CreateDB makes the file, OpenDB turns a file name into a connection string for the
 * base class, and the parameter factories map the shared CommonDbType values onto SqlDbType
 * through one private switch. Existence checks either read the connection's schema tables or count
 * rows through the inherited GetRowCount, escaping values first with AddSlashes or
 * FormatNumericValue.
 */
using System;
using System.Data;
using System.Data.Common;

using System.IO;
using System.Globalization;
using System.Data.SqlServerCe;
using System.Windows.Forms;

namespace SyveZo.DB
{
    public sealed class DbSqlCe : Database
    {
        #region Class Constructor

        public DbSqlCe()
        {
            // CreateDataAdapter casts DbConnX to SqlCeConnection and the schema lookups query it,
            // so both rely on the SqlCe connection stored here.
            DbConnX = new SqlCeConnection();
            m_eDbKind = DbTypes.SqlCe;
        }
        #endregion

        /// <summary>
        /// SQLCE DB파일 생성
        /// </summary>
        /// <param name="_dbName">
        /// DB파일 이름</param>
        /// <param name="_IsDelete">
        /// 기존 DB파일 삭제 여부</param>
        /// <returns></returns>
        public bool CreateDB(string _dbName, bool _IsDelete)
        {
            // The engine's connection string is built from _dbName alone, and the same path is
            // used for the existence checks below.
            string connectionStringWithPassword = "Data Source = " + _dbName + "; Password = ";

            try
            {
                // With _IsDelete true, an existing file is removed first. With it false, an
                // existing file makes the method return false and leaves the file alone. A missing
                // file goes straight to creation in both cases.
                if (_IsDelete==true && File.Exists(_dbName)==true)
                {
                    File.Delete(_dbName);
                }
                else if (_IsDelete == false && File.Exists(_dbName) == true)
                {
                    return false;
                }

                // The engine is disposed right after the file is created, and DbConnX is not
                // opened here.
                using (SqlCeEngine engine = new SqlCeEngine(connectionStringWithPassword))
                {
                    engine.CreateDatabase();
                }

                return true;
            }
            catch (Exception _ex)
            {
                // Any failure, including a failed delete, is shown to the user and reported as
                // false instead of being rethrown.
                MessageBox.Show(_ex.Message, "CreateDB");
                return false;
            }
        }

        #region 데이타베이스 연결 관련 메서드

        /// <summary>
        /// 아래 추가 접속문자열(_additionConnString)을 이용하지 않는 상황.
        /// </summary>
        public override bool OpenDB(string _host, string _db, string _id, string _passwd)
        {
            // Delegates with no extra connection options.
            return OpenDB(_host, _db, _id, _passwd, string.Empty);
        }

        /// <summary>
        /// _host: DB파일 이름, _id, _passwd 는 빈값으로 넘김
        /// </summary>
        public override bool OpenDB(string _host, string _db, string _id, string _passwd, string _additionConnString)
        {
            // The host argument is the database file path, and extra options follow the trailing
            // semicolon. For example, host "a.sdf" with extra "Max Database Size=256;" gives "Data
            // Source=a.sdf;Max Database Size=256;".
            string connectionStringWithPassword = "Data Source=" + _host + ";";
            return OpenDB(connectionStringWithPassword + _additionConnString);
        }

        /// <summary>
        /// Does nothing for this provider.
        /// </summary>
        public override void DbClearPool()
        {
        }
        #endregion

        #region 데이타베이스 정보 관련 메서드

        /// <summary>
        /// 데이터 목록 수 제한.
        /// </summary>
        public override string MakeSqlLimit(string sSQL, int nLimit)
        {
            // Appends the clause to the end of the statement text. For example, nLimit 10 turns
            // "SELECT * FROM T" into "SELECT * FROM T LIMIT 0,10".
            return sSQL + " LIMIT 0," + nLimit;
        }
        
        #endregion

        #region Database파라미터 동적생성 및 어댑터생성
        /// <summary>
        /// Database파라미터 동적 생성.
        /// </summary>
        /// <returns></returns>
        public override DbParameter CreateDbParameter()
        {
            return new SqlCeParameter();
        }

        /// <summary>
        /// Database파라미터 동적 생성.
        /// </summary>
        /// <param name="_parameterName">파라미터 이름.</param>
        /// <param name="value"></param>
        /// <returns></returns>
        public override DbParameter CreateDbParameter(string _parameterName, object value)
        {
            return new SqlCeParameter(_parameterName, value);
        }

        public override DbParameter CreateDbParameter(string _parameterName, CommonDbType _dbType)
        {
            // Resolves the shared type first so the SqlCe parameter gets a concrete SqlDbType.
            SqlDbType dbType = GetDbTypeConvert(_dbType);
            return new SqlCeParameter(_parameterName, dbType);
        }

        public override DbParameter CreateDbParameter(string _parameterName, CommonDbType _dbType, int _size)
        {
            SqlDbType dbType = GetDbTypeConvert(_dbType);
            return new SqlCeParameter(_parameterName, dbType, _size);
        }

        private SqlDbType GetDbTypeConvert(CommonDbType _dbType)
        {
            // Starting at VarChar means any CommonDbType value the switch does not list maps to
            // VarChar.
            SqlDbType dbType = SqlDbType.VarChar;

            switch (_dbType)
            {
                case Database.CommonDbType.Decimal:
                   dbType = SqlDbType.Decimal;
                   break;
                // Int16 and Int32 both map to Int, and Double maps to Decimal, so several shared
                // types collapse onto one SqlDbType.
                case Database.CommonDbType.Int16:
                   dbType = SqlDbType.Int;
                   break;
                case Database.CommonDbType.Int32:
                   dbType = SqlDbType.Int;
                   break;
                case Database.CommonDbType.Double:
                   dbType = SqlDbType.Decimal;
                   break;
                case Database.CommonDbType.Int64:
                   dbType = SqlDbType.BigInt;
                   break;
                case Database.CommonDbType.Date:
                   dbType = SqlDbType.Date;
                   break;
                case Database.CommonDbType.Time:
                   dbType = SqlDbType.Time;
                   break;
                case Database.CommonDbType.DateTime:
                   dbType = SqlDbType.DateTime;
                   break;
                case Database.CommonDbType.Binary:
                   dbType = SqlDbType.Binary;
                   break;
                case Database.CommonDbType.VarChar:
                   dbType = SqlDbType.VarChar;
                   break;
            }

            return dbType;
        }

        /// <summary>
        /// _strSQL 구문을 이용해 sqlDataAdapter 생성
        /// </summary>
        public override DbDataAdapter CreateDataAdapter(string sSQL)
        {
            // The adapter shares DbConnX instead of opening its own connection.
            return new SqlCeDataAdapter(sSQL, (SqlCeConnection)DbConnX);
        }
        #endregion

        #region 기타

        /// <summary>
        /// 지정한 컬럼이 없으면 추가
        /// </summary>
        /// <param name="_checkExist">
        /// 지정 컬럼이 존재하는지 먼저 체크여부</param>
        /// <param name="_tableName">
        /// 테이블 이름</param>
        /// <param name="_columnName">
        /// 추가될 컬럼 이름</param>
        /// <param name="_columnType">
        /// 추가될 컬럼의 타입</param>
        /// <param name="_allowNull">
        /// Null 값 허용여부</param>
        /// <param name="_defaultValue">
        /// 기본값. 빈값이면 지정하지 않음</param>
        /// <param name="_comment">
        /// 컬럼 설명</param>
        /// <returns></returns>
        public override bool AddColumn(bool _checkExist, string _tableName, string _columnName, string _columnType,
            bool _allowNull, string _defaultValue, string _comment)
        {
            // When _checkExist is true and the column is found, the method reports success without
            // issuing any ALTER. When _checkExist is false, the ALTER always runs.
            if(_checkExist ==true && IsExistColumn(_tableName, _columnName) == true)
            {
                return true;
            }

            string sql;

            string strAllow;
            if (_allowNull==true) strAllow="NULL"; else strAllow="NOT NULL";

            string strDefault = String.Empty;
            if(_defaultValue != string.Empty)
            {
                // Single quotes in the default are swapped for double quotes, so 'abc' becomes
                // "abc". An empty default adds no DEFAULT clause.
                strDefault = " DEFAULT " + _defaultValue.Replace('\'', '"');   // 따옴표 처리. MS SQL에서는 따옴표 를 사용하지 못하고 " 를 이용하게 해둠.
            }

            // Example: table T, column C, type INT, _allowNull false and default 0 give "ALTER
            // TABLE `T` ADD COLUMN `C` INT NOT NULL DEFAULT 0".
            sql = string.Format("ALTER TABLE `{0}` ADD COLUMN `{1}` {2} {3}{4}", _tableName, _columnName, _columnType, strAllow, strDefault);

            // A negative count from ExecuteNonQuery counts as failure, while zero or more counts
            // as success.
            if (ExecuteNonQuery(sql) < 0) return false;

            return true;
        }

        /// <summary>
        /// 테이블 존재 여부 확인
        /// </summary>
        public override bool IsExistTable(string _tableName)
        {
            bool result = false;
            // The third restriction slot filters by table name, and the other slots are left open.
            string[] restrictions = new string[] { null, null, _tableName, null };
            // GetSchema returns one row per matching table, so any row means the table exists.
            DataTable dt = DbConnX.GetSchema("TABLES", restrictions);

            result = dt.Rows.Count > 0;
            dt.Dispose();

            return result;
        }

        /// <summary>
        /// 지정한 테이블에 컬럼이 존재하는지 여부
        /// </summary>
        /// <param name="_tableName">검색할 테이블 이름</param>
        /// <param name="_columnName">검색할 칼럼 이름</param>
        /// <returns>칼럼이 존재하면 true</returns>
        public override bool IsExistColumn(string _tableName, string _columnName)
        {
            bool result = false;
            string[] restrictions = new string[] { null, null, _tableName, null };
            // All columns of the table are fetched and then filtered in memory on COLUMN_NAME.
            DataTable dt = DbConnX.GetSchema("COLUMNS", restrictions);

            result = dt.Select(string.Format("COLUMN_NAME='{0}'", _columnName)).Length > 0;

            dt.Dispose();

            return result;
        }

        public override string AddSlashes(string sData)
        {
            if (string.IsNullOrEmpty(sData))
            {
                return string.Empty;
            }

            // Everything from the first NUL character onward is dropped, so "ab\0cd" becomes "ab".
            // Because the test is greater than zero, a NUL at index 0 leaves the string as it is.
            if (sData.IndexOf('\0') > 0)
            {
                sData = sData.Substring(0, sData.IndexOf('\0'));
            }

            // Only single quotes are escaped, by doubling them, so O'Neil becomes O''Neil.
            // Backslashes are left unchanged.
            sData = sData.Replace("'", "''");     // MS SQL: 역슬래시는 일반 문자

            return sData;
        }

        public override int GetLastInsertID()
        {
            object check;

            // The command runs on DbConnX, so the connection must already be open. The finally
            // block disposes the command on every path.
            DbCommand cmd = DbConnX.CreateCommand();

            string commandStr = "SELECT LAST_INSERT_ID()";      // MySQL

            cmd.CommandText = commandStr;

            try
            {
                check = cmd.ExecuteScalar();
                // A null or DBNull result and any exception all yield 0, the same value a real id
                // of 0 would give.
                if (check == null || check == DBNull.Value)
                    return 0;

                return Convert.ToInt32(check);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + "\r\n" + commandStr, "GetLastInsertID Error");
                return 0;
            }
            finally
            {
                cmd.Dispose();
            }
        }


        public override bool DbPing()
        {
            // Reports the connection as alive without querying the database.
            return true;
        }

        public override bool IsExistRow(string _table)
        {
            // Each IsExistRow overload delegates to GetRowCount and checks only for a count above
            // zero. This one passes an empty filter.
            if (GetRowCount(_table, "") > 0) { return true; }

            return false;
        }

        public override bool IsExistRow(string _table, string _sqlWhere)
        {
            if (GetRowCount(_table, _sqlWhere) > 0) { return true; }

            return false;
        }

        public override bool IsExistRow(string _table, string fieldName, string fieldValue, bool isNumeric)
        {
            string sqlWhere;

            if (isNumeric==true)
            {
                // Numeric values go through FormatNumericValue, while text values are escaped by
                // AddSlashes and quoted. For example, field Name with value O'Neil yields "Name =
                // 'O''Neil'".
                sqlWhere = string.Format("{0} = {1}", fieldName, FormatNumericValue(fieldValue));
            }
            else
            {
                sqlWhere = string.Format("{0} = '{1}'", fieldName, AddSlashes(fieldValue));
            }

            if (GetRowCount(_table, sqlWhere) > 0) { return true; }

            return false;
        }

        private string FormatNumericValue(string value)
        {
            decimal number;
            // Parsing uses the invariant culture with NumberStyles.Float, so "1e3" becomes 1000
            // and "1.50" keeps its scale as "1.50". Input that fails to parse, such as abc, is
            // escaped and quoted as 'abc' instead.
            if (decimal.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
            {
                return number.ToString(CultureInfo.InvariantCulture);
            }

            return "'" + AddSlashes(value) + "'";
        }

        public override int GetConnectUsersCount(int _aliveSleepTime)
        {
            // Returns -1 whatever _aliveSleepTime is, so this provider reports no user count.
            return -1;
        }

        /// <summary>
        /// SQL 구문 변환. SQL CE 에서는 변경 없이 그대로 반환
        /// </summary>
        public override string ConvertSqlSyntax(string _sql)
        {
            // Statements pass through unchanged.
            return _sql;
        }
        #endregion
    }

}
