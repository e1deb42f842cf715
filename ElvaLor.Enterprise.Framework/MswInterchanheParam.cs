/*
 * Carries one disk's identifiers, size and manufacturer utility settings, marked serializable.
 */
using System;

#pragma warning disable 1591

namespace ElvaLor.Enterprise.Framework
{
    [Serializable]
    public class MswInterchanheParam: ICloneable
    {
        public string PNPDeviceID { get; set; }
        public string Caption { get; set; }
        public bool IsHdd { get; set; }

        public string DiskDrive { get; set; }
        public ulong Size { get; set; }
        public uint BytesPerSector { get; set; }

        public bool RunManufacturerUtil{ get; set; }
        public string ManufacturerUtilPath { get; set; }
        public object Clone()
        {
            // MemberwiseClone makes a shallow copy, which is enough here because every property
            // holds a string, number or bool.
            return MemberwiseClone();
        }
    }
}
