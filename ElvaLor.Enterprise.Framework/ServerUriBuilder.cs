using System;
using System.Net.NetworkInformation;
using Microsoft.Win32;

namespace ElvaLor.Enterprise.Framework
{
    public class ServerUriBuilder
    {
        /// <summary>
        /// addr is inserted as given. The trailing slash lets relative paths resolve under the
        /// server root.
        /// </summary>
        public static string Build(string addr, int port)
        {
            return String.Format("https://{0}:{1}/", addr, port);
        }
    }
}
