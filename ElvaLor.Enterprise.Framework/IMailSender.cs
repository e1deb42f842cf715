namespace ElvaLor.Enterprise.Framework
{
    /// <summary>
    /// Sends one mail message.
    /// </summary>
    public interface IMailSender
    {
        void SendMail(string to, string subject, string title, string body);
    }
}
