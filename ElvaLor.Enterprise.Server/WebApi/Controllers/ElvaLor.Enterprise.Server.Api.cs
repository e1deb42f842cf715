/*
 * Converts a server-side client task into the flat shape an agent receives: an ID, a name string
 * and a list of named parameters. The constructor that takes a ClientTask copies the ID, then
 * picks a name and a parameter helper from the task's runtime type; each helper appends to the one
 * Parameters list that the instance owns. AgentTaskStatus pairs a task ID with a
 * ClientInfoTaskStatus value.
 */
namespace ElvaLor.Enterprise.Server.WebApi.Controllers
{
    using ElvaLor.Enterprise.Entities.Domain.ClientTasks;
    
    
    /// <summary>
    /// The parameterless constructor leaves Name null and Parameters empty, so both must be filled
    /// by the caller.
    /// </summary>
    public class AgentResponseTask
    {
        
        /// <summary>
        /// ID задачи
        /// </summary>
        public int ID;

        /// <summary>
        /// Имя задачи
        /// </summary>
        public string Name;

        /// <summary>
        /// Параметры задачи
        /// </summary>
        public System.Collections.Generic.List<ResponseParameter> Parameters = new System.Collections.Generic.List<ResponseParameter>();

        /// <summary>
        /// Конструктор
        /// </summary>
        public AgentResponseTask()
        {
        }
        
        /// <summary>
        /// Инициирует инстанс класса, добавляя по возможности параметры в задачу с помощью метода AddSpecialParameters
        /// </summary>
        public AgentResponseTask(ElvaLor.Enterprise.Entities.Domain.ClientTask task)
        {
            // A null task throws here, before any name or parameter is set. The ID is copied even
            // when the task's type matches none of the checks below.
            this.ID = task.ID;
            this.AddSpecialParameters(task);
        }
        
        /// <summary>
        /// Приводит задачу клиента к виду, требуемому клиентом
        /// </summary>
        private void AddSpecialParameters(ElvaLor.Enterprise.Entities.Domain.ClientTask task)
        {
            // The checks run in order and the first match returns, so a task that fits more than
            // one of these types only gets the first matching name and parameters. A task that
            // matches none keeps a null Name and an empty Parameters list.
            if ((task is ElvaLor.Enterprise.Entities.Domain.Tasks.ScanClientTask scanTask))
            {
                // The name strings are what the agent receives and do not always match the class
                // name, for example ServerScanTask for ScanClientTask.
                this.Name = "ServerScanTask";
                this.AddScanTaskParameters(scanTask);
                return;
            }
            if ((task is ElvaLor.Enterprise.Entities.Domain.ClientTasks.ProfileTask profileTask))
            {
                this.Name = "ProfileTask";
                this.AddProfileParameters(profileTask);
                return;
            }
            if ((task is ElvaLor.Enterprise.Entities.Domain.ClientTasks.ProfileInfoTask profileInfoTask))
            {
                this.Name = "ProfileInfoTask";
                this.AddProfileInfoParameters(profileInfoTask);
                return;
            }
            if ((task is ElvaLor.Enterprise.Entities.Domain.ClientTasks.UpdateClientTask updateTask))
            {
                this.Name = "ServerUpdateTask";
                this.AddUpdateTaskParameters(updateTask);
                return;
            }
            if ((task is ElvaLor.Enterprise.Entities.Domain.ClientTasks.EmergencyModeTask emergencyTask))
            {
                this.Name = "EmergencyModeTask";
                this.AddEmergencyModeTaskParameters(emergencyTask);
                return;
            }
            if ((task is ElvaLor.Enterprise.Entities.Domain.ClientTasks.CommandTask commandTask))
            {
                this.Name = "CommandTask";
                this.AddCommandTaskParameters(commandTask);
                return;
            }
        }
        
        /// <summary>
        /// Приводит параметры серверной задачи сканирования к виду, требуемому агентом
        /// </summary>
        private void AddScanTaskParameters(ElvaLor.Enterprise.Entities.Domain.Tasks.ScanClientTask scanTask)
        {
            // Each setting goes through Convert.ToInt32 and then to decimal text; for a bool, true
            // gives "1" and false gives "0". The list keeps insertion order, so the four scan
            // parameters always appear in this sequence.
            this.Parameters.Add(new ResponseParameter("ScanMemory", 0, System.Convert.ToString(System.Convert.ToInt32(scanTask.ScanMemory))));
            this.Parameters.Add(new ResponseParameter("ScanBootSectors", 0, System.Convert.ToString(System.Convert.ToInt32(scanTask.ScanBootSectors))));
            this.Parameters.Add(new ResponseParameter("ScanAllHardDrives", 0, System.Convert.ToString(System.Convert.ToInt32(scanTask.ScanAllHardDrives))));
            this.Parameters.Add(new ResponseParameter("ScanAllRemovableDrives", 0, System.Convert.ToString(System.Convert.ToInt32(scanTask.ScanAllRemovableDevices))));
        }
        
        /// <summary>
        /// Приводит параметры задачи профиля к виду, требуемому агентом
        /// </summary>
        private void AddProfileParameters(ElvaLor.Enterprise.Entities.Domain.ClientTasks.ProfileTask profileTask)
        {
            // GetValueOrDefault turns an unset OnlyClean into its type's default before the same
            // conversion to text. For a nullable bool, null therefore gives "0".
            this.Parameters.Add(new ResponseParameter("OnlyClean", 0, System.Convert.ToString(System.Convert.ToInt32(profileTask.OnlyClean.GetValueOrDefault()))));
        }
        
        /// <summary>
        /// Добавляет параметры для задачи на отдачу профилей
        /// </summary>
        private void AddProfileInfoParameters(ElvaLor.Enterprise.Entities.Domain.ClientTasks.ProfileInfoTask profileInfoTask)
        {
            // Hashes is added only when present, so a task without hashes sends just the Version
            // parameter.
            if ((profileInfoTask.Hashes != null))
            {
                this.Parameters.Add(new ResponseParameter("Hashes", profileInfoTask.Hashes));
            }
            // Version is always added, whether or not Hashes was. It comes from
            // SavedImagesProcessor.SAVED_IMAGE_HEADER_VERSION and is widened to long to select
            // that ResponseParameter overload.
            this.Parameters.Add(new ResponseParameter("Version", (long)SavedImagesProcessor.SAVED_IMAGE_HEADER_VERSION));
        }
        
        /// <summary>
        /// Добавляет параметры к серверным задачам приведению к виду, понятному агенту
        /// </summary>
        private void AddUpdateTaskParameters(ElvaLor.Enterprise.Entities.Domain.ClientTasks.UpdateClientTask updateTask)
        {
            // Uses the same Int32-then-text conversion as the scan flags, in the fixed order
            // UpdateModules, UpdateAVBD, RebootClients.
            this.Parameters.Add(new ResponseParameter("UpdateModules", 0, System.Convert.ToString(System.Convert.ToInt32(updateTask.UpdateModules))));
            this.Parameters.Add(new ResponseParameter("UpdateAVBD", 0, System.Convert.ToString(System.Convert.ToInt32(updateTask.UpdateAVBD))));
            this.Parameters.Add(new ResponseParameter("RebootClients", 0, System.Convert.ToString(System.Convert.ToInt32(updateTask.RebootClients))));
        }
        
        /// <summary>
        /// Добавляет параметры к серверной задачи запуска агента в типе отказоустойчивости
        /// </summary>
        private void AddEmergencyModeTaskParameters(ElvaLor.Enterprise.Entities.Domain.ClientTasks.EmergencyModeTask emergencyTask)
        {
            // ClientState is passed as an Int32 value rather than as text, unlike the flag
            // parameters above.
            this.Parameters.Add(new ResponseParameter("ClientState", System.Convert.ToInt32(emergencyTask.ClientState)));
        }
        
        /// <summary>
        /// Добавляет параметры к серверной задаче выполнения команды
        /// </summary>
        private void AddCommandTaskParameters(ElvaLor.Enterprise.Entities.Domain.ClientTasks.CommandTask commandTask)
        {
            // The command is passed through as given, with no conversion, using the overload that
            // takes the value directly.
            this.Parameters.Add(new ResponseParameter("Command", commandTask.Command));
        }
    }
    
    /// <summary>
    /// Carries a status for a task, matched to it by ID.
    /// </summary>
    public class AgentTaskStatus
    {
        
        /// <summary>
        /// ID задачи
        /// </summary>
        public int ID;

        /// <summary>
        /// Статус задачи
        /// </summary>
        public ElvaLor.Enterprise.Entities.Domain.Tasks.ClientInfoTaskStatus Status;

        /// <summary>
        /// Конструктор
        /// </summary>
        public AgentTaskStatus()
        {
        }
    }
}
