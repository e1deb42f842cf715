/*
 * Value types a setting can hold, numbered from 0 to 4.
 */
namespace ElvaLor.Enterprise.Entities
{
    public enum SettingType
    {
        Int32 = 0,
        Double = 1,
        String = 2,
        Int64 = 3,
        Binary = 4
    }
}
