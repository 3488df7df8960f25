/*
 * Provides shared test helpers. Dialogs.Answer runs an action while a WinForms timer finds each
 * Mono message box it opens, reads its text, caption and default button from private fields, and
 * closes it with a chosen answer. TestDb opens a throwaway SqlCe file or a MariaDB from
 * environment settings and builds tables filled through parameters. Parallel test runs are
 * switched off for the whole assembly, because the open-form scan and the fixed table names are
 * shared across tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using SyveZo.DB;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SyveZo.Tests
{
    /// <summary>
    /// 실행 중 뜬 메시지박스(Mono 의 MessageBoxForm)를 읽고 _answer 로 닫음
    /// </summary>
    internal static class Dialogs
    {
        public static List<(string Text, string Caption, MessageBoxDefaultButton Default)> Answer(Action _action, DialogResult _answer = DialogResult.OK)
        {
            var shown = new List<(string, string, MessageBoxDefaultButton)>();
            var closed = new HashSet<Form>();

            // A WinForms timer ticks only while a message loop runs, and a modal message box
            // inside _action supplies one. When no box is shown the timer never fires and the list
            // stays empty.
            using (Timer timer = new Timer { Interval = 50 })
            {
                timer.Tick += (s, e) =>
                {
                    // OpenForms is copied with ToList so that forms closing during the loop do not
                    // change the collection being walked.
                    foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                    {
                        // closed.Add is false for a form already handled, so a box still visible
                        // on a later tick is not recorded twice.
                        if (form.GetType().Name != "MessageBoxForm" || !form.Visible || !closed.Add(form)) continue;

                        shown.Add(((string)Field(form, "msgbox_text"), form.Text, (MessageBoxDefaultButton)Field(form, "msgbox_default")));
                        // Setting DialogResult on a modal form closes it, and that value becomes
                        // what MessageBox.Show returns.
                        form.DialogResult = _answer;
                    }
                };
                timer.Start();
                _action();
            }

            return shown;
        }

        private static object Field(Form _form, string _name)
        {
            // If the form type has no such field, GetField gives null and GetValue throws.
            return _form.GetType().GetField(_name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(_form);
        }
    }

    /// <summary>
    /// 테스트용 DB: 임시폴더의 SqlCe 파일, 또는 README 의 환경변수가 가리키는 MariaDB
    /// </summary>
    internal static class TestDb
    {
        public static DbSqlCe NewSqlCe()
        {
            // A new GUID per call gives each test its own database file.
            string file = Path.Combine(Path.GetTempPath(), "syvezo_" + Guid.NewGuid().ToString("N") + ".sdf");
            DbSqlCe db = new DbSqlCe();
            Assert.True(db.CreateDB(file, true));
            Assert.True(db.OpenDB(file, "", "", ""));
            return db;
        }

        public static DbMySQL NewMySql()
        {
            DbMySQL db = new DbMySQL();
            Assert.True(db.OpenDB(Setting("SYVEZO_DB_HOST", "localhost"), Setting("SYVEZO_DB_NAME", "syvezo_test"),
                Setting("SYVEZO_DB_USER", "syvezo"), Setting("SYVEZO_DB_PASSWORD", "syvezo")));
            return db;
        }

        /// <summary>
        /// 테이블을 새로 만들고 _rows 를 파라미터로 넣음 (_columns: "id INT, name VARCHAR(20)")
        /// </summary>
        public static void Table(Database _db, string _table, string _columns, params object[][] _rows)
        {
            _db.ExecuteNonQuery("DROP TABLE IF EXISTS " + _table);
            Assert.Equal(0, _db.ExecuteNonQuery("CREATE TABLE " + _table + " (" + _columns + ")"));

            // The column names are the first word of each comma-separated definition, so "id INT,
            // name VARCHAR(20)" gives id and name.
            string[] names = _columns.Split(',').Select(c => c.Trim().Split(' ')[0]).ToArray();
            foreach (object[] row in _rows)
            {
                // Only as many columns as the row has values are named, bound as @p0, @p1 and so
                // on. For example, row {1, "O'Neil"} into t_cust builds INSERT INTO t_cust
                // (id,name) VALUES (@p0,@p1).
                string sql = string.Format("INSERT INTO {0} ({1}) VALUES ({2})", _table, string.Join(",", names.Take(row.Length)),
                    string.Join(",", row.Select((v, i) => "@p" + i)));
                Assert.Equal(1, _db.ExecuteNonQuery(sql, row.Select((v, i) => _db.CreateDbParameter("@p" + i, v)).ToArray()));
            }
        }

        public static string Setting(string _name, string _default)
        {
            return Environment.GetEnvironmentVariable(_name) ?? _default;
        }
    }
}
