namespace ElvaLor.Enterprise.Entities.Localization {
    /// <summary>
    ///   Класс ресурса со строготипизированными поисками и пр.
    /// </summary>
    // Этот класс был автоматически создан при помощи StronglyTypedResourceBuilder
    // класс через такие средства, как ResGen или Visual Studio.
    // Чтобы добавить или убрать член, измените файл .ResX, а затем перезапустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ElvaLor.Enterprise.Entities.Localization.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Переопределяет свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурса со строгой типизацией.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Маска доступа.
        /// </summary>
        public static string AccessMask {
            get {
                return ResourceManager.GetString("AccessMask", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Действие.
        /// </summary>
        public static string ActionStatusStringID {
            get {
                return ResourceManager.GetString("ActionStatusStringID", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Действие.
        /// </summary>
        public static string ActionStringID {
            get {
                return ResourceManager.GetString("ActionStringID", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Изменен режим доступа.
        /// </summary>
        public static string ActivityControlChangedDescr {
            get {
                return ResourceManager.GetString("ActivityControlChangedDescr", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Изменен режим доступа рабочей станции.
        /// </summary>
        public static string ActivityControlChangedDisplayName {
            get {
                return ResourceManager.GetString("ActivityControlChangedDisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Переход на компьютере в другой режим доступа.
        /// </summary>
        public static string ActivityControlEvent {
            get {
                return ResourceManager.GetString("ActivityControlEvent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Разрешено.
        /// </summary>
        public static string ALLOW {
            get {
                return ResourceManager.GetString("ALLOW", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Запуск процессов.
        /// </summary>
        public static string AppControl {
            get {
                return ResourceManager.GetString("AppControl", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на ???.
        /// </summary>
        public static string AttachPath {
            get {
                return ResourceManager.GetString("AttachPath", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Имя файла (из резервных копий).
        /// </summary>
        public static string BackupFileName {
            get {
                return ResourceManager.GetString("BackupFileName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Путь вашей программы.
        /// </summary>
        public static string BinaryPath {
            get {
                return ResourceManager.GetString("BinaryPath", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Профиль запуска &quot;{0}&quot; внесен в список.
        /// </summary>
        public static string BUILD_PROFILE_BEGIN {
            get {
                return ResourceManager.GetString("BUILD_PROFILE_BEGIN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выполнение профиля{0}завершено.
        /// </summary>
        public static string BUILD_PROFILE_DONE {
            get {
                return ResourceManager.GetString("BUILD_PROFILE_DONE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка при запуске профиля &quot;{0}&quot;.
        /// </summary>
        public static string BUILD_PROFILE_ERROR {
            get {
                return ResourceManager.GetString("BUILD_PROFILE_ERROR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Количество каталогов.
        /// </summary>
        public static string CatalogCertificatesCount {
            get {
                return ResourceManager.GetString("CatalogCertificatesCount", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Изменение настроек на рабочей станции.
        /// </summary>
        public static string ChangingSettingsEvent {
            get {
                return ResourceManager.GetString("ChangingSettingsEvent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Всего проверено объектов.
        /// </summary>
        public static string CheckedObjectsCount {
            get {
                return ResourceManager.GetString("CheckedObjectsCount", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Подключение нового КП.
        /// </summary>
        public static string ClientConnectionDescription {
            get {
                return ResourceManager.GetString("ClientConnectionDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Компьютер.
        /// </summary>
        public static string ClientName {
            get {
                return ResourceManager.GetString("ClientName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Командная строка.
        /// </summary>
        public static string CommandLine {
            get {
                return ResourceManager.GetString("CommandLine", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Критический.
        /// </summary>
        public static string Critical {
            get {
                return ResourceManager.GetString("Critical", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Компьютер переведен в активный режим.
        /// </summary>
        public static string CTRL_ACTIVITY_ACTIVE {
            get {
                return ResourceManager.GetString("CTRL_ACTIVITY_ACTIVE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Компьютер переведен в неактивный режим.
        /// </summary>
        public static string CTRL_ACTIVITY_INACTIVE {
            get {
                return ResourceManager.GetString("CTRL_ACTIVITY_INACTIVE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Обнаружена неподдерживаемая версия базы данных.
        /// </summary>
        public static string DatabaseIncompatibleVersion {
            get {
                return ResourceManager.GetString("DatabaseIncompatibleVersion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Дней до окончания срока.
        /// </summary>
        public static string DaysBeforeExpiration {
            get {
                return ResourceManager.GetString("DaysBeforeExpiration", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на версии.
        /// </summary>
        public static string DBVersionExceptionMessage {
            get {
                return ResourceManager.GetString("DBVersionExceptionMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Несовместимая версия схемы базы данных.
        /// </summary>
        public static string DBVersionIncorrectExceptionMessage {
            get {
                return ResourceManager.GetString("DBVersionIncorrectExceptionMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Отказано в доступе.
        /// </summary>
        public static string DecisionDenied {
            get {
                return ResourceManager.GetString("DecisionDenied", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Разрешено.
        /// </summary>
        public static string DecisionPermitted {
            get {
                return ResourceManager.GetString("DecisionPermitted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Решение.
        /// </summary>
        public static string DecisionStringID {
            get {
                return ResourceManager.GetString("DecisionStringID", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Default организация.
        /// </summary>
        public static string DEFAULT_ORGANIZATION_UNIT {
            get {
                return ResourceManager.GetString("DEFAULT_ORGANIZATION_UNIT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Отказано.
        /// </summary>
        public static string DENY {
            get {
                return ResourceManager.GetString("DENY", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Класс.
        /// </summary>
        public static string DeviceClass {
            get {
                return ResourceManager.GetString("DeviceClass", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Описание.
        /// </summary>
        public static string DeviceDesc {
            get {
                return ResourceManager.GetString("DeviceDesc", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на ИД устройства.
        /// </summary>
        public static string DeviceId {
            get {
                return ResourceManager.GetString("DeviceId", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Добавлено устройство.
        /// </summary>
        public static string DlpAddedHardwareEvent {
            get {
                return ResourceManager.GetString("DlpAddedHardwareEvent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Подключение сменного носителя(&apos;{0}&apos;) {1}.
        /// </summary>
        public static string DlpAttachEvent {
            get {
                return ResourceManager.GetString("DlpAttachEvent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Событие связанное с работой с файлами {0} &apos;{1}&apos;.
        /// </summary>
        public static string DlpFileEvent {
            get {
                return ResourceManager.GetString("DlpFileEvent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Запрос URL &apos;{0}&apos; {1}.
        /// </summary>
        public static string DlpHttpEvent {
            get {
                return ResourceManager.GetString("DlpHttpEvent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Запрос URL &apos;{0}&apos; {1}, MIME тип &apos;{2}&apos;.
        /// </summary>
        public static string DlpHttpEventEx {
            get {
                return ResourceManager.GetString("DlpHttpEventEx", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Запуск программы &apos;{0}&apos;, в {1}.
        /// </summary>
        public static string DlpKeyLoggerEvent {
            get {
                return ResourceManager.GetString("DlpKeyLoggerEvent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Запуск процесса (&apos;{0}&apos;) печати &apos;{1}&apos;.
        /// </summary>
        public static string DlpPrintEvent {
            get {
                return ResourceManager.GetString("DlpPrintEvent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Событие реестра &apos;{0}&apos;.
        /// </summary>
        public static string DlpRegistryEvent {
            get {
                return ResourceManager.GetString("DlpRegistryEvent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Отсоединение устройства {0}.
        /// </summary>
        public static string DlpRemovedHardwareEvent {
            get {
                return ResourceManager.GetString("DlpRemovedHardwareEvent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Контроль рабочего времени: наступление разрешенного времени доступа.
        /// </summary>
        public static string DlpTimeworkEvent {
            get {
                return ResourceManager.GetString("DlpTimeworkEvent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Тип.
        /// </summary>
        public static string DriveType {
            get {
                return ResourceManager.GetString("DriveType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Уведомление о событиях безопасности.
        /// </summary>
        public static string EmailNotifyActionDescr {
            get {
                return ResourceManager.GetString("EmailNotifyActionDescr", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Количество встраиваемых.
        /// </summary>
        public static string EmbeddedCertificatesCount {
            get {
                return ResourceManager.GetString("EmbeddedCertificatesCount", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на По экстренному режиму.
        /// </summary>
        public static string EMERGENCY_MODE_OFF {
            get {
                return ResourceManager.GetString("EMERGENCY_MODE_OFF", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на По экстренному режиму {0}.
        /// </summary>
        public static string EMERGENCY_MODE_ON {
            get {
                return ResourceManager.GetString("EMERGENCY_MODE_ON", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Время окончания.
        /// </summary>
        public static string EndTime {
            get {
                return ResourceManager.GetString("EndTime", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Активна.
        /// </summary>
        public static string ENTERPRISE_STATUS_ACTIVE {
            get {
                return ResourceManager.GetString("ENTERPRISE_STATUS_ACTIVE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Неактивна.
        /// </summary>
        public static string ENTERPRISE_STATUS_INACTIVE {
            get {
                return ResourceManager.GetString("ENTERPRISE_STATUS_INACTIVE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Неверное состояние.
        /// </summary>
        public static string ENTERPRISE_STATUS_INVALID {
            get {
                return ResourceManager.GetString("ENTERPRISE_STATUS_INVALID", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Заблокированная.
        /// </summary>
        public static string ENTERPRISE_ZONE_ID_BLOCKED {
            get {
                return ResourceManager.GetString("ENTERPRISE_ZONE_ID_BLOCKED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Своя.
        /// </summary>
        public static string ENTERPRISE_ZONE_ID_DEFAULT {
            get {
                return ResourceManager.GetString("ENTERPRISE_ZONE_ID_DEFAULT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Защищенная.
        /// </summary>
        public static string ENTERPRISE_ZONE_ID_PROTECTED {
            get {
                return ResourceManager.GetString("ENTERPRISE_ZONE_ID_PROTECTED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ограниченной.
        /// </summary>
        public static string ENTERPRISE_ZONE_ID_RESTRICTED {
            get {
                return ResourceManager.GetString("ENTERPRISE_ZONE_ID_RESTRICTED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Доверенная.
        /// </summary>
        public static string ENTERPRISE_ZONE_ID_TRUSTED {
            get {
                return ResourceManager.GetString("ENTERPRISE_ZONE_ID_TRUSTED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Неизвестная.
        /// </summary>
        public static string ENTERPRISE_ZONE_ID_UNKNOWN {
            get {
                return ResourceManager.GetString("ENTERPRISE_ZONE_ID_UNKNOWN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на IdString.
        /// </summary>
        public static string EventIdString {
            get {
                return ResourceManager.GetString("EventIdString", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Событие.
        /// </summary>
        public static string EventType {
            get {
                return ResourceManager.GetString("EventType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Вид события.
        /// </summary>
        public static string EventTypeRuleDescr {
            get {
                return ResourceManager.GetString("EventTypeRuleDescr", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Вид события.
        /// </summary>
        public static string EventTypeRuleDisplayName {
            get {
                return ResourceManager.GetString("EventTypeRuleDisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Номер установленного жесткого диска.
        /// </summary>
        public static string FileIndex {
            get {
                return ResourceManager.GetString("FileIndex", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Путь на рабочей станции.
        /// </summary>
        public static string FilePath {
            get {
                return ResourceManager.GetString("FilePath", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Файловый вводо-выод.
        /// </summary>
        public static string FileSystemControl {
            get {
                return ResourceManager.GetString("FileSystemControl", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Из групп.
        /// </summary>
        public static string FromGroupsRuleDescr {
            get {
                return ResourceManager.GetString("FromGroupsRuleDescr", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Из групп.
        /// </summary>
        public static string FromGroupsRuleDisplayName {
            get {
                return ResourceManager.GetString("FromGroupsRuleDisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Заголовок.
        /// </summary>
        public static string Header {
            get {
                return ResourceManager.GetString("Header", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Высокий.
        /// </summary>
        public static string High {
            get {
                return ResourceManager.GetString("High", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Важность.
        /// </summary>
        public static string Importance {
            get {
                return ResourceManager.GetString("Importance", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Важность события.
        /// </summary>
        public static string ImportanceRuleDescr {
            get {
                return ResourceManager.GetString("ImportanceRuleDescr", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Важность события.
        /// </summary>
        public static string ImportanceRuleDisplayName {
            get {
                return ResourceManager.GetString("ImportanceRuleDisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Зараженные объекты.
        /// </summary>
        public static string InfectedListCaption {
            get {
                return ResourceManager.GetString("InfectedListCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не работает.
        /// </summary>
        public static string Invalid {
            get {
                return ResourceManager.GetString("Invalid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на IP.
        /// </summary>
        public static string IP {
            get {
                return ResourceManager.GetString("IP", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Данные.
        /// </summary>
        public static string KeyLoggerData {
            get {
                return ResourceManager.GetString("KeyLoggerData", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Время.
        /// </summary>
        public static string KeyLoggerTime {
            get {
                return ResourceManager.GetString("KeyLoggerTime", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Срок действия лицензии закончился.
        /// </summary>
        public static string LICENSE_EXPIRED {
            get {
                return ResourceManager.GetString("LICENSE_EXPIRED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Информация об активной лицензии отсутствует.
        /// </summary>
        public static string LICENSE_NO_INFO {
            get {
                return ResourceManager.GetString("LICENSE_NO_INFO", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сообщение.
        /// </summary>
        public static string Message {
            get {
                return ResourceManager.GetString("Message", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сетевые операции.
        /// </summary>
        public static string NetControl {
            get {
                return ResourceManager.GetString("NetControl", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Заголовок уведомления.
        /// </summary>
        public static string NotificationHeader {
            get {
                return ResourceManager.GetString("NotificationHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Количество обнаруженных угроз.
        /// </summary>
        public static string NumberOfThreatsFound {
            get {
                return ResourceManager.GetString("NumberOfThreatsFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Количество обезвреженных угроз.
        /// </summary>
        public static string NumberOfThreatsNeutralized {
            get {
                return ResourceManager.GetString("NumberOfThreatsNeutralized", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Время регистрации.
        /// </summary>
        public static string OccurrenceTime {
            get {
                return ResourceManager.GetString("OccurrenceTime", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Операнд.
        /// </summary>
        public static string Operand {
            get {
                return ResourceManager.GetString("Operand", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Имя рабочей станции.
        /// </summary>
        public static string Organization {
            get {
                return ResourceManager.GetString("Organization", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Подключение новой рабочей станции для принятия лицензии.
        /// </summary>
        public static string OrganizationConnectionDescription {
            get {
                return ResourceManager.GetString("OrganizationConnectionDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на ИД родительского процесса.
        /// </summary>
        public static string ParentPid {
            get {
                return ResourceManager.GetString("ParentPid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Родительский процесс.
        /// </summary>
        public static string ParentProcess {
            get {
                return ResourceManager.GetString("ParentProcess", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Идентификатор процесса.
        /// </summary>
        public static string Pid {
            get {
                return ResourceManager.GetString("Pid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Нарушение политик.
        /// </summary>
        public static string PolicyViolationEvent {
            get {
                return ResourceManager.GetString("PolicyViolationEvent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Документ.
        /// </summary>
        public static string PrintDesc {
            get {
                return ResourceManager.GetString("PrintDesc", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Имя принтера.
        /// </summary>
        public static string PrinterName {
            get {
                return ResourceManager.GetString("PrinterName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Событие, связанное с выполнением процессов.
        /// </summary>
        public static string ProcessDesc {
            get {
                return ResourceManager.GetString("ProcessDesc", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Попытка запуска запрещенного процесса.
        /// </summary>
        public static string ProcessLaunchDenyDescr {
            get {
                return ResourceManager.GetString("ProcessLaunchDenyDescr", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Попытка запуска запрещенного процесса.
        /// </summary>
        public static string ProcessLaunchDenyDisplayName {
            get {
                return ResourceManager.GetString("ProcessLaunchDenyDisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Запуск процесса.
        /// </summary>
        public static string ProcessLaunchEvent {
            get {
                return ResourceManager.GetString("ProcessLaunchEvent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Имя процесса.
        /// </summary>
        public static string ProcessLaunchNameDescr {
            get {
                return ResourceManager.GetString("ProcessLaunchNameDescr", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Имя процесса запуска.
        /// </summary>
        public static string ProcessLaunchNameDisplayName {
            get {
                return ResourceManager.GetString("ProcessLaunchNameDisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Событие связанное с подбором/запросом пароля.
        /// </summary>
        public static string PV_BAD_PSSWD_ENTERED {
            get {
                return ResourceManager.GetString("PV_BAD_PSSWD_ENTERED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Событие связанное с директорией (доступ).
        /// </summary>
        public static string PV_DIR_OPEN {
            get {
                return ResourceManager.GetString("PV_DIR_OPEN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Событие связанное с директорией (изменения).
        /// </summary>
        public static string PV_DIR_REMOVE {
            get {
                return ResourceManager.GetString("PV_DIR_REMOVE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Событие связанное с работой с файлом (изменения).
        /// </summary>
        public static string PV_FILE_CHANGE {
            get {
                return ResourceManager.GetString("PV_FILE_CHANGE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Событие связанное с работой с файлом (создание).
        /// </summary>
        public static string PV_FILE_CREATE {
            get {
                return ResourceManager.GetString("PV_FILE_CREATE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Событие связанное с работой с файлом (удаление).
        /// </summary>
        public static string PV_FILE_DELETE {
            get {
                return ResourceManager.GetString("PV_FILE_DELETE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Событие связанное с работой с файлом (доступ на чтение).
        /// </summary>
        public static string PV_FILE_READ {
            get {
                return ResourceManager.GetString("PV_FILE_READ", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Событие связанное с работой с файлами (переименование).
        /// </summary>
        public static string PV_FILE_RENAME {
            get {
                return ResourceManager.GetString("PV_FILE_RENAME", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Событие связанное с загрузкой образа.
        /// </summary>
        public static string PV_IMAGE_LOAD {
            get {
                return ResourceManager.GetString("PV_IMAGE_LOAD", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Входящее соединение.
        /// </summary>
        public static string PV_NET_INBOUND {
            get {
                return ResourceManager.GetString("PV_NET_INBOUND", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Исходящее соединение.
        /// </summary>
        public static string PV_NET_OUTBOUND {
            get {
                return ResourceManager.GetString("PV_NET_OUTBOUND", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Событие связанное с файлом (обнаружено изменение PE).
        /// </summary>
        public static string PV_PE_CHANGE {
            get {
                return ResourceManager.GetString("PV_PE_CHANGE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Событие, связанное с работой с ключами реестра (изменение).
        /// </summary>
        public static string PV_REG_KEY_CHANGE {
            get {
                return ResourceManager.GetString("PV_REG_KEY_CHANGE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Событие, связанное с работой с ключами реестра (создание).
        /// </summary>
        public static string PV_REG_KEY_CREATE {
            get {
                return ResourceManager.GetString("PV_REG_KEY_CREATE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Событие, связанное с работой с ключами реестра (доступ).
        /// </summary>
        public static string PV_REG_KEY_OPEN {
            get {
                return ResourceManager.GetString("PV_REG_KEY_OPEN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Событие связанное с работой с ключами реестра (удаление).
        /// </summary>
        public static string PV_REG_KEY_REMOVE {
            get {
                return ResourceManager.GetString("PV_REG_KEY_REMOVE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Событие связанное с работой с ключами (изменение значения).
        /// </summary>
        public static string PV_REG_VALUE_CHANGE {
            get {
                return ResourceManager.GetString("PV_REG_VALUE_CHANGE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Событие связанное с работой с ключами (удаление значения).
        /// </summary>
        public static string PV_REG_VALUE_REMOVE {
            get {
                return ResourceManager.GetString("PV_REG_VALUE_REMOVE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Работа с системным реестром.
        /// </summary>
        public static string RegistryControl {
            get {
                return ResourceManager.GetString("RegistryControl", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Путь в реестре.
        /// </summary>
        public static string RegistryPath {
            get {
                return ResourceManager.GetString("RegistryPath", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сканирование завершено.
        /// </summary>
        public static string SCAN_FINISH {
            get {
                return ResourceManager.GetString("SCAN_FINISH", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сканирование завершено с ошибкой {0}.
        /// </summary>
        public static string SCAN_FINISH_STOPPED {
            get {
                return ResourceManager.GetString("SCAN_FINISH_STOPPED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сканирование завершено успешно.
        /// </summary>
        public static string SCAN_FINISH_SUCSESS {
            get {
                return ResourceManager.GetString("SCAN_FINISH_SUCSESS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сканирование начато.
        /// </summary>
        public static string SCAN_START {
            get {
                return ResourceManager.GetString("SCAN_START", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не удалось запустить сканирование.&lt;br&gt;Текст ошибки: &quot;{0}&quot;.&lt;br&gt;Код ошибки: {1}.
        /// </summary>
        public static string SCAN_START_ERROR {
            get {
                return ResourceManager.GetString("SCAN_START_ERROR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сканирование запущено.
        /// </summary>
        public static string SCAN_START_SUCCESS {
            get {
                return ResourceManager.GetString("SCAN_START_SUCCESS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на сек.
        /// </summary>
        public static string Seconds {
            get {
                return ResourceManager.GetString("Seconds", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на На станции {0} в {1} произошло событие безопасности.
        /// </summary>
        public static string SecurityEventNotifyFormat {
            get {
                return ResourceManager.GetString("SecurityEventNotifyFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Настройки изменены сервером.
        /// </summary>
        public static string SETTINGS_CHANGED_BY_SERVER {
            get {
                return ResourceManager.GetString("SETTINGS_CHANGED_BY_SERVER", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Настройки изменены пользователем.
        /// </summary>
        public static string SETTINGS_CHANGED_BY_USER {
            get {
                return ResourceManager.GetString("SETTINGS_CHANGED_BY_USER", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Угроз не найдено.
        /// </summary>
        public static string SR_CLEAN {
            get {
                return ResourceManager.GetString("SR_CLEAN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Угроза была удалена из системы.
        /// </summary>
        public static string SR_DELETED {
            get {
                return ResourceManager.GetString("SR_DELETED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Угроза была обезврежена.
        /// </summary>
        public static string SR_DESINFECTED {
            get {
                return ResourceManager.GetString("SR_DESINFECTED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не удалось обезвредить угрозу.
        /// </summary>
        public static string SR_DESINFECTEDFAILED {
            get {
                return ResourceManager.GetString("SR_DESINFECTEDFAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Произошла внутренняя ошибка.
        /// </summary>
        public static string SR_ERROR {
            get {
                return ResourceManager.GetString("SR_ERROR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Невозможно удалить.
        /// </summary>
        public static string SR_ERRORDELETE {
            get {
                return ResourceManager.GetString("SR_ERRORDELETE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Невозможно перенести.
        /// </summary>
        public static string SR_ERRORMOVE {
            get {
                return ResourceManager.GetString("SR_ERRORMOVE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Файл в профиле небезопасной загрузки.
        /// </summary>
        public static string SR_FILEINPROFILE {
            get {
                return ResourceManager.GetString("SR_FILEINPROFILE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не удалось поместить файл в профиль небезопасной загрузки.
        /// </summary>
        public static string SR_FILEINPROFILEERROR {
            get {
                return ResourceManager.GetString("SR_FILEINPROFILEERROR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сертификат ЦС.
        /// </summary>
        public static string SR_FOUNDCERTIFICATE {
            get {
                return ResourceManager.GetString("SR_FOUNDCERTIFICATE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Найден вредоносный код.
        /// </summary>
        public static string SR_INFECTED {
            get {
                return ResourceManager.GetString("SR_INFECTED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Угроза была перемещена в карантин.
        /// </summary>
        public static string SR_MOVED {
            get {
                return ResourceManager.GetString("SR_MOVED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Никаких действий не предпринято.
        /// </summary>
        public static string SR_NOACTION {
            get {
                return ResourceManager.GetString("SR_NOACTION", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Пропущено во время защиты.
        /// </summary>
        public static string SR_SKIPED {
            get {
                return ResourceManager.GetString("SR_SKIPED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Обнаружено подозрительное поведение процесса.
        /// </summary>
        public static string SR_SUSPECTED {
            get {
                return ResourceManager.GetString("SR_SUSPECTED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Время начала.
        /// </summary>
        public static string StartTime {
            get {
                return ResourceManager.GetString("StartTime", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Обнаружено учетное событие.
        /// </summary>
        public static string StatusEvent {
            get {
                return ResourceManager.GetString("StatusEvent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Статус.
        /// </summary>
        public static string StatusStringID {
            get {
                return ResourceManager.GetString("StatusStringID", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Используется устаревшая версия базы данных.
        /// </summary>
        public static string TooOldDatabase {
            get {
                return ResourceManager.GetString("TooOldDatabase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Тривиальный.
        /// </summary>
        public static string Trivial {
            get {
                return ResourceManager.GetString("Trivial", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Обновление завершено.
        /// </summary>
        public static string UPDATE_FINISHED {
            get {
                return ResourceManager.GetString("UPDATE_FINISHED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Обновление завершено с ошибкой.
        /// </summary>
        public static string UPDATE_FINISHED_ERROR {
            get {
                return ResourceManager.GetString("UPDATE_FINISHED_ERROR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Обновление завершено. Нет новых серверов обновления.
        /// </summary>
        public static string UPDATE_FINISHED_INFO_NOT_FOUND {
            get {
                return ResourceManager.GetString("UPDATE_FINISHED_INFO_NOT_FOUND", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Обновление завершено. Установка успешно завершена.
        /// </summary>
        public static string UPDATE_FINISHED_INSTALL_SUCCESS {
            get {
                return ResourceManager.GetString("UPDATE_FINISHED_INSTALL_SUCCESS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Обновление завершено. Установка прервана.
        /// </summary>
        public static string UPDATE_FINISHED_INTERRUPT_BY_USER {
            get {
                return ResourceManager.GetString("UPDATE_FINISHED_INTERRUPT_BY_USER", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Обновление завершено. Требуется перезагрузка.
        /// </summary>
        public static string UPDATE_FINISHED_NEED_REBOOT {
            get {
                return ResourceManager.GetString("UPDATE_FINISHED_NEED_REBOOT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Обновление начато.
        /// </summary>
        public static string UPDATE_START {
            get {
                return ResourceManager.GetString("UPDATE_START", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не удалось запустить обновление.&lt;br&gt;Текст ошибки: &quot;{0}&quot;.&lt;br&gt;Код ошибки: {1}.
        /// </summary>
        public static string UPDATE_START_ERROR {
            get {
                return ResourceManager.GetString("UPDATE_START_ERROR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Обновление запущено.
        /// </summary>
        public static string UPDATE_START_SUCCESS {
            get {
                return ResourceManager.GetString("UPDATE_START_SUCCESS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Обновление.
        /// </summary>
        public static string UpdateEvent {
            get {
                return ResourceManager.GetString("UpdateEvent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на URL.
        /// </summary>
        public static string URL {
            get {
                return ResourceManager.GetString("URL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Пользователь.
        /// </summary>
        public static string User {
            get {
                return ResourceManager.GetString("User", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Пользователь вышел.
        /// </summary>
        public static string UserLogoffEvent {
            get {
                return ResourceManager.GetString("UserLogoffEvent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Имя пользователя.
        /// </summary>
        public static string UserLogoffName {
            get {
                return ResourceManager.GetString("UserLogoffName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Пользователь вошел в систему.
        /// </summary>
        public static string UserLogonEvent {
            get {
                return ResourceManager.GetString("UserLogonEvent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Имя пользователя.
        /// </summary>
        public static string UserLogonName {
            get {
                return ResourceManager.GetString("UserLogonName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Результат проверки.
        /// </summary>
        public static string VirusScanEvent {
            get {
                return ResourceManager.GetString("VirusScanEvent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Обнаружена угроза.
        /// </summary>
        public static string VirusScanThreatsFoundDescr {
            get {
                return ResourceManager.GetString("VirusScanThreatsFoundDescr", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Обнаружена угроза.
        /// </summary>
        public static string VirusScanThreatsFoundDisplayName {
            get {
                return ResourceManager.GetString("VirusScanThreatsFoundDisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Журнал событий Windows.
        /// </summary>
        public static string WindowsEventLog {
            get {
                return ResourceManager.GetString("WindowsEventLog", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Зона.
        /// </summary>
        public static string ZoneStringID {
            get {
                return ResourceManager.GetString("ZoneStringID", resourceCulture);
            }
        }
    }
}
