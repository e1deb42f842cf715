/*
 * Selects the operation an update utility run performs: Update or Retranslate.
 */
namespace ElvaLor.Enterprise.Server.Updates
{
    public enum UpdateUtilAction
    {
        Update = 0,
        Retranslate = 1
    }
}
