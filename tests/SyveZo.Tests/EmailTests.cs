/*
 * Sends mail through EmailUtil to a netDumbster SMTP server on a free loopback port and checks the
 * sender, recipient, BCC, subject, body and attachment as received. A second test sends to a port
 * with no server and expects false and a "메일 전송 오류" error box.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using netDumbster.smtp;
using SyveZo.Email;
using Xunit;

namespace SyveZo.Tests
{
    public class EmailTests
    {
        private static int FreePort()
        {
            // Port 0 makes the OS pick an unused port, which is read back and then released for
            // the test to use.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        [Fact]
        public void SendMailWithBccAndAttachment()
        {
            int port = FreePort();
            string file = Path.Combine(Path.GetTempPath(), "syvezo_report.txt");
            File.WriteAllText(file, "report body");

            using (SimpleSmtpServer server = SimpleSmtpServer.Start(port))
            {
                // The arguments run: from address, from name, to address, to name, BCC address,
                // subject, body, a flag, and then the attachment paths.
                var msg = EmailUtil.CreateMsg("apple@example.com", "apple", "banana@example.com", "banana", "cherry@example.com",
                    "monthly report", "see attached", false, new[] { file, null });
                msg.Attachments[0].ContentId = "report";    // Mono 에서는 ContentId 가 없으면 netDumbster 가 첨부를 읽지 못함
                Assert.True(EmailUtil.SendMail(msg, EmailUtil.CreateSmtp("localhost", port, false, "apple", "pw")));

                SmtpMessage mail = server.ReceivedEmail.Single();
                Assert.Equal("apple@example.com", mail.FromAddress.Address);
                Assert.Equal("banana@example.com", mail.ToAddresses.Single().Address);
                Assert.Equal("cherry@example.com", mail.BccAddresses.Single().Address);
                Assert.Equal("monthly report", mail.Subject);
                Assert.Contains("see attached", mail.MessageParts[0].BodyData);
                Assert.Contains("filename=syvezo_report.txt", mail.MessageParts[1].HeaderData);
                Assert.Equal("report body", mail.MessageParts[1].BodyData);
            }
        }

        [Fact]
        public void SendToNoServerFails()
        {
            bool sent = true;
            var msg = EmailUtil.CreateMsg("apple@example.com", "apple", "banana@example.com", "banana", null, "s", "b", false, null);
            // After FreePort's listener stops nothing listens on that port, so the connection
            // fails and SendMail shows its error box and returns false.
            var shown = Dialogs.Answer(() => sent = EmailUtil.SendMail(msg, EmailUtil.CreateSmtp("localhost", FreePort(), false, "apple", "pw")));

            Assert.False(sent);
            Assert.Equal("메일 전송 오류", shown.Single().Caption);
        }
    }
}
