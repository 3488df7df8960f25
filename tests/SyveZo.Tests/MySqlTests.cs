/*
 * Runs integration tests for DbMySQL against a live MariaDB named by the SYVEZO_DB_* environment
 * variables. They cover connecting and failing to connect, commands with parameters, format
 * arguments and transactions, row checks, sequence and code numbering, schema changes, delete
 * helpers, SQL text builders, DataTable helpers and connection counts. Failing calls are expected
 * to show a message box, caught with Dialogs.Answer, and to return -1 or null.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using SyveZo.DB;
using Xunit;

namespace SyveZo.Tests
{
    public class MySqlTests
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so every test opens its own connection here.
        /// NewMySql fails the test if the connection cannot be made.
        /// </summary>
        private readonly DbMySQL m_db = TestDb.NewMySql();

        [Fact]
        public void ConnectPingAndClose()
        {
            Assert.True(m_db.IsOpenedDB);
            Assert.True(m_db.DbPing());
            Assert.Equal(ConnectionState.Open, m_db.GetDbConnection().State);
            // ExecuteScalar returns the value as a string (an INT column reads back as "0" further
            // down), while ExecuteScalarObject returns the provider's value.
            Assert.Equal("syvezo_test", m_db.ExecuteScalar("SELECT DATABASE()"));

            string password = TestDb.Setting("SYVEZO_DB_PASSWORD", "syvezo");
            DbMySQL other = new DbMySQL();
            // The fifth argument is appended to the connection string, so ";Character Set=utf8mb4"
            // sets the client character set that the next query reads back.
            Assert.True(other.OpenDB(m_db.DbHost, m_db.DbName, m_db.DbUser, password, ";Character Set=utf8mb4"));
            Assert.Equal("utf8mb4", other.ExecuteScalar("SELECT @@character_set_client"));
            other.CloseDB();
            Assert.False(other.IsOpenedDB);
            // The single-argument overload takes a complete connection string instead of separate
            // parts.
            Assert.True(other.OpenDB(string.Format("Server={0};Database={1};User Id={2};Password={3}", m_db.DbHost, m_db.DbName, m_db.DbUser, password)));
            Assert.True(other.IsOpenedDB);
        }

        [Fact]
        public void ConnectErrorShowsMessageAndFails()
        {
            bool opened = true;
            var shown = Dialogs.Answer(() => opened = new DbMySQL().OpenDB(m_db.DbHost, m_db.DbName, m_db.DbUser, "wrong"));

            Assert.False(opened);
            Assert.Equal("DB Connect Error", shown.Single().Caption);
        }

        [Fact]
        public void RunSql()
        {
            TestDb.Table(m_db, "t_run", "id INT PRIMARY KEY, name VARCHAR(20), k2 INT, k3 VARCHAR(5)", new object[] { 1, "a", 10, "x" });

            // CreateDbParameter builds a parameter from a value, from a CommonDbType, or from a
            // type and a size.
            Assert.Equal(1, m_db.ExecuteNonQuery("INSERT INTO t_run VALUES (@id, @name, @k2, @k3)", new DbParameter[]
            {
                m_db.CreateDbParameter("@id", 2), m_db.CreateDbParameter("@name", "b"),
                m_db.CreateDbParameter("@k2", Database.CommonDbType.Int32), m_db.CreateDbParameter("@k3", Database.CommonDbType.VarChar, 5)
            }));
            // The extra arguments fill {0} and {1} of the SQL text. Here the template itself
            // supplies the quotes around the string.
            Assert.Equal(1, m_db.ExecuteNonQuery("UPDATE t_run SET name = '{0}' WHERE id = {1}", "c", 2));

            // Commands given the transaction run inside it: the rolled-back insert of 3 disappears
            // and the committed 4 stays, leaving ids 1, 2 and 4.
            DbTransaction tx = m_db.BeginTransaction();
            m_db.ExecuteNonQuery("INSERT INTO t_run (id) VALUES (3)", tx);
            tx.Rollback();
            tx = m_db.BeginTransaction();
            m_db.ExecuteNonQuery("INSERT INTO t_run (id) VALUES (4)", tx);
            tx.Commit();

            Assert.Equal("1,2,4", string.Join(",", m_db.GetDataTable("SELECT id FROM t_run ORDER BY id").Rows.Cast<DataRow>().Select(r => r["id"])));
            Assert.Equal("c", m_db.ExecuteScalar("SELECT name FROM t_run WHERE id = 2"));
            Assert.Equal(10, m_db.ExecuteScalarObject("SELECT k2 FROM t_run WHERE id = 1"));
            // ExecuteNonQuerySilent returns -1 on failure without a message box. No box can appear
            // here, because this call is not wrapped in Dialogs.Answer and an unanswered box would
            // block the test.
            Assert.Equal(-1, m_db.ExecuteNonQuerySilent("INSERT INTO no_such_table VALUES (1)"));
            using (DbCommand cmd = m_db.CreateCommand())
            {
                cmd.CommandText = "SELECT COUNT(*) FROM t_run";
                // MySQL returns COUNT(*) as a 64-bit integer, hence 3L.
                Assert.Equal(3L, cmd.ExecuteScalar());
            }

            // The reader is handed out still open, so it is closed before the connection runs its
            // next command.
            Assert.True(m_db.ExecuteReader("SELECT name FROM t_run WHERE id = 1", out DbDataReader reader));
            Assert.True(reader.Read());
            Assert.Equal("a", reader.GetString(0));
            reader.Close();

            Assert.Equal(new[] { "id", "name", "k2", "k3" }, m_db.GetEmptyDataTable("t_run").Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            Assert.Equal(4, m_db.GetNewDataRow("t_run").ItemArray.Length);
            Assert.Equal("a", m_db.GetDataRow("SELECT * FROM t_run WHERE k3 = 'x'")["name"]);
            // GetDataRow takes up to three column, value and numeric-flag triples combined into
            // one condition. The flag marks values written unquoted, and null comes back when no
            // row matches.
            Assert.Equal("a", m_db.GetDataRow("t_run", "k3", "x", false)["name"]);
            Assert.Equal("a", m_db.GetDataRow("t_run", "id", "1", true, "k2", "10", true)["name"]);
            Assert.Equal("a", m_db.GetDataRow("t_run", "id", "1", true, "k2", "10", true, "k3", "x", false)["name"]);
            Assert.Null(m_db.GetDataRow("t_run", "k3", "y", false));
        }

        [Fact]
        public void SqlErrorShowsMessageAndReturnsFailure()
        {
            int ret = 0;
            var shown = Dialogs.Answer(() => ret = m_db.ExecuteNonQuery("INSERT INTO no_such_table VALUES (1)"));

            Assert.Equal(-1, ret);
            Assert.Equal("ExecuteNonQuery Error", shown.Single().Caption);
            Assert.Contains("no_such_table", shown.Single().Text);

            DataRow row = new DataTable().NewRow();
            // A failing query makes GetNewDataRow return null with a box captioned "GetDataTable
            // Error", so the new row is obtained through GetDataTable.
            shown = Dialogs.Answer(() => row = m_db.GetNewDataRow("no_such_table"));
            Assert.Null(row);
            Assert.Equal("GetDataTable Error", shown.Single().Caption);
        }

        [Fact]
        public void CheckRows()
        {
            TestDb.Table(m_db, "t_rows", "id INT, name VARCHAR(20)", new object[] { 1, "O'Neil" }, new object[] { 5, "b" });
            TestDb.Table(m_db, "t_empty", "id INT");

            // GetRowCount and IsExistRow accept an optional WHERE text. IsExistRow also has a
            // column, value and numeric-flag form.
            Assert.Equal(2, m_db.GetRowCount("t_rows"));
            Assert.Equal(1, m_db.GetRowCount("t_rows", "id > 1"));
            Assert.True(m_db.IsExistRow("t_rows"));
            Assert.False(m_db.IsExistRow("t_empty"));
            Assert.True(m_db.IsExistRow("t_rows", "id = 5"));
            Assert.False(m_db.IsExistRow("t_rows", "id = 6"));
            Assert.True(m_db.IsExistRow("t_rows", "name", "O'Neil", false));
            Assert.True(m_db.IsExistRow("t_rows", "id", "5", true));
            // With the numeric flag, "5 OR 1=1" finds no row instead of acting as part of the
            // condition.
            Assert.False(m_db.IsExistRow("t_rows", "id", "5 OR 1=1", true));
            // IsUniq is false when a row already holds the value. The last argument narrows the
            // rows checked, so "id <> 1" leaves out O'Neil's own row.
            Assert.False(m_db.IsUniq("t_rows", "name", "O'Neil", ""));
            Assert.True(m_db.IsUniq("t_rows", "name", "O'Neil", "id <> 1"));
            // GetMaxData returns the maximum as text, and an empty string when the condition
            // matches no row.
            Assert.Equal("5", m_db.GetMaxData("t_rows", "id"));
            Assert.Equal("", m_db.GetMaxData("t_rows", "id", "id > 5"));
        }

        [Fact]
        public void MakeKeys()
        {
            TestDb.Table(m_db, "t_keys", "id INT AUTO_INCREMENT PRIMARY KEY, seq INT, code VARCHAR(10)",
                new object[] { null, 3, "0007" }, new object[] { null, 9, "AB12" }, new object[] { null, 1, "12345" });

            // GetNextSeq gives the maximum plus one over the matching rows. Seq values 3, 9 and 1
            // give 10; under seq < 5 the maximum 3 gives 4; and with no match the result is 1.
            Assert.Equal(10, m_db.GetNextSeq("t_keys", "seq"));
            Assert.Equal(4, m_db.GetNextSeq("t_keys", "seq", "seq < 5"));
            Assert.Equal(1, m_db.GetNextSeq("t_keys", "seq", "seq > 100"));
            // Codes of the given width are numbered and zero-padded: at width 4 the next after
            // 0007 is 0008. At width 3, where no code has that width, numbering starts at 001.
            Assert.Equal("0008", m_db.GetNextCodeNum("t_keys", "code", 4));
            Assert.Equal("001", m_db.GetNextCodeNum("t_keys", "code", 3));

            int ret = 0;
            // With 9 as the fourth argument, the next value 10 is refused: -1 comes back with a
            // message naming t_keys.seq.
            var shown = Dialogs.Answer(() => ret = m_db.GetNextSeq("t_keys", "seq", "", 9));
            Assert.Equal(-1, ret);
            Assert.Contains("t_keys.seq", shown.Single().Text);

            m_db.ExecuteNonQuery("INSERT INTO t_keys (seq) VALUES (0)");
            // Table inserted three rows with NULL ids, so AUTO_INCREMENT gives this fourth row id
            // 4.
            Assert.Equal(4, m_db.GetLastInsertID());
        }

        [Fact]
        public void Schema()
        {
            TestDb.Table(m_db, "t_schema", "id INT");

            Assert.True(m_db.IsExistTable("t_schema"));
            Assert.False(m_db.IsExistTable("t_none"));
            Assert.False(m_db.IsExistColumn("t_schema", "memo"));
            // AddColumn takes a type, a flag, a default and a comment. With true as the first
            // argument, adding an existing column still returns true and leaves the column
            // unchanged: memo stays varchar(20) rather than becoming INT.
            Assert.True(m_db.AddColumn(false, "t_schema", "memo", "VARCHAR(20)", false, "'n/a'", "it's a memo"));
            Assert.True(m_db.AddColumn(true, "t_schema", "memo", "INT"));
            Assert.True(m_db.AddColumn(false, "t_schema", "qty", "INT", "0"));
            Assert.True(m_db.IsExistColumn("t_schema", "memo"));

            // GetDbSchema("Columns", table) returns the server's column rows, including
            // COLUMN_TYPE and COLUMN_COMMENT. The comment keeps its apostrophe.
            DataRow memo = m_db.GetDbSchema("Columns", "t_schema").Select("COLUMN_NAME = 'memo'").Single();
            Assert.Equal("varchar(20)", memo["COLUMN_TYPE"]);
            Assert.Equal("it's a memo", memo["COLUMN_COMMENT"]);
            m_db.ExecuteNonQuery("INSERT INTO t_schema (id) VALUES (1)");
            Assert.Equal("n/a", m_db.ExecuteScalar("SELECT memo FROM t_schema"));
            // The default given as the text "0" lands as 0 in the INT column and reads back as the
            // string "0".
            Assert.Equal("0", m_db.ExecuteScalar("SELECT qty FROM t_schema"));
        }

        [Fact]
        public void DeleteRows()
        {
            TestDb.Table(m_db, "t_del", "a INT, b INT, c INT, s VARCHAR(10)", new object[] { 1, 1, 1, "x'" },
                new object[] { 2, 1, 1, "y" }, new object[] { 3, 1, 1, "z" }, new object[] { 4, 2, 2, "w" }, new object[] { 5, 1, 1, "y" });

            // ExecuteDeleteA matches a quoted text value and ExecuteDeleteN matches numbers. Extra
            // column/value pairs or a trailing WHERE text narrow the delete, which is why a = 3
            // with b = 2 deletes nothing.
            Assert.Equal(1, m_db.ExecuteDeleteA("t_del", "s", "x'"));
            Assert.Equal(1, m_db.ExecuteDeleteA("t_del", "s", "y", "a = 5"));
            Assert.Equal(1, m_db.ExecuteDeleteN("t_del", "a", 2));
            Assert.Equal(0, m_db.ExecuteDeleteN("t_del", "a", 3, "b", 2));
            Assert.Equal(1, m_db.ExecuteDeleteN("t_del", "a", 3, "b", 1, "c", 1));
            Assert.Equal(1, m_db.ExecuteDeleteN("t_del", "b", 2, "c = 2"));
            // Each successful delete above removed one of the five rows, so none remain.
            Assert.Equal(0, m_db.GetRowCount("t_del"));
        }

        [Fact]
        public void BuildSqlText()
        {
            TestDb.Table(m_db, "t_text", "id INT, name VARCHAR(20), made DATE, memo VARCHAR(20), n2 INT");

            StringBuilder values = new StringBuilder();
            m_db.InsertAppendN(values, 1);
            // Text is quoted with single quotes and backslashes doubled, and everything from the
            // NUL character on is dropped. For example, a'b\c followed by NUL and d becomes
            // 'a''b\\c'.
            m_db.InsertAppendA(values, "a'b\\c\0d");
            m_db.InsertAppendD(values, "2024-02-29");
            m_db.InsertAppendA(values, null);
            m_db.InsertAppendN(values, null);
            // Values are joined by commas, and a null text or number is written as null.
            Assert.Equal("1,'a''b\\\\c','2024-02-29',null,null", values.ToString());
            Assert.Equal(1, m_db.ExecuteNonQuery("INSERT INTO t_text VALUES (" + values + ")"));
            // MySQL reads the doubled backslash as one, so the stored name is a'b\c with nothing
            // after the NUL.
            Assert.Equal("a'b\\c", m_db.ExecuteScalar("SELECT name FROM t_text"));

            StringBuilder set = new StringBuilder();
            m_db.UpdateAppendN(set, "id", 2);
            m_db.UpdateAppendA(set, "memo", "m'");
            m_db.UpdateAppendD(set, "made", new DateTime(2024, 3, 1));
            // The update builders write column=value pairs joined by commas, with a DateTime
            // written as 'yyyy-MM-dd'.
            Assert.Equal("id=2,memo='m''',made='2024-03-01'", set.ToString());
            Assert.Equal(1, m_db.ExecuteNonQuery("UPDATE t_text SET " + set));

            DataRow row = m_db.GetDataRow("t_text", "id", "2", true);
            row["name"] = "n";
            set.Clear();
            // The DataRow overloads read the value from the row. An optional second name reads a
            // different column than the one set, so memo gets row["name"] = n and n2 gets
            // row["id"] = 2.
            m_db.UpdateAppendA(set, row, "name");
            m_db.UpdateAppendA(set, row, "memo", "name");
            m_db.UpdateAppendD(set, row, "made");
            m_db.UpdateAppendN(set, row, "n2", "id");
            m_db.UpdateAppendN(set, row, "id");
            Assert.Equal("name='n',memo='n',made='2024-03-01',n2=2,id=2", set.ToString());
            Assert.Equal(1, m_db.ExecuteNonQuery("UPDATE t_text SET " + set));
            Assert.Equal("n", m_db.GetDataRow("t_text", "n2", "2", true)["memo"]);

            // MakeSqlLimit caps the result at 1 row even around a UNION ALL that would otherwise
            // return 2.
            Assert.Equal(1, m_db.GetDataTable(m_db.MakeSqlLimit("SELECT * FROM t_text UNION ALL SELECT * FROM t_text", 1)).Rows.Count);
        }

        [Fact]
        public void DataTableHelpers()
        {
            TestDb.Table(m_db, "t_item", "id INT, name VARCHAR(20)", new object[] { 1, "a" }, new object[] { 2, "b" });
            TestDb.Table(m_db, "t_price", "id INT, price INT", new object[] { 2, 200 });
            DataTable items = m_db.GetDataTable("SELECT * FROM t_item ORDER BY id");
            DataTable prices = m_db.GetDataTable("SELECT * FROM t_price");

            DataRow lost = null;
            // Without a primary key on the table, DataRowOverwrite returns null with a message
            // mentioning PrimaryKey.
            var shown = Dialogs.Answer(() => lost = m_db.DataRowOverwrite(items.NewRow(), items));
            Assert.Null(lost);
            Assert.Contains("PrimaryKey", shown.Single().Text);

            m_db.CreateTablePrimaryKey(items, "id");
            m_db.CreateTablePrimaryKey(prices, "id");
            DataRow changed = items.NewRow();
            changed["id"] = 1;
            changed["name"] = "z";
            // With the key set, it finds the row with the same id, copies the new values into it
            // and returns that existing row.
            Assert.Same(items.Rows[0], m_db.DataRowOverwrite(changed, items));
            Assert.Equal("z", items.Rows[0]["name"]);

            // JoinTwoTables adds the listed columns from the second table, matched on id. Rows
            // with no match get DBNull.
            m_db.JoinTwoTables(items, prices, "id", new[] { "price" });
            Assert.Equal(DBNull.Value, items.Rows[0]["price"]);
            Assert.Equal(200, items.Rows[1]["price"]);

            // Deleting by key returns true once and false after the row is gone.
            Assert.True(m_db.DataRowDelete(items, 2));
            Assert.False(m_db.DataRowDelete(items, 2));
            Assert.Equal(1, items.Rows.Count);
            Assert.Equal(string.Empty, m_db.GetDbNotNullValue(typeof(string)));
            Assert.Equal(0.0, m_db.GetDbNotNullValue(typeof(double)));
            Assert.Equal(DBNull.Value, m_db.GetDbNotNullValue(typeof(int)));
        }

        [Fact]
        public void ConnectedUsers()
        {
            // The other connection opens with Pooling=false so it starts a new server connection
            // instead of reusing a pooled one. That makes the count rise by exactly one while it
            // is open.
            int before = m_db.GetConnectUsersCount(0);
            DbMySQL other = new DbMySQL();
            other.OpenDB(m_db.DbHost, m_db.DbName, m_db.DbUser, TestDb.Setting("SYVEZO_DB_PASSWORD", "syvezo"), ";Pooling=false");

            Assert.True(before >= 1);
            Assert.Equal(before + 1, m_db.GetConnectUsersCount(0));
            other.CloseDB();
        }
    }
}
