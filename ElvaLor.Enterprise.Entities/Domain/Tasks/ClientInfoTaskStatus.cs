using System.Xml.Serialization;

namespace ElvaLor.Enterprise.Entities.Domain.Tasks
{
    /// <summary>
    /// Client side task status.
    /// </summary>
    public enum ClientInfoTaskStatus
    {
        /// <summary>
        /// Client profile does not processed and his state does not updated after processing (profile was sent to client but does not know client state)
        /// </summary>
        [XmlEnum("0")]
        Pending = 0,
        /// <summary>
        /// Server sets state when profile start processed but not finished
        /// </summary>
        [XmlEnum("1")]
        Starting = 1,
        /// <summary>
        /// The XmlEnum names must stay equal to the numeric values, because they are the serialized
        /// form.
        /// </summary>
        [XmlEnum("2")]
        StartError = 2,
        /// <summary>
        /// Client sets state when profile start processing
        /// </summary>
        [XmlEnum("3")]
        InProcess = 3,
        /// <summary>
        /// Server sets state when command to cancel profile was sent to client but client does not get
        /// </summary>
        [XmlEnum("4")]
        Canceling = 4,
        /// <summary>
        /// Client sets state when cancel profile returns to client
        /// </summary>
        [XmlEnum("5")]
        Canceled = 5,
        /// <summary>
        /// Client sets state when error appear while processing profile
        /// 1. Error while sending profile
        /// 2. Error from client's DLL (птфые)
        /// 3. When cancel profile
        /// 4. Can't find file for updates
        /// 5. Can't execute update
        /// 6. Error (report from processing profile)
        /// </summary>
        [XmlEnum("6")]
        ProcessError = 6,
        /// <summary>
        /// Client sets state when profile process was successfully finished (report from processing)
        /// </summary>
        [XmlEnum("7")]
        Completed = 7,
        /// <summary>
        /// Set by ClientTask.UpdateStatus for subtasks of rejected clients.
        /// </summary>
        [XmlEnum("8")]
        CompleteError = 8,

        Waiting = Pending,
        Initialized = Starting,
        Processing = InProcess,
        Finished = Completed
    }

}
