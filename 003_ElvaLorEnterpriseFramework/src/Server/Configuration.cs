using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

using ElvaLor.Enterprise.Framework.Updates;

namespace ElvaLor.Enterprise.Framework.Server
{
    public class AuthorizationInfo
    {
        public Guid SessionId;
        public string Username;
        public string[] Roles;
        public IEnumerable<RolePermissions> Permissions;
        public int OrgUnitId;
        public Configuration.AccountPolicies AccountPolicy;

        public AuthorizationInfo(AuthorizationInfo info = null)
        {
            // copy constructor
            if (info != null)
            {
                SessionId = info.SessionId;
                Username = info.Username;
                if (info.Roles != null && info.Roles.Length != 0)
                {
                    Roles = new string[info.Roles.Length];
                    info.Roles.CopyTo(Roles, 0);
                }
                else
                {
                    Roles = null;
                }
                if (info.Permissions != null && info.Permissions.Any())
                {
                    Permissions = new System.Collections.ObjectModel.Collection<RolePermissions>(info.Permissions.ToList());
                }
                OrgUnitId = info.OrgUnitId;
                AccountPolicy = info.AccountPolicy;
            }
            else
            {
                SessionId = Guid.Empty;
                Username = string.Empty;
                Roles = null;
                OrgUnitId = 0;
                AccountPolicy = null;

            }
        }
    }

    [Serializable]
    public class ProxyConf
    {
        [XmlAttribute]
        public TrueFalseFlag Enabled;

        [XmlAttribute]
        public string Url;
        [XmlAttribute]
        public int Port;

        [XmlAttribute]
        public string Username;
        [XmlIgnore]
        public string Password;
        [XmlAttribute("Password")]
        public string EncryptedPassword;

        public ProxyConf()
        {
            Enabled = TrueFalseFlag.False;
        }
    }

    [Serializable]
    public class UpdateComponent
    {
        [XmlAttribute]
        public int CheckPeriod;
        [XmlAttribute]
        public UpdateComponentName Name;
        [XmlAttribute]
        public ComponentUpdateMode Mode;
        [XmlAttribute]
        public string DestinationDir;
        [XmlAttribute]
        public string Url;
        [XmlElement("AdditionalUrl", typeof(string))]
        public List<string> AdditionalUrls = new List<string>();
        [XmlElement]
        public ProxyConf Proxy = new ProxyConf();
    }

    [Serializable]
    public class RescueAddress
    {
        [XmlAttribute]
        public string Uri;
        [XmlAttribute]
        public int Port;
    }
}
