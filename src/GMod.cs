/*
 * Shows an exception as an error dialog with its message, throwing method and source. Callers can
 * pass a flag to suppress the dialog entirely.
 */
using System;
using System.Windows.Forms;

namespace SyveZo
{
    internal static class GMod
    {
        public static void ExceptionCommon(Exception _ex, bool _isShowMessageBox = true, string _messageBoxCaption = "")
        {
            if (_isShowMessageBox == true)
            {
                MessageBox.Show(_ex.Message + string.Format("\n\nTargetSite: {0}.{1}", _ex.TargetSite.DeclaringType, _ex.TargetSite) +
                    string.Format("\nSource: {0}", _ex.Source),
                    _messageBoxCaption, MessageBoxButtons.OK,
                                MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Always shows the dialog, using the given caption.
        /// </summary>
        public static void ExceptionCommon(Exception _ex, string _messageBoxCaption)
        {
            ExceptionCommon(_ex, true, _messageBoxCaption);
        }

    }
}
