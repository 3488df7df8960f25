using System;
using System.IO;
using System.Net;
using System.Net.Mail;
using System.Text;
using System.Windows.Forms;

namespace SyveZo.Email
{
    public static class EmailUtil
    {
        private const string SMTP_SERVER = "http://schemas.microsoft.com/cdo/configuration/smtpserver";
        private const string SMTP_SERVER_PORT = "http://schemas.microsoft.com/cdo/configuration/smtpserverport";
        private const string SEND_USING = "http://schemas.microsoft.com/cdo/configuration/sendusing";
        private const string SMTP_USE_SSL = "http://schemas.microsoft.com/cdo/configuration/smtpusessl";
        private const string SMTP_AUTHENTICATE = "http://schemas.microsoft.com/cdo/configuration/smtpauthenticate";
        private const string SEND_USERNAME = "http://schemas.microsoft.com/cdo/configuration/sendusername";
        private const string SEND_PASSWORD = "http://schemas.microsoft.com/cdo/configuration/sendpassword";

        /// <summary>
        /// COM로 구성된 메일보내기.
        /// 사용예: Email.EmailUtil.CreateCDOClient("smtp.naver.com", 587, true, @"ID", "PW", "본인메일주소(ID포함)", "보낼사람주소(이메일)", "본문내용", "제목", new string[] {"파일명", "파일명", ...});
        /// </summary>
        /// <param name="host">
        /// 보내는 메일서버의 SMTP주소. 예: "smtp.gmail.com"</param>
        /// <param name="port">
        /// SMTP서버의 통신포트. 보통 예: 25</param>
        /// <param name="useSsl">
        /// SSL 접속여부. 구글 Gmail에서는 TRUE처리해야 한다.</param>
        /// <param name="userid">
        /// 로그인 아이디. 예: "apple@example.com"</param>
        /// <param name="userpwd">
        /// 로그인 비빌번호.</param>
        /// <param name="fromAddress">
        /// 보내는 사람 이메일 주소. 예: "apple@example.com"</param>
        /// <param name="toAddress">
        /// 받는 사람 이메일 주소. 예: "apple@example.com"</param>
        /// <param name="body">
        /// 메일 본문.</param>
        /// <param name="subject">
        /// 메일 제목.</param>
        /// <param name="files">
        /// 첨부파일 목록. 배열을 이용.</param>
        /// <returns></returns>
        public static bool CreateCDOClient(string host, int port, bool useSsl, string userid, string userpwd, string fromAddress, string toAddress, string body, string subject, string[] files)
        {
            try
            {
                CDO.Message mMsg = (CDO.Message)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("CD000001-8B95-11D1-82DB-00C04FB1625D")));
                ADODB.Fields mField = mMsg.Configuration.Fields;
                ADODB.Field oField = mField[SEND_USING];

                oField.Value = CDO.CdoSendUsing.cdoSendUsingPort;
                oField = mField[SMTP_SERVER];
                oField.Value = host;
                oField = mField[SMTP_SERVER_PORT];
                oField.Value = port;
                oField = mField[SMTP_USE_SSL];
                oField.Value = useSsl;
                oField = mField[SMTP_AUTHENTICATE];
                oField.Value = 1;
                oField = mField[SEND_USERNAME];
                oField.Value = userid;
                oField = mField[SEND_PASSWORD];
                oField.Value = userpwd;
                mField.Update();

                mMsg.Subject = subject;
                mMsg.From = fromAddress;
                mMsg.To = toAddress;
                mMsg.TextBody = body;

                for (int i = 0; files != null && i < files.Length; ++i)
                {
                    if (files[i] == null) { continue; }

                    if (File.Exists(files[i]) == false) { continue; }
                    mMsg.AddAttachment(files[i], null, null);
                }

                mMsg.Send();
            }
            catch (Exception ex)
            {
                MsgBox.ShowError(ex.Message);
                return false;
            }

            return true;
        }



        /// <summary>
        /// .NET으로 구성된 메일보내기
        /// 사용예: SmtpClient smtp = Email.EmailUtil.CreateSmtp("smtp.naver.com", 587, true, @"ID", "PW");
        /// </summary>
        /// <param name="host">
        /// 보내는 메일서버의 SMTP주소. 예: "smtp.gmail.com"</param>
        /// <param name="port">
        /// SMTP서버의 통신포트. 보통 예: 25</param>
        /// <param name="useSSL">
        /// SSL 접속여부. 구글 Gmail에서는 TRUE처리해야 한다.</param>
        /// <param name="userid">
        /// 로그인 아이디. 예: "apple@example.com"</param>
        /// <param name="userpwd">
        /// 로그인 비빌번호.</param>
        /// <returns></returns>
        public static SmtpClient CreateSmtp(string host, int port, bool useSSL, string userid, string userpwd)
        {
            SmtpClient smtp = new SmtpClient(host);

            smtp.Port = port;
            smtp.UseDefaultCredentials = false;
            smtp.EnableSsl = useSSL;
            smtp.DeliveryMethod = SmtpDeliveryMethod.Network;
            smtp.Timeout = 20000;
            smtp.Credentials = new NetworkCredential(userid, userpwd);

            return smtp;
        }

        /// <summary>
        /// .NET으로 구성된 메일보내기
        /// 사용예: MailMessage msg = Email.EmailUtil.CreateMsg("apple@example.com", "apple", "banana@example.com", "banana", null, "test", "boby", false, new string[1] {"C:\\a.txt"});
        /// </summary>
        /// <param name="fromAddress">
        /// 보내는 사람 이메일 주소. 예: "apple@example.com"</param>
        /// <param name="fromName">
        /// 보내는 사람 이름. 예: "apple"</param>
        /// <param name="toAddress">
        /// 받는 사람 이메일 주소. 예: "banana@example.com"</param>
        /// <param name="toName">
        /// 받는 사람 이름. 예: "banana"</param>
        /// <param name="bccAddress">
        /// 숨은 참조 이메일 주소. 빈값이면 생략.</param>
        /// <param name="subject">
        /// 메일 제목.</param>
        /// <param name="body">
        /// 메일 본문.</param>
        /// <param name="isHtml">
        /// html 포맷으로 보낼지 여부. false면 text포맷이다.</param>
        /// <param name="files">
        /// 첨부파일 목록. 배열을 이용.</param>
        /// <returns></returns>
        public static MailMessage CreateMsg(string fromAddress, string fromName, string toAddress, string toName, string bccAddress, string subject, string body, bool isHtml, string[] files)
        {
            MailMessage mailMsg = new MailMessage();
            mailMsg.From = new MailAddress(fromAddress, fromName);
            mailMsg.To.Add(new MailAddress(toAddress, toName));

            if (string.IsNullOrEmpty(bccAddress) == false)
                mailMsg.Bcc.Add(new MailAddress(bccAddress));

            mailMsg.Subject = subject;
            mailMsg.SubjectEncoding = System.Text.Encoding.Default;
            mailMsg.Body = body;
            mailMsg.IsBodyHtml = isHtml;
            mailMsg.BodyEncoding = System.Text.Encoding.UTF8;

            if (files != null && files.Length > 0)
            {
                Attachment attachmentFile;

                for (int i = 0; i < files.Length; i++)
                {
                    if (string.IsNullOrEmpty(files[i])) continue;

                    attachmentFile = new Attachment(files[i]);
                    mailMsg.Attachments.Add(attachmentFile);
                }
            }

            return mailMsg;
        }


        /// <summary>
        /// .NET으로 구성된 메일보내기
        /// 사용예: Email.EmailUtil.SendMail(msg, smtp).
        /// </summary>
        /// <param name="mailMsg">
        /// 보낼 MailMessage instance.</param>
        /// <param name="smtp">
        /// 전송에 사용할 SMTPClient instance.</param>
        /// <returns></returns>
        public static bool SendMail(MailMessage mailMsg, SmtpClient smtp)
        {
            int i;
            try
            {
                smtp.Send(mailMsg);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + string.Format("\nType: {0}", ex.GetType().Name) +
                    "\n\n메일 전송 오류가 발생했습니다. 주요 오류 원인은 아래와 같으니 확인바랍니다." +
                    string.Format("\n1. 내컴퓨터 이름이 한글인 경우, 메일전송이 되지 않습니다.(내컴퓨터명:{0})", GetMyComputerName()) +
                    "\n2. SMTP설정의 아이디와 비밀번호가 잘못된 경우 메일전송이 되지 않습니다.\n3. 네이버 SMTP를 사용하는 경우 포트(PORT)번호를 465 대신 587을 사용해보기 바랍니다.",
                    "메일 전송 오류",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            finally
            {
                for (i = 0; i < mailMsg.Attachments.Count; i++)
                {
                    mailMsg.Attachments[i].ContentStream.Close();
                }
            }

            return true;
        }

        private static string GetMyComputerName()
        {
            string sComputerName = "";
            try
            {
                sComputerName = Environment.MachineName;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "내컴퓨명 구하기 실패!");
                sComputerName = "(알 수 없음)";
            }

            return sComputerName;
        }
    }
}
