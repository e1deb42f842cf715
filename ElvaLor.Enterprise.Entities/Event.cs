/*
 * Defines the event record, which serves both as an Entity Framework entity and as an
 * XmlSerializer shape, plus FullEvent, a flat copy joined with client details. Nullable columns
 * such as Pid, Flags or StartTime are marked XmlIgnore. They reach XML through non-mapped wrapper
 * properties that substitute a default on read and write back on set. ShouldSerialize methods drop
 * attributes whose backing value is null. Stored times are read as UTC and then shifted by
 * TimeZoneFlag minutes when that flag is present. FullEvent.FromEventAndClient fills the flat copy
 * by reflecting over Event and copying every property whose name and type match.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;
using System.Xml.Serialization;
using ElvaLor.Enterprise.Entities.Domain;
using System.Reflection; 
using Newtonsoft.Json;

namespace ElvaLor.Enterprise.Entities
{
	/// <summary>
	/// Members with NotMapped get no database column, and members with XmlIgnore are not written to
	/// XML, so most nullable columns pair with a NotMapped wrapper that carries them into XML.
	/// </summary>
	public class Event
	{
		/// <summary>
		/// Shape of the Error element: Code becomes an attribute and Message becomes the element's
		/// inner text.
		/// </summary>
		public class ErrorTag
		{
			[XmlAttribute("Code")]
			public int Code;

			[XmlText]
			public string Message;
		}

		/// <summary>
		/// Holds only what was assigned through ErrorWrapper; it is not rebuilt from Error or
		/// ErrorText, so an event filled any other way reports no Error element.
		/// </summary>
		private ErrorTag _errorTag;

		[XmlAttribute("EventId")]
		public long EventId { get; set; }

		[XmlAttribute("OccurrenceTime", DataType = "dateTime")]
		public DateTime OccurrenceTime { get; set; }

		/// <summary>
		/// Read-only view pairing the occurrence time with the client's offset; XmlIgnore and
		/// NotMapped keep it out of both XML and the database.
		/// </summary>
		[XmlIgnore]
		[NotMapped]
		public DateTimeWrapper OccurrenceTimeWrapper
		{
			get
			{
				// SpecifyKind relabels the stored value as UTC without shifting it, so the offset
				// starts at zero; ToOffset then moves the clock, e.g. 10:00 with a flag of 180
				// becomes 13:00 at +03:00, and a flag of -300 gives 05:00 at -05:00.
				var dt = new DateTimeOffset(DateTime.SpecifyKind(this.OccurrenceTime, DateTimeKind.Utc));
				// Without a flag the time stays at UTC and IsOffsetSpecified is false, which lets
				// callers tell an unknown zone from a real zero offset; ToOffset throws for
				// offsets beyond 14 hours, so a flag outside -840..840 fails here.
				if (this.TimeZoneFlag != null)
				{
					return new DateTimeWrapper
					{
						Time = dt.ToOffset(TimeSpan.FromMinutes(TimeZoneFlag.Value)),
						IsOffsetSpecified = true
					};
				}
				else
				{
					return new DateTimeWrapper
					{
						Time = dt,
						IsOffsetSpecified = false
					};
				}
			}
		}

		[XmlAttribute("Importance")]
		public int Importance { get; set; }

		/// <summary>
		/// Setting this from XML also fills the mapped Error and ErrorText columns.
		/// </summary>
		[XmlElement("Error")]
		[NotMapped]
		public ErrorTag ErrorWrapper
		{
			get { return _errorTag; }
			set
			{
				_errorTag = value;
				// Assigning null clears only the tag; earlier Error and ErrorText values are kept.
				if (_errorTag == null)
					return;
				this.Error = _errorTag.Code;
				ErrorText = _errorTag.Message;
			}
		}

		[XmlIgnore]
		public int? Error { get; set; }

		/// <summary>
		/// Serializers that follow the ShouldSerialize naming convention, such as Json.NET, leave
		/// Error out while it is null.
		/// </summary>
		public bool ShouldSerializeError()
		{
			return Error != null;
		}

		[XmlIgnore]
		public string ErrorText { get; set; }

		[XmlIgnore]
		public long ID { get; set; }

		/// <summary>
		/// Discriminator text stored in the column __Disc__, required and at most 128 characters;
		/// EventType parses it and FromEventAndClient copies it raw.
		/// </summary>
		[XmlIgnore]
		[StringLength(128)]
		[Required]
		[Column("__Disc__")]
		public string Disc { get; set; }

		/// <summary>
		/// Falls back to UnknownEvent for null, blank or unparsable text; Enum.TryParse here is
		/// case-sensitive and also accepts numeric strings, so a value like "7" parses even if no
		/// member has that number.
		/// </summary>
		[XmlIgnore]
		[NotMapped]
		public EventType EventType => string.IsNullOrWhiteSpace(Disc) || !Enum.TryParse(Disc, out EventType res)
			? EventType.UnknownEvent
			: res;

		[XmlIgnore]
		public int ClientID { get; set; }

		[XmlIgnore]
		public virtual Client Client { get; set; }

		[XmlIgnore]
		public int? TaskID { get; set; }

		/// <summary>
		/// Text form of TaskID for the TaskID attribute; ShouldSerializeXmlTaskID keeps the
		/// attribute out while TaskID is null.
		/// </summary>
		[XmlAttribute("TaskID")]
		[NotMapped]
		public string XmlTaskID
		{
			get
			{
				return this.TaskID?.ToString();
			}
			// XmlSerializer writes only properties that have a public setter, so this setter lets
			// the attribute be written; values read from XML are not stored.
			set
			{
			}
		}

		public bool ShouldSerializeXmlTaskID()
		{
			return this.TaskID != null;
		}

		[XmlIgnore]
		public virtual ClientTask Task { get; set; }

		[XmlIgnore]
		public virtual ICollection<EventRuleCache> EventRuleCache { get; set; }

		[XmlAttribute("ActionStringID")]
		public string ActionStringID { get; set; }

		[XmlAttribute("ActionStatusStringID")]
		public string ActionStatusStringID { get; set; }

		[XmlAttribute("Message")]
		public string Message { get; set; }

		[XmlAttribute("ProcessPath")]
		public string ProcessPath { get; set; }

		[XmlAttribute("ProcessDesc")]
		public string ProcessDesc { get; set; }

		[XmlAttribute("Ip")]
		public string Ip { get; set; }

		[XmlAttribute("Url")]
		public string Url { get; set; }

		[XmlAttribute("FileIndex")]
		public string FileIndex { get; set; }

		[XmlAttribute("Header")]
		public string Header { get; set; }

		[XmlIgnore]
		public int? AccessMask { get; set; }

		/// <summary>
		/// A null AccessMask reads as 0, so the attribute is always written; a value set from XML
		/// is stored as given, so a parsed 0 becomes 0 rather than null.
		/// </summary>
		[XmlAttribute("AccessMask")]
		[NotMapped]
		public int AccessMaskWrapper { get { return this.AccessMask ?? 0; } set { this.AccessMask = value; } }

		[XmlAttribute("BackupFileName")]
		public string BackupFileName { get; set; }

		[XmlAttribute("DeviceId")]
		public string DeviceId { get; set; }

		[XmlAttribute("DeviceClass")]
		public string DeviceClass { get; set; }

		[XmlAttribute("DeviceDesc")]
		public string DeviceDesc { get; set; }

		[XmlIgnore]
		public virtual ICollection<Upload> Uploads { get; set; }

		[XmlElement("BinaryPath")]
		public string BinaryPath { get; set; }

		[XmlElement("CommandLine")]
		public string CommandLine { get; set; }

		[XmlAttribute("User")]
		public string User { get; set; }

		[XmlIgnore]
		public long? Flags { get; set; }

		/// <summary>
		/// The cast keeps only the low 32 bits of the stored long, e.g. 0x100000005 serializes as
		/// 5; values set from XML always fit.
		/// </summary>
		[XmlAttribute("Flags")]
		[NotMapped]
		public uint FlagsWrapper { get { return (uint)(Flags ?? 0); } set { this.Flags = value; } }

		[XmlAttribute("DecisionStringID")]
		public string DecisionStringID { get; set; }

		[XmlIgnore]
		public int? Pid { get; set; }

		/// <summary>
		/// In an unchecked context the casts reinterpret the sign bit both ways: a stored Pid of -1
		/// serializes as 4294967295, and an attribute above 2147483647 is stored as a negative int.
		/// </summary>
		[XmlAttribute("Pid")]
		[NotMapped]
		public uint PidWrapper { get { return (uint)(Pid ?? 0); } set { this.Pid = (int)value; } }

		[XmlIgnore]
		public int? ParentPid { get; set; }

		/// <summary>
		/// Same conversion as PidWrapper, applied to ParentPid.
		/// </summary>
		[XmlAttribute("ParentPid")]
		[NotMapped]
		public uint ParentPidWrapper { get { return (uint)(ParentPid ?? 0); } set { this.ParentPid = (int)value; } }

		[XmlElement("Parent")]
		public string ParentProcess { get; set; }

		[XmlIgnore]
		public string StatusStringID { get; set; }

		[XmlAttribute("UserLogoffName")]
		public string UserLogoffName { get; set; }

		[XmlAttribute("UserLogonName")]
		public string UserLogonName { get; set; }

		[XmlAttribute("AppControl")]
		public string AppControl { get; set; }

		[XmlAttribute("FSControl")]
		public string FSControl { get; set; }

		[XmlAttribute("RegControl")]
		public string RegistryControl { get; set; }

		[XmlAttribute("NetControl")]
		public string NetworkControl { get; set; }

		[XmlIgnore]
		public int? CheckedObjectsCount { get; set; }

		/// <summary>
		/// Like the other int wrappers, null reads as 0, so the attribute is always present.
		/// </summary>
		[XmlAttribute("CheckedObjectsCount")]
		[NotMapped]
		public int CheckedObjectsCountWrapper { get { return this.CheckedObjectsCount ?? 0; } set { this.CheckedObjectsCount = value; } }

		[XmlIgnore]
		public int? NumberOfThreatsFound { get; set; }

		[XmlAttribute("NumberOfThreatsFound")]
		[NotMapped]
		public int NumberOfThreatsFoundWrapper { get { return this.NumberOfThreatsFound ?? 0; } set { this.NumberOfThreatsFound = value; } }

		[XmlIgnore]
		public int? NumberOfThreatsNeutralized { get; set; }

		[XmlAttribute("NumberOfThreatsNeutralized")]
		[NotMapped]
		public int NumberOfThreatsNeutralizedWrapper { get { return this.NumberOfThreatsNeutralized ?? 0; } set { this.NumberOfThreatsNeutralized = value; } }

		[XmlIgnore]
		public int? EmbeddedCertificatesCount { get; set; }

		[XmlAttribute("EmbeddedCertificatesCount")]
		[NotMapped]
		public int EmbeddedCertificatesCountWrapper { get { return this.EmbeddedCertificatesCount ?? 0; } set { this.EmbeddedCertificatesCount = value; } }

		[XmlIgnore]
		public int? CatalogCertificatesCount { get; set; }

		[XmlAttribute("CatalogCertificatesCount")]
		[NotMapped]
		public int CatalogCertificatesCountWrapper { get { return this.CatalogCertificatesCount ?? 0; } set { this.CatalogCertificatesCount = value; } }

		/// <summary>
		/// Written as an InfectedList element with one Path child per entry.
		/// </summary>
		[XmlArray("InfectedList")]
		[XmlArrayItem("Path")]
		public virtual List<InfectedPath> Infecteds { get; set; }

		public virtual List<SettingsEventExInfo> SettingsInfoList { get; set; }

		[XmlAttribute("ZoneStringID")]
		public string ZoneStringID { get; set; }

		[XmlAttribute("AttachPath")]
		public string AttachPath { get; set; }

		[XmlAttribute("FilePath")]
		public string FilePath { get; set; }

		[XmlIgnore]
		public int? DriveType { get; set; }

		[XmlAttribute("DriveType")]
		[NotMapped]
		public int DriveTypeWrapper { get { return this.DriveType ?? 0; } set { this.DriveType = value; } }

		[XmlIgnore]
		public DateTime? KeyLoggerTime { get; set; }

		/// <summary>
		/// A null KeyLoggerTime reads as the current UTC time, so the attribute always carries a
		/// value, and two reads can differ.
		/// </summary>
		[XmlAttribute("KeyLoggerTime", DataType = "dateTime")]
		[NotMapped]
		public DateTime KeyLoggerTimeWrapper { get { return this.KeyLoggerTime ?? DateTime.UtcNow; } set { this.KeyLoggerTime = value; } }

		/// <summary>
		/// Same conversion as OccurrenceTimeWrapper, starting from KeyLoggerTimeWrapper and
		/// therefore from the current time when KeyLoggerTime is null.
		/// </summary>
		[XmlIgnore]
		[NotMapped]
		public DateTimeWrapper KeyLoggerTimeOffsetWrapper
		{
			get
			{
				var dt = new DateTimeOffset(DateTime.SpecifyKind(this.KeyLoggerTimeWrapper, DateTimeKind.Utc));
				if (this.TimeZoneFlag != null)
				{
					return new DateTimeWrapper
					{
						Time = dt.ToOffset(TimeSpan.FromMinutes(this.TimeZoneFlag.Value)),
						IsOffsetSpecified = true
					};
				}
				else
				{
					return new DateTimeWrapper
					{
						Time = dt,
						IsOffsetSpecified = false
					};
				}
			}
		}

		[XmlAttribute("KeyLoggerData")]
		public string KeyLoggerData { get; set; }

		[XmlAttribute("PrintDesc")]
		public string PrintDesc { get; set; }

		[XmlAttribute("PrinterName")]
		public string PrinterName { get; set; }

		[XmlAttribute("RegistryPath")]
		public string RegistryPath { get; set; }

		[XmlIgnore]
		public DateTime? StartTime { get; set; }

		/// <summary>
		/// As with KeyLoggerTimeWrapper, a null StartTime reads as the current UTC time.
		/// </summary>
		[XmlAttribute("StartTime", DataType = "dateTime")]
		[NotMapped]
		public DateTime StartTimeWrapper { get { return this.StartTime ?? DateTime.UtcNow; } set { this.StartTime = value; } }

		/// <summary>
		/// Same offset logic as OccurrenceTimeWrapper, applied to StartTimeWrapper.
		/// </summary>
		[XmlIgnore]
		[NotMapped]
		public DateTimeWrapper StartTimeOffsetWrapper
		{
			get
			{
				var dt = new DateTimeOffset(DateTime.SpecifyKind(this.StartTimeWrapper, DateTimeKind.Utc));
				if (this.TimeZoneFlag != null)
				{
					return new DateTimeWrapper
					{
						Time = dt.ToOffset(TimeSpan.FromMinutes(this.TimeZoneFlag.Value)),
						IsOffsetSpecified = true
					};
				}
				else
				{
					return new DateTimeWrapper
					{
						Time = dt,
						IsOffsetSpecified = false
					};
				}
			}
		}

		[XmlIgnore]
		public DateTime? EndTime { get; set; }

		/// <summary>
		/// A null EndTime reads as the current UTC time, so an event with no end appears to end at
		/// the moment of serialization.
		/// </summary>
		[XmlAttribute("EndTime", DataType = "dateTime")]
		[NotMapped]
		public DateTime EndTimeWrapper { get { return this.EndTime ?? DateTime.UtcNow; } set { this.EndTime = value; } }

		/// <summary>
		/// Same offset logic as OccurrenceTimeWrapper, applied to EndTimeWrapper.
		/// </summary>
		[XmlIgnore]
		[NotMapped]
		public DateTimeWrapper EndTimeOffsetWrapper
		{
			get
			{
				var dt = new DateTimeOffset(DateTime.SpecifyKind(this.EndTimeWrapper, DateTimeKind.Utc));
				if (this.TimeZoneFlag != null)
				{
					return new DateTimeWrapper
					{
						Time = dt.ToOffset(TimeSpan.FromMinutes(this.TimeZoneFlag.Value)),
						IsOffsetSpecified = true
					};
				}
				else
				{
					return new DateTimeWrapper
					{
						Time = dt,
						IsOffsetSpecified = false
					};
				}
			}
		}

		[XmlIgnore]
		public Guid? ScreenGuid { get; set; }

		[XmlAttribute("ScreenGuid")]
		[NotMapped]
		public string XmlScreenGuid
		{
			// Null gives an empty string, but ShouldSerializeXmlScreenGuid already omits the
			// attribute in that case; otherwise the default hyphenated Guid format is written.
			get { return ScreenGuid?.ToString() ?? string.Empty; }
			set { }
		}

		public bool ShouldSerializeXmlScreenGuid()
		{
			return this.ScreenGuid != null;
		}

		/// <summary>
		/// A non-empty BackupFileName marks the event as a shadow copy.
		/// </summary>
		[XmlIgnore]
		[NotMapped]
		public bool IsShadowCopy => !string.IsNullOrEmpty(this.BackupFileName);

		/// <summary>
		/// Guid.Empty counts the same as null.
		/// </summary>
		[XmlIgnore]
		[NotMapped]
		public bool IsVideo => ScreenGuid.HasValue && ScreenGuid.Value != Guid.Empty;

		[XmlAttribute("ServiceName")]
		public string ServiceName { get; set; }
		[XmlAttribute("DisplayName")]
		public string DisplayName { get; set; }
		[XmlIgnore]
		public ServiceEventType? ServiceEvent { get; set; }

		[XmlAttribute("ServiceEvent")]
		[NotMapped]
		public string XmlServiceEvent
		{
			// Format G writes the member name, or the number when the value has no named member.
			get { return ServiceEvent?.ToString("G") ?? string.Empty; }
			set { }
		}

		public bool ShouldSerializeXmlServiceEvent()
		{
			return this.ServiceEvent != null;
		}

		/// <summary>
		/// Offset in minutes from UTC used by each time wrapper in this class; null means no offset
		/// is known and leaves times at UTC.
		/// </summary>
		[XmlIgnore]
		public int? TimeZoneFlag { get; set; }

		/// <summary>
		/// Null reads as 0, but ShouldSerializeXmlTimeZoneFlag drops the attribute in that case;
		/// the empty setter means TimeZoneFlag is not filled from XML.
		/// </summary>
		[XmlAttribute("TimeZoneFlag")]
		[NotMapped]
		public int XmlTimeZoneFlag { get { return this.TimeZoneFlag ?? 0; } set { } }

		public bool ShouldSerializeXmlTimeZoneFlag()
		{
			return this.TimeZoneFlag != null;
		}
	}

    /// <summary>
    /// Flat view of an event with the client's name and GUID. Unlike Event, its time wrappers
    /// return an empty DateTimeWrapper when the source time is null instead of using the current
    /// time, and JsonIgnore keeps them out of JSON.
    /// </summary>
    public class FullEvent
    {
        public long ID { get; set; }
        public long EventId { get; set; }

        public string ClientName { get; set; }
        public Guid ClientGUID { get; set; }
        public DateTime OccurrenceTime { get; set; }

        [NotMapped]
        public int? TimeZoneFlag { get; set; }

        public int Importance { get; set; }

        public string ActionStringID { get; set; }
        public string ActionStatusStringID { get; set; }

        [NotMapped]
        public string Message { get; set; }

        public string StatusStringID { get; set; }
        public string BinaryPath { get; set; }
        public string CommandLine { get; set; }
        public string User { get; set; }
        public string ZoneStringID { get; set; }
        public string DecisionStringID { get; set; }

        public int? CheckedObjectsCount { get; set; }
        public int? NumberOfThreatsFound { get; set; }
        public int? NumberOfThreatsNeutralized { get; set; }
        public int? EmbeddedCertificatesCount { get; set; }
        public int? CatalogCertificatesCount { get; set; }

        public string AppControl { get; set; }
        public string FSControl { get; set; }
        public string RegistryControl { get; set; }
        public string NetworkControl { get; set; }
        public string UserLogonName { get; set; }
        public string UserLogoffName { get; set; }

        public long? Flags { get; set; }
        public int? Pid { get; set; }

        public int? ParentPid { get; set; }
        public string ParentProcess { get; set; }

        public int? Error { get; set; }
        public string ErrorText { get; set; }

        public string EventType { get; set; }
        public int? ClientTaskID { get; set; }

        public string ProcessPath { get; set; }
        public string ProcessDesc { get; set; }

        public string Ip { get; set; }
        public string Url { get; set; }

        public string FileIndex { get; set; }
        public string Header { get; set; }

        public int? AccessMask { get; set; }

        public string BackupFileName { get; set; }

        public Guid? ScreenGuid { get; set; }

        public string DeviceId { get; set; }
        public string DeviceClass { get; set; }
        public string DeviceDesc { get; set; }

        public string AttachPath { get; set; }
        public string FilePath { get; set; }
        public int? DriveType { get; set; }

        public DateTime? KeyLoggerTime { get; set; }
        public string KeyLoggerData { get; set; }

        public string PrintDesc { get; set; }
        public string PrinterName { get; set; }

        public string RegistryPath { get; set; }

        public DateTime? StartTime { get; set; }
        public DateTime? EndTime { get; set; }

        [JsonIgnoreAttribute]
        [XmlIgnore]
        [NotMapped]
        public DateTimeWrapper KeyLoggerTimeOffsetWrapper
        {
            get
            {
                if (KeyLoggerTime != null)
                {
                    var dt = new DateTimeOffset(DateTime.SpecifyKind(KeyLoggerTime.Value, DateTimeKind.Utc));
                    if (this.TimeZoneFlag != null)
                    {
                        return new DateTimeWrapper { Time = dt.ToOffset(TimeSpan.FromMinutes(this.TimeZoneFlag.Value)), IsOffsetSpecified = true };
                    }
                    else
                    {
                        return new DateTimeWrapper { Time = dt, IsOffsetSpecified = false };
                    }
                }
                // There is no source time, so a default wrapper is returned rather than a made-up
                // time.
                return new DateTimeWrapper();
            }
        }

        [JsonIgnoreAttribute]
        [XmlIgnore]
        [NotMapped]
        public DateTimeWrapper StartTimeOffsetWrapper
        {
            get
            {
                if (StartTime != null)
                {
                    var dt = new DateTimeOffset(DateTime.SpecifyKind(StartTime.Value, DateTimeKind.Utc));
                    if (this.TimeZoneFlag != null)
                    {
                        return new DateTimeWrapper { Time = dt.ToOffset(TimeSpan.FromMinutes(this.TimeZoneFlag.Value)), IsOffsetSpecified = true };
                    }
                    else
                    {
                        return new DateTimeWrapper { Time = dt, IsOffsetSpecified = false };
                    }
                }
                return new DateTimeWrapper();
            }
        }

        [JsonIgnoreAttribute]
        [XmlIgnore]
        [NotMapped]
        public DateTimeWrapper EndTimeOffsetWrapper
        {
            get
            {
                if (EndTime != null)
                {
                    var dt = new DateTimeOffset(DateTime.SpecifyKind(EndTime.Value, DateTimeKind.Utc));
                    if (this.TimeZoneFlag != null)
                    {
                        return new DateTimeWrapper { Time = dt.ToOffset(TimeSpan.FromMinutes(this.TimeZoneFlag.Value)), IsOffsetSpecified = true };
                    }
                    else
                    {
                        return new DateTimeWrapper { Time = dt, IsOffsetSpecified = false };
                    }
                }
                return new DateTimeWrapper();
            }
        }

        [JsonIgnoreAttribute]
        [XmlIgnore]
        [NotMapped]
        public DateTimeWrapper OccurrenceTimeWrapper
        {
            get
            {
                var dt = new DateTimeOffset(DateTime.SpecifyKind(OccurrenceTime, DateTimeKind.Utc));
                if (this.TimeZoneFlag != null)
                {
                    return new DateTimeWrapper { Time = dt.ToOffset(TimeSpan.FromMinutes(this.TimeZoneFlag.Value)), IsOffsetSpecified = true };
                }
                else
                {
                    return new DateTimeWrapper { Time = dt, IsOffsetSpecified = false };
                }
            }
        }

        /// <summary>
        /// Returns null for a null event. Copies each readable, non-indexed Event property into the
        /// FullEvent property of the same name when that target is writable and has exactly the
        /// same type; anything else keeps its default.
        /// </summary>
        public static FullEvent FromEventAndClient(Event e, Client client)
        {
            if (e == null)
                return null;

            FullEvent fe = new FullEvent();
            // Set explicitly because Event.EventType is the parsed enum while FullEvent.EventType
            // is a string, so the reflection pass below skips it and this raw text stays.
            fe.EventType = e.Disc;

            // Without a client, ClientGUID stays Guid.Empty and ClientName stays null.
            if (client != null)
            {
                fe.ClientGUID = client.GUID;
                fe.ClientName = client.Name;
            }

            // The names differ, TaskID against ClientTaskID, so reflection would not copy this.
            fe.ClientTaskID = e.TaskID;

            foreach (PropertyInfo p in typeof(Event).GetProperties())
            {
                // Indexers are skipped because GetValue would need index arguments.
                if (p.CanRead && p.GetIndexParameters().Length == 0)
                {
                    PropertyInfo dest = typeof(FullEvent).GetProperty(p.Name);
                    // Types must match exactly, so pairs such as int? and int, or enum and string,
                    // are skipped rather than converted; FullEvent's getter-only wrappers have
                    // CanWrite false, so Event's computed wrappers are never copied over them.
                    if (dest != null && dest.CanWrite && dest.PropertyType == p.PropertyType)
                    {
                        // This also fills FullEvent members marked NotMapped, such as Message,
                        // TimeZoneFlag and ServiceName.
                        dest.SetValue(fe, p.GetValue(e), null);
                    }
                }
            }

            return fe;
        }

		/// <summary>
		/// Filled by FromEventAndClient from the Event properties of the same name and type.
		/// </summary>
		[NotMapped]
		public string ServiceName { get; set; }
		[NotMapped]
		public string DisplayName { get; set; }
		[NotMapped]
		public ServiceEventType? ServiceEvent { get; set; }
	}
}
