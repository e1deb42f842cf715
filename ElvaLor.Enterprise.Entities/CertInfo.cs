/*
 * Pairs a certificate string with its password as settable properties.
 */
namespace ElvaLor.Enterprise.Entities
{
    public class CertInfo
    {
        public string Certificate { get; set; }

        public string Password { get; set; }
    }
}
