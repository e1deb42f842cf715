namespace ElvaLor.Enterprise.Entities
{
    /// <summary>
    /// Value 3 is unused; Log is 4.
    /// </summary>
    public enum RuleStatus
    {
        Deny = 0,   //  Запрещено:  Выполнение запрещено; править нельзя
        Allow = 1,  //  Разрешено:  Выполнение разрешено; править нельзя
        Confirm = 2,//  Запросить:  Запрашивать подтверждения; не защищено
        Log = 4     //  Разрешено оповещать
    }
}
