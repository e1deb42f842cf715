/*
 * Carries a user's login, password hash with its valid-to time, token name and hash, a
 * Windows-logon switch, last logon time and Windows accounts. Its nested WindowsUserInfo adds
 * domain, login and a saved-password flag beyond the one in SetUserInfoDTO.
 */
using System.Collections.Generic;

namespace ElvaLor.Enterprise.Entities.DTO
{
    public class UserInfoDTO
    {
        public string SoftControlLogin;
        public string SoftControlPasswordHash;
        public string SoftControlPasswordValidToTime;
        public string SoftControlTokenName;
        public string SoftControlTokenHash;
        public bool IsWinLogonEnable;

        public string LastLogonTime;
        public List<WindowsUserInfo> WindowsUsers;
        public class WindowsUserInfo
        {
            public string WindowsDomain;
            public string WindowsLogin;
            public string EncryptedWindowsPassword;
            public string UserSID;
            public bool IsDomainUser;
            public bool IsWindowsPasswordSaved;
            public bool IsWindowsPasswordInstalled;
        }
    }
}
