/*
 * Defines EventType, whose explicit numbers 0 to 27 identify event kinds, and UploadType, whose
 * implicit values 0 to 2 name upload kinds and carry aliases.
 */
namespace ElvaLor.Enterprise.Entities
{
    /// <summary>
    /// The numbers are stored; append new types with new values.
    /// </summary>
    public enum EventType
    {
        /// <summary>
        /// Being 0, UnknownEvent is also what a default-initialised EventType holds.
        /// </summary>
        UnknownEvent = 0,
        ProcessLaunchEvent = 1,
        VirusScanEvent = 2,
        UpdateEvent = 3,
        ActivityControlEvent = 4,
        UserLogonEvent = 5,
        UserLogoffEvent = 6,
        PolicyViolationEvent = 7,
        ChangingSettingsEvent = 8,
        DlpRegistryEvent = 9,
        DlpPrintEvent = 10,
        DlpHttpEvent = 11,
        DlpFileEvent = 12,
        DlpAttachEvent = 13,
        DlpKeyLoggerEvent = 14,
        DlpAddedHardwareEvent = 15,
        DlpRemovedHardwareEvent = 16,
        DlpTimeworkEvent = 17,
        DlpScreenEvent = 18,
        StatusEvent = 19,
        EnterpriseOldTypeEvent = 20,
        ServicesEvent = 21,
        DlpVideoEvent = 22,
        DeCryptEvent = 23,
        ProcessMonitoringEvent = 24,
        UnderDebuggingEvent = 25,
        EmergencySituationEvent = 26,
        WindowsEventLog = 27
    }

    /// <summary>
    /// Values are implicit; append only.
    /// </summary>
    public enum UploadType
    {
        /// <summary>
        /// Later members count up from this 0, so SW_ProfileInfoUpload is 2.
        /// </summary>
        DLP_ScreensUpload = 0,
        DLP_ShadowCopyUpload,
        SW_ProfileInfoUpload,

        /// <summary>
        /// Each alias shares its number with a member above, so converting a value to text may give
        /// either name.
        /// </summary>
        DlpScreensUpload = DLP_ScreensUpload,
        DlpShadowUpload = DLP_ShadowCopyUpload,
        SwProfileInfoUpload = SW_ProfileInfoUpload
    }
}
