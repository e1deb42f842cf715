using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using NLog;
using ElvaLor.Enterprise.Framework;
using ElvaLor.Enterprise.Entities;
using ElvaLor.Enterprise.Entities.DTO;
using ElvaLor.Enterprise.Entities.Domain.ClientTasks;
using ElvaLor.Enterprise.Server.WebApi.Controllers;

namespace ElvaLor.Enterprise.Server
{
    /// <summary>
    /// Creates, completes and prunes configuration snapshot tasks on the given context. CreateTask
    /// itself never calls SaveChanges.
    /// </summary>
    public class SavedImagesProcessor
    {
        LogEntities m_context;

        public static UInt32 SAVED_IMAGE_HEADER_VERSION = 1;

        private static readonly NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        public SavedImagesProcessor(LogEntities context)
        {
            m_context = context;
        }

        public void CleanOldTasks()
        {
            logger.Trace("SavedImagesProcessor.CleanOldTasks()");
            
            // Clean all configuration snapshot tasks that are older than 180 days
            DateTime timeline = DateTime.UtcNow - TimeSpan.FromDays(180);

            // Tasks with a null FinishTime are kept regardless of age.
            var tasksToRemove = m_context.SavedImagesTasks
                .Where(p => p.FinishTime != null && (DateTime)p.FinishTime < timeline)
                .ToList();

            foreach (SavedImagesTask task in tasksToRemove)
            {
                logger.Trace("Removing old configuration snapshot task with ID={0}", task.ID);
                m_context.SavedImagesTasks.Remove(task);
            }
            // A single save removes all selected tasks. With none selected nothing changes.
            m_context.SaveChanges();
        }


        /// <summary>
        /// Create new saved image tasks by DTO.
        /// </summary>
        /// <param name="taskDTO">Original task dto</param>
        public void CreateTask(SavedImagesTaskDTO taskDTO)
        {
            logger.Trace("SavedImagesProcessor.CreateTask()");
            // Only Local tasks are handled; other types return without any change.
            if (taskDTO.Task.TaskType == SavedImagesTask.SavedImagesTaskType.Local)
            {
                // One profile-info task covers all listed clients, while one SavedImagesTask is
                // added per client.
                var clientTask = new ClientTaskDTO
                {
                    ClientIds = taskDTO.ClientIds,
                    Task = new ProfileInfoTask
                    {
                        CreationDate = DateTime.UtcNow,
                        StartDate = DateTime.UtcNow,
                        Hashes = null,
                        OrganizationUnit = taskDTO.Task.Image.OrganizationUnit
                    }
                };
                
                // Tasks for each client
                foreach (int clientId in taskDTO.ClientIds) 
                {
                    // Only these fields are copied from the DTO task. The target client comes from
                    // the loop.
                    var newTask = new SavedImagesTask
                    {
                        ImageID = taskDTO.Task.ImageID,
                        Pinned = taskDTO.Task.Pinned, 
                        ProgressState = taskDTO.Task.ProgressState, 
                        StartTime = taskDTO.Task.StartTime, 
                        TaskType = taskDTO.Task.TaskType, 
                        TargetClientID = clientId
                    };
                    m_context.SavedImagesTasks.Add(newTask);
                }

                TasksController.AddNewTask(m_context, clientTask);
            }
        }
        
        /// <summary>
        /// Create new saved image task.
        /// Also includes client profile upload task.
        /// </summary>
        /// <param name="task">New saved image task</param>
        public void CreateTask(SavedImagesTask task)
        {
            logger.Trace("SavedImagesProcessor.CreateTask()");
            // Only Default tasks are handled. The image is added with the task so that a later
            // upload can fill its ImageData.
            if (task.TaskType == SavedImagesTask.SavedImagesTaskType.Default)
            {
                // TargetClient and the comment must be non-null here. A client with a null Name
                // gets "<noname client>".
                task.Image.Comment = task.Image.Comment.Replace("$CLIENT_NAME", task.TargetClient.Name ?? "<noname client>");
                m_context.SavedImages.Add(task.Image);
                m_context.SavedImagesTasks.Add(task);

                // GetValueOrDefault turns a missing TargetClientID into 0.
                var clientTask = new ClientTaskDTO
                {
                    ClientIds = new int[] { task.TargetClientID.GetValueOrDefault() },
                    Task = new ProfileInfoTask
                    {
                        CreationDate = DateTime.UtcNow,
                        StartDate = DateTime.UtcNow,
                        Hashes = null,
                        OrganizationUnit = task.Image.OrganizationUnit
                    }
                };
                TasksController.AddNewTask(m_context, clientTask);
            }
        }

        /// <summary>
        /// Process uploaded configuration image.
        /// </summary>
        /// <param name="clientGuid"></param>
        /// <param name="stream"></param>
        public void ProcessUpload(Guid clientGuid, System.IO.MemoryStream stream)
        {
            logger.Trace("SavedImagesProcessor.ProcessUpload()");
            stream.Seek(0, System.IO.SeekOrigin.Begin);

            // An unknown client GUID is logged and nothing is saved.
            var client = m_context.Clients?.FirstOrDefault(p => p.GUID.Equals(clientGuid));
            if (client == null)
            {
                logger.Error("SavedImagesProcessor.ProcessUpload: client == null!");
                return;
            }

            // Only this client's Waiting tasks are completed. Include loads Image, which the
            // Default branch writes into.
            var tasks = m_context.SavedImagesTasks
                .Where(p => p.TargetClientID == client.ID &&
                        p.ProgressState == SavedImagesTask.ProgressStates.Waiting)
                .Include(p => p.Image)
                .ToList();

            foreach (SavedImagesTask task in tasks)
            {
                // Each task reads from the start, since an earlier task may have left the position
                // at the end.
                stream.Seek(0, System.IO.SeekOrigin.Begin);
                CompleteTask(task, stream);
            }

            // One save covers every task changed above, including Interrupted ones.
            m_context.SaveChanges();
        }

        private void CompleteTask(SavedImagesTask task, System.IO.MemoryStream stream)
        {
            // Task types other than Local and Default stay Waiting and unchanged.
            switch (task.TaskType)
            {
                case SavedImagesTask.SavedImagesTaskType.Local:
                    // FinishTime is set before any check, so Interrupted tasks are stamped too and
                    // later become eligible for pruning.
                    task.FinishTime = DateTime.Now;
                    var original = m_context.SavedImages.FirstOrDefault(p => p.ID == task.ImageID);
                    if (original == null)
                    {
                        logger.Error("SavedImagesProcessor.CompleteTask: original == null!");
                        task.ProgressState = SavedImagesTask.ProgressStates.Interrupted;
                        return;
                    }

                    // Compare
                    SavedImageData originalData = new SavedImageData();
                    // Each failure below marks the task Interrupted and returns, leaving
                    // ComparisonResult unset.
                    if (!originalData.LoadFromBytes(original.ImageData))
                    {
                        logger.Error("SavedImagesProcessor.CompleteTask: originalData.LoadFromBytes failed!");
                        task.ProgressState = SavedImagesTask.ProgressStates.Interrupted;
                        return;
                    }

                    SavedImageData newData = new SavedImageData();
                    if (!newData.LoadFromStream(stream))
                    {
                        logger.Error("SavedImagesProcessor.CompleteTask: newData.LoadFromBytes failed!");
                        task.ProgressState = SavedImagesTask.ProgressStates.Interrupted;
                        return;
                    }

                    // The stored bytes describe how the new upload differs from the saved
                    // original.
                    ComparisonResultV1 cr = originalData.CompareTo(newData);
                    task.ComparisonResult = cr.ToBytes();
                    task.ProgressState = SavedImagesTask.ProgressStates.Success;
                    break;

                case SavedImagesTask.SavedImagesTaskType.Default:
                    task.FinishTime = DateTime.Now;
                    // An empty upload marks the task Interrupted; it still keeps its FinishTime.
                    if (stream.Length > 0)
                    {
                        if (task.Image != null)
                        {
                            // ToArray copies the whole buffer regardless of Position.
                            task.Image.ImageData = stream.ToArray(); // Save saved image data to SavedImage object
                            // The placeholder becomes the finish time in the current culture's "G"
                            // format (short date plus long time).
                            task.Image.Comment = task.Image.Comment.Replace("$CREATION_TIME", ((DateTime)task.FinishTime).ToString("G"));
                        }
                        else
                        {
                            // A missing image still ends as Success, and the uploaded data is not
                            // stored.
                            logger.Warn("SavedImagesProcessor.CompleteTask: task.Image == null!");
                        }

                        task.ProgressState = SavedImagesTask.ProgressStates.Success;
                    }
                    else
                    {
                        logger.Error("SavedImagesProcessor.CompleteTask: Empty upload!");
                        task.ProgressState = SavedImagesTask.ProgressStates.Interrupted;
                    }
                    break;
            }
        }

    }
}
