using System.Net.Mail;

namespace Zaldano.SqlBak
{
    /// <summary>
    /// Sends plain-text notices through an SMTP server, one message to every address in a semicolon
    /// list.
    /// </summary>
    public static class Emailer
    {
        /// <summary>
        /// Wrapper for system smtp client so can send message if necessary
        /// </summary>
        /// <param name="mailServer">Server name or address</param>
        /// <param name="message">Message to send</param>
        /// <param name="subject">Mail message subject</param>
        /// <param name="recipientList">Semi-colon delimited list of recipients</param>
        // Assume port 25 unless otherwise specified
        public static void SendEmail(string mailServer, string message, string subject, string recipientList)
        {
            // Port 25 is the standard unauthenticated SMTP port. No credentials or SSL are set on
            // either path.
            SendEmail(mailServer, 25, message, subject, recipientList);
        }

        /// <summary>
        /// Sends a message provided it has something to send
        /// </summary>
        /// <param name="mailServer">Server name or address</param>
        /// <param name="portNumber">Port number</param>
        /// <param name="message">Message to send</param>
        /// <param name="subject">Mail message subject</param>
        /// <param name="recipientList">Semi-colon delimited list of recipients</param>
        public static void SendEmail(string mailServer, int portNumber, string message, string subject, string recipientList)
        {
            MailMessage msg = new MailMessage();
            // Set params for mail messeage
            msg.IsBodyHtml = false;
            msg.Body = message;
            msg.Subject = subject;

            // Set recipients and add "From"
            string[] recips = recipientList.Split(new string[] { ";" }, System.StringSplitOptions.RemoveEmptyEntries);
            // The first recipient is also used as the sender address. An empty or all-semicolon
            // list leaves recips empty, so this throws IndexOutOfRangeException before anything is
            // sent.
            msg.From = new MailAddress(recips[0], recips[0]);

            // Set recips
            foreach (string item in recips)
            {
                // The sender is added to To as well, so it always receives its own notice.
                msg.To.Add(item);
            }

            //Send the email using (SMTP)
            SmtpClient sc = new SmtpClient(mailServer, portNumber);
            sc.DeliveryMethod = SmtpDeliveryMethod.Network;
            // Send is synchronous and throws SmtpException on delivery failure. The client and the
            // message are disposed either way.
            try
            {
                sc.Send(msg);
            }
            finally
            {
                sc.Dispose();
                msg.Dispose();
            }
        }
    }
}
