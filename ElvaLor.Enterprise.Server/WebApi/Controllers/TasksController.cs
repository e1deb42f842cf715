using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using ElvaLor.Enterprise.Entities;
using ElvaLor.Enterprise.Entities.Domain;
using ElvaLor.Enterprise.Entities.Domain.Tasks;
using ElvaLor.Enterprise.Entities.DTO;
using ElvaLor.Enterprise.Framework;
using ElvaLor.Enterprise.Server.Properties;
using ElvaLor.Enterprise.Server.SecurityEventsLog;
using ElvaLor.Enterprise.Server.WebApi.ExtensionPoints;

namespace ElvaLor.Enterprise.Server.WebApi.Controllers
{
    /// <summary>
    /// Client tasks (<see cref="ClientTask"/> and its subtasks per client,
    /// <see cref="ClientinfoClientTask"/>).
    /// </summary>
    [Route("api/tasks")]
    public class TasksController : BaseController
    {
        public TasksController(ISecurityEventsAccumulator secAccumulator)
            : base(secAccumulator)
        {
        }

        /// <summary>
        /// Hands the agent its pending subtasks, each as the task in the agent's form. A handed-out
        /// subtask becomes <see cref="ClientInfoTaskStatus.Starting"/>, so it is handed out once;
        /// the first handed-out subtask stamps the task's StartDate.
        /// </summary>
        /// <param name="guid">The agent's Guid.</param>
        [HttpGet("{Guid}")]
        [CustomAuthorize(RolePermissions.ViewAgent)]
        public IActionResult GetAgentTasks(Guid guid)
        {
            var client = Context.FindClient(guid);
            if (client == null)
            {
                return GenerateAResponse(StatusCodes.Status404NotFound, "AGENT_NOT_FOUND");
            }

            var subtasks = Context.ClientInfoClientTasks.Include(p => p.Task)
                .Where(p => p.ClientInfoID == client.ClientInfo.ID && p.Status == ClientInfoTaskStatus.Pending)
                .ToList();

            foreach (var subtask in subtasks)
            {
                subtask.Status = ClientInfoTaskStatus.Starting;
                if (subtask.Task.StartDate == default)
                {
                    subtask.Task.StartDate = DateTime.UtcNow;
                }
            }

            Context.SaveChanges();

            Logger.Trace("{0} task(s) handed out to client {1}", subtasks.Count, client.Name);

            return GenerateAResponse(subtasks.Select(p => new AgentResponseTask(p.Task)).ToList());
        }

        /// <summary>
        /// Sets the statuses the agent reports for its subtasks. A status for a task the agent has
        /// no subtask of is logged and skipped.
        /// </summary>
        /// <param name="guid">The agent's Guid.</param>
        /// <param name="statuses">The task IDs with their statuses.</param>
        [HttpPost("{Guid}")]
        [CustomAuthorize(RolePermissions.ViewAgent)]
        public IActionResult PostAgentTasksStatuses(Guid guid, [FromBody] AgentTaskStatus[] statuses)
        {
            var client = Context.FindClient(guid);
            if (client == null)
            {
                return GenerateAResponse(StatusCodes.Status404NotFound, "AGENT_NOT_FOUND");
            }

            var ids = statuses.Select(p => p.ID).ToList();
            var subtasks = Context.ClientInfoClientTasks
                .Where(p => p.ClientInfoID == client.ClientInfo.ID && ids.Contains(p.TaskID))
                .ToList();

            foreach (var status in statuses)
            {
                var subtask = subtasks.SingleOrDefault(p => p.TaskID == status.ID);
                if (subtask == null)
                {
                    Logger.Warn("Client {0} has no task with ID = {1}, status {2} skipped", client.Name, status.ID, status.Status);
                    continue;
                }

                subtask.Status = status.Status;
            }

            Context.SaveChanges();

            return GenerateAResponse();
        }

        /// <summary>
        /// Returns the tasks the caller may see, with their subtasks.
        /// </summary>
        [HttpGet("")]
        [CustomAuthorize(RolePermissions.ViewAgent, RolePermissions.ModifyAgent)]
        public IActionResult GetTasks()
        {
            Logger.Trace("Return all client tasks");

            var tasks = Context.Tasks.Include(p => p.OrganizationUnit).Include(p => p.ClientTasks).ToList();

            var orgUnitId = (int)HttpContext.Items[Resources.OrgUnitId];
            var cah = new CascadeAccessHelper(Context);

            tasks = tasks.Where(p => cah.CheckTaskAccess(orgUnitId, p).CanView).ToList();

            return GenerateAResponse(tasks);
        }

        /// <summary>
        /// Creates a task (<see cref="AddNewTask"/>) for those of the given clients the caller may
        /// modify.
        /// </summary>
        /// <param name="dto">The task and the ids of the clients it targets.</param>
        [HttpPost("")]
        [CustomAuthorize(RolePermissions.ModifyAgent)]
        public IActionResult CreateTask([FromBody] ClientTaskDTO dto)
        {
            Logger.Trace("creating client task");

            if (dto?.Task == null)
            {
                return GenerateAResponse(StatusCodes.Status400BadRequest, "Error. Task is null");
            }

            var orgUnitId = (int)HttpContext.Items[Resources.OrgUnitId];
            var helper = new CascadeAccessHelper(Context);

            var clientIds = dto.ClientIds ?? Array.Empty<int>();
            var clients = Context.Clients.Include(p => p.OrganizationUnit)
                .Where(p => clientIds.Contains(p.ID) && p.IsUsed).ToList();

            clients = clients.Where(p => helper.CheckClientAccess(orgUnitId, p).CanModify).ToList();

            if (!clients.Any())
            {
                return GenerateAResponse(StatusCodes.Status404NotFound, "AGENT_NOT_FOUND");
            }

            dto.ClientIds = clients.Select(p => p.ID).ToArray();
            AddNewTask(Context, dto);

            Context.SaveChanges();

            LogSecureEvent(dto.Task, SecurityEventAction.CreateTask, orgUnitId);

            return GenerateAResponse();
        }

        /// <summary>
        /// Cancels a task through <see cref="ClientTask.Cancel"/> and answers its
        /// <see cref="CancelTaskStatus"/>; <see cref="CancelTaskStatus.TaskNotFound"/> for an
        /// unknown id.
        /// </summary>
        /// <param name="id">The task ID.</param>
        [HttpPut("cancel")]
        [CustomAuthorize(RolePermissions.ModifyAgent)]
        public IActionResult CancelTask([FromBody] int id)
        {
            Logger.Trace("canceling client task id = {0}", id);

            var task = Context.Tasks.Include(p => p.OrganizationUnit).Include(p => p.ClientTasks).SingleOrDefault(p => p.ID == id);

            if (task == null)
            {
                return GenerateAResponse(StatusCodes.Status404NotFound, "TASK_NOT_FOUND", CancelTaskStatus.TaskNotFound);
            }

            var orgUnitId = (int)HttpContext.Items[Resources.OrgUnitId];
            var helper = new CascadeAccessHelper(Context);

            if (!helper.CheckTaskAccess(orgUnitId, task).CanModify)
            {
                Logger.Error("Client task {0} cannot be canceled by this user", id);
                return GenerateAResponse(StatusCodes.Status403Forbidden, "ACCESS_DENIED");
            }

            var result = task.Cancel();

            Context.SaveChanges();

            if (result == CancelTaskStatus.TaskCanceled)
            {
                LogSecureEvent(task, SecurityEventAction.CancelTask, orgUnitId);
            }

            Logger.Trace("Client task {0}: {1}", id, result);

            return GenerateAResponse(result);
        }

        private void LogSecureEvent(ClientTask task, SecurityEventAction action, int orgUnitId)
        {
            secAccumulator.LogEvent(new SecurityEvent
            {
                OrganizationUnitId = orgUnitId,
                TaskID = task.ID,
                Tasktype = task.GetType().Name,
                Action = action
            }, GetSecAccumData());
        }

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
