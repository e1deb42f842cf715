namespace ElvaLor.Enterprise.Framework.Updates
{
    /// <summary>
    /// How a component is updated: not at all, downloaded and applied, or downloaded after a check
    /// only.
    /// </summary>
    public enum ComponentUpdateMode
    {
        Disable = 0,
        Auto = 1,
        UpdateOnly = 2
    }
}
