/*
 * Wraps MessageBox.Show in fixed button and icon combinations. Callers choose only the text, the
 * caption, an optional owner window and, for the question dialogs, which button starts focused.
 */
using System.Windows.Forms;

namespace SyveZo
{
    public static class MsgBox
    {
        public static DialogResult ShowYesNo(string text, string _caption = "", bool defaultYN = false)
        {
            MessageBoxDefaultButton nDefault;

            // defaultYN true focuses Yes (Button1), while the default false focuses No (Button2).
            // Pressing Enter therefore declines unless the caller opts in.
            if (defaultYN == true)
            {
                nDefault = MessageBoxDefaultButton.Button1;
            }
            else
            {
                nDefault = MessageBoxDefaultButton.Button2;
            }
                        
            return MessageBox.Show(text, _caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question,
                        nDefault);
        }

        /// <summary>
        /// Behaves like the ownerless overload, except that the dialog is attached to owner and
        /// shown over that window.
        /// </summary>
        public static DialogResult ShowYesNo(IWin32Window owner, string text, string _caption = "", bool defaultYN = false)
        {
            MessageBoxDefaultButton nDefault;

            if (defaultYN == true)
            {
                nDefault = MessageBoxDefaultButton.Button1;
            }
            else
            {
                nDefault = MessageBoxDefaultButton.Button2;
            }
                        
            return MessageBox.Show(owner, text, _caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question,
                        nDefault);
        }

        public static void ShowInformation(string _text , string _caption = "")
        {
            MessageBox.Show(_text, _caption, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Each owner overload of the information, exclamation and error dialogs differs from its
        /// partner only by passing _owner through.
        /// </summary>
        public static void ShowInformation(IWin32Window _owner, string _text, string _caption = "")
        {
            MessageBox.Show(_owner, _text, _caption, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        public static void ShowExclamation(string _text, string _caption = "")
        {
            MessageBox.Show(_text, _caption, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        }

        public static void ShowExclamation(IWin32Window _owner, string _text, string _caption = "")
        {
            MessageBox.Show(_owner, _text, _caption, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        }

        public static void ShowError(string _text, string _caption = "")
        {
            MessageBox.Show(_text, _caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public static void ShowError(IWin32Window _owner, string _text, string _caption = "")
        {
            MessageBox.Show(_owner, _text, _caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public static DialogResult ShowYesNoCancel(string text, string _caption = "", int _defaultYNC = 3)
        {
            MessageBoxDefaultButton nDefault;

            // 1 focuses Yes and 2 focuses No. Any other value focuses Cancel, including the
            // default 3 and out-of-range values such as 0 or 7.
            if (_defaultYNC == 1)
            {
                nDefault = MessageBoxDefaultButton.Button1;
            }
            else if (_defaultYNC == 2)
            {
                nDefault = MessageBoxDefaultButton.Button2;
            }
            else
            {
                nDefault = MessageBoxDefaultButton.Button3;
            }

            // The result is Yes, No or Cancel. Closing the dialog with Escape also returns Cancel.
            return MessageBox.Show(text, _caption, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question,
                        nDefault);

        }
    }
}
