/*
 * One command step sent to a client. The task ID, type, order and break flag are written as XML
 * attributes, and the rest as elements. File times here are DateTime values, unlike the long
 * values in SysCmdPayloadDTO.
 */
using System;
using System.Xml.Serialization;

namespace ElvaLor.Enterprise.Entities.Domain.Tasks
{

    [Serializable]
    public class CommandData
    {
        [XmlAttribute]
        public int TaskID;
        [XmlAttribute]
        public CommandTaskType TaskType;
        [XmlAttribute]
        public int Order;
        [XmlAttribute]
        public bool BreakIfFail;
        public string WorkingDirectory;
        public string Payload;
        public string FileName;
        public long FileSize;
        public uint FileAttributes;
        public DateTime FileCreationTimeUtc;
        public DateTime FileLastAccessTimeUtc;
        public DateTime FileLastWriteTimeUtc;
    }

}
