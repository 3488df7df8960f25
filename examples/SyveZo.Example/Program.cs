/*
 * Runs the database layer end to end. With a host argument it connects to MySQL/MariaDB using
 * environment settings; otherwise it creates and opens a SqlCe file in the temp folder. Then,
 * through the shared Database type, it recreates a table, inserts two rows with parameters, reads
 * them back ordered by id and prints them. The exit code is 1 when connecting fails and 0 after a
 * full run.
 */
using System;
using System.Data;
using System.IO;
using SyveZo.DB;

namespace SyveZo.Example
{
    /// <summary>
    /// 사용예: 인자 없이 실행하면 임시폴더의 SqlCe 파일, 호스트를 주면 MariaDB(SYVEZO_DB_NAME/USER/PASSWORD)에 연결.
    /// 테이블을 만들고 두 행을 넣은 뒤 다시 읽어 출력한다.
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] _args)
        {
            Database db;
            bool opened;

            if (_args.Length > 0)
            {
                db = new DbMySQL();
                opened = db.OpenDB(_args[0], Setting("SYVEZO_DB_NAME", "syvezo_test"),
                    Setting("SYVEZO_DB_USER", "syvezo"), Setting("SYVEZO_DB_PASSWORD", "syvezo"));
            }
            else
            {
                string file = Path.Combine(Path.GetTempPath(), "syvezo_example.sdf");
                DbSqlCe ce = new DbSqlCe();
                db = ce;
                // CreateDB has to succeed first so OpenDB has a file to open. The && skips OpenDB
                // when creation fails, which leaves opened false.
                opened = ce.CreateDB(file, true) && ce.OpenDB(file, "", "", "");
            }

            if (!opened) return 1;

            db.ExecuteNonQuery("DROP TABLE IF EXISTS example_item");
            db.ExecuteNonQuery("CREATE TABLE example_item (id INT, name VARCHAR(50), made DATE)");

            // The apostrophe in the second name reaches the database as a parameter value, so the
            // SQL text needs no escaping for it.
            foreach (string name in new[] { "사과", "O'Neil" })
            {
                db.ExecuteNonQuery("INSERT INTO example_item (id, name, made) VALUES (@id, @name, @made)", new[]
                {
                    db.CreateDbParameter("@id", db.GetNextSeq("example_item", "id")),
                    db.CreateDbParameter("@name", name),
                    db.CreateDbParameter("@made", DateTime.Today)
                });
            }

            foreach (DataRow row in db.GetDataTable("SELECT id, name, made FROM example_item ORDER BY id").Rows)
            {
                // Convert.ToDateTime accepts both a DateTime and a date string, so the yyyy-MM-dd
                // format works with either kind of value from the provider.
                Console.WriteLine("{0}\t{1}\t{2:yyyy-MM-dd}", row["id"], row["name"], Convert.ToDateTime(row["made"]));
            }

            db.CloseDB();
            return 0;
        }

        private static string Setting(string _name, string _default)
        {
            // An unset variable gives null and falls back to the default, but a variable set to an
            // empty string is kept as empty.
            return Environment.GetEnvironmentVariable(_name) ?? _default;
        }
    }
}
