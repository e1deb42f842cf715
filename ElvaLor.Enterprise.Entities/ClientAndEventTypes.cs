/*
 * Integer codes for client kinds, process accounts, apply states, violation kinds, event-log
 * channels, status states and types, storage kinds, certificate kinds, audit actions,
 * login-failure causes and service events. Several enums add alias members that reuse another
 * member's value. Such aliases compare equal to that member and are stored as the same number, and
 * converting the value back to text may give either name. EventLogChanelID, ExStatusType and
 * StorageType start at 1, so their default value 0 has no name.
 */
using ElvaLor.Enterprise.Cryptography;
using ElvaLor.Enterprise.Entities.DTO;
using ElvaLor.Enterprise.Entities.Domain.Tasks;
using System.Xml.Serialization;
using System.ComponentModel.DataAnnotations.Schema;

namespace ElvaLor.Enterprise.Entities
{
    /// <summary>
    /// Legacy is 0 and the other kinds are 1 to 4, with Common at 1000. Desktop, Agent,
    /// WorkingClient and WINDOWS are all SysWatch (1), so a stored 1 cannot tell them apart.
    /// </summary>
    public enum ClientType
    {       
        //to query InfoByHash
        Legacy = 0, 

        //to work with key/certificate pair
        SysWatch = 1,
        Dlp = 2,   
        DeCrypt = 3,
        SysCmd = 4,

        //Always at last number
        Common = 1000,

        // names the server code uses for the same agent types
        Desktop = SysWatch,
        Agent = SysWatch,
        WorkingClient = SysWatch,
        WINDOWS = SysWatch,
        Defender = Dlp,
        /// <summary>
        /// Syscmd differs from SysCmd only in letter case, and both are 4, so case-sensitive
        /// parsing accepts either spelling.
        /// </summary>
        Syscmd = SysCmd,
        All = Common,
        Default = Common
    }

    /// <summary>
    /// Only 0 and 2 are named, so a stored 1 casts to an unnamed value.
    /// </summary>
    public enum ProcessAccount
    {
        AccountDefault = 0,
        AccountSandBox = 2
    }


    /// <summary>
    /// Numbered 0 to 4; APPLY_STATE_FAIL (3) is the only state without a short alias.
    /// </summary>
    public enum ApplyStates
    {
        APPLY_STATE_NONE = 0,
        APPLY_STATE_WAITING = 1,
        APPLY_STATE_OK = 2,
        APPLY_STATE_FAIL = 3,
        APPLY_STATE_CHANGED = 4,

        None = APPLY_STATE_NONE,
        Pending = APPLY_STATE_WAITING,
        Applied = APPLY_STATE_OK,
        Override = APPLY_STATE_CHANGED
    }


    /// <summary>
    /// Codes run from 0 to 17 with no gaps, and PV_ERROR is 0, so an unset field reads as PV_ERROR.
    /// </summary>
    public enum ViolationTypes
    {
        PV_ERROR = 0,
        PV_FILE_DELETE = 1,
        PV_FILE_RENAME = 2,
        PV_FILE_CHANGE = 3,
        PV_FILE_READ = 4,
        PV_REG_KEY_CREATE = 5,
        PV_REG_KEY_OPEN = 6,
        PV_REG_KEY_REMOVE = 7,
        PV_DIR_OPEN = 8,
        PV_DIR_REMOVE = 9,
        PV_REG_VALUE_CHANGE = 10,
        PV_REG_VALUE_REMOVE = 11,
        PV_BAD_PSSWD_ENTERED = 12,
        PV_REG_KEY_CHANGE = 13,
        PV_PE_CHANGE = 14,
        PV_NET_INBOUND = 15,
        PV_NET_OUTBOUND = 16,
        PV_IMAGE_LOAD = 17
    }

    /// <summary>
    /// Each value is a distinct bit, so Application plus System gives 5 without overlap. There is
    /// no Flags attribute, so ToString on 5 returns "5".
    /// </summary>
    public enum EventLogChanelID
    {
        Application = 1,
        Security = 2,
        System = 4,
        ElvaLor = 8
    }

    /// <summary>
    /// Update outcomes use 8 to 10, and Unknown is the same value as essNoInfo (0).
    /// </summary>
    public enum ExStatusState
    {
        essNoInfo = 0,
        essFull = 1,
        essPartial = 2,
        essDisabled = 3,
        essInProgress = 4,
        essStopped = 5,
        essError = 6,
        essFinished = 7,
        essUpdInstalled = 8,
        essUpdNotFound = 9,
        essUpdNeedReboot = 10,

        Unknown = essNoInfo
    }

    /// <summary>
    /// estObservation (2) is the only member without a short alias.
    /// </summary>
    public enum ExStatusType
    {
        estProtection = 1,
        estObservation = 2,
        estUpdate = 3,
        estScan = 4,
        estProfile = 5,

        Protection = estProtection,
        Update = estUpdate,
        Scan = estScan,
        Profile = estProfile
    }

    /// <summary>
    /// Organization and Server both mean OrgUnitsStorage (1).
    /// </summary>
    public enum StorageType
    {
        OrgUnitsStorage = 1,
        CustomStorage = 2,
        LocalSettings = 3,

        Organization = OrgUnitsStorage,
        Server = OrgUnitsStorage
    }

    public enum CertificateTypes
    {
        EmbeddedCert,              // embedded client certificate
        CatalogCert                // client certificate attached via catalog
    }

    /// <summary>
    /// Values are implicit and counted from 0 in declaration order, so OrgUnitMovedTo is 37.
    /// Inserting a member above it renumbers every later action.
    /// </summary>
    public enum SecurityEventAction
    {
        SessionStart = 0,
        SessionEnd,
        CreateSettings,
        AssignCustomSettings,
        DeleteSettings,
        ApproveClient,
        RejectClient,
        DeleteClient,
        CreateNewOrgUnit,
        DeleteOrgUnit,
        MoveClientToOtherOrgUnit,
        ChangeSettingsForOrgUnit,
        CreateNotification,
        ChangeNotification,
        DeleteNotification,
        CreateContact,
        ChangeContact,
        DeleteContact,
        CreateAccount,
        ChangeAccount,
        DeleteAccount,
        CreateTask,
        CancelTask,
        UpdateCertificate,
        NewCertificateAssigned,
        UnauthorizedRequest,
        RequestError,
        SetWaitStatusForResubmit,
        AssignOrgUnitSettings,
        InsufficientPermissions,
        CreateRoleSecEvt,
        DeleteRoleSecEvnt,
        AddRolePermissionsSecEvnt,
        DeleteRolePermissionSecEvnt,
        NewCaManualGenerate,
        NewCaManualSelected,
        CaManualSelected,
        OrgUnitMovedTo,

        // names the server code uses for the actions above
        Login = SessionStart,
        ExitAccount = SessionEnd,
        SessionClosed = SessionEnd,
        SettingsCreated = CreateSettings,
        SettingsDeleted = DeleteSettings,
        OrgUnit_Created = CreateNewOrgUnit,
        OrgUnit_Removed = DeleteOrgUnit,
        OrgUnit_SettingsChanged = ChangeSettingsForOrgUnit,
        AddNotification = CreateNotification,
        RemoveNotification = DeleteNotification,
        AddContact = CreateContact,
        ModifyContact = ChangeContact,
        /// <summary>
        /// TransferContact shares ChangeContact's value 16, and ModifyAccount and MoveAccount share
        /// ChangeAccount's 19, so stored records cannot tell these apart.
        /// </summary>
        TransferContact = ChangeContact,
        AddAccount = CreateAccount,
        ModifyAccount = ChangeAccount,
        MoveAccount = ChangeAccount,
        RemoveAccount = DeleteAccount,
        CertChanged = UpdateCertificate,
        CertStatusConfirmed = NewCertificateAssigned,
        Unauthorize = UnauthorizedRequest,
        /// <summary>
        /// Unauthorize and AUTHENTICATION_ERROR are both UnauthorizedRequest (25).
        /// </summary>
        AUTHENTICATION_ERROR = UnauthorizedRequest,
        SettingsResubmitted = SetWaitStatusForResubmit,
        RoleCreated = CreateRoleSecEvt,
        RoleDeleted = DeleteRoleSecEvnt,
        OperationAddedToRole = AddRolePermissionsSecEvnt,
        OperationRemovedFromRole = DeleteRolePermissionSecEvnt,
        GenerateCanew = NewCaManualGenerate,
        SetCanew = NewCaManualSelected,
        SetCa = CaManualSelected
    }

    /// <summary>
    /// Implicit values run from 0 to 7, with NoToken as 7; SessionMissing (1) is the only cause
    /// without an alias.
    /// </summary>
    public enum UnauthorizeCause
    {
        BadRequest = 0,
        SessionMissing,
        AccountMissing,
        WrongPassword,
        AccountLocked,
        PasswordExpired,
        WrongToken,
        NoToken,

        // names the server code uses for the causes above
        UnknownRequestSource = BadRequest,
        NO_AUTH_HEADER = BadRequest,
        AccountDenied = AccountMissing,
        WRONG_LOGIN = AccountMissing,
        WRONG_PASSWORD = WrongPassword,
        ACCOUNT_LOCKED = AccountLocked,
        EXPIRED_PASSWORD = PasswordExpired,
        TokenMisMatch = WrongToken,
        WRONG_TOKEN = WrongToken,
        NeedChallenge = NoToken,
        NO_AUTH_TOKEN = NoToken
    }
    /// <summary>
    /// Implicit values are 0, 1 and 2.
    /// </summary>
    public enum ServiceEventType
    {
        ServiceStarted,
        ServiceStopped,
        ServiceFoundRunning
    }
}
