using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using ElvaLor.Enterprise.Entities;
using ElvaLor.Enterprise.Entities.Domain;
using ElvaLor.Enterprise.Entities.Domain.Tasks;
using ElvaLor.Enterprise.Entities.DTO;

namespace ElvaLor.Enterprise.Server.WebApi.Controllers
{
    /// <summary>
    /// Client tasks (<see cref="ClientTask"/> and its subtasks per client,
    /// <see cref="ClientinfoClientTask"/>).
    /// </summary>
    [Route("api/tasks")]
    public class TasksController : BaseController
    {
        /// <summary>
        /// Adds a new client task to the context: the task itself in
        /// <see cref="ClientInfoTaskStatus.Pending"/> and one pending subtask for each client of
        /// <see cref="ClientTaskDTO.ClientIds"/>. Unknown and unused clients are skipped and logged;
        /// when no client remains nothing is added. A task without an organization unit gets the
        /// unit of its first client. Nothing is saved here: the caller's SaveChanges stores the task
        /// together with its own changes.
        /// </summary>
        /// <param name="context">The context the task is added to.</param>
        /// <param name="task">The task and the ids of the clients it targets.</param>
        public static void AddNewTask(LogEntities context, ClientTaskDTO task)
        {
            if (task?.Task == null)
            {
                Logger.Error("Cannot add a client task: no task given");
                return;
            }

            var clientIds = (task.ClientIds ?? Array.Empty<int>()).Distinct().ToList();

            var clients = context.Clients
                .Include(p => p.ClientInfo)
                .Include(p => p.OrganizationUnit)
                .Where(p => clientIds.Contains(p.ID) && p.IsUsed)
                .ToList()
                .Where(p => p.ClientInfo != null)
                .ToList();

            foreach (var missingId in clientIds.Except(clients.Select(p => p.ID)))
            {
                Logger.Warn("Client task {0}: client with ID = {1} not found, skipped", task.Task.GetType().Name, missingId);
            }

            if (!clients.Any())
            {
                Logger.Error("Client task {0} not added: no target client found", task.Task.GetType().Name);
                return;
            }

            var newTask = task.Task;
            if (newTask.CreationDate == default)
            {
                newTask.CreationDate = DateTime.UtcNow;
            }

            newTask.Status = ClientInfoTaskStatus.Pending;
            newTask.OrganizationUnit ??= clients.First().OrganizationUnit;
            newTask.ClientTasks ??= new List<ClientinfoClientTask>();

            foreach (var client in clients)
            {
                newTask.ClientTasks.Add(new ClientinfoClientTask
                {
                    ClientInfoID = client.ClientInfo.ID,
                    ClientInfo = client.ClientInfo,
                    Task = newTask,
                    Status = ClientInfoTaskStatus.Pending
                });
            }

            context.Tasks.Add(newTask);

            Logger.Info("Client task {0} added for {1} client(s)", newTask.GetType().Name, clients.Count);
        }
    }
}
