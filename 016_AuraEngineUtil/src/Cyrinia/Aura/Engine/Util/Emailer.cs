/*
 * Builds one mail message from an EmailerStruct and sends it over SMTP in a single blocking call,
 * keeping no state between calls. MailTo fills the sender, recipient and reply-to from the struct
 * and puts the local date in the subject. The body lists the struct's fields, each preceded by a
 * string from StateCodeSource.aho, with the aho(32675) string between fields. After a two-second
 * wait, it sets up an SmtpClient with a credential made from the three PasswordPart methods and
 * sends the message.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Net;
using System.Net.Mail;
using System.Threading;

namespace Cyrinia.Aura.Engine.Util;

[ExcludeFromCodeCoverage]
public sealed class Emailer
{
    public void MailTo(EmailerStruct emailerStruct)
    {
        var mailMessage = new MailMessage
        {
            From = new MailAddress(emailerStruct.From)
        };
        // The subject is the local date in the current culture's short format, then an aho string,
        // then the sender address.
        mailMessage.Subject =
            DateTime.Now.ToShortDateString() + StateCodeSource.aho(32663) + emailerStruct.From;
        // MailAddress throws on a null, empty or malformed string, so To, From and ReplyTo must
        // all hold valid addresses before anything is sent.
        mailMessage.To.Add(new MailAddress(emailerStruct.To));
        mailMessage.ReplyToList.Add(new MailAddress(emailerStruct.ReplyTo));
        // HasPremium is a bool and appears as "True" or "False"; the caller's free-text Body comes
        // last, after all the fields.
        mailMessage.Body =
            StateCodeSource.aho(32659) + emailerStruct.ReplyTo +
            StateCodeSource.aho(32675) + StateCodeSource.aho(32700) + emailerStruct.Version +
            StateCodeSource.aho(32675) + StateCodeSource.aho(32589) + emailerStruct.LicenseId +
            StateCodeSource.aho(32675) + StateCodeSource.aho(32576) + emailerStruct.Edition +
            StateCodeSource.aho(32675) + StateCodeSource.aho(32602) + emailerStruct.EditionFlag +
            StateCodeSource.aho(32675) + StateCodeSource.aho(32619) + emailerStruct.EditionPackage +
            StateCodeSource.aho(32675) + StateCodeSource.aho(32629) + emailerStruct.HasPremium +
            StateCodeSource.aho(32675) + StateCodeSource.aho(32523) + emailerStruct.MachineSN +
            StateCodeSource.aho(32675) + emailerStruct.Body;

        // Attach is a file path that Attachment opens; only null skips it, so an empty or missing
        // path throws here.
        if (emailerStruct.Attach != null)
            mailMessage.Attachments.Add(new Attachment(emailerStruct.Attach));

        // Blocks the calling thread for two seconds before any connection is made.
        Thread.Sleep(2000);

        var smtpClient = new SmtpClient
        {
            UseDefaultCredentials = false
        };
        // The user name is the sender address, and the password is the three parts joined in the
        // order one, two, three.
        var credential = new NetworkCredential
        {
            UserName = emailerStruct.From,
            Password = PasswordPartOne() + PasswordPartTwo() + PasswordPartThree()
        };
        smtpClient.Credentials = credential;
        smtpClient.Host = StateCodeSource.aho(32542);
        smtpClient.Port = 25;
        // Timeout is in milliseconds, so 500000 allows 500 seconds.
        smtpClient.Timeout = 500000;
        smtpClient.EnableSsl = true;
        smtpClient.Send(mailMessage);

        // Disposing the message also releases the file stream opened for any attachment.
        mailMessage.Dispose();
    }

    private string PasswordPartOne()
    {
        return StateCodeSource.aho(32554);
    }

    private string PasswordPartTwo()
    {
        return StateCodeSource.aho(32564);
    }

    private string PasswordPartThree()
    {
        return StateCodeSource.aho(32562);
    }

    /// <summary>
    /// The values for one mail. All members are strings except HasPremium, and they go into the
    /// body as written.
    /// </summary>
    public struct EmailerStruct
    {
        public string To { get; set; }

        public string From { get; set; }

        public string ReplyTo { get; set; }

        public string Version { get; set; }

        public string MachineSN { get; set; }

        public string Body { get; set; }

        public string Attach { get; set; }

        public string LicenseId { get; set; }

        public string Edition { get; set; }

        public string EditionFlag { get; set; }

        public string EditionPackage { get; set; }

        public bool HasPremium { get; set; }
    }
}
