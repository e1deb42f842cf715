/*
 * Flag set for update utility runs; Dump equals zero, meaning no flags.
 */
using System;

namespace ElvaLor.Enterprise.Server.Updates
{
    [Flags]
    public enum UpdateUtilFlags
    {
        Dump = 0,
        Check = 1
    }
}
