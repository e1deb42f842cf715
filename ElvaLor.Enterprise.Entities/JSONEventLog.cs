/*
 * Carries an event log record as received in JSON, with numeric IDs and display text for channel,
 * level, task and opcode; ToDBEvent copies it into a new EventLog for storage.
 */
using System;
using System.Xml.Serialization;

namespace ElvaLor.Enterprise.Entities
{
    public class JSONEventLog
    {
        public string Channel { get; set; }
        public int ChannelID { get; set; }
        public string ProviderName { get; set; }
        public string ProviderGuid { get; set; }
        public int EventID { get; set; }
        public byte LevelID { get; set; }
        public string Level { get; set; }
        public int TaskID { get; set; }
        public string Task { get; set; }
        public byte OpcodeID { get; set; }
        public string Opcode { get; set; }
        public DateTime OccurrenceTime { get; set; }
        public int TimeZoneBias { get; set; }
        public long EventRecordID { get; set; }
        public int ExecutionProcessID { get; set; }
        public string UserID { get; set; }
        
        public string Message { get; set; }

        /// <summary>
        /// Builds a new EventLog on each call and copies every field one to one; no value is
        /// converted, validated or defaulted, so nulls and the sender's OccurrenceTime pass through
        /// unchanged.
        /// </summary>
        public EventLog ToDBEvent()
        {
            return new EventLog
            {
                Channel = this.Channel,
                ChannelID = this.ChannelID,
                ProviderName = this.ProviderName,
                ProviderGuid = this.ProviderGuid,
                EventID = this.EventID,
                LevelID = this.LevelID,
                Level = this.Level,
                TaskID = this.TaskID,
                Task = this.Task,
                OpcodeID = this.OpcodeID,
                Opcode = this.Opcode,
                OccurrenceTime = this.OccurrenceTime,
                TimeZoneBias = this.TimeZoneBias,
                EventRecordID = this.EventRecordID,
                ExecutionProcessID = this.ExecutionProcessID,
                UserID = this.UserID,
                Message = this.Message
            };
        }
    }
}
