namespace ElvaLor.Enterprise.Framework.Server
{
    public enum TrueFalseFlag
    {
        False = 0,
        True = 1
    }
}
