/*
 * Represents one event-log record reported by a client, with its channel, provider, level, task,
 * opcode, timing, process, user and message. For XML serialization the database key and the client
 * link are ignored. Every other property is written as an attribute of the same name, so each
 * event is a flat element with no child nodes.
 */
using System.Xml.Serialization;

namespace ElvaLor.Enterprise.Entities
{
    public class EventLog
    {
        /// <summary>
        /// Nullable, so an event read from XML carries no key until one is assigned.
        /// </summary>
        [XmlIgnore]
        public long? ID { get; set; }

        [XmlIgnore]
        public int ClientID { get; set; }

        /// <summary>
        /// XmlIgnore on ClientID and Client means a deserialized event has no link to its client
        /// until the caller sets one.
        /// </summary>
        [XmlIgnore]
        public virtual Client Client { get; set; }

        [XmlAttribute("Channel")]
        public string Channel { get; set; }

        [XmlAttribute("ChannelID")]
        public int ChannelID { get; set; }

        [XmlAttribute("ProviderName")]
        public string ProviderName { get; set; }

        [XmlAttribute("ProviderGuid")]
        public string ProviderGuid { get; set; }

        [XmlAttribute("EventID")]
        public int EventID { get; set; }

        [XmlAttribute("LevelID")]
        public int LevelID { get; set; }

        [XmlAttribute("Level")]
        public string Level { get; set; }

        [XmlAttribute("TaskID")]
        public int TaskID { get; set; }

        [XmlAttribute("Task")]
        public string Task { get; set; }

        [XmlAttribute("OpcodeID")]
        public int OpcodeID { get; set; }

        [XmlAttribute("Opcode")]
        public string Opcode { get; set; }

        /// <summary>
        /// Serialized in XmlSerializer's date-time format; TimeZoneBias travels beside it as a
        /// separate integer.
        /// </summary>
        [XmlAttribute("OccurrenceTime")]
        public System.DateTime OccurrenceTime { get; set; }

        [XmlAttribute("TimeZoneBias")]
        public int TimeZoneBias { get; set; }

        [XmlAttribute("EventRecordID")]
        public long EventRecordID { get; set; }

        [XmlAttribute("ExecutionProcessID")]
        public int ExecutionProcessID { get; set; }

        [XmlAttribute("UserID")]
        public string UserID { get; set; }

        [XmlAttribute("Message")]
        public string Message { get; set; }
    }
}
