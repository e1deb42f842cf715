using System;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using NLog;
using ElvaLor.Enterprise.Entities;
using ElvaLor.Enterprise.Entities.Domain.Tasks;

namespace ElvaLor.Enterprise.Server
{
    /// <summary>
    /// Moves the client tasks on: every run recomputes the status of each unfinished task from the
    /// statuses of its subtasks (<see cref="Entities.Domain.ClientTask.UpdateStatus"/>, which also
    /// closes the subtasks of rejected clients) and saves the changes.
    /// </summary>
    public class TaskStatusUpdateJob : IJob
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public void Do()
        {
            Logger.Trace("Begin tasks statuses updating job");
            using (var context = new LogEntities(false))
            {
                DoUpdate(context);
                context.SaveChanges();
            }
            Logger.Trace("Tasks statuses updating job completed");
        }

        private static void DoUpdate(LogEntities context)
        {
            // Completed and canceled tasks are final. UpdateStatus would turn a canceled task whose
            // subtasks are all canceled into a completed one, so those are left alone.
            // UpdateStatus reads every subtask with its client info and client.
            var tasks = context.Tasks
                .Where(t => t.Status != ClientInfoTaskStatus.Completed && t.Status != ClientInfoTaskStatus.Canceled)
                .Include(t => t.ClientTasks)
                .ThenInclude(ct => ct.ClientInfo)
                .ThenInclude(ci => ci.Client)
                .ToList();

            foreach (var task in tasks)
            {
                var oldStatus = task.Status;
                try
                {
                    task.UpdateStatus();
                }
                catch (Exception e)
                {
                    Logger.Error(e, "Failed to update status of task {0}", task.ID);
                    continue;
                }

                if (task.Status != oldStatus)
                {
                    Logger.Info("Task {0} ({1}) status changed from {2} to {3}", task.ID, task.GetType().Name, oldStatus, task.Status);
                }
            }
        }
    }
}
