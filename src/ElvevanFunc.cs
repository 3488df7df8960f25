using System;
using System.Linq;
using System.Text;
using System.Diagnostics;
using System.Windows.Forms;

namespace SyveZo
{
    public static class ElvevanFunc
    {
        /// <param name="sURL">
        /// 열 웹페이지 HTML의 주소.</param>
        /// <param name="sQuestionMsg">
        /// 웹페이지 열기전 물어볼 질문 메시지. 건너 뛰려면 "" 처리.</param>
        public static void GoWebPage(string sURL, string sQuestionMsg = "")
        {
            if (!sQuestionMsg.Equals("") && MessageBox.Show(sQuestionMsg, "웹페이지 열기",
                                                            MessageBoxButtons.YesNo,
                                                            MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.No)
            {
                return;
            }

            Process.Start("IEXPLORE.EXE", sURL);
        }


        /// <summary>
        /// 원격지원 서비스 웹페이지 열기
        /// </summary>
        public static void GoRemoteAS()
        {
            GoWebPage("http://vendor.example/support.php", "원격지원서비스를 실행하시겠습니까?");
        }

        /// <summary>
        /// 고객지원센터 홈페이지 열기.
        /// </summary>
        public static void GoHomePage()
        {
            GoWebPage("http://vendor.example", "고객지원센터 홈페이지로 이동하시겠습니까?");
        }

        /// <summary>
        /// 회사이름에서 (주), (유), ㈜ 문자가 있다면 제거하여 반환.
        /// </summary>
        public static string GetCompNameAlias(string CompName)
        {
            string str = CompName.Replace("(주)", "").Replace("(유)", "").Replace("㈜", "");
            if (str.Equals("")) return CompName;

            return str;
        }

        //문자열 반복함수 Stringstuff which was Mid$ (String$(count,s), Len(s), 1)
        // StrDup(5, "A")   // returns "AAAAA"
        // nUsage = StrDup(nLenUsageT, "■")
        public static string StrDup(int count, string s)
        {
            if (!string.IsNullOrEmpty(s) && count > 0)
            {
                if (s.Length > 1)
                {
                    StringBuilder sb = new StringBuilder(s.Length * count);

                    for (int i = 0; i <= count - 1; i++)
                        sb.Append(s);
                    return sb.ToString();
                }
                else
                    return new String(Convert.ToChar(s), count);
            }
            else
                return String.Empty;
        }
    }

}
