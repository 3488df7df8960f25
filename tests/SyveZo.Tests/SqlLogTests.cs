/*
 * Checks which SQL log files the database wrapper writes for each SqlLogWriteType: the full log
 * takes every statement with its result, the plain file only statements that change data, the slow
 * log only queries over the time limit, and encrypted mode writes Base64 lines. Table names and
 * markers use fresh GUIDs because the log files are per day and shared across runs.
 */
using System;
using System.IO;
using System.Linq;
using SyveZo.DB;
using Xunit;

namespace SyveZo.Tests
{
    public class SqlLogTests
    {
        /// <summary>
        /// Builds BaseDirectory/Log/SqlLog/yyyy-MM/yyyy-MM-dd plus the suffix and ".dat";
        /// Substring(0, 7) of the day string gives the month folder.
        /// </summary>
        private static string LogFile(string _suffix)
        {
            string day = DateTime.Today.ToString("yyyy-MM-dd");
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log", "SqlLog", day.Substring(0, 7), day + _suffix + ".dat");
        }

        [Fact]
        public void FullLogKeepsEveryQueryAndChangingSqlApart()
        {
            DbSqlCe db = TestDb.NewSqlCe();
            db.InitLogWriter(SqlLogWriteType.FULL_LOG, 0, false);
            string table = "log_" + Guid.NewGuid().ToString("N");

            db.ExecuteNonQuery("CREATE TABLE " + table + " (id INTEGER)");
            Assert.Equal(0, db.GetRowCount(table));

            string full = File.ReadAllText(LogFile("_full"));
            string changed = File.ReadAllText(LogFile(""));
            Assert.Contains("CREATE TABLE " + table, full);
            Assert.Contains("SELECT COUNT(*) FROM " + table + ";\t -> 0", full);
            Assert.Contains("CREATE TABLE " + table, changed);
            Assert.DoesNotContain("SELECT COUNT(*) FROM " + table, changed);
        }

        [Fact]
        public void EncryptedLogLineIsBase64WithoutTheSql()
        {
            DbSqlCe db = TestDb.NewSqlCe();
            db.InitLogWriter(SqlLogWriteType.FULL_LOG, 0, true);
            string marker = "enc_" + Guid.NewGuid().ToString("N");

            db.MsgLogWrite(marker);

            string line = File.ReadAllLines(LogFile("_full")).Last();
            Assert.DoesNotContain(marker, File.ReadAllText(LogFile("_full")));
            // The decoded bytes must come in whole 8-byte blocks, and the marker must not appear
            // anywhere in the file as plain text.
            Assert.True(Convert.FromBase64String(line).Length % 8 == 0);
        }

        [Fact]
        public void SlowLogTakesOnlyQueriesOverTheLimit()
        {
            DbMySQL db = TestDb.NewMySql();
            db.InitLogWriter(SqlLogWriteType.SLOW_LOG, 1, false);
            string fast = "SELECT '" + Guid.NewGuid().ToString("N") + "'";
            // SLEEP(1.2) keeps this query past the limit of 1 set above, while the fast query
            // returns at once, so only the slow one reaches the _slow file.
            string slow = "SELECT SLEEP(1.2), '" + Guid.NewGuid().ToString("N") + "'";

            db.ExecuteScalar(fast);
            db.ExecuteScalar(slow);

            string log = File.ReadAllText(LogFile("_slow"));
            Assert.Contains(slow, log);
            Assert.DoesNotContain(fast, log);
            Assert.False(File.Exists(LogFile("_full")) && File.ReadAllText(LogFile("_full")).Contains(slow));
        }
    }
}
