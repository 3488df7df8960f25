/*
 * Checks that the ElvevanFunc page helpers open the expected URL after a confirmation dialog, and
 * tests the company-name alias and string repeat helpers.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace SyveZo.Tests
{
    public class WebPageTests
    {
        /// <summary>
        /// 브라우저 대체 구현(stubs/IEXPLORE.EXE)이 받은 URL 목록
        /// </summary>
        private static string Opened(Action _open, DialogResult _answer = DialogResult.Yes)
        {
            // A fresh temp path per call, passed through SYVEZO_BROWSER_LOG, keeps each check from
            // reading another call's URL.
            string log = Path.Combine(Path.GetTempPath(), "syvezo_browser_" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("SYVEZO_BROWSER_LOG", log);
            Dialogs.Answer(_open, _answer);

            // Polls up to 50 times at 100 ms, about 5 seconds, since the file may appear after the
            // call returns; no file means null, as when the dialog is answered No.
            for (int i = 0; i < 50 && !File.Exists(log); i++) Thread.Sleep(100);
            return File.Exists(log) ? File.ReadAllText(log).Trim() : null;
        }

        [Fact]
        public void PagesOpenInTheBrowser()
        {
            Assert.Equal("http://localhost/help?a=1", Opened(() => ElvevanFunc.GoWebPage("http://localhost/help?a=1")));
            Assert.Equal("http://vendor.example/support.php", Opened(ElvevanFunc.GoRemoteAS));
            Assert.Equal("http://vendor.example", Opened(ElvevanFunc.GoHomePage));
        }

        [Fact]
        public void AnsweringNoOpensNothing()
        {
            Assert.Null(Opened(ElvevanFunc.GoHomePage, DialogResult.No));
        }

        [Fact]
        public void NamesAndRepeats()
        {
            // The alias drops the (주), ㈜ and (유) markers, but a name that is only a marker comes
            // back unchanged.
            Assert.Equal("한빛상사", ElvevanFunc.GetCompNameAlias("(주)한빛상사"));
            Assert.Equal("한빛", ElvevanFunc.GetCompNameAlias("㈜한빛(유)"));
            Assert.Equal("(주)", ElvevanFunc.GetCompNameAlias("(주)"));
            Assert.Equal("AAAAA", ElvevanFunc.StrDup(5, "A"));
            Assert.Equal("■□■□", ElvevanFunc.StrDup(2, "■□"));
            Assert.Equal("", ElvevanFunc.StrDup(0, "A"));
        }
    }
}
