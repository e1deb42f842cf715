/*
 * One setting name and value reported by an Event, linked back to that event.
 */
namespace ElvaLor.Enterprise.Entities
{
    public class SettingsEventExInfo
    {
        //Primary key
        public int ID { get; set; }
        public string SettingName { get; set; }
        public string SettingValue { get; set; }
        //Navigation property
        public virtual Event Event { get; set; }
    }
}
