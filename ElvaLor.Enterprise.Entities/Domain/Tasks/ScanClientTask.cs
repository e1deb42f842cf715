/*
 * A ClientTask with five nullable scan switches: memory, boot sectors, hard drives, removable
 * devices and network drives.
 */
using System;

namespace ElvaLor.Enterprise.Entities.Domain.Tasks
{
    public class ScanClientTask : ClientTask
    {
        public Boolean? ScanMemory { get; set; }
        public Boolean? ScanBootSectors { get; set; }
        public Boolean? ScanAllHardDrives { get; set; }
        public Boolean? ScanAllRemovableDevices { get; set; }
        public Boolean? ScanAllNetworkDirves { get; set; }
    }
}
