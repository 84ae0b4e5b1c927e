// Replaces the third-party e-mail plugin SimpleEmailSender: sends through System.Net.Mail; SIMPLE_EMAIL_SMTP (host:port) replaces the server the code names.
using System;
using System.ComponentModel;
using System.Net;
using System.Net.Mail;

/// <summary>
/// Sends an e-mail with one attachment through SMTP, in the background; the callback gets the
/// outcome. When the environment variable SIMPLE_EMAIL_SMTP is set (host:port), that server is
/// used instead of the one in emailSettings, without login or TLS (a server on this machine).
/// </summary>
public class SimpleEmailSender {

    public class EmailSettings {
        public string STMPClient;
        public int SMTPPort;
        public string UserName;
        public string UserPass;
    }

    public static EmailSettings emailSettings = new EmailSettings();

    public static void Send(string to, string subject, string body, string attachmentPath, AsyncCompletedEventHandler callback) {
        SmtpClient client;
        string server = Environment.GetEnvironmentVariable("SIMPLE_EMAIL_SMTP");
        if (!string.IsNullOrEmpty(server)) {
            int colon = server.LastIndexOf(':');
            client = new SmtpClient(server.Substring(0, colon), int.Parse(server.Substring(colon + 1)));
        } else {
            client = new SmtpClient(emailSettings.STMPClient, emailSettings.SMTPPort);
            client.EnableSsl = true;
            client.Credentials = new NetworkCredential(emailSettings.UserName, emailSettings.UserPass);
        }

        MailMessage message = new MailMessage(emailSettings.UserName, to, subject, body);
        if (!string.IsNullOrEmpty(attachmentPath))
            message.Attachments.Add(new Attachment(attachmentPath));

        client.SendCompleted += (sender, e) => {
            message.Dispose();
            client.Dispose();
            if (callback != null)
                callback(sender, e);
        };
        client.SendAsync(message, null);
    }
}
