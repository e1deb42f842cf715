using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ElvaLor.Enterprise.Framework.Client
{
    /// <summary>
    /// Agent settings document; each setting has a name, a value type (0 Int32, 1 Double,
    /// 2 String, 3 Int64), flags and its value as text.
    /// </summary>
    [Serializable]
    public class Configuration
    {
        [XmlElement("Setting")]
        public List<Setting> Settings { get; set; } = new List<Setting>();

        public void AddSetting(string name, int type, int flags, string value)
        {
            Settings.Add(new Setting { Name = name, Type = type, Flags = flags, Value = value });
        }

        [Serializable]
        public class Setting
        {
            [XmlAttribute]
            public string Name { get; set; }
            [XmlAttribute]
            public int Type { get; set; }
            [XmlAttribute]
            public int Flags { get; set; }
            [XmlAttribute]
            public string Value { get; set; }
        }
    }
}
