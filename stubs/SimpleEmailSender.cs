// Replaces the third-party e-mail plugin SimpleEmailSender: sends through System.Net.Mail, only to the server SIMPLE_EMAIL_SMTP (host:port) names.
using System;
using System.ComponentModel;
using System.Net.Mail;

/// <summary>
/// Sends an e-mail with one attachment through SMTP and calls the callback with the outcome. The
/// server is the one the environment variable SIMPLE_EMAIL_SMTP names (host:port, a server on this
/// machine, without login or TLS); the server in emailSettings is never contacted, so without the
/// variable the callback gets an error at once.
/// </summary>
public class SimpleEmailSender {

    public class EmailSettings {
        public string STMPClient;
        public int SMTPPort;
        public string UserName;
        public string UserPass;
    }

    public static EmailSettings emailSettings = new EmailSettings();

    /// <summary>Sends at once (10 s at most), then calls the callback on the caller's thread.</summary>
    public static void Send(string to, string subject, string body, string attachmentPath, AsyncCompletedEventHandler callback) {
        Exception error = null;
        try {
            string server = Environment.GetEnvironmentVariable("SIMPLE_EMAIL_SMTP");
            if (string.IsNullOrEmpty(server))
                throw new InvalidOperationException("SIMPLE_EMAIL_SMTP is not set: no mail server on this machine to send to");
            int colon = server.LastIndexOf(':');
            using (SmtpClient client = new SmtpClient(server.Substring(0, colon), int.Parse(server.Substring(colon + 1))))
            using (MailMessage message = new MailMessage(emailSettings.UserName, to, subject, body)) {
                client.Timeout = 10000;
                if (!string.IsNullOrEmpty(attachmentPath))
                    message.Attachments.Add(new Attachment(attachmentPath));
                client.Send(message);
            }
        } catch (Exception e) {
            error = e;
        }
        if (callback != null)
            callback(null, new AsyncCompletedEventArgs(error, false, null));
    }
}
