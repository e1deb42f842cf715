/*
 * Carriers for credential changes: PasswordDTO holds an account name with old and new hashes,
 * TokenDTO a token's name and hash, and PasswordWinDTO adds one string field.
 */
namespace ElvaLor.Enterprise.Entities.DTO
{
    public class PasswordDTO
    {
        public string AccountName;
        public string OldPasswordHash;
        public string NewPasswordHash;

    }

    public class TokenDTO
    {
        public string AccountName;
        public string OldPasswordHash;
        public string TokenHash;
        public string TokenName;
    }


    public class PasswordWinDTO : PasswordDTO
    {
        public string NewEncWinPassword;
    }
}
