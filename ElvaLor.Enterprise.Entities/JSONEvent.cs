/*
 * Converts an incoming event record, made of a type name and an Entry payload, into the Event
 * entity. Legacy records carry an XML string that is deserialized, and all other records are
 * copied field by field. Entry keeps nullable raw values plus wrapper properties that supply
 * non-null defaults, and the copy into Event reads those wrappers. Reading Entry.Infecteds also
 * rewrites numeric scan codes into text through InfectedFile.FlagToString.
 */
using System;
using System.Collections.Generic;
using ElvaLor.Enterprise.Framework;

namespace ElvaLor.Enterprise.Entities
{
    public class JSONEvent
    {
        /// <summary>
        /// Event type name. It is compared with the EventType names and stored as the discriminator
        /// Disc of the built Event.
        /// </summary>
        public string Type;
        /// <summary>
        /// Payload that both conversion paths dereference, so it must be non-null when ToDBEvent
        /// runs.
        /// </summary>
        public Entry EventEntry;

        /// <summary>
        /// The legacy marker type goes through the XML path, and every other Type goes through
        /// JsonEventToDbEvent.
        /// </summary>
        public Event ToDBEvent()
        {
            // On the legacy path, the first EventType name found anywhere in the string is
            // replaced everywhere by "Event" before deserializing, and that name becomes Disc.
            if (Type == EventType.EnterpriseOldTypeEvent.ToString())
            {
                // Names are tried in enum declaration order and matched as substrings, so a name
                // declared earlier that appears inside a longer later name wins.
                foreach (var name in Enum.GetNames(typeof(EventType)))
                {
                    if (EventEntry.OldTypeEventString.Contains(name))
                    {
                        EventEntry.OldTypeEventString = EventEntry.OldTypeEventString.Replace(name, "Event");
                        var evnt = Xml<Event>.FromString(EventEntry.OldTypeEventString);
                        evnt.Disc = name;
                        return evnt;
                    }
                }

                // If no EventType name occurs in the string, the result is null, so callers must
                // handle a null Event.
                return null;
            }

            return JsonEventToDbEvent();
        }

        /// <summary>
        /// Builds a new Event from the Entry values, with Type stored as Disc unchanged.
        /// </summary>
        private Event JsonEventToDbEvent()
        {
            // Most values are copied directly. Nullable Entry values go through their wrappers, so
            // missing numbers become 0 and missing times become the current UTC time.
            // OccurrenceTime is relabeled as UTC without converting its clock value.
            var eventData = new Event
            {
                EventId = EventEntry.EventId,
                OccurrenceTime = DateTime.SpecifyKind(EventEntry.OccurrenceTime, DateTimeKind.Utc),
                TimeZoneFlag = EventEntry.TimeZoneFlag,
                Importance = EventEntry.Importance,
                ID = EventEntry.ID,
                Disc = Type,
                ProcessPath = EventEntry.ProcessPath,
                ProcessDesc = EventEntry.ProcessDesc,
                Ip = EventEntry.Ip,
                Url = EventEntry.Url,
                FileIndex = EventEntry.FileIndex,
                Header = EventEntry.Header,
                DeviceId = EventEntry.DeviceId,
                DeviceClass = EventEntry.DeviceClass,
                DeviceDesc = EventEntry.DeviceDesc,
                CommandLine = EventEntry.CommandLine,
                User = EventEntry.User,
                UserLogoffName = EventEntry.UserLogoffName,
                UserLogonName = EventEntry.UserLogonName,
                DecisionStringID = EventEntry.DecisionStringID,
                ParentProcess = EventEntry.ParentProcess,
                StatusStringID = EventEntry.StatusStringID,
                AppControl = EventEntry.AppControl,
                FSControl = EventEntry.FSControl,
                RegistryControl = EventEntry.RegistryControl,
                NetworkControl = EventEntry.NetworkControl,
                ZoneStringID = EventEntry.ZoneStringID,
                FilePath = EventEntry.FilePath,
                KeyLoggerData = EventEntry.KeyLoggerData,
                AccessMask = EventEntry.AccessMaskWrapper,
                ActionStatusStringID = EventEntry.ActionStatusStringID,
                Message = EventEntry.Message,
                AttachPath = EventEntry.AttachPath,
                BackupFileName = EventEntry.BackupFileName,
                BinaryPath = EventEntry.BinaryPath,
                CatalogCertificatesCountWrapper = EventEntry.CatalogCertificatesCountWrapper,
                AccessMaskWrapper = EventEntry.AccessMaskWrapper,
                PrintDesc = EventEntry.PrintDesc,
                PrinterName = EventEntry.PrinterName,
                RegistryPath = EventEntry.RegistryPath,
                ScreenGuid = EventEntry.ScreenGuidWrapper,
                ServiceEvent = EventEntry.ServiceEvent,
                ServiceName = EventEntry.ServiceName,
                DisplayName = EventEntry.DisplayName,
                ErrorWrapper = EventEntry.ErrorWrapper,
                FlagsWrapper = EventEntry.FlagsWrapper,
                PidWrapper = EventEntry.PidWrapper,
                ParentPidWrapper = EventEntry.ParentPidWrapper,
                CheckedObjectsCountWrapper = EventEntry.CheckedObjectsCountWrapper,
                NumberOfThreatsFoundWrapper = EventEntry.NumberOfThreatsFoundWrapper,
                NumberOfThreatsNeutralizedWrapper = EventEntry.NumberOfThreatsNeutralizedWrapper,
                EmbeddedCertificatesCountWrapper = EventEntry.EmbeddedCertificatesCountWrapper,
                DriveTypeWrapper = EventEntry.DriveTypeWrapper,
                KeyLoggerTimeWrapper = EventEntry.KeyLoggerTimeWrapper,
                StartTimeWrapper = EventEntry.StartTimeWrapper,
                EndTimeWrapper = EventEntry.EndTimeWrapper,
                Infecteds = EventEntry.Infecteds,
                SettingsInfoList = EventEntry.SettingsInfoList
            };

            // Set after the initializer so that EventType is read from the populated event. For
            // policy violations the action text comes from Flags instead: a null Flags is used as
            // 0, and the long is cast to int before GetTypeIdString.
            eventData.ActionStringID = eventData.EventType != EventType.PolicyViolationEvent
                ? EventEntry.ActionStringID
                : NotificationHelper.GetTypeIdString((int)(EventEntry.Flags ?? 0));

            return eventData;
        }

        public class Entry
        {
            /// <summary>
            /// Error shape as received. ErrorWrapper maps ErrorText onto Event.ErrorTag.Message.
            /// </summary>
            public class ErrorTag
            {
                public int Code { get; set; }
                public string ErrorText { get; set; }
            }

            public long EventId { get; set; }
            public DateTime OccurrenceTime { get; set; }
            /// <summary>
            /// Copied unchanged to the event; unlike most nullable values here, it has no wrapper.
            /// </summary>
            public int? TimeZoneFlag { get; set; }
            public int Importance { get; set; }
            public ErrorTag Error { get; set; }

            /// <summary>
            /// Builds a new Event.ErrorTag on each read, and a null Error stays null.
            /// </summary>
            public Event.ErrorTag ErrorWrapper => Error == null
                ? null
                : new Event.ErrorTag
                {
                    Code = Error.Code,
                    Message = Error.ErrorText
                };

            public int ID { get; set; }
            public string ActionStringID { get; set; }
            public string ActionStatusStringID { get; set; }
            public string Message { get; set; }
            public string ProcessPath { get; set; }
            public string ProcessDesc { get; set; }
            public string Ip { get; set; }
            public string Url { get; set; }
            public string FileIndex { get; set; }
            public string Header { get; set; }
            public int? AccessMask { get; set; }

            /// <summary>
            /// Pattern repeated below: the nullable property keeps what was received, and the
            /// wrapper reads it with a default of 0 and writes through to it.
            /// </summary>
            public int AccessMaskWrapper
            {
                get => AccessMask ?? 0;
                set => AccessMask = value;
            }

            public string BackupFileName { get; set; }
            public string DeviceId { get; set; }
            public string DeviceClass { get; set; }
            public string DeviceDesc { get; set; }
            public string BinaryPath { get; set; }
            public string CommandLine { get; set; }
            public string User { get; set; }
            public long? Flags { get; set; }
            /// <summary>
            /// Reads narrow the long Flags to uint, and the setter widens the value back to long.
            /// </summary>
            public uint FlagsWrapper
            {
                get => (uint)(Flags ?? 0);
                set => Flags = value;
            }
            public string DecisionStringID { get; set; }
            public int? Pid { get; set; }
            /// <summary>
            /// Pid is stored as int, so the setter casts the uint back to int. ParentPidWrapper
            /// works the same way.
            /// </summary>
            public uint PidWrapper
            {
                get => (uint)(Pid ?? 0);
                set => Pid = (int)value;
            }
            public int? ParentPid { get; set; }
            public uint ParentPidWrapper
            {
                get => (uint)(ParentPid ?? 0);
                set => ParentPid = (int)value;
            }
            public string ParentProcess { get; set; }
            public string StatusStringID { get; set; }
            public string UserLogoffName { get; set; }
            public string UserLogonName { get; set; }
            public string AppControl { get; set; }
            public string FSControl { get; set; }
            public string RegistryControl { get; set; }
            public string NetworkControl { get; set; }
            public int? CheckedObjectsCount { get; set; }

            public int CheckedObjectsCountWrapper
            {
                get => CheckedObjectsCount ?? 0;
                set => CheckedObjectsCount = value;
            }

            public int? NumberOfThreatsFound { get; set; }

            public int NumberOfThreatsFoundWrapper
            {
                get => NumberOfThreatsFound ?? 0;
                set => NumberOfThreatsFound = value;
            }

            public int? NumberOfThreatsNeutralized { get; set; }

            public int NumberOfThreatsNeutralizedWrapper
            {
                get => NumberOfThreatsNeutralized ?? 0;
                set => NumberOfThreatsNeutralized = value;
            }

            public int? EmbeddedCertificatesCount { get; set; }

            public int EmbeddedCertificatesCountWrapper
            {
                get => EmbeddedCertificatesCount ?? 0;
                set => EmbeddedCertificatesCount = value;
            }

            public int? CatalogCertificatesCount { get; set; }

            public int CatalogCertificatesCountWrapper
            {
                get => CatalogCertificatesCount ?? 0;
                set => CatalogCertificatesCount = value;
            }

            /// <summary>
            /// The list as received. It is read through Infecteds, which converts its codes.
            /// </summary>
            public List<InfectedPath> InfectedList { get; set; }

            /// <summary>
            /// Each read converts every file's Result and Action in place from numeric text to
            /// FlagToString text, so they must hold numeric text at that moment. Example: Result
            /// "2" becomes "SR_INFECTED", and a null Result is read by Convert.ToInt32 as 0 and
            /// becomes "SR_ERROR". A null InfectedList returns null.
            /// </summary>
            public List<InfectedPath> Infecteds
            {
                get
                {
                    if (InfectedList != null)
                    {
                        foreach (var infectedPath in InfectedList)
                        {
                            foreach (var file in infectedPath.InfectedFiles)
                            {
                                file.Result = InfectedFile.FlagToString(Convert.ToInt32(file.Result));
                                file.Action = InfectedFile.FlagToString(Convert.ToInt32(file.Action));
                            }
                        }
                    }

                    return InfectedList;
                }
            }

            /// <summary>
            /// Setting changes carried by the event. GetProtectionFromLastEvent reads their
            /// SettingName values.
            /// </summary>
            public List<SettingsEventExInfo> SettingsInfoList { get; set; }
            public string ZoneStringID { get; set; }
            public string AttachPath { get; set; }
            public string FilePath { get; set; }
            public int? DriveType { get; set; }
            public int DriveTypeWrapper
            {
                get => DriveType ?? 0;
                set => DriveType = value;
            }
            public DateTime? KeyLoggerTime { get; set; }

            /// <summary>
            /// A missing KeyLoggerTime reads as the UTC time of the read, not as a stored value.
            /// StartTimeWrapper and EndTimeWrapper behave the same way.
            /// </summary>
            public DateTime KeyLoggerTimeWrapper
            {
                get => KeyLoggerTime ?? DateTime.UtcNow;
                set => KeyLoggerTime = value;
            }

            public string KeyLoggerData { get; set; }
            public string PrintDesc { get; set; }
            public string PrinterName { get; set; }
            public string RegistryPath { get; set; }
            public DateTime? StartTime { get; set; }

            public DateTime StartTimeWrapper
            {
                get => StartTime ?? DateTime.UtcNow;
                set => StartTime = value;
            }

            public DateTime? EndTime { get; set; }

            public DateTime EndTimeWrapper
            {
                get => EndTime ?? DateTime.UtcNow;
                set => EndTime = value;
            }

            /// <summary>
            /// Raw legacy event text used by ToDBEvent when Type is the old-type marker. ToDBEvent
            /// overwrites it with the replaced text.
            /// </summary>
            public string OldTypeEventString { get; set; }
            public string ScreenGuid { get; set; }

            /// <summary>
            /// A null or unparseable ScreenGuid reads as Guid.Empty, and the setter stores the
            /// braced "B" form.
            /// </summary>
            public Guid ScreenGuidWrapper
            {
                get => Guid.TryParse(ScreenGuid, out var guid) ? guid : Guid.Empty;
                set => ScreenGuid = value.ToString("B");
            }

            public string ServiceName { get; set; }
            public string DisplayName { get; set; }
            public ServiceEventType? ServiceEvent { get; set; }
        }
    }
}
