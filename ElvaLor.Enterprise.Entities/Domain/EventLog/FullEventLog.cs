/*
 * Flattens an EventLog entry together with its client's GUID and name into one record.
 * FromEventLogAndClient copies each field across, and OccurrenceTimeWithZone rebuilds the local
 * time from the stored time and a minute offset.
 */
using System;
using System.Collections.Generic;

namespace ElvaLor.Enterprise.Entities.Domain.EventLog
{
    public class FullEventLog
    {
        public long ID { get; set; }
        public Guid ClientGUID { get; set; }
        public string ClientName { get; set; }
        public string Channel { get; set; }
        public string ProviderName { get; set; }
        public int EventID { get; set; }
        public string Level { get; set; }
        public string Task { get; set; }
        public string Opcode { get; set; }
        public DateTime OccurrenceTime { get; set; }
        public int TimeZoneBias { get; set; }
        public long EventRecordID { get; set; }
        public int ExecutionProcessID { get; set; }
        public string UserID { get; set; }
        public string Message { get; set; }
        /// <summary>
        /// Treats OccurrenceTime as UTC whatever its Kind and shifts it by TimeZoneBias minutes.
        /// For example, 10:00 with a bias of 180 gives 13:00 +03:00, and with -300 it gives 05:00
        /// -05:00. A bias beyond 14 hours either way makes ToOffset throw.
        /// </summary>
        public DateTimeOffset OccurrenceTimeWithZone => new DateTimeOffset(DateTime.SpecifyKind(OccurrenceTime, DateTimeKind.Utc)).ToOffset(TimeSpan.FromMinutes(TimeZoneBias));

        /// <summary>
        /// Returns null for a null entry. A null client still yields a record, with Guid.Empty and
        /// a null name.
        /// </summary>
        public static FullEventLog FromEventLogAndClient(ElvaLor.Enterprise.Entities.EventLog eventLog, Client client)
        {
            if (eventLog == null)
            {
                return null;
            }

            // A null ID becomes 0.
            return new FullEventLog
            {
                ID = eventLog.ID.GetValueOrDefault(),
                ClientGUID = client?.GUID ?? Guid.Empty,
                ClientName = client?.Name,
                Channel = eventLog.Channel,
                ProviderName = eventLog.ProviderName,
                EventID = eventLog.EventID,
                Level = eventLog.Level,
                Task = eventLog.Task,
                Opcode = eventLog.Opcode,
                OccurrenceTime = eventLog.OccurrenceTime,
                TimeZoneBias = eventLog.TimeZoneBias,
                EventRecordID = eventLog.EventRecordID,
                ExecutionProcessID = eventLog.ExecutionProcessID,
                UserID = eventLog.UserID,
                Message = eventLog.Message
            };
        }
    }
}
