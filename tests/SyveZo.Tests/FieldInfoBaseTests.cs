using SyveZo.DB;
using Xunit;

namespace SyveZo.Tests
{
    public class FieldInfoBaseTests
    {
        [Fact]
        public void SqlEqualForNumbersAndText()
        {
            // Checks GetSqlEqual: a numeric field writes a numeric value unquoted (007 becomes 7)
            // but quotes text, a text field quotes and doubles single quotes, and false gives <>.
            FieldInfoBase qty = new FieldInfoBase("qty", true);
            FieldInfoBase name = new FieldInfoBase("name", false);

            Assert.Equal("qty = 7", qty.GetSqlEqual("007", true));
            Assert.Equal("qty <> 'x''1'", qty.GetSqlEqual("x'1", false));
            Assert.Equal("name = 'O''Neil'", name.GetSqlEqual("O'Neil", true));
            Assert.Equal("name <> '7'", name.GetSqlEqual("7", false));
        }
    }
}
