/*
 * Implements the shared database contract for Jet database files over OLE DB. The Jet 4.0 provider
 * opens the file given as the host and receives only the password; the database name and user are
 * just recorded. Schema questions are answered from the connection's OLE DB schema tables, and row
 * checks go through the inherited GetRowCount. The count of connected users comes from the native
 * msldbusr.dll reader of the file's lock entries. ConvertSqlSyntax rewrites MySQL-style SELECT
 * text for Jet by renaming functions, turning CONCAT into & chains and bracketing multiple joins,
 * with GetEndBraceIndex finding where a call ends.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Globalization;
using System.Data;
using System.Data.OleDb;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Data.Common;

using System.Text.RegularExpressions;

namespace SyveZo.DB
{
    public sealed class DbMDB : Database
    {
        /// <summary>
        /// Fills users with names read for the given file and returns how many it wrote; callers
        /// treat zero or less as no users.
        /// </summary>
        [DllImport("msldbusr.dll", CharSet = CharSet.Ansi)]
        static extern int LDBUser_GetUsers([MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_BSTR)] ref String[] users, String file, int options);
        
        public DbMDB()
        {
            // The inherited connection starts without a connection string; OpenDB supplies it.
            DbConnX = new OleDbConnection();
            m_eDbKind = DbTypes.MDB;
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
            OleDbConnectionStringBuilder sb = new OleDbConnectionStringBuilder();
            sb["Provider"] = "Microsoft.Jet.OLEDB.4.0";
            sb["Data Source"] = _host;
            sb["Jet OLEDB:Database Password"] = _passwd;

            DbHost = _host;
            DbName = _db;
            DbUser = _id;

            return OpenDB(sb.ConnectionString + _additionConnString);
        }
        
        public override void DbClearPool()
        {
        }

        public override string MakeSqlLimit(string _sql, int _limit)
        {
            int firstSelectPos = _sql.IndexOf("SELECT", StringComparison.InvariantCultureIgnoreCase);
            if(firstSelectPos == -1)
            {
                return _sql;
            }

            //DISTINCT(ROW) 가 있으면 그 뒤에 TOP 을 넣음 (Jet 문법)
            Match distinct = Regex.Match(_sql.Substring(firstSelectPos + 6), @"^\s+DISTINCT(ROW)?\b", RegexOptions.IgnoreCase);
            // Jet has no LIMIT, so TOP n is inserted after the first SELECT and any DISTINCT or
            // DISTINCTROW. For "SELECT DISTINCT a FROM t" with 5, the insert point is 0 + 6
            // (length of SELECT) + 9 (" DISTINCT") = 15, giving "SELECT DISTINCT TOP 5 a FROM t".
            return _sql.Insert(firstSelectPos + 6 + distinct.Length, " TOP " + _limit.ToString());
        }

        public override DbParameter CreateDbParameter()
        {
            return new OleDbParameter();
        }

        public override DbParameter CreateDbParameter(string name, object value)
        {
            return new OleDbParameter(name, value);
        }

        public override DbParameter CreateDbParameter(string _parameterName, Database.CommonDbType _dbType)
        {
            OleDbType dbType = GetDbTypeConvert(_dbType);
            return new OleDbParameter(_parameterName, dbType);
        }

        public override DbParameter CreateDbParameter(string _parameterName, Database.CommonDbType _dbType, int _size)
        {
            OleDbType dbType = GetDbTypeConvert(_dbType);
            return new OleDbParameter(_parameterName, dbType, _size);
        }

        /// <summary>
        /// CommonDbType values not listed fall back to VarChar. DateTime maps to OleDbType.Date,
        /// while Date and Time use the separate DBDate and DBTime types.
        /// </summary>
        private OleDbType GetDbTypeConvert(Database.CommonDbType _dbType)
        {
            OleDbType type = OleDbType.VarChar;
            
            switch (_dbType)
            {
                case CommonDbType.Decimal : type = OleDbType.Decimal; break;
                case CommonDbType.Byte : type = OleDbType.TinyInt; break;
                case CommonDbType.Int16 : type = OleDbType.SmallInt; break;
                case CommonDbType.Int32 : type = OleDbType.Integer; break;
                case CommonDbType.Double : type = OleDbType.Double; break;
                case CommonDbType.Int64 : type = OleDbType.BigInt; break;
                case CommonDbType.Date: type = OleDbType.DBDate; break;
                case CommonDbType.Time: type = OleDbType.DBTime; break;
                case CommonDbType.DateTime: type = OleDbType.Date; break;
                case CommonDbType.Binary: type = OleDbType.Binary; break;
                case CommonDbType.VarChar: type = OleDbType.VarChar; break;
            }

            return type;
        }

        public override DbDataAdapter CreateDataAdapter(string sSQL)
        {
            return new OleDbDataAdapter(sSQL, (OleDbConnection)this.DbConnX);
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

            nullText = _allowNull ? "NULL" : "NOT NULL";
            if (_defaultValue != string.Empty)
            {
                // Single quotes in the default become double quotes for Jet, so a default written
                // as 'N' is sent as "N".
                defaultText = " DEFAULT " + _defaultValue.Replace('\'', '"');
            }

            sql = string.Format("ALTER TABLE `{0}` ADD COLUMN `{1}` {2} {3}{4}", _tableName, _columnName, _columnType, nullText, defaultText);
            // A negative ExecuteNonQuery result is treated as failure; any other count, including
            // 0 for DDL, means success.
            if (ExecuteNonQuery(sql) < 0)
            {
                return false;
            }

            return true;
        }

        public override bool IsExistTable(string _tableName)
        {
            bool bExist = false;
            // OLE DB schema restrictions run catalog, schema, table name, then table type for
            // tables or column name for columns. Only the table name slot is set here; the nulls
            // leave the other slots unfiltered.
            string[] restrictions = new string[] { null, null, _tableName, null };

            DataTable dt = DbConnX.GetSchema(OleDbMetaDataCollectionNames.Tables, restrictions);
            bExist = dt.Rows.Count > 0;
            dt.Dispose();
            return bExist;
        }

        public override bool IsExistColumn(string _tableName, string _columnName)
        {
            bool bExist = false;
            string[] restrictions = new string[] { null, null, _tableName, null };

            DataTable dt = DbConnX.GetSchema(OleDbMetaDataCollectionNames.Columns, restrictions);
            // The column match is done in memory with DataTable.Select, whose filter syntax also
            // escapes a quote by doubling it, which AddSlashes provides.
            bExist = dt.Select(string.Format("COLUMN_NAME='{0}'", AddSlashes(_columnName))).Length > 0;
            dt.Dispose();
            return bExist;
        }

        public override string AddSlashes(string sData)
        {
            if (string.IsNullOrEmpty(sData))
            {
                return string.Empty;
            }

            // Text is cut at the first NUL, so "ab\0cd" becomes "ab"; a NUL at index 0 is not cut
            // because the check needs an index above 0. Only quotes are doubled, and backslashes
            // pass through unchanged.
            if (sData.IndexOf('\0') > 0)
            {
                sData = sData.Substring(0, sData.IndexOf('\0'));
            }
            sData = sData.Replace("'", "''");
  
            return sData;
        }

        public override int GetLastInsertID()
        {
            object rs;
            DbCommand cmd = DbConnX.CreateCommand();
            string qry;

            // @@Identity reports the last identity value generated on this connection, so it must
            // run on DbConnX right after the insert.
            qry = "SELECT @@Identity";

            cmd.CommandText = qry;
            try
            {
                rs = cmd.ExecuteScalar();

                // A null or DBNull result gives 0, as does any error once its message has been
                // shown; the command is disposed on every path.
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
            //MDB는 연결이 많아도 괜찮아서 체크하지 않음.
            return true;
        }

        public override bool IsExistRow(string _table)
        {
            // Both of these overloads rely on the inherited GetRowCount and pass an empty
            // condition when none is given.
            if (GetRowCount(_table, "") > 0)
            {
                return true;
            }

            return false;
        }

        public override bool IsExistRow(string _table, string _sqlWhere)
        {
            if (GetRowCount(_table, _sqlWhere) > 0)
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
                // The value is only validated: invariant Float parsing accepts "-12.5" or "1e3"
                // but rejects "1,000", which returns false without a query. The original text, not
                // the parsed decimal, goes into the condition unquoted.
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

            if (GetRowCount(_table, sWhere) > 0)
            {
                return true;
            }

            return false;
        }

        public override int GetConnectUsersCount(int _aliveSleepTime)
        {
            //유감스럽지만 Jet Engine Specification에는 실시간 연결된 인원을 가져오는 기능이 없다.
            //하지만 msldbusr.dll을 이용하면 Lock된 사용자의 수를 가져올 수 있다.
            //열려있는 mdb 파일로 Lock된 사람의 수를 파악하면 실제 접속자와 동일하다고 볼 수 있다.

            return GetCountLdbUsers(this.DbHost);
        }

        public static string[] GetLdbUsers(string _mdbFilePath)
        {
            // Room for 255 names is made before the call, and the array is then cut down to the
            // returned count.
            string[] users = new string[255];

            int retCount = LDBUser_GetUsers(ref users, _mdbFilePath, 2);
            if (retCount <= 0)
            {
                return null;
            }
            Array.Resize(ref users, retCount);
            for (int i = 0; i < retCount; i++)
            {
                // Each returned name is rebuilt by taking its UTF-16 bytes and decoding them with
                // Encoding.Default.
                byte[] temp = Encoding.Unicode.GetBytes(users[i]);
                users[i] = Encoding.Default.GetString(temp);
            }
            return users;
        }

        public static int GetCountLdbUsers(string _mdbFilePath)
        {
        	string[] users = GetLdbUsers(_mdbFilePath);
			if(users == null)
			{
				// A failed or empty read counts as zero users.
				return 0;
			}

			return users.Length;
        }

        public override string ConvertSqlSyntax(string _sql)
        {
            //대상 SQL이 Select가 아니면 그냥 return.
            if(_sql.IndexOf("SELECT", StringComparison.InvariantCultureIgnoreCase) == -1)
            {
                return _sql;
            }

            //SQL마이그레이션 불가능 검색어
            string[] invalidKeyword = new string[] { " WHEN ", "CAST(", "IFNULL", "RIGHT JOIN", "REGEXP" };
            // The first listed keyword found shows a message and returns the SQL unchanged, so
            // callers get untransformed text rather than an exception.
            for(int i = 0; i < invalidKeyword.Length; i++)
            {
                if (_sql.IndexOf(invalidKeyword[i], StringComparison.InvariantCultureIgnoreCase) >= 0)
                {
                    MessageBox.Show(string.Format("MDB용 SQL 자동변환 불가!\n'{0}' 문이 포함된 SQL은 변환할 수 없습니다.\n\n{1}", invalidKeyword[i], _sql), "SQL 자동변환 불가");
                    return _sql;
                }
            }

            string ret = _sql;

            //단순 검색어 변환
            ret = Regex.Replace(ret, " IF\\(", " IIF(", RegexOptions.IgnoreCase);
            ret = Regex.Replace(ret, @"SUBSTRING\(", "MID(", RegexOptions.IgnoreCase);
            ret = Regex.Replace(ret, @"LENGTH\(", "LEN(", RegexOptions.IgnoreCase);
           
            ret = ReplaceSqlSyntax_CONCAT(ret);
            ret = ReplaceSqlSyntax_JOIN(ret);

            return ret;
        }

        /// <summary>
        /// Expects startIndex at an opening bracket and returns the index of the bracket that
        /// closes it, or -1 if none is found. Text between single quotes is skipped, and a doubled
        /// quote toggles twice. For "(a,'x)',b)" scanned from 0, the quoted ')' at 5 is ignored and
        /// the result is 9.
        /// </summary>
        private int GetEndBraceIndex(string _text, int startIndex)//다음에 바뀔 문구, 시작위치
        {
            bool findQuot = false;
            int findBraceDepth = 0;


            for (int i = startIndex; i < _text.Length; i++)
            {
                if (_text[i] == '\'')
                {
                    findQuot = !findQuot;
                }
                else
                {
                    if (findQuot == true)
                    {
                        continue;
                    }

                    if (_text[i] == '(')
                    {
                        findBraceDepth++;
                    }
                    else if (_text[i] == ')')
                    {
                        if (findBraceDepth <= 1)
                        {
                            return i;
                        }
                        findBraceDepth--;
                    }
                }
            }

            return -1;
        }

        private string ReplaceSqlSyntax_IF(string _sql)
        {
            string ret = _sql;

            // Unlike ConvertSqlSyntax, this renames every IF( whatever precedes it.
            ret = Regex.Replace(ret, "IF\\(", "IIF(", RegexOptions.IgnoreCase);

            return ret;
        }

        private string ReplaceSqlSyntax_CONCAT(string _sql)
        {
            string ret = _sql;

            int findIndex = 0;

            // Each CONCAT( and its closing bracket are removed, and commas outside quotes between
            // them become " & ". For "SELECT CONCAT(a,',',b) FROM t" the call ends at index 21;
            // after removal the arguments run from 7 to 14, and the result is "SELECT a & ',' & b
            // FROM t". The search resumes where the removed CONCAT( began, so a nested CONCAT is
            // handled on a later pass.
            while ((findIndex = ret.IndexOf("CONCAT(", findIndex, StringComparison.InvariantCultureIgnoreCase)) != -1)
            {
                int endBraceIndex = GetEndBraceIndex(ret, findIndex + "CONCAT(".Length - 1);
                if (endBraceIndex == -1) return ret;

                ret = ret.Remove(endBraceIndex, 1);
                ret = ret.Remove(findIndex, "CONCAT(".Length);
                endBraceIndex = endBraceIndex - "CONCAT(".Length;

                bool findQuot = false;
                for (int i = 0, j = findIndex; j < endBraceIndex + i; j++)
                {
                    if (ret[j] == '\'')
                    {
                        findQuot = !findQuot;
                    }
                    else
                    {
                        if (findQuot == true)
                        {
                            continue;
                        }

                        if (ret[j] == ',')
                        {
                            ret = ret.Insert(j, " & ");
                            ret = ret.Remove(j + 3, 1);
                            // Each replacement adds three characters and removes one, so the text
                            // grows by two. i extends the loop's end by that much and j skips past
                            // the inserted " & ".
                            i += 2;
                            j += 2;
                        }

                    }
                }
            }

            return ret;
        }



        /// <summary>
        /// Jet needs multiple joins nested in brackets. Only a query with exactly one " FROM " and
        /// at least two INNER or LEFT JOINs is changed. One '(' per extra join goes after FROM, and
        /// a ')' goes before each join from the second on: "SELECT * FROM a INNER JOIN b ON x LEFT
        /// JOIN c ON y" becomes "SELECT * FROM (a INNER JOIN b ON x) LEFT JOIN c ON y".
        /// </summary>
        private string ReplaceSqlSyntax_JOIN(string _sql)
        {
            List<int> stackFrom = new List<int>();
            List<int> stackJoin = new List<int>();
            string stackStr = " FROM ";
            int stackPosition = 0;
            while ((stackPosition = _sql.IndexOf(stackStr, stackPosition, StringComparison.InvariantCultureIgnoreCase)) != -1)
            {
                stackFrom.Add(stackPosition);
                stackPosition += stackStr.Length;
            }
            if (stackFrom.Count != 1) return _sql;

            string[] findJoinStr = new string[] { "INNER JOIN", "LEFT JOIN" };
            for (int i = 0; i < findJoinStr.Length; i++)
            {
                stackPosition = 0;
                while ((stackPosition = _sql.IndexOf(findJoinStr[i], stackPosition, StringComparison.InvariantCultureIgnoreCase)) != -1)
                {
                    stackJoin.Add(stackPosition);
                    stackPosition += findJoinStr[i].Length;
                }
            }
            if (stackJoin.Count <= 1) return _sql;

            // Sorting merges the INNER and LEFT positions into text order, which the bracket
            // insertion relies on.
            stackJoin.Sort();

            string ret = _sql.Insert(stackFrom[0] + stackStr.Length, new string('(', stackJoin.Count - 1));
            for (int i = 1, j = stackJoin.Count - 1; i < stackJoin.Count; i++)
            {
                // j starts at the number of '(' already inserted and grows with each ')', shifting
                // the original positions forward. The -1 puts the ')' before the space that
                // precedes the join.
                ret = ret.Insert(stackJoin[i] - 1 + j, ")");
                j++;
            }

            return ret;
        }
    }
}
