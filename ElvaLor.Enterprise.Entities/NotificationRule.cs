/*
 * Base rule whose virtual members give an empty body and header, have nothing to clear and always
 * count as ready; subclasses override them.
 */
using System;

namespace ElvaLor.Enterprise.Entities
{
    public class NotificationRule
    {
        public int ID { get; set; }
        public virtual Notification Notification { get; set; }
        public virtual Int64? SecurityEventsMask { get; set; }

        public virtual string BuildBody()
        {
            return String.Empty;
        }

        public virtual string GetCommonHeader()
        {
            return String.Empty;
        }

        public virtual void ClearCache(LogEntities context)
        {
        }

        public virtual Boolean CacheNotEmpty()
        {
            return true;
        }

        /// <summary>
        /// Fills the localized header with the notification name, the span from the last send time
        /// to now, and the event count, so the Notification navigation must be loaded.
        /// </summary>
        protected String BuildCommonHeader(int count)
        {
            var now = DateTime.Now;

            return String.Format(
                Localization.Resources.NotificationHeader,
                Notification.Name,
                Notification.LastSendTime.ToLongDateString(),
                Notification.LastSendTime.ToLongTimeString(),
                now.ToLongDateString(),
                now.ToLongTimeString(),
                count);
        }
    }
}
