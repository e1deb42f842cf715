/*
 * Web API result codes: eOk is 0, and the others are 1 to 3.
 */
namespace ElvaLor.Enterprise.Entities.DTO
{
    public enum WebApiStatus
    {
        eOk = 0,
        eNoAccountsWithAdminRole,
        eAccountWithNameAlreadyExists,
        eAccountSelfDelete
    }
}
