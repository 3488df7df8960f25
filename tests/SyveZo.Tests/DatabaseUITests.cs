/*
 * Exercises the DatabaseUI helpers: filling and binding search combos, building SQL filter text
 * from a search text and a search way, refusing input that cannot be searched, and checking a
 * value's uniqueness against a SqlCe table. Dialogs.Answer records and answers any message box
 * shown along the way. The expected strings fix the exact filter format of each search way.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using SyveZo.DB;
using Xunit;

namespace SyveZo.Tests
{
    public class DatabaseUITests
    {
        [Fact]
        public void FillAndBindCombos()
        {
            ComboBox ways = new ComboBox();
            DatabaseUI.FillFindOP(ways, 3);
            Assert.Equal(4, ways.Items.Count);
            Assert.StartsWith("=", (string)ways.SelectedItem);

            ComboBox keys = new ComboBox { BindingContext = new BindingContext() };
            // The last argument picks the selected item by index, so 1 selects "code" from name,
            // code and memo.
            DatabaseUI.BindFindKeyCombo(keys, new List<string> { "name", "code", "memo" }, 1);
            Assert.Equal(3, keys.Items.Count);
            Assert.Equal("code", keys.SelectedItem);
        }

        [Fact]
        public void FilterSqlForEachSearchWay()
        {
            // With no search way the text may match anywhere (%…%), and a single quote in it is
            // doubled so it stays inside the SQL literal.
            Assert.Equal("(name LIKE '%a''b%')", DatabaseUI.GetFilterSQL("name", "a'b"));
            // Comma-separated columns become OR-ed conditions. A way given together with its
            // display label still gives the starts-with pattern.
            Assert.Equal("(name LIKE 'ab%' OR memo LIKE 'ab%')", DatabaseUI.GetFilterSQL("name,memo", "ab", "s* : 검색어로 시작"));
            Assert.Equal("(name LIKE '%ab')", DatabaseUI.GetFilterSQL("name", "ab", "*s"));
            Assert.Equal("(name = 'ab' OR memo = 'ab')", DatabaseUI.GetFilterSQL("name,memo", "ab", "="));
            // The text '' stands for an empty value, so with "=" each column matches either an
            // empty string or NULL.
            Assert.Equal("(name = '' OR name IS NULL OR memo = '' OR memo IS NULL)", DatabaseUI.GetFilterSQL("name,memo", "''", "="));
            // In numeric mode the thousands separators are dropped and the number is written
            // unquoted. An empty text becomes 0.
            Assert.Equal("(qty = 1234 OR price = 1234)", DatabaseUI.GetFilterSQL("qty,price", "1,234", "=", true));
            Assert.Equal("(qty = 0)", DatabaseUI.GetFilterSQL("qty", "", "=", true));
        }

        [Fact]
        public void FilterSqlRefusesWhatItCannotSearch()
        {
            string sql = null;
            // A non-numeric text in numeric mode yields the false filter 1 <> 1 and one message
            // that quotes the input.
            var shown = Dialogs.Answer(() => sql = DatabaseUI.GetFilterSQL("qty", "12a", "=", true));
            Assert.Equal("1 <> 1", sql);
            Assert.Contains("입력값: 12a", shown.Single().Text);

            shown = Dialogs.Answer(() => sql = DatabaseUI.GetFilterSQL("name", "''", "*s*"));
            Assert.Equal("1 <> 1", sql);
            Assert.Single(shown);

            // With the fifth argument false the refusal is silent: 1 <> 1 comes back and no
            // message box is shown.
            shown = Dialogs.Answer(() => sql = DatabaseUI.GetFilterSQL("qty", "x", "=", true, false));
            Assert.Equal("1 <> 1", sql);
            Assert.Empty(shown);
        }

        [Fact]
        public void CheckUniqAgainstATable()
        {
            DbSqlCe db = TestDb.NewSqlCe();
            TestDb.Table(db, "t_cust", "id INT, name VARCHAR(20)", new object[] { 1, "O'Neil" });
            bool uniq = false;

            // The value after the key column is the key of the row being edited. "Kim" is absent,
            // and "O'Neil" with key 1 is that same row, so both count as unique.
            Assert.True(DatabaseUI.CheckUniq(db, "t_cust", "name", "Kim", "id", "0", "거래처", false));
            Assert.True(DatabaseUI.CheckUniq(db, "t_cust", "name", "O'Neil", "id", "1", "거래처", false));

            // The same name under key 0 is a duplicate. The message wraps the value in 『』, and the
            // caption names the label.
            var shown = Dialogs.Answer(() => uniq = DatabaseUI.CheckUniq(db, "t_cust", "name", "O'Neil", "id", "0", "거래처", false));
            Assert.False(uniq);
            Assert.Equal(("『O'Neil』는 이미 등록된 거래처입니다.", "동일 거래처 발견"), (shown.Single().Text, shown.Single().Caption));

            // With the flag true a duplicate asks Yes/No with No as the default (Button2).
            // Answering Yes accepts the value, and answering No, as the next call does, rejects
            // it.
            shown = Dialogs.Answer(() => uniq = DatabaseUI.CheckUniq(db, "t_cust", "name", "O'Neil", "id", "0", "거래처", true, "id > 0"), DialogResult.Yes);
            Assert.True(uniq);
            Assert.Equal(MessageBoxDefaultButton.Button2, shown.Single().Default);
            Dialogs.Answer(() => uniq = DatabaseUI.CheckUniq(db, "t_cust", "name", "O'Neil", "id", "0", "거래처", true), DialogResult.No);
            Assert.False(uniq);
        }
    }
}
