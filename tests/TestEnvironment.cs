using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace ElvaLor.Enterprise.Tests
{
    /// <summary>
    /// Points the program's data folder (LocalApplicationData/ElvaLor) at a fresh temporary
    /// folder before any test touches it.
    /// </summary>
    internal static class TestEnvironment
    {
        public static readonly string DataHome = Path.Combine(Path.GetTempPath(), "security-tests-" + Guid.NewGuid().ToString("N"));

        [ModuleInitializer]
        internal static void Init()
        {
            Directory.CreateDirectory(DataHome);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", DataHome);
        }
    }
}
