using ElvaLor.Enterprise.Framework.Updates;

namespace ElvaLor.Enterprise.Server.Updates
{
    public class UtilUpdateResult
    {
        public UpdateComponentName Component { get; set; }
        public ComponentUpdateStatus Result { get; set; }
        public string Error { get; set; }
        /// <summary>
        /// Update file size in Kb
        /// </summary>
        public int UpdateSize { get; set; }
        public string CurrentVersion { get; set; }
        public string NewVersion { get; set; }
    }
}
