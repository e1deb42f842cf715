/*
 * Holds a message text tied to a session, stored with its own ID.
 */
namespace ElvaLor.Enterprise.Entities
{
    public class ConsoleNotification
    {
        public string Message { get; set; }

        public int ID { get; set; }
        public virtual Session Session { get; set; }
    }
}
