using ElvaLor.Enterprise.Entities.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using Entities = ElvaLor.Enterprise.Entities;


namespace ElvaLor.Enterprise.Entities.Domain
{
    /// <summary>
    /// Special task for client. "Parent" for all client's tasks.
    /// </summary>
    public class ClientTask
    {
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Unique task ID
        /// </summary>
        public int ID { get; set; }
        /// <summary>
        /// Date and time when task was crated
        /// </summary>
        public DateTime CreationDate { get; set; }
        /// <summary>
        /// Date and time when task was start process (first subtask was sended for processing client)
        /// </summary>
        public DateTime StartDate { get; set; }
        /// <summary>
        /// Status for task. Characterise this step of process. 
        /// </summary>
        public Entities.Domain.Tasks.ClientInfoTaskStatus Status { get; set; }
        /// <summary>
        /// Collection of subtask for each client
        /// </summary>
        public virtual ICollection<Entities.Domain.Tasks.ClientinfoClientTask> ClientTasks { get; set; }
        /// <summary>
        /// Indeentify OU to which this task target
        /// </summary>
        public virtual OrganizationUnit OrganizationUnit { get; set; }

        public ClientTask() {
        }

        /// <summary>
        /// Recomputes the parent status from the subtasks, in a fixed order. Completed is final and
        /// returns at once. An empty collection counts as Completed. Rejected clients are marked
        /// CompleteError before the checks below, so they count as finished. If every subtask is
        /// Pending the result is Pending. Otherwise the task is Completed only when no subtask is
        /// Starting, InProcess, Pending or Canceling, else InProcess. ClientTasks must be loaded; a
        /// null collection throws.
        /// </summary>
        public void UpdateStatus()
        {
            if (Status == Entities.Domain.Tasks.ClientInfoTaskStatus.Completed)
            {
                return;
            }
            //if task not has sub task - task is completed
            if (!ClientTasks.Any())
            {
                Status = Entities.Domain.Tasks.ClientInfoTaskStatus.Completed;
                return;
            }
            //check if client was rejected - set status of task for client to complete error
            foreach (var clientTask in ClientTasks.Where(clientTask =>
                clientTask.ClientInfo.StatusStringID == Resources.CLIENT_STATUS_REJECTED &&
                clientTask.Status != Entities.Domain.Tasks.ClientInfoTaskStatus.CompleteError))
            {
                clientTask.Status = Entities.Domain.Tasks.ClientInfoTaskStatus.CompleteError;
                // Needs ClientInfo.Client to be loaded, or the log call throws.
                Logger.Info("Client {0} was rejected. Set task status as {1}", clientTask.ClientInfo.Client.Name, Entities.Domain.Tasks.ClientInfoTaskStatus.CompleteError.ToString());
            }
            //if status of subtask for all clients "pending" - task now in pending
            if (ClientTasks.All(p => p.Status == Entities.Domain.Tasks.ClientInfoTaskStatus.Pending))
            {
                Logger.Trace("Task pending on all clients");
                Status = Entities.Domain.Tasks.ClientInfoTaskStatus.Pending;
                return;
            }
            //if all subtask are done or errors - task is completed
            var allTasksComplete = !ClientTasks.Any(p => p.Status == Entities.Domain.Tasks.ClientInfoTaskStatus.InProcess || p.Status == Entities.Domain.Tasks.ClientInfoTaskStatus.Pending || p.Status == Entities.Domain.Tasks.ClientInfoTaskStatus.Starting || p.Status == Entities.Domain.Tasks.ClientInfoTaskStatus.Canceling);
            Status = allTasksComplete ? Entities.Domain.Tasks.ClientInfoTaskStatus.Completed : Entities.Domain.Tasks.ClientInfoTaskStatus.InProcess;
        }

        /// <summary>
        /// Cancels only a task that is still Pending as a whole. A running subtask aborts with
        /// TaskInProcess before any subtask is changed. Starting, Canceling and other states fall
        /// to TaskWrongStatus.
        /// </summary>
        public CancelTaskStatus Cancel()
        {
            switch (Status)
            {
                case Entities.Domain.Tasks.ClientInfoTaskStatus.Pending:
                    if (ClientTasks.Any(t => t.IsRunning()))
                    {
                        return CancelTaskStatus.TaskInProcess;
                    }
                    foreach (var t in ClientTasks)
                    {
                        // Subtasks that are already finished keep their status; only Pending ones
                        // become Canceled.
                        if (t.Status == Entities.Domain.Tasks.ClientInfoTaskStatus.Pending)
                        {
                            t.Status = Entities.Domain.Tasks.ClientInfoTaskStatus.Canceled;
                        }
                    }
                    Status = Entities.Domain.Tasks.ClientInfoTaskStatus.Canceled;
                    return CancelTaskStatus.TaskCanceled;
                case Entities.Domain.Tasks.ClientInfoTaskStatus.InProcess:
                    return CancelTaskStatus.TaskInProcess;
                case Entities.Domain.Tasks.ClientInfoTaskStatus.Completed:
                    return CancelTaskStatus.TaskAlreadyCompleted;
                default:
                    return CancelTaskStatus.TaskWrongStatus;
            }
        }
    }
}
