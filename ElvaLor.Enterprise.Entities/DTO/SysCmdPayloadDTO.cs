/*
 * Flat record of one command step with its task fields, payload, file metadata and run results.
 * Unlike CommandData, file times are long numbers, file attributes are a signed int, and command
 * start and end times are strings.
 */
namespace ElvaLor.Enterprise.Entities.DTO
{
    /// <summary>
    /// of SysCmd_Payload field data type
    /// </summary>
    public class SysCmdPayloadDTO
    {
        public int TaskID;
        public int TaskType;
        public int Order;
        public bool BreakIfFail;
        public string Payload;
        public string FileName;
        public long FileSize;
        public int FileAttributes;
        public long FileCreationTimeUtc;
        public long FileLastAccessTimeUtc;
        public long FileLastWriteTimeUtc;
        public uint ErrorCode;
        public int ExitCode;
        public string ErrorMsg;
        public string CmdStartTime;
        public string CmdEndTime;
        public int Status;
    }
}
