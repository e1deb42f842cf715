/*
 * Pairs a session report, made of an action, a login and session strings, with a logon summary
 * that lists sessions to close. LOGON and LOCK reuse the values of Login and Heartbeat.
 */
using System.Collections.Generic;

namespace ElvaLor.Enterprise.Entities.DTO
{
    public enum WinSessionAction
    {
        Login = 1,
        Heartbeat = 2,
        Logout = 3,

        LOGON = Login,
        LOCK = Heartbeat
    }

    public class WinSessionsDTO
    {
        public WinSessionAction SessionAction;
        public string SoftControlLogin;
        public List<string> SessionList;
    }

    public class LogonInfoDTO
    {
        public int Count;
        public string LastWindowsLoginTime;
        public string LastWindowsLoginComputer;
        public List<string> SessionToClose;
    }
}
