namespace AthleticsManager.App.Resources {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и т. д.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Build.Tasks.StronglyTypedResourceBuilder", "15.1.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Strings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Strings() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("AthleticsManager.App.Resources.Strings", typeof(Strings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Переопределяет свойство CurrentCulture текущего потока для всех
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

        public static string Action_AddEvent {
            get {
                return ResourceManager.GetString("Action_AddEvent", resourceCulture);
            }
        }
        
        public static string Action_AddHeat {
            get {
                return ResourceManager.GetString("Action_AddHeat", resourceCulture);
            }
        }
        
        public static string Action_AddRelay {
            get {
                return ResourceManager.GetString("Action_AddRelay", resourceCulture);
            }
        }
        
        public static string Action_AddTeam {
            get {
                return ResourceManager.GetString("Action_AddTeam", resourceCulture);
            }
        }
        
        public static string Action_Advancement {
            get {
                return ResourceManager.GetString("Action_Advancement", resourceCulture);
            }
        }
        
        public static string Action_ApplyDefaults {
            get {
                return ResourceManager.GetString("Action_ApplyDefaults", resourceCulture);
            }
        }
        
        public static string Action_ApplyToSelected {
            get {
                return ResourceManager.GetString("Action_ApplyToSelected", resourceCulture);
            }
        }
        
        public static string Action_Attempt {
            get {
                return ResourceManager.GetString("Action_Attempt", resourceCulture);
            }
        }
        
        public static string Action_Bibs {
            get {
                return ResourceManager.GetString("Action_Bibs", resourceCulture);
            }
        }
        
        public static string Action_ClearSeeding {
            get {
                return ResourceManager.GetString("Action_ClearSeeding", resourceCulture);
            }
        }
        
        public static string Action_CompetitionProperties {
            get {
                return ResourceManager.GetString("Action_CompetitionProperties", resourceCulture);
            }
        }
        
        public static string Action_DeleteAthletes {
            get {
                return ResourceManager.GetString("Action_DeleteAthletes", resourceCulture);
            }
        }
        
        public static string Action_DeleteEvents {
            get {
                return ResourceManager.GetString("Action_DeleteEvents", resourceCulture);
            }
        }
        
        public static string Action_DeleteHeat {
            get {
                return ResourceManager.GetString("Action_DeleteHeat", resourceCulture);
            }
        }
        
        public static string Action_DeleteRelay {
            get {
                return ResourceManager.GetString("Action_DeleteRelay", resourceCulture);
            }
        }
        
        public static string Action_DeleteTeams {
            get {
                return ResourceManager.GetString("Action_DeleteTeams", resourceCulture);
            }
        }
        
        public static string Action_DeleteTemplate {
            get {
                return ResourceManager.GetString("Action_DeleteTemplate", resourceCulture);
            }
        }
        
        public static string Action_EditAthlete {
            get {
                return ResourceManager.GetString("Action_EditAthlete", resourceCulture);
            }
        }
        
        public static string Action_EditAthletes {
            get {
                return ResourceManager.GetString("Action_EditAthletes", resourceCulture);
            }
        }
        
        public static string Action_EditEntry {
            get {
                return ResourceManager.GetString("Action_EditEntry", resourceCulture);
            }
        }
        
        public static string Action_EditEvent {
            get {
                return ResourceManager.GetString("Action_EditEvent", resourceCulture);
            }
        }
        
        public static string Action_EditRelay {
            get {
                return ResourceManager.GetString("Action_EditRelay", resourceCulture);
            }
        }
        
        public static string Action_EditRound {
            get {
                return ResourceManager.GetString("Action_EditRound", resourceCulture);
            }
        }
        
        public static string Action_EditTeam {
            get {
                return ResourceManager.GetString("Action_EditTeam", resourceCulture);
            }
        }
        
        public static string Action_Enter {
            get {
                return ResourceManager.GetString("Action_Enter", resourceCulture);
            }
        }
        
        public static string Action_EntryRank {
            get {
                return ResourceManager.GetString("Action_EntryRank", resourceCulture);
            }
        }
        
        public static string Action_EventOrder {
            get {
                return ResourceManager.GetString("Action_EventOrder", resourceCulture);
            }
        }
        
        public static string Action_HeightAttempts {
            get {
                return ResourceManager.GetString("Action_HeightAttempts", resourceCulture);
            }
        }
        
        public static string Action_Import {
            get {
                return ResourceManager.GetString("Action_Import", resourceCulture);
            }
        }
        
        public static string Action_Logo {
            get {
                return ResourceManager.GetString("Action_Logo", resourceCulture);
            }
        }
        
        public static string Action_MergeTeams {
            get {
                return ResourceManager.GetString("Action_MergeTeams", resourceCulture);
            }
        }
        
        public static string Action_MoveInSeeding {
            get {
                return ResourceManager.GetString("Action_MoveInSeeding", resourceCulture);
            }
        }
        
        public static string Action_Norms {
            get {
                return ResourceManager.GetString("Action_Norms", resourceCulture);
            }
        }
        
        public static string Action_Paste {
            get {
                return ResourceManager.GetString("Action_Paste", resourceCulture);
            }
        }
        
        public static string Action_Place {
            get {
                return ResourceManager.GetString("Action_Place", resourceCulture);
            }
        }
        
        public static string Action_Reaction {
            get {
                return ResourceManager.GetString("Action_Reaction", resourceCulture);
            }
        }
        
        public static string Action_Records {
            get {
                return ResourceManager.GetString("Action_Records", resourceCulture);
            }
        }
        
        public static string Action_RelayLeg {
            get {
                return ResourceManager.GetString("Action_RelayLeg", resourceCulture);
            }
        }
        
        public static string Action_RemoveHeight {
            get {
                return ResourceManager.GetString("Action_RemoveHeight", resourceCulture);
            }
        }
        
        public static string Action_RenumberEvents {
            get {
                return ResourceManager.GetString("Action_RenumberEvents", resourceCulture);
            }
        }
        
        public static string Action_Result {
            get {
                return ResourceManager.GetString("Action_Result", resourceCulture);
            }
        }
        
        public static string Action_RoundCount {
            get {
                return ResourceManager.GetString("Action_RoundCount", resourceCulture);
            }
        }
        
        public static string Action_RoundParameters {
            get {
                return ResourceManager.GetString("Action_RoundParameters", resourceCulture);
            }
        }
        
        public static string Action_RoundTime {
            get {
                return ResourceManager.GetString("Action_RoundTime", resourceCulture);
            }
        }
        
        public static string Action_SaveTemplate {
            get {
                return ResourceManager.GetString("Action_SaveTemplate", resourceCulture);
            }
        }
        
        public static string Action_Seed {
            get {
                return ResourceManager.GetString("Action_Seed", resourceCulture);
            }
        }
        
        public static string Action_SeedMany {
            get {
                return ResourceManager.GetString("Action_SeedMany", resourceCulture);
            }
        }
        
        public static string Action_SeedMark {
            get {
                return ResourceManager.GetString("Action_SeedMark", resourceCulture);
            }
        }
        
        public static string Action_SetGender {
            get {
                return ResourceManager.GetString("Action_SetGender", resourceCulture);
            }
        }
        
        public static string Action_SetRank {
            get {
                return ResourceManager.GetString("Action_SetRank", resourceCulture);
            }
        }
        
        public static string Action_SetTeam {
            get {
                return ResourceManager.GetString("Action_SetTeam", resourceCulture);
            }
        }
        
        public static string Action_Status {
            get {
                return ResourceManager.GetString("Action_Status", resourceCulture);
            }
        }
        
        public static string Action_StatusMany {
            get {
                return ResourceManager.GetString("Action_StatusMany", resourceCulture);
            }
        }
        
        public static string Action_Unenter {
            get {
                return ResourceManager.GetString("Action_Unenter", resourceCulture);
            }
        }
        
        public static string Action_Unseed {
            get {
                return ResourceManager.GetString("Action_Unseed", resourceCulture);
            }
        }
        
        public static string Action_Wind {
            get {
                return ResourceManager.GetString("Action_Wind", resourceCulture);
            }
        }
        
        public static string Activation_Activate {
            get {
                return ResourceManager.GetString("Activation_Activate", resourceCulture);
            }
        }
        
        public static string Activation_BadKeyFormat {
            get {
                return ResourceManager.GetString("Activation_BadKeyFormat", resourceCulture);
            }
        }
        
        public static string Activation_Exit {
            get {
                return ResourceManager.GetString("Activation_Exit", resourceCulture);
            }
        }
        
        public static string Activation_InProgress {
            get {
                return ResourceManager.GetString("Activation_InProgress", resourceCulture);
            }
        }
        
        public static string Activation_Intro {
            get {
                return ResourceManager.GetString("Activation_Intro", resourceCulture);
            }
        }
        
        public static string Activation_KeyLabel {
            get {
                return ResourceManager.GetString("Activation_KeyLabel", resourceCulture);
            }
        }
        
        public static string Activation_NetworkError {
            get {
                return ResourceManager.GetString("Activation_NetworkError", resourceCulture);
            }
        }
        
        public static string Activation_Success {
            get {
                return ResourceManager.GetString("Activation_Success", resourceCulture);
            }
        }
        
        public static string Activation_Title {
            get {
                return ResourceManager.GetString("Activation_Title", resourceCulture);
            }
        }
        
        public static string Activation_TransferConfirm {
            get {
                return ResourceManager.GetString("Activation_TransferConfirm", resourceCulture);
            }
        }
        
        public static string ActivationError_BadLicense {
            get {
                return ResourceManager.GetString("ActivationError_BadLicense", resourceCulture);
            }
        }
        
        public static string ActivationError_BadRequest {
            get {
                return ResourceManager.GetString("ActivationError_BadRequest", resourceCulture);
            }
        }
        
        public static string ActivationError_Blocked {
            get {
                return ResourceManager.GetString("ActivationError_Blocked", resourceCulture);
            }
        }
        
        public static string ActivationError_BoundToOtherMachine {
            get {
                return ResourceManager.GetString("ActivationError_BoundToOtherMachine", resourceCulture);
            }
        }
        
        public static string ActivationError_Expired {
            get {
                return ResourceManager.GetString("ActivationError_Expired", resourceCulture);
            }
        }
        
        public static string ActivationError_NotBound {
            get {
                return ResourceManager.GetString("ActivationError_NotBound", resourceCulture);
            }
        }
        
        public static string ActivationError_TooManyAttempts {
            get {
                return ResourceManager.GetString("ActivationError_TooManyAttempts", resourceCulture);
            }
        }
        
        public static string ActivationError_TransferTooSoon {
            get {
                return ResourceManager.GetString("ActivationError_TransferTooSoon", resourceCulture);
            }
        }
        
        public static string ActivationError_UnknownKey {
            get {
                return ResourceManager.GetString("ActivationError_UnknownKey", resourceCulture);
            }
        }
        
        public static string AppTitle {
            get {
                return ResourceManager.GetString("AppTitle", resourceCulture);
            }
        }
        
        public static string Athletes_Add {
            get {
                return ResourceManager.GetString("Athletes_Add", resourceCulture);
            }
        }
        
        public static string Athletes_AddRelay {
            get {
                return ResourceManager.GetString("Athletes_AddRelay", resourceCulture);
            }
        }
        
        public static string Athletes_AssignBibs {
            get {
                return ResourceManager.GetString("Athletes_AssignBibs", resourceCulture);
            }
        }
        
        public static string Athletes_BibOrder {
            get {
                return ResourceManager.GetString("Athletes_BibOrder", resourceCulture);
            }
        }
        
        public static string Athletes_BibStart {
            get {
                return ResourceManager.GetString("Athletes_BibStart", resourceCulture);
            }
        }
        
        public static string Athletes_CardHint {
            get {
                return ResourceManager.GetString("Athletes_CardHint", resourceCulture);
            }
        }
        
        public static string Athletes_DeleteSelected {
            get {
                return ResourceManager.GetString("Athletes_DeleteSelected", resourceCulture);
            }
        }
        
        public static string Athletes_Enter {
            get {
                return ResourceManager.GetString("Athletes_Enter", resourceCulture);
            }
        }
        
        public static string Athletes_EnterTo {
            get {
                return ResourceManager.GetString("Athletes_EnterTo", resourceCulture);
            }
        }
        
        public static string Athletes_GridHint {
            get {
                return ResourceManager.GetString("Athletes_GridHint", resourceCulture);
            }
        }
        
        public static string Athletes_ImportHint {
            get {
                return ResourceManager.GetString("Athletes_ImportHint", resourceCulture);
            }
        }
        
        public static string Athletes_MergeTeams {
            get {
                return ResourceManager.GetString("Athletes_MergeTeams", resourceCulture);
            }
        }
        
        public static string Athletes_MergeTeamsHint {
            get {
                return ResourceManager.GetString("Athletes_MergeTeamsHint", resourceCulture);
            }
        }
        
        public static string Athletes_NewTeamHint {
            get {
                return ResourceManager.GetString("Athletes_NewTeamHint", resourceCulture);
            }
        }
        
        public static string Athletes_NumberAll {
            get {
                return ResourceManager.GetString("Athletes_NumberAll", resourceCulture);
            }
        }
        
        public static string Athletes_Numbering {
            get {
                return ResourceManager.GetString("Athletes_Numbering", resourceCulture);
            }
        }
        
        public static string Athletes_NumberingHint {
            get {
                return ResourceManager.GetString("Athletes_NumberingHint", resourceCulture);
            }
        }
        
        public static string Athletes_NumberSelected {
            get {
                return ResourceManager.GetString("Athletes_NumberSelected", resourceCulture);
            }
        }
        
        public static string Athletes_NumberWhom {
            get {
                return ResourceManager.GetString("Athletes_NumberWhom", resourceCulture);
            }
        }
        
        public static string Athletes_RankHint {
            get {
                return ResourceManager.GetString("Athletes_RankHint", resourceCulture);
            }
        }
        
        public static string Athletes_Region {
            get {
                return ResourceManager.GetString("Athletes_Region", resourceCulture);
            }
        }
        
        public static string Athletes_RelayDesignation {
            get {
                return ResourceManager.GetString("Athletes_RelayDesignation", resourceCulture);
            }
        }
        
        public static string Athletes_RelayDesignationShort {
            get {
                return ResourceManager.GetString("Athletes_RelayDesignationShort", resourceCulture);
            }
        }
        
        public static string Athletes_Relays {
            get {
                return ResourceManager.GetString("Athletes_Relays", resourceCulture);
            }
        }
        
        public static string Athletes_SearchHint {
            get {
                return ResourceManager.GetString("Athletes_SearchHint", resourceCulture);
            }
        }
        
        public static string Athletes_Selected {
            get {
                return ResourceManager.GetString("Athletes_Selected", resourceCulture);
            }
        }
        
        public static string Athletes_Summary {
            get {
                return ResourceManager.GetString("Athletes_Summary", resourceCulture);
            }
        }
        
        public static string Athletes_TeamName {
            get {
                return ResourceManager.GetString("Athletes_TeamName", resourceCulture);
            }
        }
        
        public static string Athletes_Teams {
            get {
                return ResourceManager.GetString("Athletes_Teams", resourceCulture);
            }
        }
        
        public static string Athletes_TeamsHint {
            get {
                return ResourceManager.GetString("Athletes_TeamsHint", resourceCulture);
            }
        }
        
        public static string Athletes_TeamShort {
            get {
                return ResourceManager.GetString("Athletes_TeamShort", resourceCulture);
            }
        }
        
        public static string Athletes_Unenter {
            get {
                return ResourceManager.GetString("Athletes_Unenter", resourceCulture);
            }
        }
        
        public static string BackupReason_Auto {
            get {
                return ResourceManager.GetString("BackupReason_Auto", resourceCulture);
            }
        }
        
        public static string BackupReason_Close {
            get {
                return ResourceManager.GetString("BackupReason_Close", resourceCulture);
            }
        }
        
        public static string BackupReason_Manual {
            get {
                return ResourceManager.GetString("BackupReason_Manual", resourceCulture);
            }
        }
        
        public static string BackupReason_Open {
            get {
                return ResourceManager.GetString("BackupReason_Open", resourceCulture);
            }
        }
        
        public static string BackupReason_Restore {
            get {
                return ResourceManager.GetString("BackupReason_Restore", resourceCulture);
            }
        }
        
        public static string Backups_ColFile {
            get {
                return ResourceManager.GetString("Backups_ColFile", resourceCulture);
            }
        }
        
        public static string Backups_ColReason {
            get {
                return ResourceManager.GetString("Backups_ColReason", resourceCulture);
            }
        }
        
        public static string Backups_ColSize {
            get {
                return ResourceManager.GetString("Backups_ColSize", resourceCulture);
            }
        }
        
        public static string Backups_ColTime {
            get {
                return ResourceManager.GetString("Backups_ColTime", resourceCulture);
            }
        }
        
        public static string Backups_ConfirmRestore {
            get {
                return ResourceManager.GetString("Backups_ConfirmRestore", resourceCulture);
            }
        }
        
        public static string Backups_Enabled {
            get {
                return ResourceManager.GetString("Backups_Enabled", resourceCulture);
            }
        }
        
        public static string Backups_Failed {
            get {
                return ResourceManager.GetString("Backups_Failed", resourceCulture);
            }
        }
        
        public static string Backups_Folder {
            get {
                return ResourceManager.GetString("Backups_Folder", resourceCulture);
            }
        }
        
        public static string Backups_ForFile {
            get {
                return ResourceManager.GetString("Backups_ForFile", resourceCulture);
            }
        }
        
        public static string Backups_Interval {
            get {
                return ResourceManager.GetString("Backups_Interval", resourceCulture);
            }
        }
        
        public static string Backups_Intro {
            get {
                return ResourceManager.GetString("Backups_Intro", resourceCulture);
            }
        }
        
        public static string Backups_Keep {
            get {
                return ResourceManager.GetString("Backups_Keep", resourceCulture);
            }
        }
        
        public static string Backups_Made {
            get {
                return ResourceManager.GetString("Backups_Made", resourceCulture);
            }
        }
        
        public static string Backups_None {
            get {
                return ResourceManager.GetString("Backups_None", resourceCulture);
            }
        }
        
        public static string Backups_Now {
            get {
                return ResourceManager.GetString("Backups_Now", resourceCulture);
            }
        }
        
        public static string Backups_OpenCopy {
            get {
                return ResourceManager.GetString("Backups_OpenCopy", resourceCulture);
            }
        }
        
        public static string Backups_OpenCopyHint {
            get {
                return ResourceManager.GetString("Backups_OpenCopyHint", resourceCulture);
            }
        }
        
        public static string Backups_OpenFolder {
            get {
                return ResourceManager.GetString("Backups_OpenFolder", resourceCulture);
            }
        }
        
        public static string Backups_Restore {
            get {
                return ResourceManager.GetString("Backups_Restore", resourceCulture);
            }
        }
        
        public static string Backups_Restored {
            get {
                return ResourceManager.GetString("Backups_Restored", resourceCulture);
            }
        }
        
        public static string Backups_RestoreHint {
            get {
                return ResourceManager.GetString("Backups_RestoreHint", resourceCulture);
            }
        }
        
        public static string Backups_Settings {
            get {
                return ResourceManager.GetString("Backups_Settings", resourceCulture);
            }
        }
        
        public static string Backups_ShowAll {
            get {
                return ResourceManager.GetString("Backups_ShowAll", resourceCulture);
            }
        }
        
        public static string Backups_Title {
            get {
                return ResourceManager.GetString("Backups_Title", resourceCulture);
            }
        }
        
        public static string Batch_Done {
            get {
                return ResourceManager.GetString("Batch_Done", resourceCulture);
            }
        }
        
        public static string Batch_More {
            get {
                return ResourceManager.GetString("Batch_More", resourceCulture);
            }
        }
        
        public static string Batch_Skipped {
            get {
                return ResourceManager.GetString("Batch_Skipped", resourceCulture);
            }
        }
        
        public static string BibOrder_ByName {
            get {
                return ResourceManager.GetString("BibOrder_ByName", resourceCulture);
            }
        }
        
        public static string BibOrder_ByTeam {
            get {
                return ResourceManager.GetString("BibOrder_ByTeam", resourceCulture);
            }
        }
        
        public static string BirthStyle_Date {
            get {
                return ResourceManager.GetString("BirthStyle_Date", resourceCulture);
            }
        }
        
        public static string BirthStyle_Year {
            get {
                return ResourceManager.GetString("BirthStyle_Year", resourceCulture);
            }
        }
        
        public static string Brand_Footer {
            get {
                return ResourceManager.GetString("Brand_Footer", resourceCulture);
            }
        }
        
        public static string Brand_Name {
            get {
                return ResourceManager.GetString("Brand_Name", resourceCulture);
            }
        }

        public static string Column_Best {
            get {
                return ResourceManager.GetString("Column_Best", resourceCulture);
            }
        }
        
        public static string Column_Bib {
            get {
                return ResourceManager.GetString("Column_Bib", resourceCulture);
            }
        }
        
        public static string Column_Birth {
            get {
                return ResourceManager.GetString("Column_Birth", resourceCulture);
            }
        }
        
        public static string Column_BirthShort {
            get {
                return ResourceManager.GetString("Column_BirthShort", resourceCulture);
            }
        }
        
        public static string Column_City {
            get {
                return ResourceManager.GetString("Column_City", resourceCulture);
            }
        }
        
        public static string Column_Coach {
            get {
                return ResourceManager.GetString("Column_Coach", resourceCulture);
            }
        }
        
        public static string Column_Count {
            get {
                return ResourceManager.GetString("Column_Count", resourceCulture);
            }
        }
        
        public static string Column_Date {
            get {
                return ResourceManager.GetString("Column_Date", resourceCulture);
            }
        }
        
        public static string Column_Event {
            get {
                return ResourceManager.GetString("Column_Event", resourceCulture);
            }
        }
        
        public static string Column_Events {
            get {
                return ResourceManager.GetString("Column_Events", resourceCulture);
            }
        }
        
        public static string Column_FirstName {
            get {
                return ResourceManager.GetString("Column_FirstName", resourceCulture);
            }
        }
        
        public static string Column_Gender {
            get {
                return ResourceManager.GetString("Column_Gender", resourceCulture);
            }
        }
        
        public static string Column_GenderShort {
            get {
                return ResourceManager.GetString("Column_GenderShort", resourceCulture);
            }
        }
        
        public static string Column_HeatPlace {
            get {
                return ResourceManager.GetString("Column_HeatPlace", resourceCulture);
            }
        }
        
        public static string Column_HeatShort {
            get {
                return ResourceManager.GetString("Column_HeatShort", resourceCulture);
            }
        }
        
        public static string Column_Lane {
            get {
                return ResourceManager.GetString("Column_Lane", resourceCulture);
            }
        }
        
        public static string Column_LastName {
            get {
                return ResourceManager.GetString("Column_LastName", resourceCulture);
            }
        }
        
        public static string Column_Legs {
            get {
                return ResourceManager.GetString("Column_Legs", resourceCulture);
            }
        }
        
        public static string Column_License {
            get {
                return ResourceManager.GetString("Column_License", resourceCulture);
            }
        }
        
        public static string Column_MiddleName {
            get {
                return ResourceManager.GetString("Column_MiddleName", resourceCulture);
            }
        }
        
        public static string Column_Name {
            get {
                return ResourceManager.GetString("Column_Name", resourceCulture);
            }
        }
        
        public static string Column_Note {
            get {
                return ResourceManager.GetString("Column_Note", resourceCulture);
            }
        }
        
        public static string Column_Number {
            get {
                return ResourceManager.GetString("Column_Number", resourceCulture);
            }
        }
        
        public static string Column_Order {
            get {
                return ResourceManager.GetString("Column_Order", resourceCulture);
            }
        }
        
        public static string Column_OutOfCompetition {
            get {
                return ResourceManager.GetString("Column_OutOfCompetition", resourceCulture);
            }
        }
        
        public static string Column_PersonalBest {
            get {
                return ResourceManager.GetString("Column_PersonalBest", resourceCulture);
            }
        }
        
        public static string Column_Place {
            get {
                return ResourceManager.GetString("Column_Place", resourceCulture);
            }
        }
        
        public static string Column_Points {
            get {
                return ResourceManager.GetString("Column_Points", resourceCulture);
            }
        }
        
        public static string Column_Rank {
            get {
                return ResourceManager.GetString("Column_Rank", resourceCulture);
            }
        }
        
        public static string Column_Reaction {
            get {
                return ResourceManager.GetString("Column_Reaction", resourceCulture);
            }
        }
        
        public static string Column_Region {
            get {
                return ResourceManager.GetString("Column_Region", resourceCulture);
            }
        }
        
        public static string Column_Result {
            get {
                return ResourceManager.GetString("Column_Result", resourceCulture);
            }
        }
        
        public static string Column_Round {
            get {
                return ResourceManager.GetString("Column_Round", resourceCulture);
            }
        }
        
        public static string Column_Rule {
            get {
                return ResourceManager.GetString("Column_Rule", resourceCulture);
            }
        }
        
        public static string Column_ScoredEvents {
            get {
                return ResourceManager.GetString("Column_ScoredEvents", resourceCulture);
            }
        }
        
        public static string Column_SeasonBest {
            get {
                return ResourceManager.GetString("Column_SeasonBest", resourceCulture);
            }
        }
        
        public static string Column_SeedMark {
            get {
                return ResourceManager.GetString("Column_SeedMark", resourceCulture);
            }
        }
        
        public static string Column_Series {
            get {
                return ResourceManager.GetString("Column_Series", resourceCulture);
            }
        }
        
        public static string Column_Team {
            get {
                return ResourceManager.GetString("Column_Team", resourceCulture);
            }
        }
        
        public static string Column_TeamPoints {
            get {
                return ResourceManager.GetString("Column_TeamPoints", resourceCulture);
            }
        }
        
        public static string Column_Time {
            get {
                return ResourceManager.GetString("Column_Time", resourceCulture);
            }
        }
        
        public static string Column_Total {
            get {
                return ResourceManager.GetString("Column_Total", resourceCulture);
            }
        }
        
        public static string Column_Weather {
            get {
                return ResourceManager.GetString("Column_Weather", resourceCulture);
            }
        }
        
        public static string Column_Wind {
            get {
                return ResourceManager.GetString("Column_Wind", resourceCulture);
            }
        }
        
        public static string CombinedEventType_DecathlonMen {
            get {
                return ResourceManager.GetString("CombinedEventType_DecathlonMen", resourceCulture);
            }
        }
        
        public static string CombinedEventType_DecathlonWomen {
            get {
                return ResourceManager.GetString("CombinedEventType_DecathlonWomen", resourceCulture);
            }
        }
        
        public static string CombinedEventType_HeptathlonMenIndoor {
            get {
                return ResourceManager.GetString("CombinedEventType_HeptathlonMenIndoor", resourceCulture);
            }
        }
        
        public static string CombinedEventType_HeptathlonWomen {
            get {
                return ResourceManager.GetString("CombinedEventType_HeptathlonWomen", resourceCulture);
            }
        }
        
        public static string CombinedEventType_PentathlonWomenIndoor {
            get {
                return ResourceManager.GetString("CombinedEventType_PentathlonWomenIndoor", resourceCulture);
            }
        }
        
        public static string Common_Add {
            get {
                return ResourceManager.GetString("Common_Add", resourceCulture);
            }
        }
        
        public static string Common_Apply {
            get {
                return ResourceManager.GetString("Common_Apply", resourceCulture);
            }
        }
        
        public static string Common_Cancel {
            get {
                return ResourceManager.GetString("Common_Cancel", resourceCulture);
            }
        }
        
        public static string Common_Delete {
            get {
                return ResourceManager.GetString("Common_Delete", resourceCulture);
            }
        }
        
        public static string Competition_AddJudge {
            get {
                return ResourceManager.GetString("Competition_AddJudge", resourceCulture);
            }
        }
        
        public static string Competition_AddPlace {
            get {
                return ResourceManager.GetString("Competition_AddPlace", resourceCulture);
            }
        }
        
        public static string Competition_AutoSave {
            get {
                return ResourceManager.GetString("Competition_AutoSave", resourceCulture);
            }
        }
        
        public static string Competition_Category {
            get {
                return ResourceManager.GetString("Competition_Category", resourceCulture);
            }
        }
        
        public static string Competition_ChiefJudge {
            get {
                return ResourceManager.GetString("Competition_ChiefJudge", resourceCulture);
            }
        }
        
        public static string Competition_ChiefSecretary {
            get {
                return ResourceManager.GetString("Competition_ChiefSecretary", resourceCulture);
            }
        }
        
        public static string Competition_ClearLogo {
            get {
                return ResourceManager.GetString("Competition_ClearLogo", resourceCulture);
            }
        }
        
        public static string Competition_Cross {
            get {
                return ResourceManager.GetString("Competition_Cross", resourceCulture);
            }
        }
        
        public static string Competition_CrossDisplacers {
            get {
                return ResourceManager.GetString("Competition_CrossDisplacers", resourceCulture);
            }
        }
        
        public static string Competition_CrossDisplacersLong {
            get {
                return ResourceManager.GetString("Competition_CrossDisplacersLong", resourceCulture);
            }
        }
        
        public static string Competition_CrossScorers {
            get {
                return ResourceManager.GetString("Competition_CrossScorers", resourceCulture);
            }
        }
        
        public static string Competition_CrossScorersLong {
            get {
                return ResourceManager.GetString("Competition_CrossScorersLong", resourceCulture);
            }
        }
        
        public static string Competition_Dates {
            get {
                return ResourceManager.GetString("Competition_Dates", resourceCulture);
            }
        }
        
        public static string Competition_DefaultLaneDraw {
            get {
                return ResourceManager.GetString("Competition_DefaultLaneDraw", resourceCulture);
            }
        }
        
        public static string Competition_DefaultTable {
            get {
                return ResourceManager.GetString("Competition_DefaultTable", resourceCulture);
            }
        }
        
        public static string Competition_Ekp {
            get {
                return ResourceManager.GetString("Competition_Ekp", resourceCulture);
            }
        }
        
        public static string Competition_EndDate {
            get {
                return ResourceManager.GetString("Competition_EndDate", resourceCulture);
            }
        }
        
        public static string Competition_Format {
            get {
                return ResourceManager.GetString("Competition_Format", resourceCulture);
            }
        }
        
        public static string Competition_ForProtocols {
            get {
                return ResourceManager.GetString("Competition_ForProtocols", resourceCulture);
            }
        }
        
        public static string Competition_Individual {
            get {
                return ResourceManager.GetString("Competition_Individual", resourceCulture);
            }
        }
        
        public static string Competition_IndividualPoints {
            get {
                return ResourceManager.GetString("Competition_IndividualPoints", resourceCulture);
            }
        }
        
        public static string Competition_JudgeName {
            get {
                return ResourceManager.GetString("Competition_JudgeName", resourceCulture);
            }
        }
        
        public static string Competition_JudgeRegion {
            get {
                return ResourceManager.GetString("Competition_JudgeRegion", resourceCulture);
            }
        }
        
        public static string Competition_JudgeRole {
            get {
                return ResourceManager.GetString("Competition_JudgeRole", resourceCulture);
            }
        }
        
        public static string Competition_Judges {
            get {
                return ResourceManager.GetString("Competition_Judges", resourceCulture);
            }
        }
        
        public static string Competition_Lanes {
            get {
                return ResourceManager.GetString("Competition_Lanes", resourceCulture);
            }
        }
        
        public static string Competition_LanesSuffix {
            get {
                return ResourceManager.GetString("Competition_LanesSuffix", resourceCulture);
            }
        }
        
        public static string Competition_LaneTablesHint {
            get {
                return ResourceManager.GetString("Competition_LaneTablesHint", resourceCulture);
            }
        }
        
        public static string Competition_LaneTablesLabel {
            get {
                return ResourceManager.GetString("Competition_LaneTablesLabel", resourceCulture);
            }
        }
        
        public static string Competition_LoadLogo {
            get {
                return ResourceManager.GetString("Competition_LoadLogo", resourceCulture);
            }
        }
        
        public static string Competition_Location {
            get {
                return ResourceManager.GetString("Competition_Location", resourceCulture);
            }
        }
        
        public static string Competition_LogoLeft {
            get {
                return ResourceManager.GetString("Competition_LogoLeft", resourceCulture);
            }
        }
        
        public static string Competition_LogoRight {
            get {
                return ResourceManager.GetString("Competition_LogoRight", resourceCulture);
            }
        }
        
        public static string Competition_Logos {
            get {
                return ResourceManager.GetString("Competition_Logos", resourceCulture);
            }
        }
        
        public static string Competition_MaxIndividual {
            get {
                return ResourceManager.GetString("Competition_MaxIndividual", resourceCulture);
            }
        }
        
        public static string Competition_MaxIndividualHint {
            get {
                return ResourceManager.GetString("Competition_MaxIndividualHint", resourceCulture);
            }
        }
        
        public static string Competition_MaxRelay {
            get {
                return ResourceManager.GetString("Competition_MaxRelay", resourceCulture);
            }
        }
        
        public static string Competition_MaxRelayLong {
            get {
                return ResourceManager.GetString("Competition_MaxRelayLong", resourceCulture);
            }
        }
        
        public static string Competition_MaxScorers {
            get {
                return ResourceManager.GetString("Competition_MaxScorers", resourceCulture);
            }
        }
        
        public static string Competition_Name {
            get {
                return ResourceManager.GetString("Competition_Name", resourceCulture);
            }
        }
        
        public static string Competition_Organizer {
            get {
                return ResourceManager.GetString("Competition_Organizer", resourceCulture);
            }
        }
        
        public static string Competition_Organizers {
            get {
                return ResourceManager.GetString("Competition_Organizers", resourceCulture);
            }
        }
        
        public static string Competition_ParticipantsLabel {
            get {
                return ResourceManager.GetString("Competition_ParticipantsLabel", resourceCulture);
            }
        }
        
        public static string Competition_PointsTable {
            get {
                return ResourceManager.GetString("Competition_PointsTable", resourceCulture);
            }
        }
        
        public static string Competition_Properties {
            get {
                return ResourceManager.GetString("Competition_Properties", resourceCulture);
            }
        }
        
        public static string Competition_Relay {
            get {
                return ResourceManager.GetString("Competition_Relay", resourceCulture);
            }
        }
        
        public static string Competition_RelayPoints {
            get {
                return ResourceManager.GetString("Competition_RelayPoints", resourceCulture);
            }
        }
        
        public static string Competition_RemovePlace {
            get {
                return ResourceManager.GetString("Competition_RemovePlace", resourceCulture);
            }
        }
        
        public static string Competition_Sample {
            get {
                return ResourceManager.GetString("Competition_Sample", resourceCulture);
            }
        }
        
        public static string Competition_Scoring {
            get {
                return ResourceManager.GetString("Competition_Scoring", resourceCulture);
            }
        }
        
        public static string Competition_ScoringHint {
            get {
                return ResourceManager.GetString("Competition_ScoringHint", resourceCulture);
            }
        }
        
        public static string Competition_Separators {
            get {
                return ResourceManager.GetString("Competition_Separators", resourceCulture);
            }
        }
        
        public static string Competition_StartDate {
            get {
                return ResourceManager.GetString("Competition_StartDate", resourceCulture);
            }
        }
        
        public static string Competition_TeamScoring {
            get {
                return ResourceManager.GetString("Competition_TeamScoring", resourceCulture);
            }
        }
        
        public static string Competition_TimeDecimals {
            get {
                return ResourceManager.GetString("Competition_TimeDecimals", resourceCulture);
            }
        }
        
        public static string Competition_UnattachedDisplace {
            get {
                return ResourceManager.GetString("Competition_UnattachedDisplace", resourceCulture);
            }
        }
        
        public static string Competition_Venue {
            get {
                return ResourceManager.GetString("Competition_Venue", resourceCulture);
            }
        }
        
        public static string Confirm_DeleteAthletes {
            get {
                return ResourceManager.GetString("Confirm_DeleteAthletes", resourceCulture);
            }
        }
        
        public static string Confirm_DeleteAthletesWithEntries {
            get {
                return ResourceManager.GetString("Confirm_DeleteAthletesWithEntries", resourceCulture);
            }
        }
        
        public static string Confirm_DeleteEvents {
            get {
                return ResourceManager.GetString("Confirm_DeleteEvents", resourceCulture);
            }
        }
        
        public static string Confirm_DeleteEventsWithEntries {
            get {
                return ResourceManager.GetString("Confirm_DeleteEventsWithEntries", resourceCulture);
            }
        }
        
        public static string Confirm_DeleteTeams {
            get {
                return ResourceManager.GetString("Confirm_DeleteTeams", resourceCulture);
            }
        }
        
        public static string Confirm_DeleteTemplate {
            get {
                return ResourceManager.GetString("Confirm_DeleteTemplate", resourceCulture);
            }
        }
        
        public static string Confirm_MergeTeams {
            get {
                return ResourceManager.GetString("Confirm_MergeTeams", resourceCulture);
            }
        }
        
        public static string Confirm_RemoveHeight {
            get {
                return ResourceManager.GetString("Confirm_RemoveHeight", resourceCulture);
            }
        }
        
        public static string Confirm_Renumber {
            get {
                return ResourceManager.GetString("Confirm_Renumber", resourceCulture);
            }
        }
        
        public static string Confirm_RenumberEvents {
            get {
                return ResourceManager.GetString("Confirm_RenumberEvents", resourceCulture);
            }
        }
        
        public static string Discipline_Combined {
            get {
                return ResourceManager.GetString("Discipline_Combined", resourceCulture);
            }
        }
        
        public static string Discipline_CrossCountry {
            get {
                return ResourceManager.GetString("Discipline_CrossCountry", resourceCulture);
            }
        }
        
        public static string Discipline_DiscusThrow {
            get {
                return ResourceManager.GetString("Discipline_DiscusThrow", resourceCulture);
            }
        }
        
        public static string Discipline_HammerThrow {
            get {
                return ResourceManager.GetString("Discipline_HammerThrow", resourceCulture);
            }
        }
        
        public static string Discipline_HighJump {
            get {
                return ResourceManager.GetString("Discipline_HighJump", resourceCulture);
            }
        }
        
        public static string Discipline_JavelinThrow {
            get {
                return ResourceManager.GetString("Discipline_JavelinThrow", resourceCulture);
            }
        }
        
        public static string Discipline_LongJump {
            get {
                return ResourceManager.GetString("Discipline_LongJump", resourceCulture);
            }
        }
        
        public static string Discipline_Other {
            get {
                return ResourceManager.GetString("Discipline_Other", resourceCulture);
            }
        }
        
        public static string Discipline_PoleVault {
            get {
                return ResourceManager.GetString("Discipline_PoleVault", resourceCulture);
            }
        }
        
        public static string Discipline_ShotPut {
            get {
                return ResourceManager.GetString("Discipline_ShotPut", resourceCulture);
            }
        }
        
        public static string Discipline_Track {
            get {
                return ResourceManager.GetString("Discipline_Track", resourceCulture);
            }
        }
        
        public static string Discipline_TripleJump {
            get {
                return ResourceManager.GetString("Discipline_TripleJump", resourceCulture);
            }
        }
        
        public static string Editor_AddRow {
            get {
                return ResourceManager.GetString("Editor_AddRow", resourceCulture);
            }
        }
        
        public static string Editor_Advancement {
            get {
                return ResourceManager.GetString("Editor_Advancement", resourceCulture);
            }
        }
        
        public static string Editor_AgeGroup {
            get {
                return ResourceManager.GetString("Editor_AgeGroup", resourceCulture);
            }
        }
        
        public static string Editor_ApplyHint {
            get {
                return ResourceManager.GetString("Editor_ApplyHint", resourceCulture);
            }
        }
        
        public static string Editor_ApplyToSelected {
            get {
                return ResourceManager.GetString("Editor_ApplyToSelected", resourceCulture);
            }
        }
        
        public static string Editor_AttemptCount {
            get {
                return ResourceManager.GetString("Editor_AttemptCount", resourceCulture);
            }
        }
        
        public static string Editor_Attempts {
            get {
                return ResourceManager.GetString("Editor_Attempts", resourceCulture);
            }
        }
        
        public static string Editor_ByMark {
            get {
                return ResourceManager.GetString("Editor_ByMark", resourceCulture);
            }
        }
        
        public static string Editor_ByMarkLabel {
            get {
                return ResourceManager.GetString("Editor_ByMarkLabel", resourceCulture);
            }
        }
        
        public static string Editor_ByPlace {
            get {
                return ResourceManager.GetString("Editor_ByPlace", resourceCulture);
            }
        }
        
        public static string Editor_CombinedType {
            get {
                return ResourceManager.GetString("Editor_CombinedType", resourceCulture);
            }
        }
        
        public static string Editor_Details {
            get {
                return ResourceManager.GetString("Editor_Details", resourceCulture);
            }
        }
        
        public static string Editor_Discipline {
            get {
                return ResourceManager.GetString("Editor_Discipline", resourceCulture);
            }
        }
        
        public static string Editor_Distance {
            get {
                return ResourceManager.GetString("Editor_Distance", resourceCulture);
            }
        }
        
        public static string Editor_Event {
            get {
                return ResourceManager.GetString("Editor_Event", resourceCulture);
            }
        }
        
        public static string Editor_Finalists {
            get {
                return ResourceManager.GetString("Editor_Finalists", resourceCulture);
            }
        }
        
        public static string Editor_FinalistsHint {
            get {
                return ResourceManager.GetString("Editor_FinalistsHint", resourceCulture);
            }
        }
        
        public static string Editor_FinalistsLabel {
            get {
                return ResourceManager.GetString("Editor_FinalistsLabel", resourceCulture);
            }
        }
        
        public static string Editor_HeatAssignment {
            get {
                return ResourceManager.GetString("Editor_HeatAssignment", resourceCulture);
            }
        }
        
        public static string Editor_HeatCount {
            get {
                return ResourceManager.GetString("Editor_HeatCount", resourceCulture);
            }
        }
        
        public static string Editor_HeatCountHint {
            get {
                return ResourceManager.GetString("Editor_HeatCountHint", resourceCulture);
            }
        }
        
        public static string Editor_HeatCountLabel {
            get {
                return ResourceManager.GetString("Editor_HeatCountLabel", resourceCulture);
            }
        }
        
        public static string Editor_HeatOrder {
            get {
                return ResourceManager.GetString("Editor_HeatOrder", resourceCulture);
            }
        }
        
        public static string Editor_LaneAssignment {
            get {
                return ResourceManager.GetString("Editor_LaneAssignment", resourceCulture);
            }
        }
        
        public static string Editor_LaneDraw {
            get {
                return ResourceManager.GetString("Editor_LaneDraw", resourceCulture);
            }
        }
        
        public static string Editor_LanePreference {
            get {
                return ResourceManager.GetString("Editor_LanePreference", resourceCulture);
            }
        }
        
        public static string Editor_LanePreferenceHint {
            get {
                return ResourceManager.GetString("Editor_LanePreferenceHint", resourceCulture);
            }
        }
        
        public static string Editor_Lanes {
            get {
                return ResourceManager.GetString("Editor_Lanes", resourceCulture);
            }
        }
        
        public static string Editor_Name {
            get {
                return ResourceManager.GetString("Editor_Name", resourceCulture);
            }
        }
        
        public static string Editor_NextRanking {
            get {
                return ResourceManager.GetString("Editor_NextRanking", resourceCulture);
            }
        }
        
        public static string Editor_NormMark {
            get {
                return ResourceManager.GetString("Editor_NormMark", resourceCulture);
            }
        }
        
        public static string Editor_NormRank {
            get {
                return ResourceManager.GetString("Editor_NormRank", resourceCulture);
            }
        }
        
        public static string Editor_Norms {
            get {
                return ResourceManager.GetString("Editor_Norms", resourceCulture);
            }
        }
        
        public static string Editor_Number {
            get {
                return ResourceManager.GetString("Editor_Number", resourceCulture);
            }
        }
        
        public static string Editor_Protocol {
            get {
                return ResourceManager.GetString("Editor_Protocol", resourceCulture);
            }
        }
        
        public static string Editor_RecordCode {
            get {
                return ResourceManager.GetString("Editor_RecordCode", resourceCulture);
            }
        }
        
        public static string Editor_RecordHolder {
            get {
                return ResourceManager.GetString("Editor_RecordHolder", resourceCulture);
            }
        }
        
        public static string Editor_RecordMark {
            get {
                return ResourceManager.GetString("Editor_RecordMark", resourceCulture);
            }
        }
        
        public static string Editor_Records {
            get {
                return ResourceManager.GetString("Editor_Records", resourceCulture);
            }
        }
        
        public static string Editor_Relay {
            get {
                return ResourceManager.GetString("Editor_Relay", resourceCulture);
            }
        }
        
        public static string Editor_RelayLegs {
            get {
                return ResourceManager.GetString("Editor_RelayLegs", resourceCulture);
            }
        }
        
        public static string Editor_RelayLegsLabel {
            get {
                return ResourceManager.GetString("Editor_RelayLegsLabel", resourceCulture);
            }
        }
        
        public static string Editor_Round {
            get {
                return ResourceManager.GetString("Editor_Round", resourceCulture);
            }
        }
        
        public static string Editor_RoundCount {
            get {
                return ResourceManager.GetString("Editor_RoundCount", resourceCulture);
            }
        }
        
        public static string Editor_Scored {
            get {
                return ResourceManager.GetString("Editor_Scored", resourceCulture);
            }
        }
        
        public static string Editor_SeededNote {
            get {
                return ResourceManager.GetString("Editor_SeededNote", resourceCulture);
            }
        }
        
        public static string Editor_Standard {
            get {
                return ResourceManager.GetString("Editor_Standard", resourceCulture);
            }
        }
        
        public static string Editor_Timing {
            get {
                return ResourceManager.GetString("Editor_Timing", resourceCulture);
            }
        }
        
        public static string Entries_Candidates {
            get {
                return ResourceManager.GetString("Entries_Candidates", resourceCulture);
            }
        }
        
        public static string Entries_Enter {
            get {
                return ResourceManager.GetString("Entries_Enter", resourceCulture);
            }
        }
        
        public static string Entries_EnterOne {
            get {
                return ResourceManager.GetString("Entries_EnterOne", resourceCulture);
            }
        }
        
        public static string Entries_Hint {
            get {
                return ResourceManager.GetString("Entries_Hint", resourceCulture);
            }
        }
        
        public static string Entries_Leg {
            get {
                return ResourceManager.GetString("Entries_Leg", resourceCulture);
            }
        }
        
        public static string Entries_Legs {
            get {
                return ResourceManager.GetString("Entries_Legs", resourceCulture);
            }
        }
        
        public static string Entries_NewRelay {
            get {
                return ResourceManager.GetString("Entries_NewRelay", resourceCulture);
            }
        }
        
        public static string Entries_SearchHint {
            get {
                return ResourceManager.GetString("Entries_SearchHint", resourceCulture);
            }
        }
        
        public static string Entries_Summary {
            get {
                return ResourceManager.GetString("Entries_Summary", resourceCulture);
            }
        }
        
        public static string Entries_Unenter {
            get {
                return ResourceManager.GetString("Entries_Unenter", resourceCulture);
            }
        }
        
        public static string Error_BibStart {
            get {
                return ResourceManager.GetString("Error_BibStart", resourceCulture);
            }
        }
        
        public static string Error_Birth {
            get {
                return ResourceManager.GetString("Error_Birth", resourceCulture);
            }
        }
        
        public static string Error_Count {
            get {
                return ResourceManager.GetString("Error_Count", resourceCulture);
            }
        }
        
        public static string Error_Date {
            get {
                return ResourceManager.GetString("Error_Date", resourceCulture);
            }
        }
        
        public static string Error_Distance {
            get {
                return ResourceManager.GetString("Error_Distance", resourceCulture);
            }
        }
        
        public static string Error_EndBeforeStart {
            get {
                return ResourceManager.GetString("Error_EndBeforeStart", resourceCulture);
            }
        }
        
        public static string Error_EventNumber {
            get {
                return ResourceManager.GetString("Error_EventNumber", resourceCulture);
            }
        }
        
        public static string Error_HeatCount {
            get {
                return ResourceManager.GetString("Error_HeatCount", resourceCulture);
            }
        }
        
        public static string Error_Lanes {
            get {
                return ResourceManager.GetString("Error_Lanes", resourceCulture);
            }
        }
        
        public static string Error_LaneTable {
            get {
                return ResourceManager.GetString("Error_LaneTable", resourceCulture);
            }
        }
        
        public static string Error_LogoTooLarge {
            get {
                return ResourceManager.GetString("Error_LogoTooLarge", resourceCulture);
            }
        }
        
        public static string Error_PasteBirth {
            get {
                return ResourceManager.GetString("Error_PasteBirth", resourceCulture);
            }
        }
        
        public static string Error_PasteMark {
            get {
                return ResourceManager.GetString("Error_PasteMark", resourceCulture);
            }
        }
        
        public static string Error_Place {
            get {
                return ResourceManager.GetString("Error_Place", resourceCulture);
            }
        }
        
        public static string Error_PlaceNotTie {
            get {
                return ResourceManager.GetString("Error_PlaceNotTie", resourceCulture);
            }
        }
        
        public static string Error_PlaceRange {
            get {
                return ResourceManager.GetString("Error_PlaceRange", resourceCulture);
            }
        }
        
        public static string Error_Points {
            get {
                return ResourceManager.GetString("Error_Points", resourceCulture);
            }
        }
        
        public static string Error_Reaction {
            get {
                return ResourceManager.GetString("Error_Reaction", resourceCulture);
            }
        }
        
        public static string Error_RelayLegs {
            get {
                return ResourceManager.GetString("Error_RelayLegs", resourceCulture);
            }
        }
        
        public static string Error_Spreadsheet {
            get {
                return ResourceManager.GetString("Error_Spreadsheet", resourceCulture);
            }
        }
        
        public static string Error_StandardLanes {
            get {
                return ResourceManager.GetString("Error_StandardLanes", resourceCulture);
            }
        }
        
        public static string Error_TeamName {
            get {
                return ResourceManager.GetString("Error_TeamName", resourceCulture);
            }
        }
        
        public static string Error_Time {
            get {
                return ResourceManager.GetString("Error_Time", resourceCulture);
            }
        }
        
        public static string Error_Unexpected {
            get {
                return ResourceManager.GetString("Error_Unexpected", resourceCulture);
            }
        }
        
        public static string Error_Wind {
            get {
                return ResourceManager.GetString("Error_Wind", resourceCulture);
            }
        }
        
        public static string Event_NewName {
            get {
                return ResourceManager.GetString("Event_NewName", resourceCulture);
            }
        }
        
        public static string Export_Done {
            get {
                return ResourceManager.GetString("Export_Done", resourceCulture);
            }
        }
        
        public static string Export_LynxPadName {
            get {
                return ResourceManager.GetString("Export_LynxPadName", resourceCulture);
            }
        }
        
        public static string Export_TableName {
            get {
                return ResourceManager.GetString("Export_TableName", resourceCulture);
            }
        }
        
        public static string Field_AttemptOf {
            get {
                return ResourceManager.GetString("Field_AttemptOf", resourceCulture);
            }
        }
        
        public static string Field_Cleared {
            get {
                return ResourceManager.GetString("Field_Cleared", resourceCulture);
            }
        }
        
        public static string Field_Failed {
            get {
                return ResourceManager.GetString("Field_Failed", resourceCulture);
            }
        }
        
        public static string Field_Finished {
            get {
                return ResourceManager.GetString("Field_Finished", resourceCulture);
            }
        }
        
        public static string Field_Foul {
            get {
                return ResourceManager.GetString("Field_Foul", resourceCulture);
            }
        }
        
        public static string Field_HeightAttempt {
            get {
                return ResourceManager.GetString("Field_HeightAttempt", resourceCulture);
            }
        }
        
        public static string Field_HeightTooLow {
            get {
                return ResourceManager.GetString("Field_HeightTooLow", resourceCulture);
            }
        }
        
        public static string Field_KeysVertical {
            get {
                return ResourceManager.GetString("Field_KeysVertical", resourceCulture);
            }
        }
        
        public static string Field_Mark {
            get {
                return ResourceManager.GetString("Field_Mark", resourceCulture);
            }
        }
        
        public static string Field_Next {
            get {
                return ResourceManager.GetString("Field_Next", resourceCulture);
            }
        }
        
        public static string Field_NextHeight {
            get {
                return ResourceManager.GetString("Field_NextHeight", resourceCulture);
            }
        }
        
        public static string Field_NoMarkYet {
            get {
                return ResourceManager.GetString("Field_NoMarkYet", resourceCulture);
            }
        }
        
        public static string Field_Pass {
            get {
                return ResourceManager.GetString("Field_Pass", resourceCulture);
            }
        }
        
        public static string Field_PassHeight {
            get {
                return ResourceManager.GetString("Field_PassHeight", resourceCulture);
            }
        }
        
        public static string Field_Raise {
            get {
                return ResourceManager.GetString("Field_Raise", resourceCulture);
            }
        }
        
        public static string Field_RaiseBar {
            get {
                return ResourceManager.GetString("Field_RaiseBar", resourceCulture);
            }
        }
        
        public static string Field_Record {
            get {
                return ResourceManager.GetString("Field_Record", resourceCulture);
            }
        }
        
        public static string Field_Standing {
            get {
                return ResourceManager.GetString("Field_Standing", resourceCulture);
            }
        }
        
        public static string Field_Title {
            get {
                return ResourceManager.GetString("Field_Title", resourceCulture);
            }
        }
        
        public static string Field_TypeMark {
            get {
                return ResourceManager.GetString("Field_TypeMark", resourceCulture);
            }
        }
        
        public static string Field_VerticalFinished {
            get {
                return ResourceManager.GetString("Field_VerticalFinished", resourceCulture);
            }
        }
        
        public static string Field_Wind {
            get {
                return ResourceManager.GetString("Field_Wind", resourceCulture);
            }
        }
        
        public static string FileFilter_Competition {
            get {
                return ResourceManager.GetString("FileFilter_Competition", resourceCulture);
            }
        }
        
        public static string FileFilter_Csv {
            get {
                return ResourceManager.GetString("FileFilter_Csv", resourceCulture);
            }
        }
        
        public static string FileFilter_Entries {
            get {
                return ResourceManager.GetString("FileFilter_Entries", resourceCulture);
            }
        }
        
        public static string FileFilter_Html {
            get {
                return ResourceManager.GetString("FileFilter_Html", resourceCulture);
            }
        }
        
        public static string FileFilter_Image {
            get {
                return ResourceManager.GetString("FileFilter_Image", resourceCulture);
            }
        }
        
        public static string FileFilter_LynxPad {
            get {
                return ResourceManager.GetString("FileFilter_LynxPad", resourceCulture);
            }
        }
        
        public static string FileFilter_Pdf {
            get {
                return ResourceManager.GetString("FileFilter_Pdf", resourceCulture);
            }
        }
        
        public static string FileFilter_Rtf {
            get {
                return ResourceManager.GetString("FileFilter_Rtf", resourceCulture);
            }
        }
        
        public static string FileFilter_Template {
            get {
                return ResourceManager.GetString("FileFilter_Template", resourceCulture);
            }
        }
        
        public static string FileFilter_Xlsx {
            get {
                return ResourceManager.GetString("FileFilter_Xlsx", resourceCulture);
            }
        }
        
        public static string Filter_AllEvents {
            get {
                return ResourceManager.GetString("Filter_AllEvents", resourceCulture);
            }
        }
        
        public static string Filter_AllGenders {
            get {
                return ResourceManager.GetString("Filter_AllGenders", resourceCulture);
            }
        }
        
        public static string Filter_AllTeams {
            get {
                return ResourceManager.GetString("Filter_AllTeams", resourceCulture);
            }
        }
        
        public static string Filter_AllYears {
            get {
                return ResourceManager.GetString("Filter_AllYears", resourceCulture);
            }
        }
        
        public static string Format_International {
            get {
                return ResourceManager.GetString("Format_International", resourceCulture);
            }
        }
        
        public static string Format_Russian {
            get {
                return ResourceManager.GetString("Format_Russian", resourceCulture);
            }
        }
        
        public static string Gender_Female {
            get {
                return ResourceManager.GetString("Gender_Female", resourceCulture);
            }
        }
        
        public static string Gender_FemaleShort {
            get {
                return ResourceManager.GetString("Gender_FemaleShort", resourceCulture);
            }
        }
        
        public static string Gender_Male {
            get {
                return ResourceManager.GetString("Gender_Male", resourceCulture);
            }
        }
        
        public static string Gender_MaleShort {
            get {
                return ResourceManager.GetString("Gender_MaleShort", resourceCulture);
            }
        }
        
        public static string Gender_Mixed {
            get {
                return ResourceManager.GetString("Gender_Mixed", resourceCulture);
            }
        }
        
        public static string Gender_MixedShort {
            get {
                return ResourceManager.GetString("Gender_MixedShort", resourceCulture);
            }
        }
        
        public static string HeatAssignment_ByRank {
            get {
                return ResourceManager.GetString("HeatAssignment_ByRank", resourceCulture);
            }
        }
        
        public static string HeatAssignment_Random {
            get {
                return ResourceManager.GetString("HeatAssignment_Random", resourceCulture);
            }
        }
        
        public static string HeatAssignment_Serpentine {
            get {
                return ResourceManager.GetString("HeatAssignment_Serpentine", resourceCulture);
            }
        }
        
        public static string HeatOrder_BestToWorst {
            get {
                return ResourceManager.GetString("HeatOrder_BestToWorst", resourceCulture);
            }
        }
        
        public static string HeatOrder_Random {
            get {
                return ResourceManager.GetString("HeatOrder_Random", resourceCulture);
            }
        }
        
        public static string HeatOrder_WorstToBest {
            get {
                return ResourceManager.GetString("HeatOrder_WorstToBest", resourceCulture);
            }
        }
        
        public static string Hint_Attempts {
            get {
                return ResourceManager.GetString("Hint_Attempts", resourceCulture);
            }
        }
        
        public static string Hint_Heights {
            get {
                return ResourceManager.GetString("Hint_Heights", resourceCulture);
            }
        }
        
        public static string Hint_Metres {
            get {
                return ResourceManager.GetString("Hint_Metres", resourceCulture);
            }
        }
        
        public static string Hint_Points {
            get {
                return ResourceManager.GetString("Hint_Points", resourceCulture);
            }
        }
        
        public static string Hint_Status {
            get {
                return ResourceManager.GetString("Hint_Status", resourceCulture);
            }
        }
        
        public static string Hint_Time {
            get {
                return ResourceManager.GetString("Hint_Time", resourceCulture);
            }
        }
        
        public static string Import_AthletesAdded {
            get {
                return ResourceManager.GetString("Import_AthletesAdded", resourceCulture);
            }
        }
        
        public static string Import_AthletesUpdated {
            get {
                return ResourceManager.GetString("Import_AthletesUpdated", resourceCulture);
            }
        }
        
        public static string Import_ColEvent {
            get {
                return ResourceManager.GetString("Import_ColEvent", resourceCulture);
            }
        }
        
        public static string Import_ColLine {
            get {
                return ResourceManager.GetString("Import_ColLine", resourceCulture);
            }
        }
        
        public static string Import_ColRaw {
            get {
                return ResourceManager.GetString("Import_ColRaw", resourceCulture);
            }
        }
        
        public static string Import_ColReason {
            get {
                return ResourceManager.GetString("Import_ColReason", resourceCulture);
            }
        }
        
        public static string Import_ColRows {
            get {
                return ResourceManager.GetString("Import_ColRows", resourceCulture);
            }
        }
        
        public static string Import_ColState {
            get {
                return ResourceManager.GetString("Import_ColState", resourceCulture);
            }
        }
        
        public static string Import_ColumnSkip {
            get {
                return ResourceManager.GetString("Import_ColumnSkip", resourceCulture);
            }
        }
        
        public static string Import_ColWhat {
            get {
                return ResourceManager.GetString("Import_ColWhat", resourceCulture);
            }
        }
        
        public static string Import_Do {
            get {
                return ResourceManager.GetString("Import_Do", resourceCulture);
            }
        }
        
        public static string Import_Done {
            get {
                return ResourceManager.GetString("Import_Done", resourceCulture);
            }
        }
        
        public static string Import_DoneWithSkipped {
            get {
                return ResourceManager.GetString("Import_DoneWithSkipped", resourceCulture);
            }
        }
        
        public static string Import_Edited {
            get {
                return ResourceManager.GetString("Import_Edited", resourceCulture);
            }
        }
        
        public static string Import_EditHint {
            get {
                return ResourceManager.GetString("Import_EditHint", resourceCulture);
            }
        }
        
        public static string Import_EntriesAdded {
            get {
                return ResourceManager.GetString("Import_EntriesAdded", resourceCulture);
            }
        }
        
        public static string Import_EntriesUpdated {
            get {
                return ResourceManager.GetString("Import_EntriesUpdated", resourceCulture);
            }
        }
        
        public static string Import_Events {
            get {
                return ResourceManager.GetString("Import_Events", resourceCulture);
            }
        }
        
        public static string Import_EventsInfo {
            get {
                return ResourceManager.GetString("Import_EventsInfo", resourceCulture);
            }
        }
        
        public static string Import_EventSkip {
            get {
                return ResourceManager.GetString("Import_EventSkip", resourceCulture);
            }
        }
        
        public static string Import_FieldPersonalBest {
            get {
                return ResourceManager.GetString("Import_FieldPersonalBest", resourceCulture);
            }
        }
        
        public static string Import_FieldSeasonBest {
            get {
                return ResourceManager.GetString("Import_FieldSeasonBest", resourceCulture);
            }
        }
        
        public static string Import_FieldSeed {
            get {
                return ResourceManager.GetString("Import_FieldSeed", resourceCulture);
            }
        }
        
        public static string Import_FormatLynxPad {
            get {
                return ResourceManager.GetString("Import_FormatLynxPad", resourceCulture);
            }
        }
        
        public static string Import_FormatTable {
            get {
                return ResourceManager.GetString("Import_FormatTable", resourceCulture);
            }
        }
        
        public static string Import_FromClipboard {
            get {
                return ResourceManager.GetString("Import_FromClipboard", resourceCulture);
            }
        }
        
        public static string Import_HasHeader {
            get {
                return ResourceManager.GetString("Import_HasHeader", resourceCulture);
            }
        }
        
        public static string Import_HeaderLine {
            get {
                return ResourceManager.GetString("Import_HeaderLine", resourceCulture);
            }
        }
        
        public static string Import_Hint {
            get {
                return ResourceManager.GetString("Import_Hint", resourceCulture);
            }
        }
        
        public static string Import_IssueHint {
            get {
                return ResourceManager.GetString("Import_IssueHint", resourceCulture);
            }
        }
        
        public static string Import_Issues {
            get {
                return ResourceManager.GetString("Import_Issues", resourceCulture);
            }
        }
        
        public static string Import_Lines {
            get {
                return ResourceManager.GetString("Import_Lines", resourceCulture);
            }
        }
        
        public static string Import_NoHeader {
            get {
                return ResourceManager.GetString("Import_NoHeader", resourceCulture);
            }
        }
        
        public static string Import_NoIssues {
            get {
                return ResourceManager.GetString("Import_NoIssues", resourceCulture);
            }
        }
        
        public static string Import_Nothing {
            get {
                return ResourceManager.GetString("Import_Nothing", resourceCulture);
            }
        }
        
        public static string Import_NothingToDo {
            get {
                return ResourceManager.GetString("Import_NothingToDo", resourceCulture);
            }
        }
        
        public static string Import_OtherGenderOnly {
            get {
                return ResourceManager.GetString("Import_OtherGenderOnly", resourceCulture);
            }
        }
        
        public static string Import_Partly {
            get {
                return ResourceManager.GetString("Import_Partly", resourceCulture);
            }
        }
        
        public static string Import_RelayLegsSet {
            get {
                return ResourceManager.GetString("Import_RelayLegsSet", resourceCulture);
            }
        }
        
        public static string Import_RelayTeamsAdded {
            get {
                return ResourceManager.GetString("Import_RelayTeamsAdded", resourceCulture);
            }
        }
        
        public static string Import_RowsShown {
            get {
                return ResourceManager.GetString("Import_RowsShown", resourceCulture);
            }
        }
        
        public static string Import_Sheet {
            get {
                return ResourceManager.GetString("Import_Sheet", resourceCulture);
            }
        }
        
        public static string Import_Skipped {
            get {
                return ResourceManager.GetString("Import_Skipped", resourceCulture);
            }
        }
        
        public static string Import_TeamsAdded {
            get {
                return ResourceManager.GetString("Import_TeamsAdded", resourceCulture);
            }
        }
        
        public static string Import_Title {
            get {
                return ResourceManager.GetString("Import_Title", resourceCulture);
            }
        }
        
        public static string Import_WhatHappens {
            get {
                return ResourceManager.GetString("Import_WhatHappens", resourceCulture);
            }
        }
        
        public static string ImportIssue_AlreadyEntered {
            get {
                return ResourceManager.GetString("ImportIssue_AlreadyEntered", resourceCulture);
            }
        }
        
        public static string ImportIssue_AthleteAmbiguous {
            get {
                return ResourceManager.GetString("ImportIssue_AthleteAmbiguous", resourceCulture);
            }
        }
        
        public static string ImportIssue_AthleteConflict {
            get {
                return ResourceManager.GetString("ImportIssue_AthleteConflict", resourceCulture);
            }
        }
        
        public static string ImportIssue_BadBirth {
            get {
                return ResourceManager.GetString("ImportIssue_BadBirth", resourceCulture);
            }
        }
        
        public static string ImportIssue_BadGender {
            get {
                return ResourceManager.GetString("ImportIssue_BadGender", resourceCulture);
            }
        }
        
        public static string ImportIssue_BadLeg {
            get {
                return ResourceManager.GetString("ImportIssue_BadLeg", resourceCulture);
            }
        }
        
        public static string ImportIssue_BadMark {
            get {
                return ResourceManager.GetString("ImportIssue_BadMark", resourceCulture);
            }
        }
        
        public static string ImportIssue_BibTaken {
            get {
                return ResourceManager.GetString("ImportIssue_BibTaken", resourceCulture);
            }
        }
        
        public static string ImportIssue_EventAmbiguous {
            get {
                return ResourceManager.GetString("ImportIssue_EventAmbiguous", resourceCulture);
            }
        }
        
        public static string ImportIssue_EventNotFound {
            get {
                return ResourceManager.GetString("ImportIssue_EventNotFound", resourceCulture);
            }
        }
        
        public static string ImportIssue_EventNotRelay {
            get {
                return ResourceManager.GetString("ImportIssue_EventNotRelay", resourceCulture);
            }
        }
        
        public static string ImportIssue_EventSkipped {
            get {
                return ResourceManager.GetString("ImportIssue_EventSkipped", resourceCulture);
            }
        }
        
        public static string ImportIssue_MarkListMismatch {
            get {
                return ResourceManager.GetString("ImportIssue_MarkListMismatch", resourceCulture);
            }
        }
        
        public static string ImportIssue_NameMissing {
            get {
                return ResourceManager.GetString("ImportIssue_NameMissing", resourceCulture);
            }
        }
        
        public static string ImportIssue_RankListMismatch {
            get {
                return ResourceManager.GetString("ImportIssue_RankListMismatch", resourceCulture);
            }
        }
        
        public static string ImportIssue_RelayFull {
            get {
                return ResourceManager.GetString("ImportIssue_RelayFull", resourceCulture);
            }
        }
        
        public static string ImportIssue_RelayTeamMissing {
            get {
                return ResourceManager.GetString("ImportIssue_RelayTeamMissing", resourceCulture);
            }
        }
        
        public static string ImportIssue_UnknownRecord {
            get {
                return ResourceManager.GetString("ImportIssue_UnknownRecord", resourceCulture);
            }
        }
        
        public static string KeyType_Demo {
            get {
                return ResourceManager.GetString("KeyType_Demo", resourceCulture);
            }
        }
        
        public static string KeyType_Perpetual {
            get {
                return ResourceManager.GetString("KeyType_Perpetual", resourceCulture);
            }
        }
        
        public static string KeyType_Subscription {
            get {
                return ResourceManager.GetString("KeyType_Subscription", resourceCulture);
            }
        }
        
        public static string Label_BirthYear {
            get {
                return ResourceManager.GetString("Label_BirthYear", resourceCulture);
            }
        }
        
        public static string Label_Date {
            get {
                return ResourceManager.GetString("Label_Date", resourceCulture);
            }
        }
        
        public static string Label_Event {
            get {
                return ResourceManager.GetString("Label_Event", resourceCulture);
            }
        }
        
        public static string Label_EventsEntered {
            get {
                return ResourceManager.GetString("Label_EventsEntered", resourceCulture);
            }
        }
        
        public static string Label_Gender {
            get {
                return ResourceManager.GetString("Label_Gender", resourceCulture);
            }
        }
        
        public static string Label_Heat {
            get {
                return ResourceManager.GetString("Label_Heat", resourceCulture);
            }
        }
        
        public static string Label_NewTeam {
            get {
                return ResourceManager.GetString("Label_NewTeam", resourceCulture);
            }
        }
        
        public static string Label_Search {
            get {
                return ResourceManager.GetString("Label_Search", resourceCulture);
            }
        }
        
        public static string Label_SeedMark {
            get {
                return ResourceManager.GetString("Label_SeedMark", resourceCulture);
            }
        }
        
        public static string Label_Team {
            get {
                return ResourceManager.GetString("Label_Team", resourceCulture);
            }
        }
        
        public static string LaneAssignment_BestFirst {
            get {
                return ResourceManager.GetString("LaneAssignment_BestFirst", resourceCulture);
            }
        }
        
        public static string LaneAssignment_Random {
            get {
                return ResourceManager.GetString("LaneAssignment_Random", resourceCulture);
            }
        }
        
        public static string LaneAssignment_Standard {
            get {
                return ResourceManager.GetString("LaneAssignment_Standard", resourceCulture);
            }
        }
        
        public static string LaneAssignment_Waterfall {
            get {
                return ResourceManager.GetString("LaneAssignment_Waterfall", resourceCulture);
            }
        }
        
        public static string LaneAssignment_WorstFirst {
            get {
                return ResourceManager.GetString("LaneAssignment_WorstFirst", resourceCulture);
            }
        }
        
        public static string LaneDraw_All {
            get {
                return ResourceManager.GetString("LaneDraw_All", resourceCulture);
            }
        }
        
        public static string LaneDraw_HalfAndHalf {
            get {
                return ResourceManager.GetString("LaneDraw_HalfAndHalf", resourceCulture);
            }
        }
        
        public static string LaneDraw_None {
            get {
                return ResourceManager.GetString("LaneDraw_None", resourceCulture);
            }
        }
        
        public static string LaneDraw_WorldAthletics {
            get {
                return ResourceManager.GetString("LaneDraw_WorldAthletics", resourceCulture);
            }
        }
        
        public static string License_Dismiss {
            get {
                return ResourceManager.GetString("License_Dismiss", resourceCulture);
            }
        }
        
        public static string License_RefreshFailed {
            get {
                return ResourceManager.GetString("License_RefreshFailed", resourceCulture);
            }
        }
        
        public static string License_RefreshNow {
            get {
                return ResourceManager.GetString("License_RefreshNow", resourceCulture);
            }
        }
        
        public static string License_RefreshOffline {
            get {
                return ResourceManager.GetString("License_RefreshOffline", resourceCulture);
            }
        }
        
        public static string License_Renewed {
            get {
                return ResourceManager.GetString("License_Renewed", resourceCulture);
            }
        }
        
        public static string LicenseRefusal_Blocked {
            get {
                return ResourceManager.GetString("LicenseRefusal_Blocked", resourceCulture);
            }
        }
        
        public static string LicenseRefusal_Expired {
            get {
                return ResourceManager.GetString("LicenseRefusal_Expired", resourceCulture);
            }
        }
        
        public static string LicenseRefusal_Moved {
            get {
                return ResourceManager.GetString("LicenseRefusal_Moved", resourceCulture);
            }
        }
        
        public static string LicenseRefusal_NotBound {
            get {
                return ResourceManager.GetString("LicenseRefusal_NotBound", resourceCulture);
            }
        }
        
        public static string LicenseRefusal_Unknown {
            get {
                return ResourceManager.GetString("LicenseRefusal_Unknown", resourceCulture);
            }
        }
        
        public static string LicenseState_ClockRolledBack {
            get {
                return ResourceManager.GetString("LicenseState_ClockRolledBack", resourceCulture);
            }
        }
        
        public static string LicenseState_Invalid {
            get {
                return ResourceManager.GetString("LicenseState_Invalid", resourceCulture);
            }
        }
        
        public static string LicenseState_KeyExpired {
            get {
                return ResourceManager.GetString("LicenseState_KeyExpired", resourceCulture);
            }
        }
        
        public static string LicenseState_NotActivated {
            get {
                return ResourceManager.GetString("LicenseState_NotActivated", resourceCulture);
            }
        }
        
        public static string LicenseState_OfflineExpired {
            get {
                return ResourceManager.GetString("LicenseState_OfflineExpired", resourceCulture);
            }
        }
        
        public static string LicenseState_OtherMachine {
            get {
                return ResourceManager.GetString("LicenseState_OtherMachine", resourceCulture);
            }
        }
        
        public static string LicenseWarning_Demo {
            get {
                return ResourceManager.GetString("LicenseWarning_Demo", resourceCulture);
            }
        }
        
        public static string LicenseWarning_Offline {
            get {
                return ResourceManager.GetString("LicenseWarning_Offline", resourceCulture);
            }
        }
        
        public static string LicenseWarning_Subscription {
            get {
                return ResourceManager.GetString("LicenseWarning_Subscription", resourceCulture);
            }
        }
        
        public static string Lock_Advancement {
            get {
                return ResourceManager.GetString("Lock_Advancement", resourceCulture);
            }
        }
        
        public static string Lock_AthleteGender {
            get {
                return ResourceManager.GetString("Lock_AthleteGender", resourceCulture);
            }
        }
        
        public static string Lock_Discipline {
            get {
                return ResourceManager.GetString("Lock_Discipline", resourceCulture);
            }
        }
        
        public static string Lock_Gender {
            get {
                return ResourceManager.GetString("Lock_Gender", resourceCulture);
            }
        }
        
        public static string Lock_Output {
            get {
                return ResourceManager.GetString("Lock_Output", resourceCulture);
            }
        }
        
        public static string Lock_Seeding {
            get {
                return ResourceManager.GetString("Lock_Seeding", resourceCulture);
            }
        }
        
        public static string Lock_Unenter {
            get {
                return ResourceManager.GetString("Lock_Unenter", resourceCulture);
            }
        }
        
        public static string Main_AddRow {
            get {
                return ResourceManager.GetString("Main_AddRow", resourceCulture);
            }
        }
        
        public static string Main_Backups {
            get {
                return ResourceManager.GetString("Main_Backups", resourceCulture);
            }
        }
        
        public static string Main_CheckUpdates {
            get {
                return ResourceManager.GetString("Main_CheckUpdates", resourceCulture);
            }
        }
        
        public static string Main_Close {
            get {
                return ResourceManager.GetString("Main_Close", resourceCulture);
            }
        }
        
        public static string Main_Copied {
            get {
                return ResourceManager.GetString("Main_Copied", resourceCulture);
            }
        }
        
        public static string Main_CopyOverSelf {
            get {
                return ResourceManager.GetString("Main_CopyOverSelf", resourceCulture);
            }
        }
        
        public static string Main_DeleteRows {
            get {
                return ResourceManager.GetString("Main_DeleteRows", resourceCulture);
            }
        }
        
        public static string Main_DropUnknown {
            get {
                return ResourceManager.GetString("Main_DropUnknown", resourceCulture);
            }
        }
        
        public static string Main_Exchange {
            get {
                return ResourceManager.GetString("Main_Exchange", resourceCulture);
            }
        }
        
        public static string Main_Exported {
            get {
                return ResourceManager.GetString("Main_Exported", resourceCulture);
            }
        }
        
        public static string Main_ExportLynxPad {
            get {
                return ResourceManager.GetString("Main_ExportLynxPad", resourceCulture);
            }
        }
        
        public static string Main_ExportPdf {
            get {
                return ResourceManager.GetString("Main_ExportPdf", resourceCulture);
            }
        }
        
        public static string Main_ExportRtf {
            get {
                return ResourceManager.GetString("Main_ExportRtf", resourceCulture);
            }
        }
        
        public static string Main_ExportTable {
            get {
                return ResourceManager.GetString("Main_ExportTable", resourceCulture);
            }
        }
        
        public static string Main_ExportXlsx {
            get {
                return ResourceManager.GetString("Main_ExportXlsx", resourceCulture);
            }
        }
        
        public static string Main_FileMissing {
            get {
                return ResourceManager.GetString("Main_FileMissing", resourceCulture);
            }
        }
        
        public static string Main_ImportEntries {
            get {
                return ResourceManager.GetString("Main_ImportEntries", resourceCulture);
            }
        }
        
        public static string Main_ImportEntriesHint {
            get {
                return ResourceManager.GetString("Main_ImportEntriesHint", resourceCulture);
            }
        }
        
        public static string Main_LicenseInfo {
            get {
                return ResourceManager.GetString("Main_LicenseInfo", resourceCulture);
            }
        }
        
        public static string Main_New {
            get {
                return ResourceManager.GetString("Main_New", resourceCulture);
            }
        }
        
        public static string Main_NewFileName {
            get {
                return ResourceManager.GetString("Main_NewFileName", resourceCulture);
            }
        }
        
        public static string Main_NoFile {
            get {
                return ResourceManager.GetString("Main_NoFile", resourceCulture);
            }
        }
        
        public static string Main_Open {
            get {
                return ResourceManager.GetString("Main_Open", resourceCulture);
            }
        }
        
        public static string Main_Opened {
            get {
                return ResourceManager.GetString("Main_Opened", resourceCulture);
            }
        }
        
        public static string Main_Preview {
            get {
                return ResourceManager.GetString("Main_Preview", resourceCulture);
            }
        }
        
        public static string Main_Redo {
            get {
                return ResourceManager.GetString("Main_Redo", resourceCulture);
            }
        }
        
        public static string Main_Redone {
            get {
                return ResourceManager.GetString("Main_Redone", resourceCulture);
            }
        }
        
        public static string Main_RedoWhat {
            get {
                return ResourceManager.GetString("Main_RedoWhat", resourceCulture);
            }
        }
        
        public static string Main_Save {
            get {
                return ResourceManager.GetString("Main_Save", resourceCulture);
            }
        }
        
        public static string Main_SaveCopy {
            get {
                return ResourceManager.GetString("Main_SaveCopy", resourceCulture);
            }
        }
        
        public static string Main_SaveCopyHint {
            get {
                return ResourceManager.GetString("Main_SaveCopyHint", resourceCulture);
            }
        }
        
        public static string Main_Saved {
            get {
                return ResourceManager.GetString("Main_Saved", resourceCulture);
            }
        }
        
        public static string Main_Settings {
            get {
                return ResourceManager.GetString("Main_Settings", resourceCulture);
            }
        }
        
        public static string Main_Undo {
            get {
                return ResourceManager.GetString("Main_Undo", resourceCulture);
            }
        }
        
        public static string Main_Undone {
            get {
                return ResourceManager.GetString("Main_Undone", resourceCulture);
            }
        }
        
        public static string Main_UndoWhat {
            get {
                return ResourceManager.GetString("Main_UndoWhat", resourceCulture);
            }
        }
        
        public static string MappingState_Ambiguous {
            get {
                return ResourceManager.GetString("MappingState_Ambiguous", resourceCulture);
            }
        }
        
        public static string MappingState_Auto {
            get {
                return ResourceManager.GetString("MappingState_Auto", resourceCulture);
            }
        }
        
        public static string MappingState_Manual {
            get {
                return ResourceManager.GetString("MappingState_Manual", resourceCulture);
            }
        }
        
        public static string MappingState_Probable {
            get {
                return ResourceManager.GetString("MappingState_Probable", resourceCulture);
            }
        }
        
        public static string MappingState_Remembered {
            get {
                return ResourceManager.GetString("MappingState_Remembered", resourceCulture);
            }
        }
        
        public static string MappingState_Skip {
            get {
                return ResourceManager.GetString("MappingState_Skip", resourceCulture);
            }
        }
        
        public static string MappingState_Unknown {
            get {
                return ResourceManager.GetString("MappingState_Unknown", resourceCulture);
            }
        }
        
        public static string Menu_AthleteCard {
            get {
                return ResourceManager.GetString("Menu_AthleteCard", resourceCulture);
            }
        }
        
        public static string Menu_ClearPlace {
            get {
                return ResourceManager.GetString("Menu_ClearPlace", resourceCulture);
            }
        }
        
        public static string Menu_ClearSeeding {
            get {
                return ResourceManager.GetString("Menu_ClearSeeding", resourceCulture);
            }
        }
        
        public static string Menu_Delete {
            get {
                return ResourceManager.GetString("Menu_Delete", resourceCulture);
            }
        }
        
        public static string Menu_DeleteEvent {
            get {
                return ResourceManager.GetString("Menu_DeleteEvent", resourceCulture);
            }
        }
        
        public static string Menu_EnterTo {
            get {
                return ResourceManager.GetString("Menu_EnterTo", resourceCulture);
            }
        }
        
        public static string Menu_ExcludeLine {
            get {
                return ResourceManager.GetString("Menu_ExcludeLine", resourceCulture);
            }
        }
        
        public static string Menu_NoHeader {
            get {
                return ResourceManager.GetString("Menu_NoHeader", resourceCulture);
            }
        }
        
        public static string Menu_OpenResults {
            get {
                return ResourceManager.GetString("Menu_OpenResults", resourceCulture);
            }
        }
        
        public static string Menu_OpenSeeding {
            get {
                return ResourceManager.GetString("Menu_OpenSeeding", resourceCulture);
            }
        }
        
        public static string Menu_RemoveHeight {
            get {
                return ResourceManager.GetString("Menu_RemoveHeight", resourceCulture);
            }
        }
        
        public static string Menu_RevertLine {
            get {
                return ResourceManager.GetString("Menu_RevertLine", resourceCulture);
            }
        }
        
        public static string Menu_Seed {
            get {
                return ResourceManager.GetString("Menu_Seed", resourceCulture);
            }
        }
        
        public static string Menu_Status {
            get {
                return ResourceManager.GetString("Menu_Status", resourceCulture);
            }
        }
        
        public static string Menu_Unenter {
            get {
                return ResourceManager.GetString("Menu_Unenter", resourceCulture);
            }
        }
        
        public static string Menu_Unseed {
            get {
                return ResourceManager.GetString("Menu_Unseed", resourceCulture);
            }
        }
        
        public static string Menu_UseAsHeader {
            get {
                return ResourceManager.GetString("Menu_UseAsHeader", resourceCulture);
            }
        }
        
        public static string NameStyle_Full {
            get {
                return ResourceManager.GetString("NameStyle_Full", resourceCulture);
            }
        }
        
        public static string NameStyle_Initials {
            get {
                return ResourceManager.GetString("NameStyle_Initials", resourceCulture);
            }
        }
        
        public static string NameStyle_LastFirst {
            get {
                return ResourceManager.GetString("NameStyle_LastFirst", resourceCulture);
            }
        }
        
        public static string NextRoundRanking_Mark {
            get {
                return ResourceManager.GetString("NextRoundRanking_Mark", resourceCulture);
            }
        }
        
        public static string NextRoundRanking_PlaceThenMark {
            get {
                return ResourceManager.GetString("NextRoundRanking_PlaceThenMark", resourceCulture);
            }
        }
        
        public static string OrientationChoice_Auto {
            get {
                return ResourceManager.GetString("OrientationChoice_Auto", resourceCulture);
            }
        }
        
        public static string OrientationChoice_Landscape {
            get {
                return ResourceManager.GetString("OrientationChoice_Landscape", resourceCulture);
            }
        }
        
        public static string OrientationChoice_Portrait {
            get {
                return ResourceManager.GetString("OrientationChoice_Portrait", resourceCulture);
            }
        }
        
        public static string Program_AddEvent {
            get {
                return ResourceManager.GetString("Program_AddEvent", resourceCulture);
            }
        }
        
        public static string Program_DeleteHint {
            get {
                return ResourceManager.GetString("Program_DeleteHint", resourceCulture);
            }
        }
        
        public static string Program_ListHint {
            get {
                return ResourceManager.GetString("Program_ListHint", resourceCulture);
            }
        }
        
        public static string Program_NoEvent {
            get {
                return ResourceManager.GetString("Program_NoEvent", resourceCulture);
            }
        }
        
        public static string Program_Renumber {
            get {
                return ResourceManager.GetString("Program_Renumber", resourceCulture);
            }
        }
        
        public static string Program_RenumberHint {
            get {
                return ResourceManager.GetString("Program_RenumberHint", resourceCulture);
            }
        }
        
        public static string Program_SearchHint {
            get {
                return ResourceManager.GetString("Program_SearchHint", resourceCulture);
            }
        }
        
        public static string Program_SeedSelected {
            get {
                return ResourceManager.GetString("Program_SeedSelected", resourceCulture);
            }
        }
        
        public static string Program_SeedSelectedHint {
            get {
                return ResourceManager.GetString("Program_SeedSelectedHint", resourceCulture);
            }
        }
        
        public static string Program_StateHint {
            get {
                return ResourceManager.GetString("Program_StateHint", resourceCulture);
            }
        }
        
        public static string Program_TieHint {
            get {
                return ResourceManager.GetString("Program_TieHint", resourceCulture);
            }
        }
        
        public static string Protocol_AchievedRank {
            get {
                return ResourceManager.GetString("Protocol_AchievedRank", resourceCulture);
            }
        }
        
        public static string Protocol_Advance {
            get {
                return ResourceManager.GetString("Protocol_Advance", resourceCulture);
            }
        }
        
        public static string Protocol_AdvanceField {
            get {
                return ResourceManager.GetString("Protocol_AdvanceField", resourceCulture);
            }
        }
        
        public static string Protocol_After3 {
            get {
                return ResourceManager.GetString("Protocol_After3", resourceCulture);
            }
        }
        
        public static string Protocol_AutoTiming {
            get {
                return ResourceManager.GetString("Protocol_AutoTiming", resourceCulture);
            }
        }
        
        public static string Protocol_Best {
            get {
                return ResourceManager.GetString("Protocol_Best", resourceCulture);
            }
        }
        
        public static string Protocol_Bib {
            get {
                return ResourceManager.GetString("Protocol_Bib", resourceCulture);
            }
        }
        
        public static string Protocol_Birth {
            get {
                return ResourceManager.GetString("Protocol_Birth", resourceCulture);
            }
        }
        
        public static string Protocol_ChiefJudge {
            get {
                return ResourceManager.GetString("Protocol_ChiefJudge", resourceCulture);
            }
        }
        
        public static string Protocol_ChiefSecretary {
            get {
                return ResourceManager.GetString("Protocol_ChiefSecretary", resourceCulture);
            }
        }
        
        public static string Protocol_City {
            get {
                return ResourceManager.GetString("Protocol_City", resourceCulture);
            }
        }
        
        public static string Protocol_Coach {
            get {
                return ResourceManager.GetString("Protocol_Coach", resourceCulture);
            }
        }
        
        public static string Protocol_Coaches {
            get {
                return ResourceManager.GetString("Protocol_Coaches", resourceCulture);
            }
        }
        
        public static string Protocol_Count {
            get {
                return ResourceManager.GetString("Protocol_Count", resourceCulture);
            }
        }
        
        public static string Protocol_DateFormed {
            get {
                return ResourceManager.GetString("Protocol_DateFormed", resourceCulture);
            }
        }
        
        public static string Protocol_Ekp {
            get {
                return ResourceManager.GetString("Protocol_Ekp", resourceCulture);
            }
        }
        
        public static string Protocol_Event {
            get {
                return ResourceManager.GetString("Protocol_Event", resourceCulture);
            }
        }
        
        public static string Protocol_Events {
            get {
                return ResourceManager.GetString("Protocol_Events", resourceCulture);
            }
        }
        
        public static string Protocol_Flight {
            get {
                return ResourceManager.GetString("Protocol_Flight", resourceCulture);
            }
        }
        
        public static string Protocol_Gender {
            get {
                return ResourceManager.GetString("Protocol_Gender", resourceCulture);
            }
        }
        
        public static string Protocol_HandTiming {
            get {
                return ResourceManager.GetString("Protocol_HandTiming", resourceCulture);
            }
        }
        
        public static string Protocol_Heat {
            get {
                return ResourceManager.GetString("Protocol_Heat", resourceCulture);
            }
        }
        
        public static string Protocol_HeatPlace {
            get {
                return ResourceManager.GetString("Protocol_HeatPlace", resourceCulture);
            }
        }
        
        public static string Protocol_HeatWind {
            get {
                return ResourceManager.GetString("Protocol_HeatWind", resourceCulture);
            }
        }
        
        public static string Protocol_Lane {
            get {
                return ResourceManager.GetString("Protocol_Lane", resourceCulture);
            }
        }
        
        public static string Protocol_Name {
            get {
                return ResourceManager.GetString("Protocol_Name", resourceCulture);
            }
        }
        
        public static string Protocol_NoDate {
            get {
                return ResourceManager.GetString("Protocol_NoDate", resourceCulture);
            }
        }
        
        public static string Protocol_Note {
            get {
                return ResourceManager.GetString("Protocol_Note", resourceCulture);
            }
        }
        
        public static string Protocol_Notes {
            get {
                return ResourceManager.GetString("Protocol_Notes", resourceCulture);
            }
        }
        
        public static string Protocol_Number {
            get {
                return ResourceManager.GetString("Protocol_Number", resourceCulture);
            }
        }
        
        public static string Protocol_Order {
            get {
                return ResourceManager.GetString("Protocol_Order", resourceCulture);
            }
        }
        
        public static string Protocol_Organization {
            get {
                return ResourceManager.GetString("Protocol_Organization", resourceCulture);
            }
        }
        
        public static string Protocol_ParticipantCount {
            get {
                return ResourceManager.GetString("Protocol_ParticipantCount", resourceCulture);
            }
        }
        
        public static string Protocol_Personal {
            get {
                return ResourceManager.GetString("Protocol_Personal", resourceCulture);
            }
        }
        
        public static string Protocol_PersonalBest {
            get {
                return ResourceManager.GetString("Protocol_PersonalBest", resourceCulture);
            }
        }
        
        public static string Protocol_Place {
            get {
                return ResourceManager.GetString("Protocol_Place", resourceCulture);
            }
        }
        
        public static string Protocol_Points {
            get {
                return ResourceManager.GetString("Protocol_Points", resourceCulture);
            }
        }
        
        public static string Protocol_Rank {
            get {
                return ResourceManager.GetString("Protocol_Rank", resourceCulture);
            }
        }
        
        public static string Protocol_Reaction {
            get {
                return ResourceManager.GetString("Protocol_Reaction", resourceCulture);
            }
        }
        
        public static string Protocol_Region {
            get {
                return ResourceManager.GetString("Protocol_Region", resourceCulture);
            }
        }
        
        public static string Protocol_Result {
            get {
                return ResourceManager.GetString("Protocol_Result", resourceCulture);
            }
        }
        
        public static string Protocol_ResultBlank {
            get {
                return ResourceManager.GetString("Protocol_ResultBlank", resourceCulture);
            }
        }
        
        public static string Protocol_RoundName {
            get {
                return ResourceManager.GetString("Protocol_RoundName", resourceCulture);
            }
        }
        
        public static string Protocol_ScoredEvents {
            get {
                return ResourceManager.GetString("Protocol_ScoredEvents", resourceCulture);
            }
        }
        
        public static string Protocol_SeasonBest {
            get {
                return ResourceManager.GetString("Protocol_SeasonBest", resourceCulture);
            }
        }
        
        public static string Protocol_Seed {
            get {
                return ResourceManager.GetString("Protocol_Seed", resourceCulture);
            }
        }
        
        public static string Protocol_Series {
            get {
                return ResourceManager.GetString("Protocol_Series", resourceCulture);
            }
        }
        
        public static string Protocol_Stage {
            get {
                return ResourceManager.GetString("Protocol_Stage", resourceCulture);
            }
        }
        
        public static string Protocol_StageDate {
            get {
                return ResourceManager.GetString("Protocol_StageDate", resourceCulture);
            }
        }
        
        public static string Protocol_StageTime {
            get {
                return ResourceManager.GetString("Protocol_StageTime", resourceCulture);
            }
        }
        
        public static string Protocol_Subject {
            get {
                return ResourceManager.GetString("Protocol_Subject", resourceCulture);
            }
        }
        
        public static string Protocol_SubjectCount {
            get {
                return ResourceManager.GetString("Protocol_SubjectCount", resourceCulture);
            }
        }
        
        public static string Protocol_Team {
            get {
                return ResourceManager.GetString("Protocol_Team", resourceCulture);
            }
        }
        
        public static string Protocol_TeamName {
            get {
                return ResourceManager.GetString("Protocol_TeamName", resourceCulture);
            }
        }
        
        public static string Protocol_Time {
            get {
                return ResourceManager.GetString("Protocol_Time", resourceCulture);
            }
        }
        
        public static string Protocol_TitleJudges {
            get {
                return ResourceManager.GetString("Protocol_TitleJudges", resourceCulture);
            }
        }
        
        public static string Protocol_TitleParticipants {
            get {
                return ResourceManager.GetString("Protocol_TitleParticipants", resourceCulture);
            }
        }
        
        public static string Protocol_TitleRegions {
            get {
                return ResourceManager.GetString("Protocol_TitleRegions", resourceCulture);
            }
        }
        
        public static string Protocol_TitleResults {
            get {
                return ResourceManager.GetString("Protocol_TitleResults", resourceCulture);
            }
        }
        
        public static string Protocol_TitleRound {
            get {
                return ResourceManager.GetString("Protocol_TitleRound", resourceCulture);
            }
        }
        
        public static string Protocol_TitleSchedule {
            get {
                return ResourceManager.GetString("Protocol_TitleSchedule", resourceCulture);
            }
        }
        
        public static string Protocol_TitleStart {
            get {
                return ResourceManager.GetString("Protocol_TitleStart", resourceCulture);
            }
        }
        
        public static string Protocol_TitleTeams {
            get {
                return ResourceManager.GetString("Protocol_TitleTeams", resourceCulture);
            }
        }
        
        public static string Protocol_Total {
            get {
                return ResourceManager.GetString("Protocol_Total", resourceCulture);
            }
        }
        
        public static string Protocol_Wind {
            get {
                return ResourceManager.GetString("Protocol_Wind", resourceCulture);
            }
        }
        
        public static string Protocols_All {
            get {
                return ResourceManager.GetString("Protocols_All", resourceCulture);
            }
        }
        
        public static string Protocols_BirthStyle {
            get {
                return ResourceManager.GetString("Protocols_BirthStyle", resourceCulture);
            }
        }
        
        public static string Protocols_BuiltInHint {
            get {
                return ResourceManager.GetString("Protocols_BuiltInHint", resourceCulture);
            }
        }
        
        public static string Protocols_Checked {
            get {
                return ResourceManager.GetString("Protocols_Checked", resourceCulture);
            }
        }
        
        public static string Protocols_ColumnHeader {
            get {
                return ResourceManager.GetString("Protocols_ColumnHeader", resourceCulture);
            }
        }
        
        public static string Protocols_Columns {
            get {
                return ResourceManager.GetString("Protocols_Columns", resourceCulture);
            }
        }
        
        public static string Protocols_ColumnVisible {
            get {
                return ResourceManager.GetString("Protocols_ColumnVisible", resourceCulture);
            }
        }
        
        public static string Protocols_ColumnWidth {
            get {
                return ResourceManager.GetString("Protocols_ColumnWidth", resourceCulture);
            }
        }
        
        public static string Protocols_ColumnWidthHint {
            get {
                return ResourceManager.GetString("Protocols_ColumnWidthHint", resourceCulture);
            }
        }
        
        public static string Protocols_Count {
            get {
                return ResourceManager.GetString("Protocols_Count", resourceCulture);
            }
        }
        
        public static string Protocols_DateFormed {
            get {
                return ResourceManager.GetString("Protocols_DateFormed", resourceCulture);
            }
        }
        
        public static string Protocols_Ekp {
            get {
                return ResourceManager.GetString("Protocols_Ekp", resourceCulture);
            }
        }
        
        public static string Protocols_Export {
            get {
                return ResourceManager.GetString("Protocols_Export", resourceCulture);
            }
        }
        
        public static string Protocols_Finished {
            get {
                return ResourceManager.GetString("Protocols_Finished", resourceCulture);
            }
        }
        
        public static string Protocols_FontSize {
            get {
                return ResourceManager.GetString("Protocols_FontSize", resourceCulture);
            }
        }
        
        public static string Protocols_Footer {
            get {
                return ResourceManager.GetString("Protocols_Footer", resourceCulture);
            }
        }
        
        public static string Protocols_Format {
            get {
                return ResourceManager.GetString("Protocols_Format", resourceCulture);
            }
        }
        
        public static string Protocols_Header {
            get {
                return ResourceManager.GetString("Protocols_Header", resourceCulture);
            }
        }
        
        public static string Protocols_Import {
            get {
                return ResourceManager.GetString("Protocols_Import", resourceCulture);
            }
        }
        
        public static string Protocols_Library {
            get {
                return ResourceManager.GetString("Protocols_Library", resourceCulture);
            }
        }
        
        public static string Protocols_Logos {
            get {
                return ResourceManager.GetString("Protocols_Logos", resourceCulture);
            }
        }
        
        public static string Protocols_NameStyle {
            get {
                return ResourceManager.GetString("Protocols_NameStyle", resourceCulture);
            }
        }
        
        public static string Protocols_None {
            get {
                return ResourceManager.GetString("Protocols_None", resourceCulture);
            }
        }
        
        public static string Protocols_NothingChecked {
            get {
                return ResourceManager.GetString("Protocols_NothingChecked", resourceCulture);
            }
        }
        
        public static string Protocols_Organizers {
            get {
                return ResourceManager.GetString("Protocols_Organizers", resourceCulture);
            }
        }
        
        public static string Protocols_Orientation {
            get {
                return ResourceManager.GetString("Protocols_Orientation", resourceCulture);
            }
        }
        
        public static string Protocols_Output {
            get {
                return ResourceManager.GetString("Protocols_Output", resourceCulture);
            }
        }
        
        public static string Protocols_Print {
            get {
                return ResourceManager.GetString("Protocols_Print", resourceCulture);
            }
        }
        
        public static string Protocols_ProgramInfo {
            get {
                return ResourceManager.GetString("Protocols_ProgramInfo", resourceCulture);
            }
        }
        
        public static string Protocols_ProgramInfoHint {
            get {
                return ResourceManager.GetString("Protocols_ProgramInfoHint", resourceCulture);
            }
        }
        
        public static string Protocols_Records {
            get {
                return ResourceManager.GetString("Protocols_Records", resourceCulture);
            }
        }
        
        public static string Protocols_Reset {
            get {
                return ResourceManager.GetString("Protocols_Reset", resourceCulture);
            }
        }
        
        public static string Protocols_Rounds {
            get {
                return ResourceManager.GetString("Protocols_Rounds", resourceCulture);
            }
        }
        
        public static string Protocols_RuleNotes {
            get {
                return ResourceManager.GetString("Protocols_RuleNotes", resourceCulture);
            }
        }
        
        public static string Protocols_Save {
            get {
                return ResourceManager.GetString("Protocols_Save", resourceCulture);
            }
        }
        
        public static string Protocols_SaveAs {
            get {
                return ResourceManager.GetString("Protocols_SaveAs", resourceCulture);
            }
        }
        
        public static string Protocols_SaveTemplate {
            get {
                return ResourceManager.GetString("Protocols_SaveTemplate", resourceCulture);
            }
        }
        
        public static string Protocols_Settings {
            get {
                return ResourceManager.GetString("Protocols_Settings", resourceCulture);
            }
        }
        
        public static string Protocols_Signatures {
            get {
                return ResourceManager.GetString("Protocols_Signatures", resourceCulture);
            }
        }
        
        public static string Protocols_Stage4 {
            get {
                return ResourceManager.GetString("Protocols_Stage4", resourceCulture);
            }
        }
        
        public static string Protocols_Stages {
            get {
                return ResourceManager.GetString("Protocols_Stages", resourceCulture);
            }
        }
        
        public static string Protocols_Template {
            get {
                return ResourceManager.GetString("Protocols_Template", resourceCulture);
            }
        }
        
        public static string Protocols_TemplateName {
            get {
                return ResourceManager.GetString("Protocols_TemplateName", resourceCulture);
            }
        }
        
        public static string Protocols_Timing {
            get {
                return ResourceManager.GetString("Protocols_Timing", resourceCulture);
            }
        }
        
        public static string Protocols_Title {
            get {
                return ResourceManager.GetString("Protocols_Title", resourceCulture);
            }
        }
        
        public static string Protocols_Unsaved {
            get {
                return ResourceManager.GetString("Protocols_Unsaved", resourceCulture);
            }
        }
        
        public static string Protocols_Venue {
            get {
                return ResourceManager.GetString("Protocols_Venue", resourceCulture);
            }
        }
        
        public static string Protocols_Weather {
            get {
                return ResourceManager.GetString("Protocols_Weather", resourceCulture);
            }
        }
        
        public static string Protocols_What {
            get {
                return ResourceManager.GetString("Protocols_What", resourceCulture);
            }
        }
        
        public static string Protocols_Word {
            get {
                return ResourceManager.GetString("Protocols_Word", resourceCulture);
            }
        }
        
        public static string Report_AthletesTitle {
            get {
                return ResourceManager.GetString("Report_AthletesTitle", resourceCulture);
            }
        }
        
        public static string ReportPreview_Title {
            get {
                return ResourceManager.GetString("ReportPreview_Title", resourceCulture);
            }
        }
        
        public static string Results_Advancement {
            get {
                return ResourceManager.GetString("Results_Advancement", resourceCulture);
            }
        }
        
        public static string Results_AllHeats {
            get {
                return ResourceManager.GetString("Results_AllHeats", resourceCulture);
            }
        }
        
        public static string Results_Formula {
            get {
                return ResourceManager.GetString("Results_Formula", resourceCulture);
            }
        }
        
        public static string Results_Heat {
            get {
                return ResourceManager.GetString("Results_Heat", resourceCulture);
            }
        }
        
        public static string Results_HeightHeaderHint {
            get {
                return ResourceManager.GetString("Results_HeightHeaderHint", resourceCulture);
            }
        }
        
        public static string Results_NewHeight {
            get {
                return ResourceManager.GetString("Results_NewHeight", resourceCulture);
            }
        }
        
        public static string Results_PlaceHint {
            get {
                return ResourceManager.GetString("Results_PlaceHint", resourceCulture);
            }
        }
        
        public static string Results_Qualified {
            get {
                return ResourceManager.GetString("Results_Qualified", resourceCulture);
            }
        }
        
        public static string Results_RuleHint {
            get {
                return ResourceManager.GetString("Results_RuleHint", resourceCulture);
            }
        }
        
        public static string Results_SeedNext {
            get {
                return ResourceManager.GetString("Results_SeedNext", resourceCulture);
            }
        }
        
        public static string Results_StatusLabel {
            get {
                return ResourceManager.GetString("Results_StatusLabel", resourceCulture);
            }
        }
        
        public static string Results_TieAtCutoff {
            get {
                return ResourceManager.GetString("Results_TieAtCutoff", resourceCulture);
            }
        }
        
        public static string Results_TieRowHint {
            get {
                return ResourceManager.GetString("Results_TieRowHint", resourceCulture);
            }
        }
        
        public static string Results_TiesInFinal {
            get {
                return ResourceManager.GetString("Results_TiesInFinal", resourceCulture);
            }
        }
        
        public static string Results_WindLabel {
            get {
                return ResourceManager.GetString("Results_WindLabel", resourceCulture);
            }
        }
        
        public static string RoundNames_Extra {
            get {
                return ResourceManager.GetString("RoundNames_Extra", resourceCulture);
            }
        }
        
        public static string RoundNames_Field {
            get {
                return ResourceManager.GetString("RoundNames_Field", resourceCulture);
            }
        }
        
        public static string RoundNames_Track {
            get {
                return ResourceManager.GetString("RoundNames_Track", resourceCulture);
            }
        }
        
        public static string RoundsLayout_AllRounds {
            get {
                return ResourceManager.GetString("RoundsLayout_AllRounds", resourceCulture);
            }
        }
        
        public static string RoundsLayout_FinalOnly {
            get {
                return ResourceManager.GetString("RoundsLayout_FinalOnly", resourceCulture);
            }
        }
        
        public static string RoundState_Finished {
            get {
                return ResourceManager.GetString("RoundState_Finished", resourceCulture);
            }
        }
        
        public static string RoundState_InProgress {
            get {
                return ResourceManager.GetString("RoundState_InProgress", resourceCulture);
            }
        }
        
        public static string RoundState_NotSeeded {
            get {
                return ResourceManager.GetString("RoundState_NotSeeded", resourceCulture);
            }
        }
        
        public static string RoundState_Seeded {
            get {
                return ResourceManager.GetString("RoundState_Seeded", resourceCulture);
            }
        }
        
        public static string Rule_AlreadyEntered {
            get {
                return ResourceManager.GetString("Rule_AlreadyEntered", resourceCulture);
            }
        }
        
        public static string Rule_AthleteNameRequired {
            get {
                return ResourceManager.GetString("Rule_AthleteNameRequired", resourceCulture);
            }
        }
        
        public static string Rule_CannotChangeDisciplineWithResults {
            get {
                return ResourceManager.GetString("Rule_CannotChangeDisciplineWithResults", resourceCulture);
            }
        }
        
        public static string Rule_CannotChangeSeededRound {
            get {
                return ResourceManager.GetString("Rule_CannotChangeSeededRound", resourceCulture);
            }
        }
        
        public static string Rule_CannotDeleteAthleteWithEntries {
            get {
                return ResourceManager.GetString("Rule_CannotDeleteAthleteWithEntries", resourceCulture);
            }
        }
        
        public static string Rule_CannotDeleteEventWithEntries {
            get {
                return ResourceManager.GetString("Rule_CannotDeleteEventWithEntries", resourceCulture);
            }
        }
        
        public static string Rule_CannotRemoveRoundWithResults {
            get {
                return ResourceManager.GetString("Rule_CannotRemoveRoundWithResults", resourceCulture);
            }
        }
        
        public static string Rule_CannotSeedRoundWithResults {
            get {
                return ResourceManager.GetString("Rule_CannotSeedRoundWithResults", resourceCulture);
            }
        }
        
        public static string Rule_CannotUnenterSeeded {
            get {
                return ResourceManager.GetString("Rule_CannotUnenterSeeded", resourceCulture);
            }
        }
        
        public static string Rule_DuplicateBib {
            get {
                return ResourceManager.GetString("Rule_DuplicateBib", resourceCulture);
            }
        }
        
        public static string Rule_EventNameRequired {
            get {
                return ResourceManager.GetString("Rule_EventNameRequired", resourceCulture);
            }
        }
        
        public static string Rule_EventNumberNotUnique {
            get {
                return ResourceManager.GetString("Rule_EventNumberNotUnique", resourceCulture);
            }
        }
        
        public static string Rule_GenderChangeConflictsWithEntries {
            get {
                return ResourceManager.GetString("Rule_GenderChangeConflictsWithEntries", resourceCulture);
            }
        }
        
        public static string Rule_GenderMismatch {
            get {
                return ResourceManager.GetString("Rule_GenderMismatch", resourceCulture);
            }
        }
        
        public static string Rule_InvalidHeightAttempts {
            get {
                return ResourceManager.GetString("Rule_InvalidHeightAttempts", resourceCulture);
            }
        }
        
        public static string Rule_InvalidPlace {
            get {
                return ResourceManager.GetString("Rule_InvalidPlace", resourceCulture);
            }
        }
        
        public static string Rule_LaneOutOfRange {
            get {
                return ResourceManager.GetString("Rule_LaneOutOfRange", resourceCulture);
            }
        }
        
        public static string Rule_NoParticipants {
            get {
                return ResourceManager.GetString("Rule_NoParticipants", resourceCulture);
            }
        }
        
        public static string Rule_PreviousRoundNotFinished {
            get {
                return ResourceManager.GetString("Rule_PreviousRoundNotFinished", resourceCulture);
            }
        }
        
        public static string Rule_RelayTeamRequired {
            get {
                return ResourceManager.GetString("Rule_RelayTeamRequired", resourceCulture);
            }
        }
        
        public static string Rule_RoundNameRequired {
            get {
                return ResourceManager.GetString("Rule_RoundNameRequired", resourceCulture);
            }
        }
        
        public static string Rule_RoundTimesOutOfOrder {
            get {
                return ResourceManager.GetString("Rule_RoundTimesOutOfOrder", resourceCulture);
            }
        }
        
        public static string Rule_SeedingFailed {
            get {
                return ResourceManager.GetString("Rule_SeedingFailed", resourceCulture);
            }
        }
        
        public static string Rule_TieAtCutoff {
            get {
                return ResourceManager.GetString("Rule_TieAtCutoff", resourceCulture);
            }
        }
        
        public static string Section_Athletes {
            get {
                return ResourceManager.GetString("Section_Athletes", resourceCulture);
            }
        }
        
        public static string Section_Competition {
            get {
                return ResourceManager.GetString("Section_Competition", resourceCulture);
            }
        }
        
        public static string Section_Program {
            get {
                return ResourceManager.GetString("Section_Program", resourceCulture);
            }
        }
        
        public static string Section_Protocols {
            get {
                return ResourceManager.GetString("Section_Protocols", resourceCulture);
            }
        }
        
        public static string Section_TeamScores {
            get {
                return ResourceManager.GetString("Section_TeamScores", resourceCulture);
            }
        }
        
        public static string Seeding_AddHeat {
            get {
                return ResourceManager.GetString("Seeding_AddHeat", resourceCulture);
            }
        }
        
        public static string Seeding_Clear {
            get {
                return ResourceManager.GetString("Seeding_Clear", resourceCulture);
            }
        }
        
        public static string Seeding_DeleteHeat {
            get {
                return ResourceManager.GetString("Seeding_DeleteHeat", resourceCulture);
            }
        }
        
        public static string Seeding_Heats {
            get {
                return ResourceManager.GetString("Seeding_Heats", resourceCulture);
            }
        }
        
        public static string Seeding_HeatTitle {
            get {
                return ResourceManager.GetString("Seeding_HeatTitle", resourceCulture);
            }
        }
        
        public static string Seeding_KeysHint {
            get {
                return ResourceManager.GetString("Seeding_KeysHint", resourceCulture);
            }
        }
        
        public static string Seeding_Locked {
            get {
                return ResourceManager.GetString("Seeding_Locked", resourceCulture);
            }
        }
        
        public static string Seeding_NoFreeLanes {
            get {
                return ResourceManager.GetString("Seeding_NoFreeLanes", resourceCulture);
            }
        }
        
        public static string Seeding_Seed {
            get {
                return ResourceManager.GetString("Seeding_Seed", resourceCulture);
            }
        }
        
        public static string Seeding_Summary {
            get {
                return ResourceManager.GetString("Seeding_Summary", resourceCulture);
            }
        }
        
        public static string Seeding_Unseeded {
            get {
                return ResourceManager.GetString("Seeding_Unseeded", resourceCulture);
            }
        }
        
        public static string Seeding_UnseededHint {
            get {
                return ResourceManager.GetString("Seeding_UnseededHint", resourceCulture);
            }
        }
        
        public static string Server_BadResponse {
            get {
                return ResourceManager.GetString("Server_BadResponse", resourceCulture);
            }
        }
        
        public static string Server_EmptyResponse {
            get {
                return ResourceManager.GetString("Server_EmptyResponse", resourceCulture);
            }
        }
        
        public static string Server_Timeout {
            get {
                return ResourceManager.GetString("Server_Timeout", resourceCulture);
            }
        }
        
        public static string Settings_Activate {
            get {
                return ResourceManager.GetString("Settings_Activate", resourceCulture);
            }
        }
        
        public static string Settings_Back {
            get {
                return ResourceManager.GetString("Settings_Back", resourceCulture);
            }
        }
        
        public static string Settings_BadUrl {
            get {
                return ResourceManager.GetString("Settings_BadUrl", resourceCulture);
            }
        }
        
        public static string Settings_ChangeKey {
            get {
                return ResourceManager.GetString("Settings_ChangeKey", resourceCulture);
            }
        }
        
        public static string Settings_ChangeKeyHint {
            get {
                return ResourceManager.GetString("Settings_ChangeKeyHint", resourceCulture);
            }
        }
        
        public static string Settings_CheckOnStart {
            get {
                return ResourceManager.GetString("Settings_CheckOnStart", resourceCulture);
            }
        }
        
        public static string Settings_Clear {
            get {
                return ResourceManager.GetString("Settings_Clear", resourceCulture);
            }
        }
        
        public static string Settings_ConfirmClear {
            get {
                return ResourceManager.GetString("Settings_ConfirmClear", resourceCulture);
            }
        }
        
        public static string Settings_CopyKey {
            get {
                return ResourceManager.GetString("Settings_CopyKey", resourceCulture);
            }
        }
        
        public static string Settings_Key {
            get {
                return ResourceManager.GetString("Settings_Key", resourceCulture);
            }
        }
        
        public static string Settings_KeyCopied {
            get {
                return ResourceManager.GetString("Settings_KeyCopied", resourceCulture);
            }
        }
        
        public static string Settings_License {
            get {
                return ResourceManager.GetString("Settings_License", resourceCulture);
            }
        }
        
        public static string Settings_LicenseIssued {
            get {
                return ResourceManager.GetString("Settings_LicenseIssued", resourceCulture);
            }
        }
        
        public static string Settings_LicenseOffline {
            get {
                return ResourceManager.GetString("Settings_LicenseOffline", resourceCulture);
            }
        }
        
        public static string Settings_LicenseOwner {
            get {
                return ResourceManager.GetString("Settings_LicenseOwner", resourceCulture);
            }
        }
        
        public static string Settings_LicenseType {
            get {
                return ResourceManager.GetString("Settings_LicenseType", resourceCulture);
            }
        }
        
        public static string Settings_NewCompetition {
            get {
                return ResourceManager.GetString("Settings_NewCompetition", resourceCulture);
            }
        }
        
        public static string Settings_NewCompetitionIntro {
            get {
                return ResourceManager.GetString("Settings_NewCompetitionIntro", resourceCulture);
            }
        }
        
        public static string Settings_NewKey {
            get {
                return ResourceManager.GetString("Settings_NewKey", resourceCulture);
            }
        }
        
        public static string Settings_OfflineUnlimited {
            get {
                return ResourceManager.GetString("Settings_OfflineUnlimited", resourceCulture);
            }
        }
        
        public static string Settings_OfflineUntil {
            get {
                return ResourceManager.GetString("Settings_OfflineUntil", resourceCulture);
            }
        }
        
        public static string Settings_RefreshLicense {
            get {
                return ResourceManager.GetString("Settings_RefreshLicense", resourceCulture);
            }
        }
        
        public static string Settings_ResultSettings {
            get {
                return ResourceManager.GetString("Settings_ResultSettings", resourceCulture);
            }
        }
        
        public static string Settings_ServerCustom {
            get {
                return ResourceManager.GetString("Settings_ServerCustom", resourceCulture);
            }
        }
        
        public static string Settings_ServerEffective {
            get {
                return ResourceManager.GetString("Settings_ServerEffective", resourceCulture);
            }
        }
        
        public static string Settings_ServerOverridden {
            get {
                return ResourceManager.GetString("Settings_ServerOverridden", resourceCulture);
            }
        }
        
        public static string Settings_ServerReset {
            get {
                return ResourceManager.GetString("Settings_ServerReset", resourceCulture);
            }
        }
        
        public static string Settings_ServerStandard {
            get {
                return ResourceManager.GetString("Settings_ServerStandard", resourceCulture);
            }
        }
        
        public static string Settings_ServerUrl {
            get {
                return ResourceManager.GetString("Settings_ServerUrl", resourceCulture);
            }
        }
        
        public static string Settings_SettingsFrom {
            get {
                return ResourceManager.GetString("Settings_SettingsFrom", resourceCulture);
            }
        }
        
        public static string Settings_StandardSettings {
            get {
                return ResourceManager.GetString("Settings_StandardSettings", resourceCulture);
            }
        }
        
        public static string Settings_TakeFromCurrent {
            get {
                return ResourceManager.GetString("Settings_TakeFromCurrent", resourceCulture);
            }
        }
        
        public static string Settings_TakenFrom {
            get {
                return ResourceManager.GetString("Settings_TakenFrom", resourceCulture);
            }
        }
        
        public static string Settings_Templates {
            get {
                return ResourceManager.GetString("Settings_Templates", resourceCulture);
            }
        }
        
        public static string Settings_Title {
            get {
                return ResourceManager.GetString("Settings_Title", resourceCulture);
            }
        }
        
        public static string Settings_Unbind {
            get {
                return ResourceManager.GetString("Settings_Unbind", resourceCulture);
            }
        }
        
        public static string Settings_UnbindConfirm {
            get {
                return ResourceManager.GetString("Settings_UnbindConfirm", resourceCulture);
            }
        }
        
        public static string Settings_UnbindNoNetwork {
            get {
                return ResourceManager.GetString("Settings_UnbindNoNetwork", resourceCulture);
            }
        }
        
        public static string Settings_UnbindRefused {
            get {
                return ResourceManager.GetString("Settings_UnbindRefused", resourceCulture);
            }
        }
        
        public static string Settings_Updates {
            get {
                return ResourceManager.GetString("Settings_Updates", resourceCulture);
            }
        }
        
        public static string Settings_UseStandard {
            get {
                return ResourceManager.GetString("Settings_UseStandard", resourceCulture);
            }
        }
        
        public static string Settings_Version {
            get {
                return ResourceManager.GetString("Settings_Version", resourceCulture);
            }
        }
        
        public static string Standings_Abandoned {
            get {
                return ResourceManager.GetString("Standings_Abandoned", resourceCulture);
            }
        }
        
        public static string Standings_Combined {
            get {
                return ResourceManager.GetString("Standings_Combined", resourceCulture);
            }
        }
        
        public static string Standings_CrossTeams {
            get {
                return ResourceManager.GetString("Standings_CrossTeams", resourceCulture);
            }
        }
        
        public static string Standings_OutOfCompetition {
            get {
                return ResourceManager.GetString("Standings_OutOfCompetition", resourceCulture);
            }
        }
        
        public static string Standings_Runners {
            get {
                return ResourceManager.GetString("Standings_Runners", resourceCulture);
            }
        }
        
        public static string Standings_Ties {
            get {
                return ResourceManager.GetString("Standings_Ties", resourceCulture);
            }
        }
        
        public static string Start_Intro {
            get {
                return ResourceManager.GetString("Start_Intro", resourceCulture);
            }
        }
        
        public static string Start_New {
            get {
                return ResourceManager.GetString("Start_New", resourceCulture);
            }
        }
        
        public static string Start_Open {
            get {
                return ResourceManager.GetString("Start_Open", resourceCulture);
            }
        }
        
        public static string Start_Recent {
            get {
                return ResourceManager.GetString("Start_Recent", resourceCulture);
            }
        }
        
        public static string Status_DNF {
            get {
                return ResourceManager.GetString("Status_DNF", resourceCulture);
            }
        }
        
        public static string Status_DNS {
            get {
                return ResourceManager.GetString("Status_DNS", resourceCulture);
            }
        }
        
        public static string Status_Done {
            get {
                return ResourceManager.GetString("Status_Done", resourceCulture);
            }
        }
        
        public static string Status_DQ {
            get {
                return ResourceManager.GetString("Status_DQ", resourceCulture);
            }
        }
        
        public static string Status_NM {
            get {
                return ResourceManager.GetString("Status_NM", resourceCulture);
            }
        }
        
        public static string Status_OK {
            get {
                return ResourceManager.GetString("Status_OK", resourceCulture);
            }
        }
        
        public static string Status_SCR {
            get {
                return ResourceManager.GetString("Status_SCR", resourceCulture);
            }
        }
        
        public static string Tab_Entries {
            get {
                return ResourceManager.GetString("Tab_Entries", resourceCulture);
            }
        }
        
        public static string Tab_Parameters {
            get {
                return ResourceManager.GetString("Tab_Parameters", resourceCulture);
            }
        }
        
        public static string Tab_Results {
            get {
                return ResourceManager.GetString("Tab_Results", resourceCulture);
            }
        }
        
        public static string Tab_Seeding {
            get {
                return ResourceManager.GetString("Tab_Seeding", resourceCulture);
            }
        }
        
        public static string Tab_Standings {
            get {
                return ResourceManager.GetString("Tab_Standings", resourceCulture);
            }
        }
        
        public static string Team_Unattached {
            get {
                return ResourceManager.GetString("Team_Unattached", resourceCulture);
            }
        }
        
        public static string TeamScores_Empty {
            get {
                return ResourceManager.GetString("TeamScores_Empty", resourceCulture);
            }
        }
        
        public static string TeamScores_Off {
            get {
                return ResourceManager.GetString("TeamScores_Off", resourceCulture);
            }
        }
        
        public static string TeamScores_Skipped {
            get {
                return ResourceManager.GetString("TeamScores_Skipped", resourceCulture);
            }
        }
        
        public static string Template_CopySuffix {
            get {
                return ResourceManager.GetString("Template_CopySuffix", resourceCulture);
            }
        }
        
        public static string Template_Deleted {
            get {
                return ResourceManager.GetString("Template_Deleted", resourceCulture);
            }
        }
        
        public static string Template_Imported {
            get {
                return ResourceManager.GetString("Template_Imported", resourceCulture);
            }
        }
        
        public static string Template_ImportEmpty {
            get {
                return ResourceManager.GetString("Template_ImportEmpty", resourceCulture);
            }
        }
        
        public static string Template_Judges {
            get {
                return ResourceManager.GetString("Template_Judges", resourceCulture);
            }
        }
        
        public static string Template_Participants {
            get {
                return ResourceManager.GetString("Template_Participants", resourceCulture);
            }
        }
        
        public static string Template_Regions {
            get {
                return ResourceManager.GetString("Template_Regions", resourceCulture);
            }
        }
        
        public static string Template_ResultsAll {
            get {
                return ResourceManager.GetString("Template_ResultsAll", resourceCulture);
            }
        }
        
        public static string Template_ResultsFinal {
            get {
                return ResourceManager.GetString("Template_ResultsFinal", resourceCulture);
            }
        }
        
        public static string Template_RoundResults {
            get {
                return ResourceManager.GetString("Template_RoundResults", resourceCulture);
            }
        }
        
        public static string Template_Saved {
            get {
                return ResourceManager.GetString("Template_Saved", resourceCulture);
            }
        }
        
        public static string Template_Schedule {
            get {
                return ResourceManager.GetString("Template_Schedule", resourceCulture);
            }
        }
        
        public static string Template_StartList {
            get {
                return ResourceManager.GetString("Template_StartList", resourceCulture);
            }
        }
        
        public static string Template_TeamScores {
            get {
                return ResourceManager.GetString("Template_TeamScores", resourceCulture);
            }
        }
        
        public static string TimeDecimals_1 {
            get {
                return ResourceManager.GetString("TimeDecimals_1", resourceCulture);
            }
        }
        
        public static string TimeDecimals_2 {
            get {
                return ResourceManager.GetString("TimeDecimals_2", resourceCulture);
            }
        }
        
        public static string TimeDecimals_3 {
            get {
                return ResourceManager.GetString("TimeDecimals_3", resourceCulture);
            }
        }
        
        public static string Timing_Auto {
            get {
                return ResourceManager.GetString("Timing_Auto", resourceCulture);
            }
        }
        
        public static string Timing_Hand {
            get {
                return ResourceManager.GetString("Timing_Hand", resourceCulture);
            }
        }
        
        public static string Update_Available {
            get {
                return ResourceManager.GetString("Update_Available", resourceCulture);
            }
        }
        
        public static string Update_BadFile {
            get {
                return ResourceManager.GetString("Update_BadFile", resourceCulture);
            }
        }
        
        public static string Update_BadSignature {
            get {
                return ResourceManager.GetString("Update_BadSignature", resourceCulture);
            }
        }
        
        public static string Update_Checking {
            get {
                return ResourceManager.GetString("Update_Checking", resourceCulture);
            }
        }
        
        public static string Update_Downloading {
            get {
                return ResourceManager.GetString("Update_Downloading", resourceCulture);
            }
        }
        
        public static string Update_Failed {
            get {
                return ResourceManager.GetString("Update_Failed", resourceCulture);
            }
        }
        
        public static string Update_Install {
            get {
                return ResourceManager.GetString("Update_Install", resourceCulture);
            }
        }
        
        public static string Update_None {
            get {
                return ResourceManager.GetString("Update_None", resourceCulture);
            }
        }
    }
}
