/*
 * Links one client info record to one ClientTask and tracks that client's status, end time, linked
 * subtask and command responses. IsRunning and IsFinished sort the statuses that
 * ClientTask.UpdateStatus and Cancel act on.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;



namespace ElvaLor.Enterprise.Entities.Domain.Tasks
{
    public class ClientinfoClientTask
    {
        public int ClientInfoID { get; set; }
        public int TaskID { get; set; }
        public virtual ClientInfo ClientInfo { get; set; }
        public virtual ClientTask Task { get; set; }
        private ClientInfoTaskStatus status;
        public ClientInfoTaskStatus Status
        {
            get { return status; }
            // Any status other than Pending, Starting or InProcess, Canceling included, stamps
            // EndTime with the local time. Each such assignment overwrites any earlier EndTime.
            set
            {
                status = value;
                if(status != ClientInfoTaskStatus.Pending && status != ClientInfoTaskStatus.InProcess && status != ClientInfoTaskStatus.Starting)
                {
                    EndTime = DateTime.Now;
                }
            }
        }
        public DateTime? EndTime { get; set; }
        public virtual ClientinfoClientTask LinkedTask { get; set; }
        public virtual ICollection<CommandTaskResponse> CommandResponses {get;set;}


        /// <summary>
        /// Canceling counts as running, so ClientTask.Cancel answers TaskInProcess while any
        /// subtask is in that state.
        /// </summary>
        public bool IsRunning()
        {
            return Status == ClientInfoTaskStatus.Canceling || Status == ClientInfoTaskStatus.InProcess || Status == ClientInfoTaskStatus.Starting;
        }

        /// <summary>
        /// True for Canceled, StartError, ProcessError, Completed and CompleteError.
        /// </summary>
        public bool IsFinished()
        {
            return Status != ClientInfoTaskStatus.Pending && !IsRunning();
        }

        [NotMapped]
        public Boolean IsCmdResultDetail
        {
            get
            {
                return CommandResponses != null && CommandResponses.Count > 0;
            }
        }
    }
}
