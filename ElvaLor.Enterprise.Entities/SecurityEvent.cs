/*
 * Records a security-relevant event with its time, request origin, client, settings, task, account
 * and role details, serialized to XML and JSON. Nullable values reach XML through Xml* shadow
 * properties that write only when a value is present and refuse to be set. The constructor stamps
 * the current UTC time and the machine's UTC offset in minutes, which OccurrenceTimeWrapper later
 * uses to show the time in that offset.
 */
using System;
using System.Xml.Serialization;
using System.ComponentModel.DataAnnotations.Schema;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace ElvaLor.Enterprise.Entities
{
    public class SecurityEvent
    {
        [XmlAttribute]
        public int ID { get; set; }

        [XmlAttribute(DataType = "dateTime")]
        public DateTime OccurenceTime { get; set; }

        [XmlIgnore]
        [NotMapped]
        [JsonIgnore]
        public DateTimeWrapper OccurrenceTimeWrapper
        {
            get
            {
                // The stored time is treated as UTC whatever its Kind, so a value that was really
                // local would be shifted.
                var initialTime = new DateTimeOffset(DateTime.SpecifyKind(OccurenceTime, DateTimeKind.Utc));
                if (TimeZoneFlag is null)
                    return new DateTimeWrapper
                    {
                        Time = initialTime,
                        IsOffsetSpecified = false
                    };

                // TimeZoneFlag is an offset in minutes. Example: 10:00 UTC with flag 120 becomes
                // 12:00 at +02:00, the same instant.
                return new DateTimeWrapper
                {
                    Time = initialTime.ToOffset(TimeSpan.FromMinutes(TimeZoneFlag.Value)),
                    IsOffsetSpecified = true
                };
            }
        }

        [XmlAttribute]
        public string SessionIDHash { get; set; }

        [XmlAttribute]
        public string EventAccountName { get; set; }

        [XmlAttribute]
        public string RequestIP { get; set; }

        [XmlIgnore]
        public int? RequestPort { get; set; }
        /// <summary>
        /// Shadow for XML only: ShouldSerializeXmlRequestPort omits it when RequestPort is null,
        /// and its setter throws NotSupportedException, so reading this attribute back into the
        /// object fails.
        /// </summary>
        [XmlAttribute("RequestPort")]
        [NotMapped]
        [JsonIgnore]
        public int XmlRequestPort
        {
            get => RequestPort ?? default;
            set => throw new NotSupportedException();
        }
        public bool ShouldSerializeXmlRequestPort() => RequestPort.HasValue;

        [XmlAttribute]
        public string RequestUri { get; set; }

        [XmlAttribute]
        public SecurityEventAction Action { get; set; }

        [XmlIgnore]
        public Guid? ClientGuid { get; set; }
        [XmlAttribute("ClientGuid")]
        [NotMapped]
        [JsonIgnore]
        public string XmlClientGuid
        {
            get => ClientGuid?.ToString();
            set => throw new NotSupportedException();
        }
        public bool ShouldSerializeXmlClientGuid() => ClientGuid.HasValue;

        [XmlAttribute]
        public string ClientName { get; set; }

        [XmlAttribute]
        public string SettingsName { get; set; }

        [XmlIgnore]
        public DateTime? SettingsCreationTime { get; set; }
        [XmlAttribute("SettingsCreationTime")]
        [NotMapped]
        [JsonIgnore]
        public string XmlSettingsCreationTime
        {
            // ToString uses the current culture's date format, so the text varies with the culture
            // in effect.
            get => SettingsCreationTime?.ToString();
            set => throw new NotSupportedException();
        }
        public bool ShouldSerializeXmlSettingsCreationTime() => SettingsCreationTime.HasValue;

        [XmlAttribute]
        public string OrgUnitName { get; set; }
        [XmlAttribute]
        public string RequestErrorMessage { get; set; }

        [XmlIgnore]
        public int? TaskID { get; set; }
        [XmlAttribute("TaskID")]
        [NotMapped]
        [JsonIgnore]
        public string XmlTaskID
        {
            get => TaskID?.ToString();
            set => throw new NotSupportedException();
        }
        public bool ShouldSerializeXmlTaskID() => TaskID.HasValue;

        [XmlAttribute]
        public string Tasktype { get; set; }

        [XmlIgnore]
        public UnauthorizeCause? UnauthCause { get; set; }
        [XmlAttribute("UnauthCause")]
        [NotMapped]
        [JsonIgnore]
        public string XmlUnauthCause
        {
            // "G" gives the enum member name; a value with no defined name comes out as its
            // number.
            get => UnauthCause?.ToString("G");
            set => throw new NotSupportedException();
        }
        public bool ShouldSerializeXmlUnauthCause() => UnauthCause.HasValue;

        [XmlAttribute]
        public string NotificationName { get; set; }

        [XmlAttribute]
        public string ContactName { get; set; }

        [XmlAttribute]
        public string AccountName { get; set; }

        [XmlAttribute]
        public string AccountData { get; set; }

        [XmlAttribute]
        public string RoleName { get; set; }

        [XmlAttribute]
        public string RolePermissions { get; set; }

        [XmlIgnore]
        public virtual int? OrganizationUnitId { get; set; }
        [XmlAttribute("OrganizationUnitId")]
        [NotMapped]
        [JsonIgnore]
        public string XmlOrganizationUnitId
        {
            get => OrganizationUnitId?.ToString();
            set => throw new NotSupportedException();
        }
        public bool ShouldSerializeXmlOrganizationUnitId() => OrganizationUnitId.HasValue;

        [XmlIgnore]
        [ForeignKey("OrganizationUnitId")]
        public virtual OrganizationUnit OrganizationUnit { get; private set; }

        /// <summary>
        /// Settable only from within the class; it is filled by the constructor and by whatever
        /// materializes the entity.
        /// </summary>
        [XmlIgnore]
        public int? TimeZoneFlag { get; private set; }
        [XmlAttribute("TimeZoneFlag")]
        [NotMapped]
        [JsonIgnore]
        public int XmlTimeZoneFlag
        {
            get => TimeZoneFlag ?? default;
            set => throw new NotSupportedException();
        }
        public bool ShouldSerializeXmlTimeZoneFlag() => TimeZoneFlag.HasValue;

        [NotMapped]
        [XmlIgnore]
        [JsonIgnore]
        public string[] PermissionsArray {
            get
            {
                // Splits on commas without trimming, so "a, b" yields "a" and " b"; blank or null
                // text gives null, not an empty array.
                return string.IsNullOrWhiteSpace(RolePermissions) ? null : RolePermissions.Split(',');
            }
        }

        public SecurityEvent()
        {
            OccurenceTime = DateTime.UtcNow;
            // Captures the machine's current offset in minutes. For example, UTC+05:30 gives 330,
            // and UTC-08:00 gives -480.
            TimeZoneFlag = Convert.ToInt32(TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow).TotalMinutes);
        }
    }
}
