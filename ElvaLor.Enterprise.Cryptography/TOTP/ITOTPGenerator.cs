/*
 * Declares producing a key string and a TOTP from that key.
 */
namespace ElvaLor.Enterprise.Cryptography.TOTP
{
    public interface ITOTPGenerator
    {
        string GenerateTOTPKey();

        TOTP GenerateTOTP(string otpKey, int timeInterval);
    }
}
