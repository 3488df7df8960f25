/*
 * Implements the shared database contract for MySQL through MySql.Data's MySqlConnection. OpenDB
 * records host, database and user on the inherited fields before connecting, and the schema and
 * session lookups later read DbName and DbUser from there to query information_schema. Literal
 * values placed into those lookups are escaped with AddSlashes, which doubles both quotes and
 * backslashes. Row checks ask for one EXISTS result instead of counting rows, and SQL text is
 * returned without conversion.
 */
using System;
using System.Text;
using System.Globalization;
using System.Data.OleDb;
using System.Data.Common;
using MySql.Data.MySqlClient;
using System.Windows.Forms;

namespace SyveZo.DB
{
    public sealed class DbMySQL : Database
    {
        public DbMySQL()
        {
            // The connection starts without a connection string; OpenDB sets it.
            DbConnX = new MySqlConnection();
            m_eDbKind = DbTypes.MySQL;
        }

        public override bool OpenDB(string _host, string _db, string _id, string _passwd)
        {
            return OpenDB(_host, _db, _id, _passwd, string.Empty);
        }

        /// <summary>
        /// _additionConnString is appended right after the builder output, which ends without a
        /// separator, so extra settings must begin with ';'.
        /// </summary>
        public override bool OpenDB(string _host, string _db, string _id, string _passwd, string _additionConnString)
        {

            MySqlConnectionStringBuilder sb = new MySqlConnectionStringBuilder();
            sb["Data Source"] = _host;
            sb["Database"] = _db;
            sb["User Id"] = _id;
            sb["Password"] = _passwd;

            DbHost = _host;
            DbName = _db;
            DbUser = _id;

            return OpenDB(sb.ConnectionString + _additionConnString);
            
        }



        public override void DbClearPool()
        {
            // ClearPool empties only the pool of connections sharing this connection's string.
            MySqlConnection.ClearPool((MySqlConnection)DbConnX);
        }

        public override string MakeSqlLimit(string sSQL, int nLimit)
        {
            // Appends an offset of 0 and a row count: "SELECT * FROM t" with 10 becomes "SELECT *
            // FROM t LIMIT 0,10". The statement therefore must not already end with a LIMIT or a
            // semicolon.
            return sSQL + " LIMIT 0," + nLimit;
        }

        public override DbParameter CreateDbParameter()
        {
            return new MySqlParameter();
        }

        public override DbParameter CreateDbParameter(string _parameterName, object value)
        {
            return new MySqlParameter(_parameterName, value);
        }

        public override DbParameter CreateDbParameter(string _parameterName, Database.CommonDbType _dbType)
        {
            MySqlDbType mysqlType = GetDbTypeConvert(_dbType);
            return new MySqlParameter(_parameterName, mysqlType);
        }

        public override DbParameter CreateDbParameter(string _parameterName, Database.CommonDbType _dbType, int _size)
        {
            MySqlDbType mysqlType = GetDbTypeConvert(_dbType);
            return new MySqlParameter(_parameterName, mysqlType, _size);
        }

        private MySqlDbType GetDbTypeConvert(Database.CommonDbType _dbType)
        {
            // Types not listed stay VarChar; Binary maps to Blob.
            MySqlDbType type = MySqlDbType.VarChar;

            switch (_dbType)
            {
                case CommonDbType.Decimal: type = MySqlDbType.Decimal; break;
                case CommonDbType.Byte: type = MySqlDbType.Byte; break;
                case CommonDbType.Int16: type = MySqlDbType.Int16; break;
                case CommonDbType.Int32: type = MySqlDbType.Int32; break;
                case CommonDbType.Double: type = MySqlDbType.Double; break;
                case CommonDbType.Int64: type = MySqlDbType.Int64; break;
                case CommonDbType.Date: type = MySqlDbType.Date; break;
                case CommonDbType.Time: type = MySqlDbType.Time; break;
                case CommonDbType.DateTime: type = MySqlDbType.DateTime; break;
                case CommonDbType.Binary: type = MySqlDbType.Blob; break;
                case CommonDbType.VarChar: type = MySqlDbType.VarChar; break;
            }

            return type;
        }

        public override DbDataAdapter CreateDataAdapter(string sSQL)
        {
            return new MySqlDataAdapter(sSQL, (MySqlConnection)this.DbConnX);
        }

        public override bool AddColumn(bool _checkExist, string _tableName, string _columnName, string _columnType, bool _allowNull, string _defaultValue, string _comment)
        {
            //이미 해당 컬럼있는지 체크
            if (_checkExist && IsExistColumn(_tableName, _columnName))
            {
                //성공으로 리턴
                return true;
            }

            string sql, nullText;
            string defaultText = string.Empty;
            string commentText = string.Empty;

            nullText = _allowNull ? " NULL" : " NOT NULL";
            if (_defaultValue != string.Empty)
            {
                // The default is inserted as written, so text defaults must carry their own
                // quotes, while the comment is escaped and quoted here. Table t, column c,
                // "VARCHAR(50)", nullable, default "''" and comment "memo" produce "ALTER TABLE
                // `t` ADD COLUMN `c` VARCHAR(50) NULL DEFAULT '' COMMENT 'memo'".
                defaultText = " DEFAULT " + _defaultValue;
            }

            if (_comment != string.Empty)
            {
                commentText = " COMMENT '" + AddSlashes(_comment) + "'";
            }

            sql = string.Format("ALTER TABLE `{0}` ADD COLUMN `{1}` {2}{3}{4}{5}", _tableName, _columnName, _columnType, nullText, defaultText, commentText);
            // Negative ExecuteNonQuery results count as failure.
            if (ExecuteNonQuery(sql) < 0)
            {
                return false;
            }

            return true;
        }

        public override bool IsExistTable(string _tableName)
        {
            bool bExist = false;

            StringBuilder sqlBuild = new StringBuilder();
            sqlBuild.Append("SELECT 1 FROM INFORMATION_SCHEMA.TABLES"); //5.0 버전에서만 됨.
            sqlBuild.AppendFormat(" WHERE TABLE_SCHEMA = '{0}'", AddSlashes(this.DbName));
            sqlBuild.AppendFormat(" AND TABLE_NAME = '{0}'", AddSlashes(_tableName));
            // SELECT 1 yields a value only when a matching row exists, so a null scalar means the
            // table is absent from the current database.
            object ret = ExecuteScalarObject(sqlBuild.ToString());
            if (ret == null)
            {
                bExist = false;
            }
            else
            {
                bExist = true;
            }

            return bExist;
        }

        public override bool IsExistColumn(string _tableName, string _columnName)
        {
            bool bExist = false;

            StringBuilder sqlBuild = new StringBuilder();
            sqlBuild.Append("SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS"); //5.0 버전에서만 됨.
            sqlBuild.AppendFormat(" WHERE TABLE_SCHEMA = '{0}'", AddSlashes(this.DbName));
            sqlBuild.AppendFormat(" AND TABLE_NAME = '{0}'", AddSlashes(_tableName));
            sqlBuild.AppendFormat(" AND COLUMN_NAME = '{0}'", AddSlashes(_columnName));
            // The same check as IsExistTable, with the column name added to the match.
            object ret = ExecuteScalarObject(sqlBuild.ToString());
            if (ret == null)
            {
                bExist = false;
            }
            else
            {
                bExist = true;
            }

            return bExist;
        }

        public override string AddSlashes(string sData)
        {
            if (string.IsNullOrEmpty(sData))
            {
                return string.Empty;
            }

            if (sData.IndexOf('\0') > 0)
            {
                sData = sData.Substring(0, sData.IndexOf('\0'));
            }
            // MySQL string literals treat a backslash as an escape by default, so backslashes are
            // doubled along with quotes: O'Re\x becomes O''Re\\x. Neither replacement creates the
            // other's character, so their order does not matter. A NUL past index 0 cuts the text
            // first.
            sData = sData.Replace("'", "''").Replace("\\", "\\\\");

            return sData;
        }

        public override int GetLastInsertID()
        {
            //스코프 아이덴티티때문에 ExecuteScalarObject 함수 사용x.
            object rs;
            DbCommand cmd = DbConnX.CreateCommand();
            string qry;

            qry = "SELECT LAST_INSERT_ID()"; 

            cmd.CommandText = qry;
            try
            {
                // LAST_INSERT_ID is kept per connection, so the query runs directly on DbConnX
                // right after the insert. A null or DBNull result, or an error, yields 0.
                rs = cmd.ExecuteScalar();

                if (rs == null || rs == DBNull.Value)
                {
                    return 0;
                }
                else
                {
                    return Convert.ToInt32(rs);
                }
            }
            catch (Exception err)
            {
                MessageBox.Show(err.Message + "\r\n" + qry, "GetLastInsertID Error");
                return 0;
            }
            finally
            {
                cmd.Dispose();
            }
        }

        public override bool DbPing()
        {
            try
            {
                // Any exception from Ping is reported as false.
                return ((MySqlConnection)DbConnX).Ping();
            }
            catch (Exception)
            {
                return false;
            }
        }

        public override bool IsExistRow(string _table)
        {
            // EXISTS returns 1 or 0, which Convert.ToBoolean turns into true or false. The inner
            // LIMIT 1 lets the subquery stop at the first row.
            string sql = string.Format("SELECT EXISTS (SELECT 1 FROM {0} LIMIT 1)", _table);

            if (Convert.ToBoolean(ExecuteScalarObject(sql)))
            {
                return true;
            }

            return false;
        }

        public override bool IsExistRow(string _table, string _sqlWhere)
        {
            string sql; 

            // A null, empty or whitespace-only condition drops the WHERE clause, giving the
            // table-wide check.
            if (string.IsNullOrWhiteSpace(_sqlWhere))
            {
                sql = string.Format("SELECT EXISTS (SELECT 1 FROM {0} LIMIT 1)", _table);
            }
            else
            {
                sql = string.Format("SELECT EXISTS (SELECT 1 FROM {0} WHERE {1} LIMIT 1)", _table, _sqlWhere);
            }

            if (Convert.ToBoolean(ExecuteScalarObject(sql)))
            {
                return true;
            }

            return false;
        }

        public override bool IsExistRow(string _table, string fieldName, string fieldValue, bool isNumeric)
        {
            string sWhere;
            
            if (isNumeric)
            {
                decimal numericValue;
                // The value is only validated: invariant Float parsing rejects "1,000" and returns
                // false without a query, while "-12.5" passes and its original text goes into the
                // condition unquoted. Non-numeric values are escaped and quoted instead.
                if (!decimal.TryParse(fieldValue, NumberStyles.Float, CultureInfo.InvariantCulture, out numericValue))
                {
                    return false;
                }
                sWhere = string.Format("{0} = {1}", fieldName, fieldValue);
            }
            else
            {
                sWhere = string.Format("{0} = '{1}'", fieldName, AddSlashes(fieldValue));
            }

            string sql = string.Format("SELECT EXISTS (SELECT 1 FROM {0} WHERE {1} LIMIT 1)", _table, sWhere);

            if (Convert.ToBoolean(ExecuteScalarObject(sql)))
            {
                return true;
            }

            return false;
        }

        public override int GetConnectUsersCount(int _aliveSleepTime)
        {
            int cnt = -1;

            //COUNT에 *를 사용하면 느리니 ID로 셈

            StringBuilder sqlBuild = new StringBuilder();
            // Counts process-list sessions on this database under this user, leaving out those
            // marked Killed.
            sqlBuild.Append("SELECT COUNT(`ID`) FROM information_schema.PROCESSLIST");
            sqlBuild.AppendFormat(" WHERE `DB` = '{0}'", AddSlashes(this.DbName));
            sqlBuild.AppendFormat(" AND `USER` = '{0}'", AddSlashes(this.DbUser));
            sqlBuild.AppendFormat(" AND `COMMAND` <> 'Killed'");

            if (_aliveSleepTime > 0)
            {
                // TIME is the seconds a session has spent in its current state. With 600, only
                // sessions under 600 seconds are counted; 0 or less counts them all.
                sqlBuild.AppendFormat(" AND `TIME` < {0}", _aliveSleepTime);
            }

            // A failed query or conversion leaves -1, which tells an error apart from a real count
            // of zero.
            try { cnt = Convert.ToInt32(ExecuteScalarObject(sqlBuild.ToString()));  } catch (Exception) { }

            return cnt;
        }

        public override string ConvertSqlSyntax(string _sql)
        {
            //MySQL은 거의 다 호환되므로 그냥 반환.
            return _sql;
        }

    }
}
