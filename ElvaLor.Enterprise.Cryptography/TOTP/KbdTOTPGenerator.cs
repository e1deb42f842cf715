namespace ElvaLor.Enterprise.Cryptography.TOTP
{
    /// <summary>
    /// Variant for codes typed on a keyboard at the agent's unlock prompt: eight digits.
    /// </summary>
    public class KbdTOTPGenerator : NewTOTPGenerator
    {
        protected override int Digits => 8;
    }
}
