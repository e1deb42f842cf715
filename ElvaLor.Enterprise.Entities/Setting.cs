/*
 * A typed key and value setting, serialized as XML attributes, that may belong to a Storage;
 * SettingTypeMap gives the CLR type for each SettingType.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace ElvaLor.Enterprise.Entities
{
    public class Setting
    {
        [XmlIgnore]
        public int Id { get; set; }

        [XmlAttribute("key")]
        public string Key { get; set; }

        [XmlAttribute("type")]
        public int Type { get; set; }

        [XmlAttribute("value")]
        public string Value { get; set; }

        [XmlAttribute("overwrite")]
        public int Overwrite { get; set; }

        [XmlAttribute("dlp")]
        public bool IsDlp { get; set; }
        /// <summary>
        /// The dlp and client attributes are written when no Storage is attached or when that
        /// Storage's NeedSerializeSettings is true, and left out otherwise.
        /// </summary>
        public bool ShouldSerializeIsDlp() => Storage == null || Storage.NeedSerializeSettings;

        [XmlAttribute("client")]
        public int ClientType { get; set; }
        
        public bool ShouldSerializeClientType() => Storage == null || Storage.NeedSerializeSettings;

        [XmlIgnore]
        public virtual Storage Storage { get; set; }
    }

    static class SettingTypeMap
    {
        /// <summary>
        /// Value types map to their nullable forms, so every mapped type accepts null, as String
        /// does.
        /// </summary>
        public static Dictionary<SettingType, Type> Map = new Dictionary<SettingType, Type>
        {
            { SettingType.Int32, typeof(Int32?) },
            { SettingType.Double, typeof(Double?) },
            { SettingType.String, typeof(String) },
            { SettingType.Int64, typeof(Int64?) },
        };
    }
}
