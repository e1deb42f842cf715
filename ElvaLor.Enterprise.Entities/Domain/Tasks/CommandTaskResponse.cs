/*
 * Stored result of one command step from a client, with its output, file metadata, error and exit
 * codes, and timing. The NotMapped properties are computed from TaskType, FileAttributes and
 * Response, so they are not stored.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.IO;

namespace ElvaLor.Enterprise.Entities.Domain.Tasks
{
    public class CommandTaskResponse
    {
        public Int32 Id { get; set; }
        public CommandTaskType TaskType { get; set; }
        public Int32 Order { get; set; }
        public Boolean BreakIfFail { get; set; }
        public String Response { get; set; }
        public string FileName { get; set; }
        public long FileSize { get; set; }
        public Int32 FileAttributes { get; set; }
        /// <summary>
        /// These times and the command start and end times are nullable, unlike the DateTime fields
        /// of CommandData, so a missing time stays null.
        /// </summary>
        public DateTime? FileCreationTimeUtc { get; set; }
        public DateTime? FileLastAccessTimeUtc { get; set; }
        public DateTime? FileLastWriteTimeUtc { get; set; }
        public Int32 ErrorCode { get; set; }
        public Int32 ExitCode { get; set; }
        public string ErrorMsg { get; set; }
        public DateTime? CmdStartTime { get; set; }
        public DateTime? CmdEndTime { get; set; }
        public SysCmdCommandStatus Status { get; set; }

        [NotMapped]
        public Boolean IsCmdCommand
        {
            get
            {
                return this.TaskType == CommandTaskType.CmdCommand;
            }
        }

        [NotMapped]
        public Boolean IsFileDownload
        {
            get
            {
                return this.TaskType == CommandTaskType.FileDownload;
            }
        }

        [NotMapped]
        public Boolean IsFileUpload
        {
            get
            {
                return this.TaskType == CommandTaskType.FileUpload;
            }
        }

        /// <summary>
        /// Casts the stored Int32 directly to System.IO.FileAttributes. For example, 33 reads as
        /// ReadOnly plus Archive (1 + 32).
        /// </summary>
        [NotMapped]
        public System.IO.FileAttributes GetFileAttributes
        {
            get
            {
                return (System.IO.FileAttributes)this.FileAttributes;
            }
        }

        /// <summary>
        /// True only for a FileDownload step whose Response is non-empty. An upload or command step
        /// is never ok here, whatever its Response.
        /// </summary>
        [NotMapped]
        public Boolean IsFileOk
        {
            get
            {
                return IsFileDownload && !string.IsNullOrEmpty(this.Response);
            }
        }
    }
}
