/*
 * Exercises the DbSqlCe database wrapper end to end: each test seeds a table through TestDb.Table,
 * drives one group of helpers and asserts on what the database returns. xUnit builds a new class
 * instance for every test, so each test starts with its own m_db.
 */
using System;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using SyveZo.DB;
using Xunit;

namespace SyveZo.Tests
{
    public class SqlCeTests
    {
        private readonly DbSqlCe m_db = TestDb.NewSqlCe();

        [Fact]
        public void CreateOpenAndClose()
        {
            string file = m_db.GetDbConnection().DataSource;
            TestDb.Table(m_db, "t_keep", "id INT", new object[] { 1 });
            Assert.True(m_db.IsOpenedDB);
            m_db.CloseDB();
            Assert.False(m_db.IsOpenedDB);

            // With false, CreateDB on an existing file is expected to return false and keep the
            // data, which the row count of 1 after reopening confirms; with true below, the file
            // is recreated and t_keep is gone.
            Assert.False(m_db.CreateDB(file, false));
            Assert.True(m_db.OpenDB(file, "", "", ""));
            Assert.Equal(1, m_db.GetRowCount("t_keep"));
            m_db.CloseDB();

            Assert.True(m_db.CreateDB(file, true));
            Assert.True(m_db.OpenDB(file, "", "", ""));
            Assert.False(m_db.IsExistTable("t_keep"));
        }

        [Fact]
        public void RunSql()
        {
            TestDb.Table(m_db, "t_run", "id INT, name VARCHAR(20), qty INT");

            DbParameter qty = m_db.CreateDbParameter("@qty", Database.CommonDbType.Int32);
            // Size 3 on this VarChar parameter cuts "abcdef" to "abc", which the scalar read below
            // checks.
            DbParameter name = m_db.CreateDbParameter("@name", Database.CommonDbType.VarChar, 3);
            DbParameter id = m_db.CreateDbParameter();
            id.ParameterName = "@id";
            id.Value = 1;
            qty.Value = 7;
            name.Value = "abcdef";
            Assert.Equal(1, m_db.ExecuteNonQuery("INSERT INTO t_run VALUES (@id, @name, @qty)", new[] { id, name, qty }));
            // qty is left out for row 2, so only the UPDATE below gives it a value, and the reader
            // then sees 7 and 9 in id order.
            Assert.Equal(1, m_db.ExecuteNonQuery("INSERT INTO t_run (id, name) VALUES (@id, @name)",
                new[] { m_db.CreateDbParameter("@id", 2), m_db.CreateDbParameter("@name", "b") }));

            m_db.ExecuteNonQuery("UPDATE t_run SET qty = 9 WHERE id = 2");

            Assert.Equal("abc", m_db.ExecuteScalar("SELECT name FROM t_run WHERE id = 1"));
            Assert.True(m_db.ExecuteReader("SELECT qty FROM t_run ORDER BY id", out DbDataReader reader));
            Assert.True(reader.Read() && reader.GetInt32(0) == 7 && reader.Read() && reader.GetInt32(0) == 9);
            reader.Close();
            Assert.Equal(2, m_db.GetDataTable("SELECT * FROM t_run").Rows.Count);
            Assert.Equal("b", m_db.GetDataRow("t_run", "id", "2", true)["name"]);
            Assert.Equal(new[] { "id", "name", "qty" }, m_db.GetEmptyDataTable("t_run").Columns.Cast<DataColumn>().Select(c => c.ColumnName));
        }

        [Fact]
        public void CheckRows()
        {
            TestDb.Table(m_db, "t_rows", "id INT, name VARCHAR(20)", new object[] { 1, "O'Neil" }, new object[] { 5, "b" });

            Assert.Equal(2, m_db.GetRowCount("t_rows"));
            Assert.True(m_db.IsExistRow("t_rows"));
            Assert.True(m_db.IsExistRow("t_rows", "id > 1"));
            Assert.False(m_db.IsExistRow("t_rows", "id > 5"));
            // With the last argument true, "5.0" is expected to match id 5 as a number, while "5
            // OR 1=1" must match nothing, so the value is not taken into the condition as SQL
            // text.
            Assert.True(m_db.IsExistRow("t_rows", "id", "5.0", true));
            Assert.False(m_db.IsExistRow("t_rows", "id", "5 OR 1=1", true));
            Assert.True(m_db.IsExistRow("t_rows", "name", "O'Neil", false));
            // IsUniq is false because "O'Neil" is already stored; on the next line "id <> 1"
            // excludes that row, so the same name counts as unique.
            Assert.False(m_db.IsUniq("t_rows", "name", "O'Neil", null));
            Assert.True(m_db.IsUniq("t_rows", "name", "O'Neil", "id <> 1"));
        }

        [Fact]
        public void BackslashIsPlainText()
        {
            TestDb.Table(m_db, "t_path", "id INT, name VARCHAR(40)");
            // The value mixes a backslash, Hangul and a single quote; InsertAppendA must keep the
            // backslash as plain text, so the exact string round-trips through insert, lookup and
            // delete.
            string path = @"C:\자료\O'Neil";
            m_db.ExecuteNonQuery("INSERT INTO t_path VALUES (1, " + m_db.InsertAppendA(new System.Text.StringBuilder(), path) + ")");

            Assert.Equal(path, m_db.ExecuteScalar("SELECT name FROM t_path"));
            Assert.True(m_db.IsExistRow("t_path", "name", path, false));
            Assert.Equal(1, m_db.ExecuteDeleteA("t_path", "name", path));
        }

        [Fact]
        public void MakeKeys()
        {
            TestDb.Table(m_db, "t_keys", "seq INT, code VARCHAR(10), id INTEGER PRIMARY KEY AUTOINCREMENT",
                new object[] { 3, "0007" }, new object[] { 9, "AB12" }, new object[] { 1, "12345" });

            // Seeded seq values are 3, 9 and 1, so the next is 9 + 1 = 10; limited to seq < 5 the
            // maximum is 3, giving 4.
            Assert.Equal(10, m_db.GetNextSeq("t_keys", "seq"));
            Assert.Equal(4, m_db.GetNextSeq("t_keys", "seq", "seq < 5"));
            // Of the codes only "0007" is numeric at width 4, so the next is "0008"; "AB12" and
            // "12345" are expected not to count.
            Assert.Equal("0008", m_db.GetNextCodeNum("t_keys", "code", 4));
            // With seq > 1 only "0007" and "AB12" remain, neither a 5-digit number, so numbering
            // starts at "00001".
            Assert.Equal("00001", m_db.GetNextCodeNum("t_keys", "code", 5, "seq > 1"));

            m_db.ExecuteNonQuery("INSERT INTO t_keys (seq) VALUES (0)");
            // After the three seeded rows, this fourth row's AUTOINCREMENT id is expected to be 4.
            Assert.Equal(4, m_db.GetLastInsertID());
        }

        [Fact]
        public void SchemaAndLimit()
        {
            TestDb.Table(m_db, "t_schema", "id INT", new object[] { 1 }, new object[] { 2 }, new object[] { 3 });

            Assert.True(m_db.IsExistTable("t_schema"));
            Assert.False(m_db.IsExistTable("t_none"));
            Assert.False(m_db.IsExistColumn("t_schema", "memo"));
            // The default 'n/a' fills existing rows; the second call with true on the existing
            // column still returns true and leaves the VARCHAR column and its values unchanged.
            Assert.True(m_db.AddColumn(false, "t_schema", "memo", "VARCHAR(20)", "'n/a'"));
            Assert.True(m_db.AddColumn(true, "t_schema", "memo", "INT"));
            Assert.True(m_db.IsExistColumn("t_schema", "memo"));
            Assert.Equal("n/a", m_db.ExecuteScalar("SELECT memo FROM t_schema WHERE id = 1"));
            Assert.Equal(new[] { "id", "memo" }, m_db.GetDbSchema("COLUMNS", "t_schema").Rows.Cast<DataRow>().Select(r => r["COLUMN_NAME"]));
            Assert.Contains("t_schema", m_db.GetDbSchema("TABLES").Rows.Cast<DataRow>().Select(r => r["TABLE_NAME"]));

            // MakeSqlLimit rewrites the query to return at most 2 rows, so 2 of the 3 seeded rows
            // come back.
            Assert.Equal(2, m_db.GetDataTable(m_db.MakeSqlLimit("SELECT * FROM t_schema", 2)).Rows.Count);
        }
    }
}
