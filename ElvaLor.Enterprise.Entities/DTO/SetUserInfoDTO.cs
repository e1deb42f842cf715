/*
 * Carries a login, current and old password hashes, and a token name and hash. It also holds a
 * list of Windows accounts, each with a SID, an encrypted password, and domain and installed
 * flags.
 */
using System.Collections.Generic;

namespace ElvaLor.Enterprise.Entities.DTO
{
    public class SetUserInfoDTO
    {
        public string SoftControlLogin;
        public string SoftControlPasswordHash;
        public string SoftControlOldPasswordHash;
        public string SoftControlTokenName;
        public string SoftControlTokenHash;
        public List<WindowsUserInfo> WindowsUsers;
        public class WindowsUserInfo
        {
            public string WindowsUserSID;
            public string EncryptedWindowsPassword;
            public bool IsWindowsDomainUser;
            public bool IsWindowsPasswordInstalled;
        }
    }
}
