using System;

namespace ElvaLor.Enterprise.Cryptography.TOTP
{
    /// <summary>
    /// A time-based one-time password and the end of the time step it is valid in.
    /// </summary>
    public class TOTP
    {
        public string Code { get; set; }

        public DateTime ValidTo { get; set; }
    }
}
