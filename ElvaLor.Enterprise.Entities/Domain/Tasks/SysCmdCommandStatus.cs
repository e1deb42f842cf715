/*
 * Outcome of one command step. XmlEnum writes each as its digit, so TimeOut becomes "3", and
 * NotExecuted is the default 0.
 */
using System.Xml.Serialization;

namespace ElvaLor.Enterprise.Entities.Domain.Tasks
{
    public enum SysCmdCommandStatus
    {
        [XmlEnum("0")]
        NotExecuted = 0,
        [XmlEnum("1")]
        Done = 1,
        [XmlEnum("2")]
        FatalError = 2,
        [XmlEnum("3")]
        TimeOut = 3,
        [XmlEnum("4")]
        TryAgain = 4,
        [XmlEnum("5")]
        UnexpectedError = 5
    }
}
