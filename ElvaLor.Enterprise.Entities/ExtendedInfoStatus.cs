/*
 * Computes ExStatusState values for protection, observation, virus scans, profile building and
 * updates, and each instance holds one Type and State for a ClientInfo. The two settings methods
 * compare setting values with "1" and "0" and combine them into full, partial or disabled. The
 * four event methods filter a queryable event set by the discriminator Disc and by action strings.
 * They take the event with the highest EventId and map its action and status strings to a state.
 * Inputs that match no rule keep the method's starting default, which is essNoInfo in every method
 * except GetObservationFromSettings.
 */
using System.Collections.Generic;
using System.Linq;

namespace ElvaLor.Enterprise.Entities
{
    /// <summary>
    /// Each row stores one computed state for a client. The static methods below compute such
    /// states and need no instance.
    /// </summary>
    public class ExtendedInfoStatus
    {
        public int ID { get; set; }
        public ExStatusType Type { get; set; }
        public ExStatusState State { get; set; }
        //Navigation property
        public virtual ClientInfo ClientInfo { set; get; }

        public static ExStatusState GetProtectionFromSettings(List<Setting> settings)
        {
            // Returned unchanged when the ActivityControl setting is missing or none of the four
            // policy keys is present.
            var state = ExStatusState.essNoInfo;

            // SingleOrDefault throws if the list holds more than one ActivityControl entry. Keys
            // are matched exactly, including case.
            var activitySetting = settings.Where(p => p.Key == "ActivityControl").SingleOrDefault();
            // This is a deferred query, so each Count and All below filters the settings list
            // again.
            var policySettings = settings.Where(p => p.Key == "ActiveFilePolicy" 
                || p.Key == "ActiveRegistryPolicy" || p.Key == "ActiveProcessPolicy" || p.Key == "ActiveFirewallPolicy");

            if (activitySetting == null || policySettings.Count() == 0)
            {
                return state;
            }

            // Any activity value other than "1" gives essDisabled, whatever the policies hold.
            if (activitySetting.Value == "1")
            {
                // A policy value of "0" counts toward full protection. Example: policies 0,0,0,0
                // give essFull, 1,1,1,1 give essDisabled, and 0,1,0,0 give essPartial.
                if (policySettings.All(p => p.Value == "0"))
                {
                    state = ExStatusState.essFull;
                }                   
                else if (policySettings.All(p => p.Value != "0"))
                {
                    state = ExStatusState.essDisabled;
                }
                else
                {
                    state = ExStatusState.essPartial;
                }
            }
            else
            {
                state = ExStatusState.essDisabled;
            }
                

            return state;
        }

        public static ExStatusState GetObservationFromSettings(List<Setting> settings)
        {
            // Unlike the protection method, the default here is essDisabled, not essNoInfo.
            var state = ExStatusState.essDisabled;

            // These keys start in lowercase, unlike the ActivityControl key read by
            // GetProtectionFromSettings, and they must match exactly.
            var activitySetting = settings.Where(p => p.Key == "activityControl").SingleOrDefault();
            var eventSettings = settings.Where(p => p.Key == "timeworkControl" 
                || p.Key == "fileControl" || p.Key == "regControl" || p.Key == "printControl" 
                || p.Key == "attachControl" || p.Key == "keyboardControl" || p.Key == "lspControl");

            // The early return happens only when activity is missing or "0" and no event keys
            // exist. In every other case the event values decide the state.
            if (activitySetting == null || activitySetting.Value == "0")
            {
                if (eventSettings.Count() == 0)
                {
                    return state;
                }
            }

            // All is true on an empty sequence, so activity "1" with no event keys yields essFull.
            // Example: timework 1, file 1 and print 0 give essPartial.
            state = eventSettings.All(p => p.Value == "1") ? ExStatusState.essFull : ExStatusState.essPartial;

            return state;
        }

        public static ExStatusState GetProtectionFromLastEvent(IQueryable<Event> events)
        {
            // Stays essNoInfo unless the latest settings change touched an activity or policy
            // setting and an activity event exists.
            var state = ExStatusState.essNoInfo;

            // The newest event is the one with the highest EventId, not the one with the latest
            // OccurrenceTime.
            var lastEventSetting = events
                .Where(p => p.Disc == "ChangingSettingsEvent")
                .OrderByDescending(p => p.EventId)
                .FirstOrDefault();

            var lastEventActivity = events
                .Where(p => p.Disc == "ActivityControlEvent")
                .OrderByDescending(p => p.EventId)
                .FirstOrDefault();

            var isActivityControlMode = false;

            // A settings event with no SettingsInfoList is treated as not touching activity
            // control.
            if (lastEventSetting != null && lastEventSetting.SettingsInfoList != null)
            {
                isActivityControlMode = lastEventSetting.SettingsInfoList.Any(p =>
                    p.SettingName == "ActivityControl" || p.SettingName == "ActiveFilePolicy" ||
                    p.SettingName == "ActiveRegistryPolicy" ||
                    p.SettingName == "ActiveProcessPolicy" || p.SettingName == "ActiveFirewallPolicy");
            }

            if (isActivityControlMode && lastEventActivity != null)
            {
                // All four controls must be active for essFull, and all four inactive for
                // essDisabled. Any mix, or any other string, gives essPartial.
                if (lastEventActivity.FSControl == "CTRL_ACTIVITY_ACTIVE" &&
                    lastEventActivity.RegistryControl == "CTRL_ACTIVITY_ACTIVE" &&
                    lastEventActivity.NetworkControl == "CTRL_ACTIVITY_ACTIVE" &&
                    lastEventActivity.AppControl == "CTRL_ACTIVITY_ACTIVE")
                {
                    state = ExStatusState.essFull;
                }
                else if (lastEventActivity.FSControl == "CTRL_ACTIVITY_INACTIVE"
                         && lastEventActivity.RegistryControl == "CTRL_ACTIVITY_INACTIVE" &&
                         lastEventActivity.NetworkControl == "CTRL_ACTIVITY_INACTIVE" &&
                         lastEventActivity.AppControl == "CTRL_ACTIVITY_INACTIVE")
                {
                    state = ExStatusState.essDisabled;
                }
                else
                {
                    state = ExStatusState.essPartial;
                }
            }

            return state;
        }

        public static ExStatusState GetScanFromLastEvent(IQueryable<Event> events)
        {
            var state = ExStatusState.essNoInfo;

            // Only scan start and finish records count here. Other VirusScanEvent actions are read
            // by GetProfileFromLastEvent.
            var lastEvent = events.Where(p => p.Disc == "VirusScanEvent" && (p.ActionStringID == "SCAN_START" || p.ActionStringID == "SCAN_FINISH")).OrderByDescending(p => p.EventId).FirstOrDefault();

            if (lastEvent != null)
            {
                if (lastEvent.ActionStringID == "SCAN_START")
                {
                    // A SCAN_START with a status outside these two cases leaves essNoInfo.
                    switch (lastEvent.ActionStatusStringID)
                    {
                        case "SCAN_START_SUCCESS":
                            state = ExStatusState.essInProgress;
                            break;
                        case "SCAN_START_ERROR":
                            state = ExStatusState.essError;
                            break;
                    }
                }
                else
                {
                    // Reached only for SCAN_FINISH, since the query admits just the two actions.
                    switch (lastEvent.ActionStatusStringID)
                    {
                        case "SCAN_OBJECT_OK":
                            state = ExStatusState.essFinished;
                            break;
                        case "SCAN_OBJECT_FAILED":
                            state = ExStatusState.essError;
                            break;
                        case "SCAN_FINISH_STOPPED":
                            // A stopped scan is reported as an error when Importance is 2, and as
                            // stopped otherwise.
                            state = lastEvent.Importance == 2 ? ExStatusState.essError : ExStatusState.essStopped;
                            break;
                    }
                }
            }

            return state;
        }

        public static ExStatusState GetProfileFromLastEvent(IQueryable<Event> events)
        {
            var state = ExStatusState.essNoInfo;

            // This filter is the complement of the scan filter: it keeps every VirusScanEvent
            // action except SCAN_START and SCAN_FINISH.
            var lastEvent = events.Where(p => p.Disc == "VirusScanEvent" && (p.ActionStringID != "SCAN_START" && p.ActionStringID != "SCAN_FINISH")).OrderByDescending(p => p.EventId).FirstOrDefault();

            if(lastEvent !=null)
            {
                // Profile starts reuse the scan start status strings. BUILD_PROFILE_ERROR maps to
                // essStopped when Error is 1 and to essError otherwise. Any other newest action
                // leaves essNoInfo.
                if (lastEvent.ActionStringID == "BUILD_PROFILE_BEGIN")
                {
                    switch (lastEvent.ActionStatusStringID)
                    {
                        case "SCAN_START_SUCCESS":
                            state = ExStatusState.essInProgress;
                            break;
                        case "SCAN_START_ERROR":
                            state = ExStatusState.essError;
                            break;
                    }
                }
                else if (lastEvent.ActionStringID == "BUILD_PROFILE_ERROR")
                    state = lastEvent.Error == 1 ? ExStatusState.essStopped : ExStatusState.essError;
                else if (lastEvent.ActionStringID == "BUILD_PROFILE_DONE")
                    state = ExStatusState.essFinished;
            }

            return state;
        }

        public static ExStatusState GetUpdateFromLastEvent(IQueryable<Event> events)
        {
            var state = ExStatusState.essNoInfo;

            // Any UpdateEvent counts, and the newest one by EventId decides.
            var lastEventUpdate = events.Where(p => p.Disc == "UpdateEvent").OrderByDescending(p => p.EventId).FirstOrDefault();

            if(lastEventUpdate !=null)
            {
                // Every action other than UPDATE_START goes through the finish switch, so only its
                // status string matters there. Unknown statuses leave essNoInfo.
                if (lastEventUpdate.ActionStringID == "UPDATE_START")
                {
                    switch (lastEventUpdate.ActionStatusStringID)
                    {
                        case "UPDATE_START_SUCCESS":
                            state = ExStatusState.essInProgress;
                            break;
                        case "UPDATE_START_ERROR":
                            state = ExStatusState.essError;
                            break;
                    }
                }
                else
                {
                    switch (lastEventUpdate.ActionStatusStringID)
                    {
                        case "UPDATE_FINISHED_INTERRUPT_BY_USER":
                            state = ExStatusState.essStopped;
                            break;
                        case "UPDATE_FINISHED_ERROR":
                            state = ExStatusState.essError;
                            break;
                        case "UPDATE_FINISHED_INFO_NOT_FOUND":
                            state = ExStatusState.essUpdNotFound;
                            break;
                        case "UPDATE_FINISHED_NEED_REBOOT":
                            state = ExStatusState.essUpdNeedReboot;
                            break;
                        case "UPDATE_FINISHED_INSTALL_SUCCESS":
                            state = ExStatusState.essUpdInstalled;
                            break;
                    }
                }
            }

            return state;
        }
    }
}
