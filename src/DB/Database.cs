/*
 * Wraps one ADO.NET DbConnection, owned through the protected DbConnX property, and gives the rest
 * of the program string-based query helpers that return scalars, readers, DataTables, rows and
 * affected-row counts. Every executing helper first calls KeepDbConn, which reopens the connection
 * or pings it when more than five minutes have passed since the last check. It then times the call
 * and records the SQL, a result summary and the elapsed time through a shared DbSqlLogWriter.
 * Derived classes supply the connection, data adapters, parameters, escaping (AddSlashes), pinging
 * and dialect conversion through the abstract members. StringBuilder helpers build comma-separated
 * INSERT value lists and UPDATE SET lists, and a few DataTable utilities handle keys, row
 * overwrite and joins in memory.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Windows.Forms;
using System.Text;
using System.Text.RegularExpressions;

namespace SyveZo.DB
{
    /// <summary>
    /// Failures are reported to the user with MessageBox and turned into sentinel results rather
    /// than thrown. Most calls return -1, null or an empty string, so callers must check these
    /// values. ExecuteNonQuerySilent is the one executing path that shows no dialog.
    /// </summary>
    public abstract class Database
    {
        /// <summary>
        /// The values are explicit and not contiguous, so any code that stores or casts these as
        /// integers must use exactly these numbers; derived classes receive them through the
        /// CreateDbParameter overloads.
        /// </summary>
        public enum CommonDbType
        {
            VarChar = 0,
            Binary = 1,
            Byte = 2,
            Date = 5,
            DateTime = 6,
            Decimal = 7,
            Double = 8,
            Int16 = 10,
            Int32 = 11,
            Int64 = 12,
            Single = 15,
            Time = 17
        }

        /// <summary>
        /// Exposed through DataBaseKind; the value comes from m_eDbKind, which this class never
        /// assigns, so each derived class sets it.
        /// </summary>
        public enum DbTypes
        {
            None = 0,
            SQLite = 1,
            MDB = 2,
            SqlCe = 3,
            MySQL = 4,
            MSSql = 5,
            Oracle = 6
        }

        protected Database.DbTypes m_eDbKind;
        /// <summary>
        /// Shared by every executing method; InitLogWriter configures it, and each call passes the
        /// SQL, a result text (a count, a value, "[reader]", or "[ERR]" plus the message) and the
        /// measured duration.
        /// </summary>
        private DbSqlLogWriter m_logWriter = new DbSqlLogWriter();
        /// <summary>
        /// Starts at construction time, so the first KeepDbConn within five minutes of creating the
        /// object skips the ping.
        /// </summary>
        private DateTime m_lastKeepDbCheck = DateTime.Now;

        /// <summary>
        /// DB 접속
        /// </summary>
        /// <param name="_host">localhost</param>
        /// <param name="_db">DB명</param>
        /// <param name="_id">유저명</param>
        /// <param name="_passwd">패스워드</param>
        /// <returns>성공하면 true, 실패하면 false</returns>
        public abstract bool OpenDB(string _host, string _db, string _id, string _passwd);
        public abstract bool OpenDB(string _host, string _db, string _id, string _passwd, string _additionConnString);
        public abstract string MakeSqlLimit(string sSQL, int nLimit);

        public abstract void DbClearPool();

        public abstract DbParameter CreateDbParameter();
        public abstract DbParameter CreateDbParameter(string _parameterName, Object value);
        public abstract DbParameter CreateDbParameter(string _parameterName, CommonDbType _dbType);
        public abstract DbParameter CreateDbParameter(string _parameterName, CommonDbType _dbType, int size);
        public abstract DbDataAdapter CreateDataAdapter(string sSQL);

        /// <summary>
        /// Builds "SELECT COUNT(*) FROM table" and adds " WHERE " plus sWHERE only when sWHERE is
        /// not the empty string; for example table "t" and sWHERE "x=1" gives "SELECT COUNT(*) FROM
        /// t WHERE x=1".
        /// </summary>
        public int GetRowCount(string table, string sWHERE = "")
        {
            int num = -1;
            string cmdText = "SELECT COUNT(*) FROM " + table;
            if (!sWHERE.Equals(""))
                cmdText = cmdText + " WHERE " + sWHERE;
            // -1 therefore means either no connection or a failed query, while a NULL or DBNull
            // scalar is reported as 0 rows.
            if (!this.KeepDbConn())
            {
                this.m_logWriter.Write(cmdText, "[ERR]disconnected", TimeSpan.Zero, false);
                return num;
            }
            else
            {
                DbCommand cmd = this.DbConnX.CreateCommand();
                cmd.CommandText = cmdText;
                try
                {
                    DateTime now = DateTime.Now;
                    Object obj = cmd.ExecuteScalar();
                    TimeSpan span = DateTime.Now - now;
                    if (obj == null || obj == DBNull.Value)
                        num = 0;
                    else
                        num = Convert.ToInt32(obj);
                    this.m_logWriter.Write(cmdText, num.ToString(), span, false);
                    return num;
                }
                catch (Exception ex)
                {
                    this.m_logWriter.Write(cmdText, "[ERR]" + ex.Message, TimeSpan.Zero, false);
                    // The dialog shows the failing SQL text under the message, and the method
                    // still returns -1.
                    MessageBox.Show(ex.Message + "\r\n" + cmdText, "GetRowCount Error");
                    return num;
                }
                finally
                {
                    cmd.Dispose();
                }
            }
        }

        public abstract bool IsExistTable(string _tableName);

        public abstract bool IsExistColumn(string _tableName, string _columnName);

        /// <summary>
        /// SQL 쿼리문을 처리하는 DB핸들을 가져옴
        /// </summary>
        /// <returns>dbHandle</returns>
        public DbConnection GetDbConnection()
        {
            // Returns the connection as it is, without KeepDbConn, so it may be closed or stale.
            return this.DbConnX;
        }

        /// <summary>
        /// SQL 쿼리 구문을 처리하기 위해 Command 포인터를 알아냄
        /// </summary>
        /// <returns></returns>
        public DbCommand CreateCommand()
        {
            // The command is created without KeepDbConn and without a transaction; the caller owns
            // it and must dispose it.
            return this.DbConnX.CreateCommand();
        }

        public DbTransaction BeginTransaction()
        {
            try
            {
                // Not preceded by KeepDbConn, so the connection must already be open; any failure
                // shows a dialog and yields null, which callers must check before using the
                // transaction.
                return this.DbConnX.BeginTransaction();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "BeginTransaction() Error");
                return null;
            }
        }

        /// <summary>
        /// null gives an empty string; any other object, including DBNull whose ToString is empty,
        /// is converted to text and escaped by the provider-specific string overload.
        /// </summary>
        public string AddSlashes(Object obj)
        {
            if (obj == null) return string.Empty;

            return AddSlashes(obj.ToString());
        }

        public abstract string AddSlashes(string sData);

        /// <summary>
        /// 쿼리문을 실행후 1x1(1행1열) 데이타를 반환, 처리느리기때문에 사용자 ExecuteReader 사용요함
        /// </summary>
        /// <param name="_sql"></param>
        /// <returns></returns>
        public string ExecuteScalar(string _sql)
        {
            // A NULL scalar and a DBNull scalar both come back as an empty string, because
            // DBNull.ToString returns "", so the caller cannot tell them apart from a real empty
            // value.
            object objTemp;
            string ret = string.Empty;

            if (!this.KeepDbConn())
            {
                this.m_logWriter.Write(_sql, "[ERR]disconnected", TimeSpan.Zero, false);
                return ret;
            }

            DbCommand cmd = this.DbConnX.CreateCommand();
            cmd.CommandText = _sql;

            try
            {
                DateTime now = DateTime.Now;
                objTemp = cmd.ExecuteScalar();
                TimeSpan span = DateTime.Now - now;
                if (objTemp != null) ret = objTemp.ToString();
                this.m_logWriter.Write(_sql, ret, span, false);
                return ret;
            }
            catch (Exception ex)
            {
                this.m_logWriter.Write(_sql, "[ERR]" + ex.Message, TimeSpan.Zero, false);
                MessageBox.Show(ex.Message + "\r\n" + _sql, "ExecuteScalar Error");
                return ret;
            }
            finally
            {
                cmd.Dispose();
            }
        }

        /// <summary>
        /// 쿼리문을 실행후 1x1(1행1열) 데이타를 반환, 처리느리기때문에 사용자 ExecuteReader 사용요함
        /// </summary>
        /// <param name="_sql"></param>
        /// <returns></returns>
        public object ExecuteScalarObject(string _sql)
        {
            // Unlike ExecuteScalar, this returns the raw provider object, so a database NULL
            // arrives as DBNull.Value while no row or a failure arrives as null.
            object ret = null;

            if (!this.KeepDbConn())
            {
                this.m_logWriter.Write(_sql, "[ERR]disconnected", TimeSpan.Zero, false);
                return null;
            }

            DbCommand cmd = this.DbConnX.CreateCommand();
            cmd.CommandText = _sql;

            try
            {
                DateTime now = DateTime.Now;
                ret = cmd.ExecuteScalar();
                TimeSpan span = DateTime.Now - now;
                string value = string.Empty;
                if (ret != null) value = ret.ToString();
                this.m_logWriter.Write(_sql, value, span, false);
                return ret;
            }
            catch (Exception ex)
            {
                this.m_logWriter.Write(_sql, "[ERR]" + ex.Message, TimeSpan.Zero, false);
                MessageBox.Show(ex.Message + "\r\n" + _sql, "ExecuteScalarObject Error");
                return null;
            }
            finally
            {
                cmd.Dispose();
            }
        }

        /// <summary>
        /// 데이타 리더
        /// </summary>
        /// <param name="sSQL"></param>
        /// <param name="sdr"></param>
        /// <returns></returns>
        public bool ExecuteReader(string sSQL, out DbDataReader sdr, bool isConvertSqlSyntax = true)
        {
            // Dialect conversion runs before the connection check, so the converted SQL is what
            // gets logged; DbMySQL instances always skip it, and other providers skip it only when
            // the caller passes false.
            if (isConvertSqlSyntax && !(this is DbMySQL))
                sSQL = this.ConvertSqlSyntax(sSQL);

            if (!this.KeepDbConn())
            {
                this.m_logWriter.Write(sSQL, "[ERR]disconnected", TimeSpan.Zero, false);
                sdr = null;
                return false;
            }

            // The command is not disposed here because the returned reader still depends on it;
            // the caller owns the reader and should close it when done.
            DbCommand cmd = this.DbConnX.CreateCommand();
            cmd.CommandText = sSQL;

            try
            {
                DateTime now = DateTime.Now;
                sdr = cmd.ExecuteReader();
                TimeSpan span = DateTime.Now - now;
                // Only the time to open the reader is measured; reading the rows happens later in
                // the caller and is not timed.
                this.m_logWriter.Write(sSQL, "[reader]", span, false);
                return true;
            }
            catch (Exception ex)
            {
                sdr = null;
                this.m_logWriter.Write(sSQL, "[ERR]" + ex.Message, TimeSpan.Zero, false);
                MessageBox.Show(ex.Message + "\r\n" + sSQL, "ExecuteReader Error");
                return false;
            }
        }

        public abstract int GetLastInsertID();

        public bool AddColumn(bool _checkExist, string _tableName, string _columnName, string _columnType)
        {
            // Both short overloads forward to the abstract version with a nullable column and an
            // empty comment; the first also passes an empty default value.
            return AddColumn(_checkExist, _tableName, _columnName, _columnType, true, string.Empty, string.Empty);
        }

        public bool AddColumn(bool _checkExist, string _tableName, string _columnName, string _columnType, string _defaultValue)
        {
            return AddColumn(_checkExist, _tableName, _columnName, _columnType, true, _defaultValue, string.Empty);
        }

        public abstract bool AddColumn(bool _checkExist, string _tableName, string _columnName, string _columnType, bool _allowNull, string _defaultValue, string _comment);

        public string DbHost { get; protected set; }
        public string DbName { get; protected set; }
        public string DbUser { get; protected set; }
        public Database.DbTypes DataBaseKind
        {
            get { return this.m_eDbKind; }
        }

        /// <summary>
        /// Set by derived classes before any helper runs; every member here dereferences it without
        /// a null check.
        /// </summary>
        protected DbConnection DbConnX { get; set; }
        
        public bool IsOpenedDB
        {
            get
            {
                if (this.DbConnX.State == ConnectionState.Open) return true;

                return false;
            }
        }

        /// <summary>
        /// Returns true when the connection is usable. An open connection checked within the last
        /// five minutes is trusted without a round trip; after that DbPing decides, and a failed
        /// ping closes the connection so it is reopened. A connection in any other state is opened
        /// directly.
        /// </summary>
        private bool KeepDbConn()
        {
            TimeSpan ts = DateTime.Now - this.m_lastKeepDbCheck;

            // The timestamp is updated before the checks, so even a failed reopen restarts the
            // five-minute window. Example: the last check was 7 minutes ago and the connection is
            // open. ts.TotalMinutes is 7 > 5, so DbPing runs; if the ping returns false, Close and
            // then Open follow.
            this.m_lastKeepDbCheck = DateTime.Now;

            if (this.DbConnX.State == ConnectionState.Open)
            {
                if (ts.TotalMinutes <= 5.0 || DbPing()) return true;
                this.DbConnX.Close();
            }

            // A failed open shows a dialog and returns false. Each caller then logs
            // "[ERR]disconnected" and returns its own sentinel.
            try
            {
                this.DbConnX.Open();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "DB Connect Error");
                return false;
            }

            return true;
        }

        public abstract bool DbPing();


        public abstract bool IsExistRow(string _table);

        public abstract bool IsExistRow(string _table, string _sqlWhere);

        public abstract bool IsExistRow(string _table, string fieldName, string fieldValue, bool isNumeric);

        public abstract int GetConnectUsersCount(int _aliveSleepTime);

        /// <summary>
        /// The builder must hold only the value list, because a leading comma is decided purely by
        /// _sb.Length == 0. Example: starting empty, a value written by the escaping overload
        /// yields "'v'", and then InsertAppendN(sb, 5) appends ",5". Null and DBNull become an
        /// unquoted null.
        /// </summary>
        public StringBuilder InsertAppendA(StringBuilder _sb, Object _value)
        {

            if (_sb.Length == 0)
            {
                if (_value == null || _value == DBNull.Value) return _sb.Append("null");

                return _sb.AppendFormat("'{0}'", AddSlashes(_value));
            }
            else
            {
                if (_value == null || _value == DBNull.Value) return _sb.Append(",null");
                return _sb.AppendFormat(",'{0}'", AddSlashes(_value));
            }
        }

        /// <summary>
        /// Values are reduced to a quoted "yyyy-MM-dd" date, so any time part is dropped.
        /// Non-DateTime values are parsed with DateTime.TryParse under the current culture, and
        /// text that fails to parse is written as null rather than rejected.
        /// </summary>
        public StringBuilder InsertAppendD(StringBuilder _sb, Object _value)
        {
            DateTime? dtValue;

            if (_value == null || _value == DBNull.Value)
            {
                dtValue = null;
            }
            else
            {
                if (_value is DateTime)
                {
                    dtValue = (DateTime)_value;
                }
                else
                {
                    if (DateTime.TryParse(_value.ToString(), out DateTime temp))
                        dtValue = temp;
                    else
                        dtValue = null;
                }
            }

            if (_sb.Length == 0)
            {
                if (!dtValue.HasValue) return _sb.Append("null");

                return _sb.AppendFormat("'{0}'", dtValue.Value.ToString("yyyy-MM-dd"));
            }
            else
            {
                if (!dtValue.HasValue) return _sb.Append(",null");
                return _sb.AppendFormat(",'{0}'", dtValue.Value.ToString("yyyy-MM-dd"));
            }
        }

        /// <summary>
        /// The value is written through string.Format without quotes or escaping, so its ToString
        /// form under the current culture becomes the SQL literal; for example 1.5 formats as 1,5
        /// in a culture with a comma decimal separator.
        /// </summary>
        public StringBuilder InsertAppendN(StringBuilder _sb, Object _value)
        {
            if (_sb.Length == 0)
            {
                if (_value == null || _value == DBNull.Value) return _sb.Append("null");

                return _sb.AppendFormat("{0}", _value);
            }
            else
            {
                if (_value == null || _value == DBNull.Value) return _sb.Append(",null");
                return _sb.AppendFormat(",{0}", _value);
            }
        }


        /// <summary>
        /// Emits "name='escaped'" or "name=null", with a leading comma when the builder is not
        /// empty. The builder must contain only the SET list, not the "UPDATE ... SET " prefix.
        /// </summary>
        public StringBuilder UpdateAppendA(StringBuilder _sb, string _fieldName, Object _fieldValue)
        {
            if (_sb.Length == 0)
            {
                if (_fieldValue == null || _fieldValue == DBNull.Value) return _sb.AppendFormat("{0}=null", _fieldName);

                return _sb.AppendFormat("{0}='{1}'", _fieldName, AddSlashes(_fieldValue));
            }
            else
            {
                if (_fieldValue == null || _fieldValue == DBNull.Value) return _sb.AppendFormat(",{0}=null", _fieldName);
                return _sb.AppendFormat(",{0}='{1}'", _fieldName, AddSlashes(_fieldValue));
            }
        }

        /// <summary>
        /// The numeric variant writes the value unquoted and unescaped, such as "qty=3" or
        /// ",qty=3", and relies on the value's own ToString form.
        /// </summary>
        public StringBuilder UpdateAppendN(StringBuilder _sb, string _fieldName, Object _fieldValue)
        {
            if (_sb.Length == 0)
            {
                if (_fieldValue == null || _fieldValue == DBNull.Value) return _sb.AppendFormat("{0}=null", _fieldName);

                return _sb.AppendFormat("{0}={1}", _fieldName, _fieldValue);
            }
            else
            {
                if (_fieldValue == null || _fieldValue == DBNull.Value) return _sb.AppendFormat(",{0}=null", _fieldName);
                return _sb.AppendFormat(",{0}={1}", _fieldName, _fieldValue);
            }
        }

        /// <summary>
        /// Reads the value from the DataRow column of the same name. A column missing from the row
        /// makes the DataRow indexer throw instead of writing null.
        /// </summary>
        public StringBuilder UpdateAppendA(StringBuilder _sb, DataRow _dataRow, string _fieldName)
        {
            if (_sb.Length == 0)
            {
                if (_dataRow[_fieldName] == null || _dataRow[_fieldName] == DBNull.Value) return _sb.AppendFormat("{0}=null", _fieldName);

                return _sb.AppendFormat("{0}='{1}'", _fieldName, AddSlashes(_dataRow[_fieldName]));
            }
            else
            {
                if (_dataRow[_fieldName] == null || _dataRow[_fieldName] == DBNull.Value) return _sb.AppendFormat(",{0}=null", _fieldName);
                return _sb.AppendFormat(",{0}='{1}'", _fieldName, AddSlashes(_dataRow[_fieldName]));
            }
        }

        //fieldValue의 값이 disposed된 DataRow인 경우가 있어 fieldName대신 dtRow fixedFieldName을 추가
        public StringBuilder UpdateAppendA(StringBuilder _sb, DataRow _dataRow, string _fieldName, string _dtRowfidName)
        {
            // The value comes from column _dtRowfidName of the row, while _fieldName is only
            // written as the target column name in the SQL.
            if (_sb.Length == 0)
            {
                if (_dataRow[_dtRowfidName] == null || _dataRow[_dtRowfidName] == DBNull.Value) return _sb.AppendFormat("{0}=null", _fieldName);

                return _sb.AppendFormat("{0}='{1}'", _fieldName, AddSlashes(_dataRow[_dtRowfidName]));
            }
            else
            {
                if (_dataRow[_dtRowfidName] == null || _dataRow[_dtRowfidName] == DBNull.Value) return _sb.AppendFormat(",{0}=null", _fieldName);
                return _sb.AppendFormat(",{0}='{1}'", _fieldName, AddSlashes(_dataRow[_dtRowfidName]));
            }
        }

        /// <summary>
        /// Only DBNull counts as empty here. A DateTime is used directly, and anything else goes
        /// through ToString and TryParse, so unparseable text becomes "=null". The output is
        /// date-only "yyyy-MM-dd".
        /// </summary>
        public StringBuilder UpdateAppendD(StringBuilder _sb, DataRow _dataRow, string _fieldName)
        {
            DateTime? dtValue;

            if (_dataRow[_fieldName] == DBNull.Value)
            {
                dtValue = null;
            }
            else
            {
                if (_dataRow[_fieldName].GetType() == typeof(DateTime))
                {
                    dtValue = (DateTime)_dataRow[_fieldName];
                }
                else
                {
                    if (DateTime.TryParse(_dataRow[_fieldName].ToString(), out DateTime temp))
                        dtValue = temp;
                    else
                        dtValue = null;
                }
            }

            if (_sb.Length == 0)
            {
                if (!dtValue.HasValue) return _sb.AppendFormat("{0}=null", _fieldName);

                return _sb.AppendFormat("{0}='{1}'", _fieldName, dtValue.Value.ToString("yyyy-MM-dd"));
            }
            else
            {
                if (!dtValue.HasValue) return _sb.AppendFormat(",{0}=null", _fieldName);
                return _sb.AppendFormat(",{0}='{1}'", _fieldName, dtValue.Value.ToString("yyyy-MM-dd"));
            }
        }

        /// <summary>
        /// This has the same date rules as the DataRow overload but takes the value directly, and a
        /// C# null is also treated as empty.
        /// </summary>
        public StringBuilder UpdateAppendD(StringBuilder _sb, string _fieldName, Object _fieldValue)
        {
            DateTime? dtValue;

            if (_fieldValue == null || _fieldValue == DBNull.Value)
            {
                dtValue = null;
            }
            else if (_fieldValue is DateTime)
            {
                dtValue = (DateTime)_fieldValue;
            }
            else
            {
                if (DateTime.TryParse(_fieldValue.ToString(), out DateTime temp))
                    dtValue = temp;
                else
                    dtValue = null;
            }

            if (_sb.Length == 0)
            {
                if (!dtValue.HasValue) return _sb.AppendFormat("{0}=null", _fieldName);

                return _sb.AppendFormat("{0}='{1}'", _fieldName, dtValue.Value.ToString("yyyy-MM-dd"));
            }
            else
            {
                if (!dtValue.HasValue) return _sb.AppendFormat(",{0}=null", _fieldName);
                return _sb.AppendFormat(",{0}='{1}'", _fieldName, dtValue.Value.ToString("yyyy-MM-dd"));
            }
        }

        /// <summary>
        /// Writes the column's value unquoted, reading it by the same name that is written as the
        /// SQL target.
        /// </summary>
        public StringBuilder UpdateAppendN(StringBuilder _sb, DataRow _dataRow, string _fieldName)
        {
            if (_sb.Length == 0)
            {
                if (_dataRow[_fieldName] == null || _dataRow[_fieldName] == DBNull.Value) return _sb.AppendFormat("{0}=null", _fieldName);

                return _sb.AppendFormat("{0}={1}", _fieldName, _dataRow[_fieldName]);
            }
            else
            {
                if (_dataRow[_fieldName] == null || _dataRow[_fieldName] == DBNull.Value) return _sb.AppendFormat(",{0}=null", _fieldName);
                return _sb.AppendFormat(",{0}={1}", _fieldName, _dataRow[_fieldName]);
            }
        }

        //fieldValue의 값이 disposed된 DataRow인 경우가 있어 fieldName대신 dtRow fixedFieldName을 추가
        public StringBuilder UpdateAppendN(StringBuilder _sb, DataRow _dataRow, string _fieldName, string _dtRowfidName)
        {
            // Reads the value from _dtRowfidName but writes it under _fieldName, unquoted.
            if (_sb.Length == 0)
            {
                if (_dataRow[_dtRowfidName] == null || _dataRow[_dtRowfidName] == DBNull.Value) return _sb.AppendFormat("{0}=null", _fieldName);

                return _sb.AppendFormat("{0}={1}", _fieldName, _dataRow[_dtRowfidName]);
            }
            else
            {
                if (_dataRow[_dtRowfidName] == null || _dataRow[_dtRowfidName] == DBNull.Value) return _sb.AppendFormat(",{0}=null", _fieldName);
                return _sb.AppendFormat(",{0}={1}", _fieldName, _dataRow[_dtRowfidName]);
            }
        }

        /// <summary>
        /// 쿼리문 실행 - 데이타테이블로 반환
        /// </summary>
        /// <param name="sSQL"></param>
        /// <returns></returns>
        public DataTable GetDataTable(string sSQL, bool isConvertSqlSyntax = true)
        {
            if (isConvertSqlSyntax && !(this is DbMySQL))
                sSQL = this.ConvertSqlSyntax(sSQL);

            if (!this.KeepDbConn())
            {
                this.m_logWriter.Write(sSQL, "[ERR]disconnected", TimeSpan.Zero, false);
                return null;
            }

            // The adapter comes from the derived class and owns the SELECT command; both are
            // disposed in the finally block whatever the outcome.
            DbDataAdapter da = this.CreateDataAdapter(sSQL);
            DataTable tbl = new DataTable();

            try
            {
                DateTime now = DateTime.Now;
                da.Fill(tbl);
                TimeSpan span = DateTime.Now - now;
                // A query that returns no rows still yields an empty table. Null is returned only
                // for a failed connection or an exception.
                this.m_logWriter.Write(sSQL, string.Format("{0} Rows", tbl.Rows.Count), span, false);
                return tbl;
            }
            catch (Exception ex)
            {
                // This catch shows the dialog and returns null without writing an "[ERR]" log
                // line.
                MessageBox.Show(ex.Message + "\r\n" + sSQL, "GetDataTable Error");
                return null;
            }
            finally
            {
                da.SelectCommand.Dispose();
                da.Dispose();
            }

        }

        public DataTable GetEmptyDataTable(string _tableName)
        {
            // "1<0" is never true, so the result carries the table's columns and types but no
            // rows.
            string sql = string.Format("SELECT * FROM {0} WHERE 1<0", _tableName);
            return this.GetDataTable(sql);
        }

        public DataRow GetNewDataRow(string _tableName)
        {
            string sql = string.Format("SELECT * FROM {0} WHERE 1<0", _tableName);
            DataTable table = this.GetDataTable(sql);
            if (table == null) return null;

            // NewRow builds a row with the table's schema but does not add it to that table; the
            // caller must add it or insert it itself.
            return table.NewRow();
        }

        public DataRow GetDataRow(string sSQL)
        {
            DataTable table = this.GetDataTable(sSQL);
            if (table == null || table.Rows.Count < 1) return null;

            // Only the first row is returned even if the query matches several; zero rows or a
            // failure give null.
            return table.Rows[0];
        }

        //키값에 숫자형이 아닌 문자열데이타가 체크조회가능함(single char가 int로 처리됨)
        public DataRow GetDataRow(string table, string keyField, string keyData, bool isNumeric)
        {
            // For a numeric key the text is inserted as it stands. Example: keyField "id", keyData
            // "7", isNumeric true gives "SELECT * FROM t WHERE id = 7"; with isNumeric false it
            // becomes id = '<AddSlashes("7")>'.
            string strKeyData = isNumeric ? keyData : string.Format("'{0}'", AddSlashes(keyData));
            string sql = string.Format("SELECT * FROM {0} WHERE {1} = {2}", table, keyField, strKeyData);

            return GetDataRow(sql);
        }

        public DataRow GetDataRow(string table, string mastKeyField, string mastKeyData, bool isNumericMast,
            string detKeyField, string detKeyData, bool isNumericDet)
        {
            // Each key is quoted and escaped independently according to its own flag, so a table
            // with a numeric master key and a text detail key passes true and then false.
            string strMastKeyData = isNumericMast ? mastKeyData : string.Format("'{0}'", AddSlashes(mastKeyData));
            string strDetKeyData = isNumericDet ? detKeyData : string.Format("'{0}'", AddSlashes(detKeyData));
            string sql = string.Format("SELECT * FROM {0} WHERE {1} = {2} AND {3} = {4}",
                table, mastKeyField, strMastKeyData, detKeyField, strDetKeyData);

            return GetDataRow(sql);
        }

        public DataRow GetDataRow(string table, string mastKeyField, string mastKeyData, bool isNumericMast,
           string detKeyField, string detKeyData, bool isNumericDet, string subDetKeyField, string subDetKeyData, bool isNumericSubDet)
        {
            string strMastKeyData = isNumericMast ? mastKeyData : string.Format("'{0}'", AddSlashes(mastKeyData));
            string strDetKeyData = isNumericDet ? detKeyData : string.Format("'{0}'", AddSlashes(detKeyData));
            // This extends the same pattern to three AND-ed key conditions; all parts are joined
            // with plain string.Format.
            string strSubDetKeyData = isNumericSubDet ? subDetKeyData : string.Format("'{0}'", AddSlashes(subDetKeyData));
            string sql = string.Format("SELECT * FROM {0} WHERE {1} = {2} AND {3} = {4} AND {5} = {6}",
                table, mastKeyField, strMastKeyData, detKeyField, strDetKeyData, subDetKeyField, strSubDetKeyData);

            return GetDataRow(sql);
        }

        public int ExecuteDeleteA(string _tableName, string _fieldName, object _fieldValue)
        {
            // The value is always quoted after escaping, for text keys; a null value becomes ''
            // through AddSlashes(object), so it matches empty strings rather than NULL.
            string sql = string.Format("DELETE FROM {0} WHERE {1} = '{2}'", _tableName, _fieldName, AddSlashes(_fieldValue));
            return ExecuteNonQuery(sql);
        }

        public int ExecuteDeleteA(string _tableName, string _fieldName, object _fieldValue,
            string _sqlWhere)
        {
            // The extra _sqlWhere text is appended after AND without any change, so it must be a
            // complete condition.
            string sql = string.Format("DELETE FROM {0} WHERE {1} = '{2}' AND {3}", _tableName, _fieldName, AddSlashes(_fieldValue),
                _sqlWhere);
            return ExecuteNonQuery(sql);
        }

        public int ExecuteDeleteN(string _tableName, string _fieldName, object _fieldValue)
        {
            // The numeric variants place the value unquoted through string.Format; a null value
            // formats as nothing, leaving "= " with no operand.
            string sql = string.Format("DELETE FROM {0} WHERE {1} = {2}", _tableName, _fieldName, _fieldValue);
            return ExecuteNonQuery(sql);
        }

        public int ExecuteDeleteN(string _tableName, string _fieldName, object _fieldValue,
            string _fieldName2, object _fieldValue2)
        {
            string sql = string.Format("DELETE FROM {0} WHERE {1} = {2} AND {3} = {4}",
                _tableName, _fieldName, _fieldValue, _fieldName2, _fieldValue2);
            return ExecuteNonQuery(sql);
        }

        public int ExecuteDeleteN(string _tableName, string _fieldName, object _fieldValue,
            string _fieldName2, object _fieldValue2, string _fieldName3, object _fieldValue3)
        {
            string sql = string.Format("DELETE FROM {0} WHERE {1} = {2} AND {3} = {4} AND {5} = {6}",
                _tableName, _fieldName, _fieldValue, _fieldName2, _fieldValue2, _fieldName3, _fieldValue3);
            return ExecuteNonQuery(sql);
        }

        public int ExecuteDeleteN(string _tableName, string _fieldName, object _fieldValue,
            string _sqlWhere)
        {
            string sql = string.Format("DELETE FROM {0} WHERE {1} = {2} AND {3}", _tableName, _fieldName, _fieldValue,
                _sqlWhere);
            return ExecuteNonQuery(sql);
        }

        /// <summary>
        /// Returns MAX(sField)+1 from the optionally filtered table. An empty table or an all-NULL
        /// column gives 1, and -1 means no connection, an error, or that the limit was reached.
        /// </summary>
        public int GetNextSeq(string sTBL, string sField, string sWHERE = "", int limitNum = -1)
        {
            int ret = -1;

            string sqlGetLastSeq = "SELECT MAX(" + sField + ") FROM " + sTBL;
            if (!sWHERE.Equals("")) sqlGetLastSeq += " WHERE " + sWHERE;

            if (!this.KeepDbConn())
            {
                this.m_logWriter.Write(sqlGetLastSeq, "[ERR]disconnected", TimeSpan.Zero, false);
                return ret;
            }

            DbCommand cmd = this.DbConnX.CreateCommand();
            cmd.CommandText = sqlGetLastSeq;

            try
            {
                DateTime now = DateTime.Now;
                Object objTemp = cmd.ExecuteScalar();
                TimeSpan span = DateTime.Now - now;
                // Only a C# null is logged as "(null)"; DBNull logs as an empty string because its
                // ToString is empty.
                this.m_logWriter.Write(sqlGetLastSeq, objTemp == null ? "(null)" : objTemp.ToString(), span, false);
                if (objTemp == null || objTemp == DBNull.Value)
                    ret = 1;
                else
                {
                    int num = Convert.ToInt32(objTemp);
                    // limitNum of -1 disables the cap. Example: with limitNum 100 and MAX 99 the
                    // result is 100, but with MAX 100 the message is shown and -1 is returned.
                    if (limitNum == -1 || num < limitNum)
                        ret = ++num;
                    else
                    {
                        this.m_logWriter.Write(sqlGetLastSeq, "[ERR] 최대값 한계초과", TimeSpan.Zero, false);
                        MessageBox.Show("등록건수가 한계를 초과하였습니다. (" + sTBL + "." + sField + ")");
                    }
                }
                return ret;
            }
            catch (Exception ex)
            {
                this.m_logWriter.Write(sqlGetLastSeq, "[ERR]" + ex.Message, TimeSpan.Zero, false);
                MessageBox.Show(ex.Message + "\r\n" + sqlGetLastSeq, "GetNextSeq Error");
                return ret;
            }
            finally
            {
                cmd.Dispose();
            }
        }

        /// <summary>
        /// Returns the next fixed-width numeric code as zero-padded text. Only values whose length
        /// equals iCodeLen and that the database treats as numeric are considered, so other codes
        /// in the same column are ignored.
        /// </summary>
        public string GetNextCodeNum(string sTBL, string sField, int iCodeLen, string sWHERE = "")
        {
            string retCode;

            //핫스팟필드에서 ISNUMERIC(숫자가능판정)에서 NAN 처리 때문에 다음과 같이 처리
            //**2010-11 mysql 쿼리 변환(isnumeric 지원안햄) SQL, MySQL 전용 버전으로 한정

            string sqlGetLastSeq;

            // DbMySQL builds the filter with LENGTH and a digits-only REGEXP, while every other
            // provider uses LEN and ISNUMERIC.
            if (this is DbMySQL)
            {
                sqlGetLastSeq = "SELECT MAX(" + sField + ") FROM " + sTBL
                     + " WHERE LENGTH(" + sField + ")=" + iCodeLen + " AND " + sField + " REGEXP '^[0-9]+$'";
            }
            else
            {
                sqlGetLastSeq = "SELECT MAX(" + sField + ") FROM " + sTBL
                    + " WHERE LEN(" + sField + ")=" + iCodeLen + " AND ISNUMERIC(" + sField + ")<>0";
            }

            // The base query already has a WHERE clause, so the extra filter is joined with AND
            // here, unlike GetNextSeq and GetMaxData.
            if (!sWHERE.Equals("")) sqlGetLastSeq += " AND " + sWHERE;

            if (!this.KeepDbConn())
            {
                this.m_logWriter.Write(sqlGetLastSeq, "[ERR]disconnected", TimeSpan.Zero, false);
                return string.Empty;
            }

            DbCommand cmd = this.DbConnX.CreateCommand();
            cmd.CommandText = sqlGetLastSeq;

            try
            {
                DateTime now = DateTime.Now;
                Object objTemp = cmd.ExecuteScalar(); //99999, ""(크기무시), " "

                TimeSpan span = DateTime.Now - now;
                this.m_logWriter.Write(sqlGetLastSeq, objTemp == null ? "(null)" : objTemp.ToString(), span, false);

                // When no matching code exists, the first code is the result of
                // ElvevanFunc.StrDup(iCodeLen - 1, "0") followed by "1".
                if (objTemp == null || objTemp == DBNull.Value)
                    retCode = ElvevanFunc.StrDup(iCodeLen - 1, "0") + "1";
                else
                {
                    //****** convert방식으로는 정확히 판단하지 못함. sqlite::GetMaxCodeNum(B-888888888888)같은 경우 에러발생
                    long num = Convert.ToInt64(objTemp);
                    // The cap is 10^iCodeLen - 1, computed as a double. Example: iCodeLen 5 and
                    // MAX "00042" convert to 42, which is below 99999, so the result is 43
                    // formatted with D5 as "00043". A MAX of 99999 shows the limit message and
                    // returns an empty string.
                    if (num < (Math.Pow(10, iCodeLen) - 1))
                        retCode = string.Format("{0:D" + iCodeLen + "}", ++num);
                    else
                    {
                        this.m_logWriter.Write(sqlGetLastSeq, "[ERR] 최대값 한계초과", TimeSpan.Zero, false);
                        MessageBox.Show("코드가 한계를 초과하였습니다. (" + sTBL + "." + sField + ")");
                        retCode = string.Empty;
                    }
                }
                return retCode;
            }
            catch (Exception ex)
            {
                this.m_logWriter.Write(sqlGetLastSeq, "[ERR]" + ex.Message, TimeSpan.Zero, false);
                MessageBox.Show(ex.Message + "\r\n" + sqlGetLastSeq, "GetNextCodeNum Error");
                return string.Empty;
            }
            finally
            {
                cmd.Dispose();
            }
        }

        /// <summary>
        /// Returns MAX(sField) as text; an empty string covers an empty table, an all-NULL column,
        /// a lost connection and an error alike.
        /// </summary>
        public string GetMaxData(string sTBL, string sField, string sWHERE = "")
        {
            string retCode = string.Empty;

            string sqlGetLastSeq = "SELECT MAX(" + sField + ") FROM " + sTBL;

            if (!sWHERE.Equals("")) sqlGetLastSeq += " WHERE " + sWHERE;

            if (!this.KeepDbConn())
            {
                this.m_logWriter.Write(sqlGetLastSeq, "[ERR]disconnected", TimeSpan.Zero, false);
                return retCode;
            }

            DbCommand cmd = this.DbConnX.CreateCommand();
            cmd.CommandText = sqlGetLastSeq;

            try
            {
                DateTime now = DateTime.Now;
                Object objTemp = cmd.ExecuteScalar();
                TimeSpan span = DateTime.Now - now;
                if (objTemp == null || objTemp == DBNull.Value)
                    retCode = string.Empty;
                else
                {
                    retCode = objTemp.ToString();
                }

                this.m_logWriter.Write(sqlGetLastSeq, retCode, span, false);
                return retCode;
            }
            catch (Exception ex)
            {
                this.m_logWriter.Write(sqlGetLastSeq, "[ERR]" + ex.Message, TimeSpan.Zero, false);
                MessageBox.Show(ex.Message + "\r\n" + sqlGetLastSeq, "GetMaxData Error");
                return retCode;
            }
            finally
            {
                cmd.Dispose();
            }
        }

        private int GetNextPrefixCode(string sTBL, string sField, int iCodeLen, string sPreFix = "", string sWHERE = "")
        {
            return 0;
        }

        /// <summary>
        /// This behaves the same as the single-argument ExecuteNonQuery, except that failures are
        /// only logged and never shown in a dialog, so the caller sees just -1.
        /// </summary>
        public int ExecuteNonQuerySilent(string sSQL)
        {

            int ret = -1;

            //**2010-9월 mdb 의 truncate는 delete(쿼리기록)대입, pg 동일, myssql/mssql 허용
            if (this is DbMDB && sSQL.IndexOf("TRUNCATE ", StringComparison.InvariantCultureIgnoreCase) >= 0)
            {
                // For DbMDB, every "TRUNCATE " in the text is rewritten to "DELETE FROM "
                // case-insensitively before execution. Other providers receive the statement
                // unchanged.
                sSQL = this.ConvertTruncToDel(sSQL);
            }

            if (!this.KeepDbConn())
            {
                // The non-query paths pass true as the last log argument, while reads and scalar
                // calls pass false.
                this.m_logWriter.Write(sSQL, "[ERR]disconnected", TimeSpan.Zero, true);
                return ret;
            }

            DbCommand cmd = this.DbConnX.CreateCommand();
            cmd.CommandText = sSQL;

            try
            {
                DateTime now = DateTime.Now;
                ret = cmd.ExecuteNonQuery();
                TimeSpan span = DateTime.Now - now;
                this.m_logWriter.Write(sSQL, ret.ToString(), span, true);
                return ret;
            }
            catch (Exception ex)
            {
                this.m_logWriter.Write(sSQL, "[ERR]" + ex.Message, TimeSpan.Zero, true);
                return ret;
            }
            finally
            {
                cmd.Dispose();
            }
        }

        /// <summary>
        /// Returns the provider's affected-row count, or -1 after a lost connection or an
        /// exception; the exception is logged and then shown with the SQL text.
        /// </summary>
        public int ExecuteNonQuery(string sSQL)
        {

            int ret = -1;

            //**2010-9월 mdb 의 truncate는 delete(쿼리기록)대입, pg 동일, myssql/mssql 허용
            if (this is DbMDB && sSQL.IndexOf("TRUNCATE ", StringComparison.InvariantCultureIgnoreCase) >= 0)
            {
                sSQL = this.ConvertTruncToDel(sSQL);
            }

            if (!this.KeepDbConn())
            {
                this.m_logWriter.Write(sSQL, "[ERR]disconnected", TimeSpan.Zero, true);
                return ret;
            }

            DbCommand cmd = this.DbConnX.CreateCommand();
            cmd.CommandText = sSQL;

            try
            {
                DateTime now = DateTime.Now;
                ret = cmd.ExecuteNonQuery();
                TimeSpan span = DateTime.Now - now;
                this.m_logWriter.Write(sSQL, ret.ToString(), span, true);
                return ret;
            }
            catch (Exception ex)
            {
                this.m_logWriter.Write(sSQL, "[ERR]" + ex.Message, TimeSpan.Zero, true);
                MessageBox.Show(ex.Message + "\r\n" + sSQL, "ExecuteNonQuery Error");
                return ret;
            }
            finally
            {
                cmd.Dispose();
            }
        }

        /// <summary>
        /// Parameters are attached in array order inside the try, so a null array is caught like
        /// any other failure and returns -1 with a dialog.
        /// </summary>
        public int ExecuteNonQuery(string sSQL, DbParameter[] _dbParameters)
        {
            int ret = -1;

            //**2010-9월 mdb 의 truncate는 delete(쿼리기록)대입, pg 동일, myssql/mssql 허용
            if (this is DbMDB && sSQL.IndexOf("TRUNCATE ", StringComparison.InvariantCultureIgnoreCase) >= 0)
            {
                sSQL = this.ConvertTruncToDel(sSQL);
            }

            if (!this.KeepDbConn())
            {
                this.m_logWriter.Write(sSQL, "[ERR]disconnected", TimeSpan.Zero, true);
                return ret;
            }

            DbCommand cmd = this.DbConnX.CreateCommand();
            cmd.CommandText = sSQL;

            try
            {
                int i;
                // Each DbParameter object is attached to this command, and the command is disposed
                // in finally once the statement has run.
                for (i = 0; i < _dbParameters.Length; i++)
                {
                    cmd.Parameters.Add(_dbParameters[i]);
                }


                DateTime now = DateTime.Now;
                ret = cmd.ExecuteNonQuery();
                TimeSpan span = DateTime.Now - now;
                this.m_logWriter.Write(sSQL, ret.ToString(), span, true);
                return ret;
            }
            catch (Exception ex)
            {
                this.m_logWriter.Write(sSQL, "[ERR]" + ex.Message, TimeSpan.Zero, true);
                MessageBox.Show(ex.Message + "\r\n" + sSQL, "ExecuteNonQuery Error");
                return ret;
            }
            finally
            {
                cmd.Dispose();
            }
        }

        /// <summary>
        /// Runs the statement inside the given transaction. The transaction must belong to DbConnX,
        /// and it is assigned before execution so that providers requiring an explicit transaction
        /// on the command accept it.
        /// </summary>
        public int ExecuteNonQuery(string sSQL, DbTransaction _tx)
        {

            int ret = -1;

            //**2010-9월 mdb 의 truncate는 delete(쿼리기록)대입, pg 동일, myssql/mssql 허용
            if (this is DbMDB && sSQL.IndexOf("TRUNCATE ", StringComparison.InvariantCultureIgnoreCase) >= 0)
            {
                sSQL = this.ConvertTruncToDel(sSQL);
            }

            if (!this.KeepDbConn())
            {
                this.m_logWriter.Write(sSQL, "[ERR]disconnected", TimeSpan.Zero, true);
                return ret;
            }

            DbCommand cmd = this.DbConnX.CreateCommand();
            cmd.Transaction = _tx;
            cmd.CommandText = sSQL;

            try
            {
                DateTime now = DateTime.Now;
                ret = cmd.ExecuteNonQuery();
                TimeSpan span = DateTime.Now - now;
                this.m_logWriter.Write(sSQL, ret.ToString(), span, true);
                return ret;
            }
            catch (Exception ex)
            {
                this.m_logWriter.Write(sSQL, "[ERR]" + ex.Message, TimeSpan.Zero, true);

                MessageBox.Show(ex.Message + "\r\n" + sSQL, "ExecuteNonQuery Error");
                return ret;
            }
            finally
            {
                cmd.Dispose();
            }
        }

        /// <summary>
        /// The arguments are merged with string.Format before the single-string overload runs, so
        /// literal braces in the SQL must be doubled. Calls whose second argument is a
        /// DbTransaction or a DbParameter[] bind to those more specific overloads instead.
        /// </summary>
        public int ExecuteNonQuery(string format, params object[] args)
        {
            return ExecuteNonQuery(string.Format(format, args));
        }

        /// <summary>
        /// The replacement covers every match anywhere in the statement, including inside string
        /// literals, because the regex has no word or position anchors.
        /// </summary>
        private string ConvertTruncToDel(string _sql)
        {
            //** TRUNCATE mdb_Member ;    ==> Delete from mdb_Member;
            return Regex.Replace(_sql, @"TRUNCATE ", "DELETE FROM ", RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// Returns true when no row other than those excluded by sqlWhere already holds fieldValue
        /// in fieldName. The value is always compared as quoted, escaped text, and sqlWhere is
        /// added with AND only when it contains non-whitespace.
        /// </summary>
        public bool IsUniq(string table, string fieldName, string fieldValue, string sqlWhere)
        {
            //null이나 0(int/string) 인 경우에 단일 빈값 하나만 허용
            if (string.IsNullOrEmpty(fieldValue)) return true;

            // A null or empty fieldValue has already returned true above, so blank values never
            // reach this query.
            string condi = fieldName + " = '" + AddSlashes(fieldValue) + "'";
            if (!String.IsNullOrWhiteSpace(sqlWhere))
            {
                condi = condi + " AND " + sqlWhere;
            }
            if (IsExistRow(table, condi))
                return false;
            return true;
        }

        /// <summary>
        /// Opens with a raw connection string. It returns at once when the connection is already
        /// open with the identical string, and otherwise closes any non-closed connection before
        /// replacing the string, since most providers reject a ConnectionString change on an open
        /// connection.
        /// </summary>
        public bool OpenDB(string connString)
        {
            if (this.DbConnX.State == ConnectionState.Open && this.DbConnX.ConnectionString == connString) return true;

            if (this.DbConnX.State != ConnectionState.Closed)
                this.DbConnX.Close();

            this.DbConnX.ConnectionString = connString;
            try
            {
                this.DbConnX.Open();
                return true;
            }
            catch (Exception ex)
            {
                // A failed open shows a dialog and returns false, leaving the new connection
                // string assigned.
                MessageBox.Show(ex.Message, "DB Connect Error");
                return false;
            }
        }

        /// <summary>
        /// By default the provider pool is also cleared through the derived DbClearPool, so pooled
        /// physical connections are released instead of being reused.
        /// </summary>
        public void CloseDB(bool bClearPool=true)
        {
            if (this.DbConnX.State != ConnectionState.Closed) 
                this.DbConnX.Close();

            if (bClearPool) DbClearPool();
        }

        /// <summary>
        /// The column order of primaryKeys becomes the key order that Rows.Find expects its values
        /// in.
        /// </summary>
        public void CreateTablePrimaryKey(DataTable tbl, params string[] primaryKeys)
        {
            DataColumn[] keyColumns = new DataColumn[primaryKeys.Length];

            for (int i = 0; i < primaryKeys.Length; i++)
            {
                keyColumns[i] = tbl.Columns[primaryKeys[i]];
            }

            tbl.PrimaryKey = keyColumns;
        }

        /// <summary>
        /// Works only with a single-column primary key. It finds the existing row by newRow's key
        /// value and copies each column that differs by index, so newRow must share the table's
        /// column layout. The updated existing row is returned, or null when no key is set, the key
        /// has several columns, or no row matches.
        /// </summary>
        public DataRow DataRowOverwrite(DataRow newRow, DataTable table)
        {
            if (table.PrimaryKey.Length == 0)
            {
                System.Windows.Forms.MessageBox.Show("DataTable에 PrimaryKey가 설정되지 않아 해당 기능을 처리할 수 없습니다.(DataRowOverwrite)");
                return null;
            }
            else if (table.PrimaryKey.Length > 1)
            {
                System.Windows.Forms.MessageBox.Show("ToDo: DataRowOverwrite() 기본키가 2개이상의 필드로 구성된 경우에 대한 구현");
                return null;
            }

            string colName = table.PrimaryKey[0].ColumnName;
            //사용자fid 기준으로 하여 changed된  컬럼값들이 변경되어 있다.
            DataRow oldRow = table.Rows.Find(newRow[colName]);
            if (oldRow == null)
            {
                return null;
            }

            for (int colIdx = 0; colIdx < table.Columns.Count; colIdx++)
            {
                // Columns are matched by position, and only unequal values are assigned, so
                // columns that are equal keep their current and original versions as they are.
                if (!oldRow[colIdx].Equals(newRow[colIdx]))
                    oldRow[colIdx] = newRow[colIdx];
            }

            return oldRow;
        }

        /// <summary>
        /// Requires a primary key so that Rows.Find can look up the key value.
        /// </summary>
        public bool DataRowDelete(DataTable table, object key)
        {
            if (table.PrimaryKey.Length == 0)
            {
                System.Windows.Forms.MessageBox.Show("DataTable에 PrimaryKey가 설정되지 않아 해당 기능을 처리할 수 없습니다.(DataRowDelete)");
                return false;
            }

            DataRow oldRow = table.Rows.Find(key);
            if (oldRow == null)
            {
                return false;
            }

            // Rows.Remove drops the row from the table entirely instead of marking it Deleted, so
            // a later adapter Update will not issue a DELETE for it.
            table.Rows.Remove(oldRow);
            return true;
        }

        /// <summary>
        /// Adds each join column to _t1 with _t2's data type, then fills those columns by looking
        /// up each _t1 row's _key1 value in _t2. _t2 must have a primary key on the matching column
        /// for Rows.Find to work. A _t1 row with no match keeps DBNull in the new columns.
        /// </summary>
        public void JoinTwoTables(DataTable _t1, DataTable _t2, string _key1, string[] _joinColumns)
        {
            // Columns are added before any lookup, so a name that already exists in _t1 throws
            // before any row is changed.
            for (int colIdx = 0; colIdx < _joinColumns.Length; colIdx++)
                _t1.Columns.Add(_joinColumns[colIdx], _t2.Columns[_joinColumns[colIdx]].DataType);

            DataRow targetTRow;
            foreach (DataRow t1Row in _t1.Rows)
            {
                targetTRow = _t2.Rows.Find(t1Row[_key1]);
                if (targetTRow != null)
                {
                    for (int colIdx = 0; colIdx < _joinColumns.Length; colIdx++)
                        t1Row[_joinColumns[colIdx]] = targetTRow[_joinColumns[colIdx]];
                }
            }
        }

        public void InitLogWriter(SqlLogWriteType _logType, int _slowTimeSec,bool _isEncrypt)
        {
            // Passes the log type, the slow-query threshold in seconds and the encryption flag to
            // the shared log writer that every executing method uses.
            this.m_logWriter.Init(_logType, _slowTimeSec,_isEncrypt);
        }

        /// <summary>
        /// Gives a filler value for a column type: an empty string for string, 0.0 for double, and
        /// DBNull.Value for any other type, including int and DateTime.
        /// </summary>
        public object GetDbNotNullValue(Type _columnDataType)
        {
            if (_columnDataType == typeof(string))
                return string.Empty;
            else if (_columnDataType == typeof(double))
                return (double)0;
            else
                return DBNull.Value;
        }

        public void MsgLogWrite(string msg)
        {
            // The message is written in the SQL slot with an empty result and zero duration,
            // alongside ordinary query entries.
            this.m_logWriter.Write(msg, string.Empty, TimeSpan.Zero, false);
        }

        public DataTable GetDbSchema(string _collectionName, string _tableName)
        {
            // The table name goes in the third restriction slot. What each slot restricts depends
            // on the collection and the provider.
            string[] restrictions = new string[] { null, null, _tableName, null };

            return DbConnX.GetSchema(_collectionName, restrictions);
        }

        public DataTable GetDbSchema(string _collectionName)
        {
            // Calls GetSchema directly without KeepDbConn, so the connection must already be open.
            return DbConnX.GetSchema(_collectionName);
        }

        /// <summary>
        /// Called by ExecuteReader and GetDataTable for every provider except DbMySQL, unless the
        /// caller opts out, to adapt SQL text to the provider's dialect.
        /// </summary>
        public abstract string ConvertSqlSyntax(string _sql);
    }

}
