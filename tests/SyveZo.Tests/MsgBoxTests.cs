/*
 * Checks what the MsgBox helpers and GMod.ExceptionCommon put in a message box, answering each box
 * through Dialogs.Answer: the returned DialogResult, the text, the caption and the default button.
 * The owner overloads are tested alongside the ownerless ones.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace SyveZo.Tests
{
    public class MsgBoxTests
    {
        [Fact]
        public void QuestionsReturnTheAnswerWithTheirDefaultButton()
        {
            DialogResult result = DialogResult.None;
            // Without the last flag ShowYesNo makes No the default (Button2). Passing true, as in
            // the owner call below, makes Yes the default.
            var shown = Dialogs.Answer(() => result = MsgBox.ShowYesNo("지울까요?", "삭제"), DialogResult.Yes);
            Assert.Equal(DialogResult.Yes, result);
            Assert.Equal(("지울까요?", "삭제", MessageBoxDefaultButton.Button2), shown.Single());

            using (Form owner = new Form())
            {
                shown = Dialogs.Answer(() => result = MsgBox.ShowYesNo(owner, "저장할까요?", "저장", true), DialogResult.No);
            }
            Assert.Equal(DialogResult.No, result);
            Assert.Equal(MessageBoxDefaultButton.Button1, shown.Single().Default);

            // ShowYesNoCancel makes Cancel the default (Button3), and a third argument of 2 moves
            // the default to Button2.
            shown = Dialogs.Answer(() => result = MsgBox.ShowYesNoCancel("종료할까요?"), DialogResult.Cancel);
            Assert.Equal(DialogResult.Cancel, result);
            Assert.Equal(MessageBoxDefaultButton.Button3, shown.Single().Default);
            shown = Dialogs.Answer(() => MsgBox.ShowYesNoCancel("종료할까요?", "", 2));
            Assert.Equal(MessageBoxDefaultButton.Button2, shown.Single().Default);
        }

        [Fact]
        public void NoticesShowTextAndCaption()
        {
            var shown = Dialogs.Answer(() =>
            {
                MsgBox.ShowInformation("완료", "알림");
                MsgBox.ShowExclamation("주의", "경고");
                MsgBox.ShowError("실패", "오류");
                using (Form owner = new Form())
                {
                    MsgBox.ShowInformation(owner, "완료2");
                    MsgBox.ShowExclamation(owner, "주의2");
                    MsgBox.ShowError(owner, "실패2", "오류2");
                }
            });

            // When no caption is passed, the box shows an empty caption.
            Assert.Equal(new[] { "완료/알림", "주의/경고", "실패/오류", "완료2/", "주의2/", "실패2/오류2" }, shown.Select(s => s.Text + "/" + s.Caption));
        }

        [Fact]
        public void ExceptionCommonShowsTheException()
        {
            Exception ex = null;
            try
            {
                int.Parse("x");
            }
            catch (Exception caught)
            {
                ex = caught;
            }

            var shown = Dialogs.Answer(() =>
            {
                // The caption overload shows the exception message followed by details that
                // include a TargetSite line. The call with false shows no box, since exactly one
                // box is recorded.
                GMod.ExceptionCommon(ex, "입력 오류");
                GMod.ExceptionCommon(ex, false);
            });

            Assert.Equal("입력 오류", shown.Single().Caption);
            Assert.StartsWith(ex.Message, shown.Single().Text);
            Assert.Contains("TargetSite: ", shown.Single().Text);
        }
    }
}
