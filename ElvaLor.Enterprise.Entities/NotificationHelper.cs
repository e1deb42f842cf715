/*
 * Builds report text for events and runs notification rules by event type. The static constructor
 * scans this class by reflection for methods named "GetStringFor" or "CreateFor" plus an EventType
 * name and stores delegates for them. An event type with a handler uses it; one without gets empty
 * body text or no notification. The CreateFor handlers notify every rule of a given class whose
 * notification's organization unit can view the event's client. Other helpers turn importance
 * codes and violation types into text and back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.EntityFrameworkCore;
using ElvaLor.Enterprise.Entities.Localization;
using Unit = ElvaLor.Enterprise.Entities.OrganizationUnit;

namespace ElvaLor.Enterprise.Entities
{
    public static class NotificationHelper
    {
        private delegate void CreateNotificationMethod(LogEntities entities, Event evt);
        private delegate string GetNotificationMethod(Event e);

        /// <summary>
        /// Each value is a delegate of the matching private delegate type, cast back to it before
        /// the call.
        /// </summary>
        private static readonly Dictionary<EventType, Delegate> GetMethods;
        private static readonly Dictionary<EventType, Delegate> CreateMethods;

        static NotificationHelper()
        {
            GetMethods = new Dictionary<EventType, Delegate>();
            CreateMethods = new Dictionary<EventType, Delegate>();

            // Runs once before first use. A handler whose signature doesn't fit T makes
            // CreateDelegate throw, which fails type initialization.
            FillMethods<GetNotificationMethod>(GetMethods, "GetStringFor");
            FillMethods<CreateNotificationMethod>(CreateMethods, "CreateFor");
        }

        public static string GetDescriptionForReport(Event e)
        {
            // K adds the UTC offset only when the wrapper marks an offset as specified.
            var occurenceTimeFormat = e.OccurrenceTimeWrapper.IsOffsetSpecified ? "{0:yyyy-MM-dd HH:mm:ssK}" : "{0:yyyy-MM-dd HH:mm:ss}";
            var time = string.Format(occurenceTimeFormat, e.OccurrenceTimeWrapper.Time);
            // {4} is the newline reused after each pair, giving four "label: value" lines (event
            // id, event type, occurrence time, importance) before the type-specific body.
            var header = string.Format("{0}: {1}{4}{2}: {3}{4}{5}: {6}{4}{7}: {8}{4}",
                                       Resources.EventIdString, e.EventId,
                                       Resources.EventType, GetEventName(e),
                                       Environment.NewLine, 
                                       Resources.OccurrenceTime, time, 
                                       Resources.Importance, GetImportanceAsText(e.Importance));
            var body = GetDescriptionForReportSpecial(e);
            return header + body + Environment.NewLine;
        }

        public static string GetDescriptionForReport(SecurityEvent e)
        {
            // Only the action's enum name is reported. An undefined value has no name, which
            // leaves just the newline.
            var header = Enum.GetName(typeof (SecurityEventAction), e.Action);
            return header + Environment.NewLine;
        }

        public static string GetImportanceAsText(int importance)
        {
            // Codes 0, 1 and 2 map to trivial, high and critical. Any other value, negatives
            // included, gives the Invalid text.
            switch (importance)
            {
                case 0:
                    return Resources.Trivial;
                case 1:
                    return Resources.High;
                case 2:
                    return Resources.Critical;
                default:
                    return Resources.Invalid;
            }
        }

        public static void CreateNotificationIfNecessary(LogEntities entities, Event evt)
        {
            Delegate dlg;
            // Event types with no CreateFor method are skipped without notice.
            if (CreateMethods.TryGetValue(evt.EventType, out dlg))
            {
                ((CreateNotificationMethod)dlg).Invoke(entities, evt);
            }
        }

        #region Notifications creation
        private static void CreateForProcessLaunchEvent(LogEntities entities, Event evt)
        {
            //Notify on name
            Notify<ProcessLaunchNameRule>(entities, evt);
            //Notify on deny policy
            Notify<ProcessLaunchDenyRule>(entities, evt);
        }

        private static void CreateForVirusScanEvent(LogEntities entities, Event evt)
        {
            Notify<VirusScanThreatsFoundRule>(entities, evt);
        }

        private static void CreateForActivityControlEvent(LogEntities entities, Event evt)
        {
            Notify<ActivityControlOffRule>(entities, evt);
        }

        private static void CreateForPolicyViolationEvent(LogEntities entities, Event evt)
        {
            Notify<PolicyViolationRule>(entities, evt);
        }

        private static void FillMethods<T>(Dictionary<EventType, Delegate> methods, string prefix)
        {
            if (methods == null)
            {
                return;
            }
            methods.Clear();
            Type t = typeof(NotificationHelper);
            foreach (EventType eventType in Enum.GetValues(typeof(EventType)))
            {
                // For ProcessLaunchEvent the name sought is "CreateForProcessLaunchEvent". Public
                // and non-public statics both count, and a missing method leaves that type out.
                MethodInfo mi = t.GetMethod(prefix + eventType, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static);
                if (mi != null)
                {
                    methods.Add(eventType, mi.CreateDelegate(typeof(T)));
                }
            }
        }

        private static void Notify<T>(LogEntities entities, Event evnt) where T : EventRule
        {
            // OfType<T> keeps one rule class, with each rule's notification and its unit loaded
            // for the access check.
            var rules = entities.NotificationRules.Include(p => p.Notification).ThenInclude(p => p.OrganizationUnit)
                    .OfType<T>();
            var accessHelper = new CascadeAccessHelper(entities);
            // The event's client is queried again for each rule. A rule fires only when its
            // notification's unit can view that client.
            foreach (var eventRule in rules.ToList().Where(eventRule => accessHelper.CheckClientAccess(eventRule.Notification.OrganizationUnit.ID, entities.Clients.Include(p => p.OrganizationUnit).SingleOrDefault(p => p.ID == evnt.ClientID)).CanView))
            {
                eventRule.Notify(evnt);
            }
        }
        #endregion Notifications creation

        private static string GetDescriptionForReportSpecial(Event e)
        {
            Delegate dlg;
            if (GetMethods.TryGetValue(e.EventType, out dlg))
            {
                return ((GetNotificationMethod)dlg).Invoke(e);
            }
            return string.Empty;
        }

        private static string GetEventName(Event e)
        {
            // Names come from resources keyed by Disc, and an unknown key gives empty text.
            return Resources.ResourceManager.GetString(e.Disc) ?? String.Empty;
        }

        private static string GetExtraDescriptionForReport(Event e)
        {
            // The result always starts with a newline. With no infected entries, nothing more is
            // added.
            var result = Environment.NewLine;
            try
            {
                if (e.Infecteds.Count < 1)
                {
                    return result;
                }
                result += Environment.NewLine + Resources.ResourceManager.GetString("InfectedListCaption");
                foreach (var infectedPath in e.Infecteds)
                {
                    // When an entry's Path has a Length above 1, the path is printed as a heading
                    // and its files are indented with a tab.
                    var fewFiles = infectedPath.Path.Length > 1;
                    if (fewFiles)
                    {
                        result += Environment.NewLine + infectedPath.Path + ":";
                    }
                    foreach (var infectedFile in infectedPath.InfectedFiles)
                    {
                        result += 
                            Environment.NewLine + (fewFiles ? "\t" : "") + infectedFile.Name 
                            + " " + infectedFile.Virus 
                            + " " + Resources.ResourceManager.GetString(infectedFile.Result) 
                            + " " + Resources.ResourceManager.GetString(infectedFile.Action);
                    }
                }
                result += Environment.NewLine;
            }
            catch (Exception)
            {}
            // Any exception above leaves the text built so far, which is returned as it stands.
            return result;
        }

        public static string GetTypeIdString(int flags)
        {
            try
            {
                var reason = (ViolationTypes) flags;
                return reason.ToString();
            }
            catch (Exception)
            {
            }
            return "PV_NAPV";
        }

        public static ViolationTypes GetTypeId(string stringId)
        {
            try
            {
                // Parsing ignores case. Null, empty or unknown names give PV_ERROR.
                return (ViolationTypes) Enum.Parse(typeof (ViolationTypes), stringId, true);
            }
            catch (Exception)
            {
            }
            return ViolationTypes.PV_ERROR;
        }
    }
}
