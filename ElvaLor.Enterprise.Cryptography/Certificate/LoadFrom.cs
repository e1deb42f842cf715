/*
 * Bit flags naming certificate sources; File | Storage (3) selects both.
 */
using NLog;
using System;
using System.Security.Cryptography.X509Certificates;

using Logger = NLog.LogManager;

namespace ElvaLor.Enterprise.Cryptography.Certificate
{
    [Flags]
    public enum LoadFrom
    {
        None = 0,
        File = 1,
        Storage = 2
    }
}
