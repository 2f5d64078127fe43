/*
 * Tests failure mail against a netDumbster SMTP server started in this process on a port it picks
 * itself. One test runs a failing job with mail on and checks the message, then runs it again
 * after the server is gone. The other calls Emailer directly to check how an address list becomes
 * the sender and the recipients.
 */
using System.Linq;
using netDumbster.smtp;
using Xunit;
using Zaldano.SqlBak;

namespace SqlBak.Tests
{
    /// <summary>
    /// Mail to an SMTP server in this process, on a port other than 25.
    /// </summary>
    [Collection("Program")]
    public class MailTests
    {
        private readonly ProgramFixture _program;

        public MailTests(ProgramFixture program)
        {
            _program = program;
        }

        [Fact]
        public void FailedRunIsMailedThroughTheSavedPort()
        {
            // With retry and suspend off, each run makes one attempt and every failure counts.
            Preferences.Instance.AllowRetryOnFailure = false;
            Preferences.Instance.AllowTemporySuspend = false;
            Preferences.Instance.AllowEmailOnFailure = true;
            Preferences.Instance.EmailAddress = "ops@example.org";
            Preferences.Instance.OutgoingMailServer = "127.0.0.1";
            // The wrong password makes each run fail.
            BackupJob job = _program.AddJob("Mailing job", _program.ConnectionString("Sales", "wrong"), _program.NewFolder());
            try
            {
                using (SimpleSmtpServer smtp = SimpleSmtpServer.Start())
                {
                    // The port is known only after the server starts, so it is saved here, before
                    // the run reads it.
                    Preferences.Instance.SmtpPort = smtp.Configuration.Port;
                    job.RunManual();

                    SmtpMessage mail = Assert.Single(smtp.ReceivedEmail);
                    Assert.Equal("SQLBak Job Failure", mail.Subject);
                    Assert.Contains("Mailing job", mail.MessageParts[0].BodyData);
                    Assert.Equal("ops@example.org", Assert.Single(mail.ToAddresses).Address);
                }

                // The mail server is gone: the mail fails and the failure still counts.
                job.RunManual();
                Assert.Equal(2, job.CurrentJobFailures);
            }
            finally
            {
                // Turns mail off again even on failure, so later tests do not try to send.
                Preferences.Instance.AllowEmailOnFailure = false;
                BackupJobCollection.Instance.Remove(job);
            }
        }

        [Fact]
        public void EveryAddressOfTheListIsARecipientAndTheFirstTheSender()
        {
            using (SimpleSmtpServer smtp = SimpleSmtpServer.Start())
            {
                // The trailing semicolon leaves an empty entry, and the test expects it to be
                // dropped: two recipients, with the first address also used as the sender.
                Emailer.SendEmail("127.0.0.1", smtp.Configuration.Port, "body", "subject", "first@example.org;second@example.org;");

                SmtpMessage mail = Assert.Single(smtp.ReceivedEmail);
                Assert.Equal("first@example.org", mail.FromAddress.Address);
                Assert.Equal(new[] { "first@example.org", "second@example.org" }, mail.ToAddresses.Select(a => a.Address).ToArray());
            }
        }
    }
}
