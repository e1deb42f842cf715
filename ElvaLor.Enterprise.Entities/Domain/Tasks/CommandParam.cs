/*
 * Wraps the list of command steps with limits on file size, transfer block size, output length and
 * run time.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ElvaLor.Enterprise.Entities.Domain.Tasks
{
    public class CommandParam
    {
        public List<CommandData> CommandList;
        public long MaxFileSizeByte;
        public long FileTransferBlockSizeByte;
        public int MaxCmdOutputChars;
        public int MaxCmdExecTimeSec;
    }
}
