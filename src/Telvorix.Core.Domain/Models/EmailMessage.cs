/*
 * Data for one email: ids, mail service, sender, To, CC and BCC recipients, subject, and a body
 * with a flag that marks it as HTML.
 */
namespace Telvorix.Core.Domain.Models
{
    public class EmailMessage
    {

        public string Id { get; set; }

        public string IdExterno { get; set; }

        public string MailService { get; set; }

        public string MailFrom { get; set; }

        public string MailTo { get; set; }

        public string MailCC { get; set; }

        public string MailBCC { get; set; }

        public string Subject { get; set; }

        public string Message { get; set; }

        public bool IsHtmlMessage { get; set; }

    }
}
