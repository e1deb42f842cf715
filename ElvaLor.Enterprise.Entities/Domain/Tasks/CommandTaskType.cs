/*
 * XmlEnum writes each kind as its digit, so FileDownload serializes as "2".
 */
using System.Xml.Serialization;


namespace ElvaLor.Enterprise.Entities.Domain.Tasks
{
    public enum CommandTaskType
    {
        [XmlEnum("0")]
        CmdCommand = 0,
        [XmlEnum("1")]
        FileUpload = 1,
        [XmlEnum("2")]
        FileDownload = 2
    }
}
