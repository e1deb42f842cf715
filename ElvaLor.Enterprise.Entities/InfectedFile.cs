/*
 * Describes one file in an infected-path report, read from XML attributes, and turns numeric scan
 * result codes into text codes. The ID and navigation members are excluded from XML and link the
 * file to its InfectedPath. FlagToString maps an integer through the private SR enum to a fixed
 * string.
 */
using System;
using System.Xml.Serialization;

namespace ElvaLor.Enterprise.Entities
{
    public class InfectedFile
    {
        [XmlAttribute("Name")]
        public string Name { get; set; }

        [XmlAttribute("Virus")]
        public string Virus { get; set; }

        /// <summary>
        /// Holds either the raw numeric code or, after JSONEvent.Entry.Infecteds has been read, the
        /// text from FlagToString. Action is treated the same way.
        /// </summary>
        [XmlAttribute("Result")]
        public string Result { get; set; }

        [XmlAttribute("Action")]
        public string Action { get; set; }

        [XmlIgnore]
        public int ID { get; set; }

        [XmlIgnore]
        public int InfectedPathID { get; set; }

        //Navigation property
        [XmlIgnore]
        public virtual InfectedPath InfectedPath { get; set; }

        /// <summary>
        /// Members are numbered from 0 in declaration order, so eError is 0, eClean 1 and eInfected
        /// 2, up to eFoundCertificate at 14.
        /// </summary>
        private enum SR
        {
            eError = 0,
            eClean,
            eInfected,
            eSuspected,
            eDeleted,
            eSkiped,
            eErrorDelete,
            eErrorMove,
            eMoved,
            eFileInProfile,
            eFileInProfileError,
            eDesinfected,
            eDesinfectedFailed,
            eNoAction,
            eFoundCertificate
        }

        /// <summary>
        /// Example: 2 casts to eInfected and returns "SR_INFECTED". Values such as -1 or 15 match
        /// no case and fall through to "SR_UNKFLAGS".
        /// </summary>
        public static string FlagToString(int flag)
        {
            switch ((SR)flag)
            {
                case SR.eError:
                    return "SR_ERROR";
                case SR.eClean:
                    return "SR_CLEAN";
                case SR.eInfected:
                    return "SR_INFECTED";
                case SR.eSuspected:
                    return "SR_SUSPECTED";
                case SR.eDeleted:
                    return "SR_DELETED";
                case SR.eSkiped:
                    return "SR_SKIPED";
                case SR.eErrorDelete:
                    return "SR_ERRORDELETE";
                case SR.eErrorMove:
                    return "SR_ERRORMOVE";
                case SR.eMoved:
                    return "SR_MOVED";
                case SR.eFileInProfile:
                    return "SR_FILEINPROFILE";
                case SR.eFileInProfileError:
                    return "SR_FILEINPROFILEERROR";
                case SR.eDesinfected:
                    return "SR_DESINFECTED";
                case SR.eDesinfectedFailed:
                    return "SR_DESINFECTEDFAILED";
                case SR.eNoAction:
                    return "SR_NOACTION";
                case SR.eFoundCertificate:
                    return "SR_FOUNDCERTIFICATE";
                default:
                    return "SR_UNKFLAGS";
            }
        }
    }
}
