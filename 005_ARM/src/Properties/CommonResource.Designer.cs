namespace ARM.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up the localized strings every program of the suite shows.
    /// </summary>
    // This class was generated from CommonResource.resx in the manner of StronglyTypedResourceBuilder.
    // To add or remove a member, edit the .ResX file and add its property here.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "18.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class CommonResource {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal CommonResource() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ARM.Properties.CommonResource", typeof(CommonResource).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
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
        ///   Looks up a localized string similar to OK.
        /// </summary>
        public static string btApply {
            get {
                return ResourceManager.GetString("btApply", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to OK.
        /// </summary>
        public static string btApply2 {
            get {
                return ResourceManager.GetString("btApply2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Understood.
        /// </summary>
        public static string btApply4 {
            get {
                return ResourceManager.GetString("btApply4", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cancel.
        /// </summary>
        public static string btCancel {
            get {
                return ResourceManager.GetString("btCancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Choose.
        /// </summary>
        public static string btChoose {
            get {
                return ResourceManager.GetString("btChoose", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Connect.
        /// </summary>
        public static string btConnect {
            get {
                return ResourceManager.GetString("btConnect", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Delete.
        /// </summary>
        public static string btDelete {
            get {
                return ResourceManager.GetString("btDelete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Disconnect the meter.
        /// </summary>
        public static string btDisconnMeter {
            get {
                return ResourceManager.GetString("btDisconnMeter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Edit.
        /// </summary>
        public static string btEdit {
            get {
                return ResourceManager.GetString("btEdit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to New.
        /// </summary>
        public static string btNew {
            get {
                return ResourceManager.GetString("btNew", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Find next.
        /// </summary>
        public static string btnSearchNext {
            get {
                return ResourceManager.GetString("btnSearchNext", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sorted alphabetically.
        /// </summary>
        public static string btnSortToolTipAlphabet {
            get {
                return ResourceManager.GetString("btnSortToolTipAlphabet", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sorted by number.
        /// </summary>
        public static string btnSortToolTipNumber {
            get {
                return ResourceManager.GetString("btnSortToolTipNumber", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Refresh.
        /// </summary>
        public static string btRefresh {
            get {
                return ResourceManager.GetString("btRefresh", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Save.
        /// </summary>
        public static string btSave {
            get {
                return ResourceManager.GetString("btSave", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Search.
        /// </summary>
        public static string btSearch {
            get {
                return ResourceManager.GetString("btSearch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Set.
        /// </summary>
        public static string btSet {
            get {
                return ResourceManager.GetString("btSet", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Active power:.
        /// </summary>
        public static string cActivePower {
            get {
                return ResourceManager.GetString("cActivePower", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Add condition.
        /// </summary>
        public static string cAddCondition {
            get {
                return ResourceManager.GetString("cAddCondition", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to All files.
        /// </summary>
        public static string cAllFiles {
            get {
                return ResourceManager.GetString("cAllFiles", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to All points.
        /// </summary>
        public static string cAllPoints {
            get {
                return ResourceManager.GetString("cAllPoints", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to All nodes.
        /// </summary>
        public static string cAllUzel {
            get {
                return ResourceManager.GetString("cAllUzel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Log in automatically.
        /// </summary>
        public static string cAutoLog {
            get {
                return ResourceManager.GetString("cAutoLog", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Start the server automatically.
        /// </summary>
        public static string cAutoStartServer {
            get {
                return ResourceManager.GetString("cAutoStartServer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Could not change the autostart setting.
        /// </summary>
        public static string cAutostartSetError {
            get {
                return ResourceManager.GetString("cAutostartSetError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to the period.
        /// </summary>
        public static string cbPeriod {
            get {
                return ResourceManager.GetString("cbPeriod", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Household key.
        /// </summary>
        public static string cBytKey {
            get {
                return ResourceManager.GetString("cBytKey", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cancel filter.
        /// </summary>
        public static string cCancelFilter {
            get {
                return ResourceManager.GetString("cCancelFilter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Check connection.
        /// </summary>
        public static string cCheckConnect {
            get {
                return ResourceManager.GetString("cCheckConnect", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Choose a node.
        /// </summary>
        public static string cChooseNode {
            get {
                return ResourceManager.GetString("cChooseNode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Configuration.
        /// </summary>
        public static string cConfig {
            get {
                return ResourceManager.GetString("cConfig", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Connecting to the database.
        /// </summary>
        public static string cConnectDB {
            get {
                return ResourceManager.GetString("cConnectDB", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Connected to the database.
        /// </summary>
        public static string cConnectDbSuccess {
            get {
                return ResourceManager.GetString("cConnectDbSuccess", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Consumption.
        /// </summary>
        public static string cConsumption {
            get {
                return ResourceManager.GetString("cConsumption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Copy.
        /// </summary>
        public static string cCopy {
            get {
                return ResourceManager.GetString("cCopy", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Meter.
        /// </summary>
        public static string cCounter {
            get {
                return ResourceManager.GetString("cCounter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Day without break.
        /// </summary>
        public static string cDayWithoutBreak {
            get {
                return ResourceManager.GetString("cDayWithoutBreak", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Database.
        /// </summary>
        public static string cDB {
            get {
                return ResourceManager.GetString("cDB", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DB.
        /// </summary>
        public static string cDB2 {
            get {
                return ResourceManager.GetString("cDB2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Database name.
        /// </summary>
        public static string cDBName {
            get {
                return ResourceManager.GetString("cDBName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to version.
        /// </summary>
        public static string cDBvers {
            get {
                return ResourceManager.GetString("cDBvers", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Confirm deletion.
        /// </summary>
        public static string cDelAccept {
            get {
                return ResourceManager.GetString("cDelAccept", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Delete condition.
        /// </summary>
        public static string cDelCondition {
            get {
                return ResourceManager.GetString("cDelCondition", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Delete.
        /// </summary>
        public static string cDelete {
            get {
                return ResourceManager.GetString("cDelete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to disabled.
        /// </summary>
        public static string cDisabledPoint {
            get {
                return ResourceManager.GetString("cDisabledPoint", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sending.
        /// </summary>
        public static string cDispatch {
            get {
                return ResourceManager.GetString("cDispatch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Additional information.
        /// </summary>
        public static string cDopInfo {
            get {
                return ResourceManager.GetString("cDopInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Edit.
        /// </summary>
        public static string cEdit {
            get {
                return ResourceManager.GetString("cEdit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No access to the configuration file.
        /// </summary>
        public static string cErrConfFileAccess {
            get {
                return ResourceManager.GetString("cErrConfFileAccess", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Could not write the configuration file.
        /// </summary>
        public static string cErrConfFileWrite {
            get {
                return ResourceManager.GetString("cErrConfFileWrite", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Could not connect to the database.
        /// </summary>
        public static string cErrConnect {
            get {
                return ResourceManager.GetString("cErrConnect", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Could not load the consumption data.
        /// </summary>
        public static string cErrLoadConsum {
            get {
                return ResourceManager.GetString("cErrLoadConsum", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error.
        /// </summary>
        public static string cError {
            get {
                return ResourceManager.GetString("cError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error!.
        /// </summary>
        public static string cError1 {
            get {
                return ResourceManager.GetString("cError1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Data were saved, but not for every interval.
        /// </summary>
        public static string cErrSaveNedo {
            get {
                return ResourceManager.GetString("cErrSaveNedo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unknown selection type.
        /// </summary>
        public static string cErrTypeConn {
            get {
                return ResourceManager.GetString("cErrTypeConn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The file does not exist.
        /// </summary>
        public static string cFileExistNo {
            get {
                return ResourceManager.GetString("cFileExistNo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Import file not found: .
        /// </summary>
        public static string cFileImpNotFound {
            get {
                return ResourceManager.GetString("cFileImpNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Fill schemes.
        /// </summary>
        public static string cFillSchemes {
            get {
                return ResourceManager.GetString("cFillSchemes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Filter.
        /// </summary>
        public static string cFilter {
            get {
                return ResourceManager.GetString("cFilter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Find.
        /// </summary>
        public static string cFind {
            get {
                return ResourceManager.GetString("cFind", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Frequency.
        /// </summary>
        public static string cFreq {
            get {
                return ResourceManager.GetString("cFreq", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Apparent power:.
        /// </summary>
        public static string cFullPower {
            get {
                return ResourceManager.GetString("cFullPower", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Group.
        /// </summary>
        public static string cGroup {
            get {
                return ResourceManager.GetString("cGroup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Start with Windows.
        /// </summary>
        public static string chbBackupAutoRun {
            get {
                return ResourceManager.GetString("chbBackupAutoRun", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Extended log.
        /// </summary>
        public static string chbExtendedLog {
            get {
                return ResourceManager.GetString("chbExtendedLog", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Information.
        /// </summary>
        public static string cInformation {
            get {
                return ResourceManager.GetString("cInformation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to technical support until.
        /// </summary>
        public static string cKeyTechUntil {
            get {
                return ResourceManager.GetString("cKeyTechUntil", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Temporary key valid until.
        /// </summary>
        public static string cKeyTempUntil {
            get {
                return ResourceManager.GetString("cKeyTempUntil", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Limit.
        /// </summary>
        public static string cLimit {
            get {
                return ResourceManager.GetString("cLimit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Line.
        /// </summary>
        public static string cLine {
            get {
                return ResourceManager.GetString("cLine", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Messages.
        /// </summary>
        public static string cMakets {
            get {
                return ResourceManager.GetString("cMakets", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Message.
        /// </summary>
        public static string cMessage {
            get {
                return ResourceManager.GetString("cMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Name.
        /// </summary>
        public static string cName {
            get {
                return ResourceManager.GetString("cName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The name is not given.
        /// </summary>
        public static string cNameNotDef {
            get {
                return ResourceManager.GetString("cNameNotDef", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No.
        /// </summary>
        public static string cNo {
            get {
                return ResourceManager.GetString("cNo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to (no value).
        /// </summary>
        public static string cNoValue {
            get {
                return ResourceManager.GetString("cNoValue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Object .
        /// </summary>
        public static string cObject {
            get {
                return ResourceManager.GetString("cObject", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to file.
        /// </summary>
        public static string colFile {
            get {
                return ResourceManager.GetString("colFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Open.
        /// </summary>
        public static string cOpen {
            get {
                return ResourceManager.GetString("cOpen", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Password.
        /// </summary>
        public static string cPassw {
            get {
                return ResourceManager.GetString("cPassw", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Path.
        /// </summary>
        public static string cPath {
            get {
                return ResourceManager.GetString("cPath", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Phase A.
        /// </summary>
        public static string cPhaseA {
            get {
                return ResourceManager.GetString("cPhaseA", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Phase B.
        /// </summary>
        public static string cPhaseB {
            get {
                return ResourceManager.GetString("cPhaseB", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Phase C.
        /// </summary>
        public static string cPhaseC {
            get {
                return ResourceManager.GetString("cPhaseC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cos φ:.
        /// </summary>
        public static string cPhaseSectionCos {
            get {
                return ResourceManager.GetString("cPhaseSectionCos", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to I{0}, A:.
        /// </summary>
        public static string cPhaseSectionI {
            get {
                return ResourceManager.GetString("cPhaseSectionI", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to φ, °:.
        /// </summary>
        public static string cPhaseSectionPower {
            get {
                return ResourceManager.GetString("cPhaseSectionPower", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to P, W:.
        /// </summary>
        public static string cPhaseSectionPowerActive {
            get {
                return ResourceManager.GetString("cPhaseSectionPowerActive", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to S, VA:.
        /// </summary>
        public static string cPhaseSectionPowerFull {
            get {
                return ResourceManager.GetString("cPhaseSectionPowerFull", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to U{0}, V:.
        /// </summary>
        public static string cPhaseSectionU {
            get {
                return ResourceManager.GetString("cPhaseSectionU", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sum.
        /// </summary>
        public static string cPhaseSum {
            get {
                return ResourceManager.GetString("cPhaseSum", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Metering point.
        /// </summary>
        public static string cPoint {
            get {
                return ResourceManager.GetString("cPoint", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Choose metering points.
        /// </summary>
        public static string cPointChoice {
            get {
                return ResourceManager.GetString("cPointChoice", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Port.
        /// </summary>
        public static string cPort {
            get {
                return ResourceManager.GetString("cPort", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to port type.
        /// </summary>
        public static string cPortType {
            get {
                return ResourceManager.GetString("cPortType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Power.
        /// </summary>
        public static string cPower {
            get {
                return ResourceManager.GetString("cPower", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Question.
        /// </summary>
        public static string cQuestion {
            get {
                return ResourceManager.GetString("cQuestion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Receiving.
        /// </summary>
        public static string cReception {
            get {
                return ResourceManager.GetString("cReception", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Reserve key.
        /// </summary>
        public static string cReserveKey {
            get {
                return ResourceManager.GetString("cReserveKey", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Restart.
        /// </summary>
        public static string cRestart {
            get {
                return ResourceManager.GetString("cRestart", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Save.
        /// </summary>
        public static string cSave {
            get {
                return ResourceManager.GetString("cSave", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error while saving.
        /// </summary>
        public static string cSavingError {
            get {
                return ResourceManager.GetString("cSavingError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Scheme.
        /// </summary>
        public static string cScheme {
            get {
                return ResourceManager.GetString("cScheme", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to High.
        /// </summary>
        public static string cScriptErrorPriorityHigh {
            get {
                return ResourceManager.GetString("cScriptErrorPriorityHigh", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Low.
        /// </summary>
        public static string cScriptErrorPriorityLow {
            get {
                return ResourceManager.GetString("cScriptErrorPriorityLow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Medium.
        /// </summary>
        public static string cScriptErrorPriorityMiddle {
            get {
                return ResourceManager.GetString("cScriptErrorPriorityMiddle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Scripts.
        /// </summary>
        public static string cScripts {
            get {
                return ResourceManager.GetString("cScripts", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Search.
        /// </summary>
        public static string cSearch {
            get {
                return ResourceManager.GetString("cSearch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Search date.
        /// </summary>
        public static string cSearchDate {
            get {
                return ResourceManager.GetString("cSearchDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Valid until.
        /// </summary>
        public static string cSeasonTo {
            get {
                return ResourceManager.GetString("cSeasonTo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to s.
        /// </summary>
        public static string cSecond {
            get {
                return ResourceManager.GetString("cSecond", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to no serial number.
        /// </summary>
        public static string cSerialNotPresent {
            get {
                return ResourceManager.GetString("cSerialNotPresent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Server.
        /// </summary>
        public static string cServer {
            get {
                return ResourceManager.GetString("cServer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Start.
        /// </summary>
        public static string cStart {
            get {
                return ResourceManager.GetString("cStart", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Stop.
        /// </summary>
        public static string cStop {
            get {
                return ResourceManager.GetString("cStop", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Remember password.
        /// </summary>
        public static string cStorePwd {
            get {
                return ResourceManager.GetString("cStorePwd", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Total.
        /// </summary>
        public static string cSumAll {
            get {
                return ResourceManager.GetString("cSumAll", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to System user.
        /// </summary>
        public static string cSysUser {
            get {
                return ResourceManager.GetString("cSysUser", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Tariff 1.
        /// </summary>
        public static string cTarA {
            get {
                return ResourceManager.GetString("cTarA", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Tariff 2.
        /// </summary>
        public static string cTarB {
            get {
                return ResourceManager.GetString("cTarB", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Total.
        /// </summary>
        public static string cTarBase {
            get {
                return ResourceManager.GetString("cTarBase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Tariff 3.
        /// </summary>
        public static string cTarC {
            get {
                return ResourceManager.GetString("cTarC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Test key.
        /// </summary>
        public static string cTestKey {
            get {
                return ResourceManager.GetString("cTestKey", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Temporary household key.
        /// </summary>
        public static string cTmpBytKey {
            get {
                return ResourceManager.GetString("cTmpBytKey", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Temporary reserve key.
        /// </summary>
        public static string cTmpReserveKey {
            get {
                return ResourceManager.GetString("cTmpReserveKey", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Temporary test key.
        /// </summary>
        public static string cTmpTestKey {
            get {
                return ResourceManager.GetString("cTmpTestKey", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Temporary departmental key.
        /// </summary>
        public static string cTmpVedomKey {
            get {
                return ResourceManager.GetString("cTmpVedomKey", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Database type.
        /// </summary>
        public static string cTypeDB {
            get {
                return ResourceManager.GetString("cTypeDB", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unsorted.
        /// </summary>
        public static string cUndocumented {
            get {
                return ResourceManager.GetString("cUndocumented", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to User.
        /// </summary>
        public static string cUser {
            get {
                return ResourceManager.GetString("cUser", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Choose a user's metering point.
        /// </summary>
        public static string cUserFider {
            get {
                return ResourceManager.GetString("cUserFider", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to User identification.
        /// </summary>
        public static string cUserIdent {
            get {
                return ResourceManager.GetString("cUserIdent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Data collector, ASDU {0}.
        /// </summary>
        public static string cUspdAndAsdu {
            get {
                return ResourceManager.GetString("cUspdAndAsdu", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Departmental key.
        /// </summary>
        public static string cVedomKey {
            get {
                return ResourceManager.GetString("cVedomKey", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Version.
        /// </summary>
        public static string cVers2 {
            get {
                return ResourceManager.GetString("cVers2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Volume.
        /// </summary>
        public static string cVolume {
            get {
                return ResourceManager.GetString("cVolume", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Total volume.
        /// </summary>
        public static string cVolumeTotal {
            get {
                return ResourceManager.GetString("cVolumeTotal", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Warning.
        /// </summary>
        public static string cWarning {
            get {
                return ResourceManager.GetString("cWarning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Work key.
        /// </summary>
        public static string cWorkKey {
            get {
                return ResourceManager.GetString("cWorkKey", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Work log.
        /// </summary>
        public static string cWorkLog {
            get {
                return ResourceManager.GetString("cWorkLog", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error writing to the database .
        /// </summary>
        public static string cWriteDbError {
            get {
                return ResourceManager.GetString("cWriteDbError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to year.
        /// </summary>
        public static string cYear2 {
            get {
                return ResourceManager.GetString("cYear2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Yes.
        /// </summary>
        public static string cYes {
            get {
                return ResourceManager.GetString("cYes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cannot connect to the database.
        /// </summary>
        public static string dmCantConnect {
            get {
                return ResourceManager.GetString("dmCantConnect", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The connection to the database is lost.
        /// </summary>
        public static string dmConnectLost {
            get {
                return ResourceManager.GetString("dmConnectLost", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error in the half-hour data.
        /// </summary>
        public static string dmDGr30Error {
            get {
                return ResourceManager.GetString("dmDGr30Error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to There is no connection to the database.
        /// </summary>
        public static string dmNoDBConnecting {
            get {
                return ResourceManager.GetString("dmNoDBConnecting", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Could not execute the query.
        /// </summary>
        public static string dmNoExecSQL {
            get {
                return ResourceManager.GetString("dmNoExecSQL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Query not found, number .
        /// </summary>
        public static string dmSQLNotFound {
            get {
                return ResourceManager.GetString("dmSQLNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to LDAP authentication failed.
        /// </summary>
        public static string errLDAPAuthent {
            get {
                return ResourceManager.GetString("errLDAPAuthent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to LDAP authorization error: .
        /// </summary>
        public static string errLDAPAuthor {
            get {
                return ResourceManager.GetString("errLDAPAuthor", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Could not connect to the LDAP server.
        /// </summary>
        public static string errLDAPConnect {
            get {
                return ResourceManager.GetString("errLDAPConnect", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error in the message body:.
        /// </summary>
        public static string errProcessBody {
            get {
                return ResourceManager.GetString("errProcessBody", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Control sum does not match in line: {0}.
        /// </summary>
        public static string errProcessControlSum {
            get {
                return ResourceManager.GetString("errProcessControlSum", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Control sum does not match: point {0}, value {1}.
        /// </summary>
        public static string errProcessControlSum1 {
            get {
                return ResourceManager.GetString("errProcessControlSum1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error while creating the message.
        /// </summary>
        public static string errProcessCreateMaket {
            get {
                return ResourceManager.GetString("errProcessCreateMaket", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The message date {0} is later than today.
        /// </summary>
        public static string errProcessDate {
            get {
                return ResourceManager.GetString("errProcessDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Wrong message date.
        /// </summary>
        public static string errProcessDate1 {
            get {
                return ResourceManager.GetString("errProcessDate1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Wrong EDRPOU code in line: {0}.
        /// </summary>
        public static string errProcessEDRPOU {
            get {
                return ResourceManager.GetString("errProcessEDRPOU", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Wrong EDRPOU code.
        /// </summary>
        public static string errProcessEDRPOU1 {
            get {
                return ResourceManager.GetString("errProcessEDRPOU1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Data error: point {0}, parameter {1}.
        /// </summary>
        public static string errProcessErrData {
            get {
                return ResourceManager.GetString("errProcessErrData", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Wrong object code: expected {0}, received {1}.
        /// </summary>
        public static string errProcessID {
            get {
                return ResourceManager.GetString("errProcessID", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Wrong message type: expected {0}, received {1}.
        /// </summary>
        public static string errProcessMaket {
            get {
                return ResourceManager.GetString("errProcessMaket", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unknown line: {0}.
        /// </summary>
        public static string errProcessUnknownStr {
            get {
                return ResourceManager.GetString("errProcessUnknownStr", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The user's group was not found.
        /// </summary>
        public static string errUserGroupNotFound {
            get {
                return ResourceManager.GetString("errUserGroupNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Type.
        /// </summary>
        public static string fType {
            get {
                return ResourceManager.GetString("fType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Application settings.
        /// </summary>
        public static string grbAppSettings {
            get {
                return ResourceManager.GetString("grbAppSettings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Server settings.
        /// </summary>
        public static string grbServerSettings {
            get {
                return ResourceManager.GetString("grbServerSettings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Choose metering points.
        /// </summary>
        public static string lblChoosePoints {
            get {
                return ResourceManager.GetString("lblChoosePoints", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Data collector.
        /// </summary>
        public static string lblCollectDevice {
            get {
                return ResourceManager.GetString("lblCollectDevice", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to From.
        /// </summary>
        public static string lblDateFrom {
            get {
                return ResourceManager.GetString("lblDateFrom", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Delete filter.
        /// </summary>
        public static string lblDelFilter {
            get {
                return ResourceManager.GetString("lblDelFilter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Description.
        /// </summary>
        public static string lblDescr {
            get {
                return ResourceManager.GetString("lblDescr", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Find.
        /// </summary>
        public static string lblFind {
            get {
                return ResourceManager.GetString("lblFind", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to from .
        /// </summary>
        public static string lblFrom {
            get {
                return ResourceManager.GetString("lblFrom", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Maximum threads.
        /// </summary>
        public static string lblMaxThreads {
            get {
                return ResourceManager.GetString("lblMaxThreads", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to End month.
        /// </summary>
        public static string lblMonthEnd {
            get {
                return ResourceManager.GetString("lblMonthEnd", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Start month.
        /// </summary>
        public static string lblMonthStart {
            get {
                return ResourceManager.GetString("lblMonthStart", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Meters per query.
        /// </summary>
        public static string lblNovaSysQueryMetersCount {
            get {
                return ResourceManager.GetString("lblNovaSysQueryMetersCount", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Report for.
        /// </summary>
        public static string lblOf {
            get {
                return ResourceManager.GetString("lblOf", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Period end.
        /// </summary>
        public static string lblPeriodEndRN {
            get {
                return ResourceManager.GetString("lblPeriodEndRN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Period start.
        /// </summary>
        public static string lblPeriodStartRN {
            get {
                return ResourceManager.GetString("lblPeriodStartRN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Request timeout, s.
        /// </summary>
        public static string lblRequestTimeout {
            get {
                return ResourceManager.GetString("lblRequestTimeout", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Resource.
        /// </summary>
        public static string lblRes {
            get {
                return ResourceManager.GetString("lblRes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to State.
        /// </summary>
        public static string lblState {
            get {
                return ResourceManager.GetString("lblState", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to to.
        /// </summary>
        public static string lblTo {
            get {
                return ResourceManager.GetString("lblTo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Date.
        /// </summary>
        public static string lblToDate {
            get {
                return ResourceManager.GetString("lblToDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Use HTTPS.
        /// </summary>
        public static string lblUseHttps {
            get {
                return ResourceManager.GetString("lblUseHttps", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please wait.
        /// </summary>
        public static string lbMessage {
            get {
                return ResourceManager.GetString("lbMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to EIC code.
        /// </summary>
        public static string lEICCode {
            get {
                return ResourceManager.GetString("lEICCode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to User {0} added.
        /// </summary>
        public static string logAddUser {
            get {
                return ResourceManager.GetString("logAddUser", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to  key does not allow the API server to run.
        /// </summary>
        public static string logAPIserverNotAllowed {
            get {
                return ResourceManager.GetString("logAPIserverNotAllowed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The application or its service is already running.
        /// </summary>
        public static string logAppOrServiceWasStarted {
            get {
                return ResourceManager.GetString("logAppOrServiceWasStarted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Buffer too small.
        /// </summary>
        public static string logBufIsSmall {
            get {
                return ResourceManager.GetString("logBufIsSmall", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Licence key check passed.
        /// </summary>
        public static string logCheckHaspOk {
            get {
                return ResourceManager.GetString("logCheckHaspOk", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Checking the licence key.
        /// </summary>
        public static string logCheckHaspStart {
            get {
                return ResourceManager.GetString("logCheckHaspStart", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Checking for updates.
        /// </summary>
        public static string logCheckUpdates {
            get {
                return ResourceManager.GetString("logCheckUpdates", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Update check finished.
        /// </summary>
        public static string logCheckUpdatesFinished {
            get {
                return ResourceManager.GetString("logCheckUpdatesFinished", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Protocol configuration error.
        /// </summary>
        public static string logConfErrInProtocol {
            get {
                return ResourceManager.GetString("logConfErrInProtocol", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Connection time limit exceeded.
        /// </summary>
        public static string logConnectionTimeLimit {
            get {
                return ResourceManager.GetString("logConnectionTimeLimit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Could not create the connection.
        /// </summary>
        public static string logCreateConnectionFail {
            get {
                return ResourceManager.GetString("logCreateConnectionFail", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Could not create the connection: the port is busy.
        /// </summary>
        public static string logCreateConnectionFail_Busy {
            get {
                return ResourceManager.GetString("logCreateConnectionFail_Busy", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Demo version{0}, days left: {1}.
        /// </summary>
        public static string logDemoVers {
            get {
                return ResourceManager.GetString("logDemoVers", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Metering point {0} edited.
        /// </summary>
        public static string logEditFider {
            get {
                return ResourceManager.GetString("logEditFider", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error creating the packet.
        /// </summary>
        public static string logErrCreatePacket {
            get {
                return ResourceManager.GetString("logErrCreatePacket", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error parsing the data.
        /// </summary>
        public static string logErrDataParse {
            get {
                return ResourceManager.GetString("logErrDataParse", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error writing the packet.
        /// </summary>
        public static string logErrorPacketWrite {
            get {
                return ResourceManager.GetString("logErrorPacketWrite", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error reading the packet.
        /// </summary>
        public static string logErrorReadPacket {
            get {
                return ResourceManager.GetString("logErrorReadPacket", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Wrong packet type {0}{1}.
        /// </summary>
        public static string logErrPacketType {
            get {
                return ResourceManager.GetString("logErrPacketType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Exception.
        /// </summary>
        public static string logExceptCode {
            get {
                return ResourceManager.GetString("logExceptCode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to File load error.
        /// </summary>
        public static string logFileLoadErr {
            get {
                return ResourceManager.GetString("logFileLoadErr", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Could not load the file {0}.
        /// </summary>
        public static string logFileLoadError {
            get {
                return ResourceManager.GetString("logFileLoadError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to File operation error.
        /// </summary>
        public static string logFileOperationError {
            get {
                return ResourceManager.GetString("logFileOperationError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The licence key was not found.
        /// </summary>
        public static string logHaspNotFound {
            get {
                return ResourceManager.GetString("logHaspNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Wrong address.
        /// </summary>
        public static string logIncorrectAddr {
            get {
                return ResourceManager.GetString("logIncorrectAddr", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Wrong checksum.
        /// </summary>
        public static string logIncorrectCRC {
            get {
                return ResourceManager.GetString("logIncorrectCRC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Wrong buffer pointer.
        /// </summary>
        public static string logIncorrectPointer {
            get {
                return ResourceManager.GetString("logIncorrectPointer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Wrong length.
        /// </summary>
        public static string logIncorrLength {
            get {
                return ResourceManager.GetString("logIncorrLength", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Licence key manager address: .
        /// </summary>
        public static string logIpHaspManag {
            get {
                return ResourceManager.GetString("logIpHaspManag", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The {0} key for this application was not found.
        /// </summary>
        public static string logKeyAppNotFound {
            get {
                return ResourceManager.GetString("logKeyAppNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The {0} key has expired.
        /// </summary>
        public static string logKeyTimeNo {
            get {
                return ResourceManager.GetString("logKeyTimeNo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Last update check.
        /// </summary>
        public static string logLastCheckDate {
            get {
                return ResourceManager.GetString("logLastCheckDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Load complete.
        /// </summary>
        public static string logLoadComlete {
            get {
                return ResourceManager.GetString("logLoadComlete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Logger.
        /// </summary>
        public static string logLogger {
            get {
                return ResourceManager.GetString("logLogger", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Manual fill of half-hour data: {0}, {1}, {2}.
        /// </summary>
        public static string logManualFill {
            get {
                return ResourceManager.GetString("logManualFill", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Manual save of {0}: {1}, direction {2}, {3}.
        /// </summary>
        public static string logManualSave {
            get {
                return ResourceManager.GetString("logManualSave", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Needs updating.
        /// </summary>
        public static string logNeedUpdate {
            get {
                return ResourceManager.GetString("logNeedUpdate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No start character.
        /// </summary>
        public static string logNoBegChar {
            get {
                return ResourceManager.GetString("logNoBegChar", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No data.
        /// </summary>
        public static string logNoData {
            get {
                return ResourceManager.GetString("logNoData", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No end character.
        /// </summary>
        public static string logNoEndChar {
            get {
                return ResourceManager.GetString("logNoEndChar", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No errors.
        /// </summary>
        public static string logNoError {
            get {
                return ResourceManager.GetString("logNoError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Could not replace the file {0}.
        /// </summary>
        public static string logNoFileReplace {
            get {
                return ResourceManager.GetString("logNoFileReplace", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The licence key settings are missing in the database.
        /// </summary>
        public static string logNoHaspInDB {
            get {
                return ResourceManager.GetString("logNoHaspInDB", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No files found.
        /// </summary>
        public static string logNotFoundFiles {
            get {
                return ResourceManager.GetString("logNotFoundFiles", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Replacing old files.
        /// </summary>
        public static string logOldFilesReplace {
            get {
                return ResourceManager.GetString("logOldFilesReplace", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Operation not supported.
        /// </summary>
        public static string logOperationNotSupported {
            get {
                return ResourceManager.GetString("logOperationNotSupported", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Polling finished.
        /// </summary>
        public static string logOprosFinished {
            get {
                return ResourceManager.GetString("logOprosFinished", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Packet incomplete.
        /// </summary>
        public static string logPacketNotFull {
            get {
                return ResourceManager.GetString("logPacketNotFull", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The date was changed to {0}.
        /// </summary>
        public static string logProcessChangeDate {
            get {
                return ResourceManager.GetString("logProcessChangeDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error writing to the archive.
        /// </summary>
        public static string logProcessWriteArc {
            get {
                return ResourceManager.GetString("logProcessWriteArc", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The data were not written to the archive.
        /// </summary>
        public static string logProcessWriteArc1 {
            get {
                return ResourceManager.GetString("logProcessWriteArc1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Creating the report {0}.
        /// </summary>
        public static string logReportExec {
            get {
                return ResourceManager.GetString("logReportExec", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Program started, version.
        /// </summary>
        public static string logRunProgramVersion {
            get {
                return ResourceManager.GetString("logRunProgramVersion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to  key for the service was not found.
        /// </summary>
        public static string logServiceKeyNotFound {
            get {
                return ResourceManager.GetString("logServiceKeyNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The {0} key for the service has expired.
        /// </summary>
        public static string logServiceKeyTimeNo {
            get {
                return ResourceManager.GetString("logServiceKeyTimeNo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The system time was manipulated (service).
        /// </summary>
        public static string logServiceSWManipulation {
            get {
                return ResourceManager.GetString("logServiceSWManipulation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Stop.
        /// </summary>
        public static string logStop {
            get {
                return ResourceManager.GetString("logStop", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The system time was manipulated.
        /// </summary>
        public static string logSWManipulation {
            get {
                return ResourceManager.GetString("logSWManipulation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Time difference too large.
        /// </summary>
        public static string logTimeDiffMax {
            get {
                return ResourceManager.GetString("logTimeDiffMax", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unknown packet type.
        /// </summary>
        public static string logUnknownPacketType {
            get {
                return ResourceManager.GetString("logUnknownPacketType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Update complete.
        /// </summary>
        public static string logUpdateComplete {
            get {
                return ResourceManager.GetString("logUpdateComplete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Updates enabled:.
        /// </summary>
        public static string logUpdateEnable {
            get {
                return ResourceManager.GetString("logUpdateEnable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Update error:.
        /// </summary>
        public static string logUpdateError {
            get {
                return ResourceManager.GetString("logUpdateError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Update file {0} not found.
        /// </summary>
        public static string logUpdateFileNotFound {
            get {
                return ResourceManager.GetString("logUpdateFileNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The version file was not found.
        /// </summary>
        public static string logUpdateNoVersionFile {
            get {
                return ResourceManager.GetString("logUpdateNoVersionFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to check period (days): .
        /// </summary>
        public static string logUpdatePeriod {
            get {
                return ResourceManager.GetString("logUpdatePeriod", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Update started.
        /// </summary>
        public static string logUpdateStart {
            get {
                return ResourceManager.GetString("logUpdateStart", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0}: user {1} logged in.
        /// </summary>
        public static string logUserLogin {
            get {
                return ResourceManager.GetString("logUserLogin", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to User {0} logged out of {1}.
        /// </summary>
        public static string logUserLogout {
            get {
                return ResourceManager.GetString("logUserLogout", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The list of data collectors is empty.
        /// </summary>
        public static string logUSPDListEmpty {
            get {
                return ResourceManager.GetString("logUSPDListEmpty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Local version {0}, server version {1}.
        /// </summary>
        public static string logVersInfo {
            get {
                return ResourceManager.GetString("logVersInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Wrong common ASDU address.
        /// </summary>
        public static string logWrongCommonAsduAdress {
            get {
                return ResourceManager.GetString("logWrongCommonAsduAdress", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Serial No..
        /// </summary>
        public static string LSer {
            get {
                return ResourceManager.GetString("LSer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to All losses.
        /// </summary>
        public static string mAllLoss {
            get {
                return ResourceManager.GetString("mAllLoss", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to All transports.
        /// </summary>
        public static string mAllTransports {
            get {
                return ResourceManager.GetString("mAllTransports", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to API server.
        /// </summary>
        public static string mAPIserver {
            get {
                return ResourceManager.GetString("mAPIserver", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Attention.
        /// </summary>
        public static string mAttention {
            get {
                return ResourceManager.GetString("mAttention", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The database has not been backed up for more than {0} days.
        /// </summary>
        public static string mBackupAlert {
            get {
                return ResourceManager.GetString("mBackupAlert", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The database server time ({0}) differs from this computer's time by more than 10 minutes.
        /// </summary>
        public static string mBaseTimeAlert {
            get {
                return ResourceManager.GetString("mBaseTimeAlert", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Selection error.
        /// </summary>
        public static string mChoiceErr {
            get {
                return ResourceManager.GetString("mChoiceErr", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Choose meters.
        /// </summary>
        public static string mChooseMeters {
            get {
                return ResourceManager.GetString("mChooseMeters", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Close the program.
        /// </summary>
        public static string mCloseProgram {
            get {
                return ResourceManager.GetString("mCloseProgram", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Confirmation.
        /// </summary>
        public static string mConfirm {
            get {
                return ResourceManager.GetString("mConfirm", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Stop the server and exit?.
        /// </summary>
        public static string mConfirmExit {
            get {
                return ResourceManager.GetString("mConfirmExit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error saving data.
        /// </summary>
        public static string mDataSaveErr {
            get {
                return ResourceManager.GetString("mDataSaveErr", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Program update.
        /// </summary>
        public static string mECUpdate {
            get {
                return ResourceManager.GetString("mECUpdate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Only xlsx report templates are filled, not.
        /// </summary>
        public static string mEnterNpp {
            get {
                return ResourceManager.GetString("mEnterNpp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error connecting to the database.
        /// </summary>
        public static string mErrorConnectToDB {
            get {
                return ResourceManager.GetString("mErrorConnectToDB", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error in the task data:.
        /// </summary>
        public static string mErrTaskData {
            get {
                return ResourceManager.GetString("mErrTaskData", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Account groups.
        /// </summary>
        public static string mGroupAcc {
            get {
                return ResourceManager.GetString("mGroupAcc", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to (no meter).
        /// </summary>
        public static string mMeterAbsent {
            get {
                return ResourceManager.GetString("mMeterAbsent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Meter selection.
        /// </summary>
        public static string mMeterChoice {
            get {
                return ResourceManager.GetString("mMeterChoice", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Move '{0}'?.
        /// </summary>
        public static string mMovePoint {
            get {
                return ResourceManager.GetString("mMovePoint", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Settings.
        /// </summary>
        public static string mnConfig {
            get {
                return ResourceManager.GetString("mnConfig", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Create.
        /// </summary>
        public static string mnCreate {
            get {
                return ResourceManager.GetString("mnCreate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Delete the element?.
        /// </summary>
        public static string mnDeleteElem {
            get {
                return ResourceManager.GetString("mnDeleteElem", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The element cannot be deleted.
        /// </summary>
        public static string mnElemDelErr {
            get {
                return ResourceManager.GetString("mnElemDelErr", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to English.
        /// </summary>
        public static string mnEnLang {
            get {
                return ResourceManager.GetString("mnEnLang", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Export to Excel.
        /// </summary>
        public static string mnExcelExport {
            get {
                return ResourceManager.GetString("mnExcelExport", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Nothing found.
        /// </summary>
        public static string mnNotFoundErr {
            get {
                return ResourceManager.GetString("mnNotFoundErr", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No results.
        /// </summary>
        public static string mNoResults {
            get {
                return ResourceManager.GetString("mNoResults", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Not enough rights..
        /// </summary>
        public static string mNotEnoughRight {
            get {
                return ResourceManager.GetString("mNotEnoughRight", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Paste.
        /// </summary>
        public static string mnPast {
            get {
                return ResourceManager.GetString("mnPast", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Russian.
        /// </summary>
        public static string mnRuLang {
            get {
                return ResourceManager.GetString("mnRuLang", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Search complete.
        /// </summary>
        public static string mnSearchCompleteMessage {
            get {
                return ResourceManager.GetString("mnSearchCompleteMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ukrainian.
        /// </summary>
        public static string mnUkLang {
            get {
                return ResourceManager.GetString("mnUkLang", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The password is incorrect.
        /// </summary>
        public static string mPasswordIncorrect {
            get {
                return ResourceManager.GetString("mPasswordIncorrect", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Could not launch the poller.
        /// </summary>
        public static string mPollerLaunchErr {
            get {
                return ResourceManager.GetString("mPollerLaunchErr", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Report not found: .
        /// </summary>
        public static string mReportNotFound {
            get {
                return ResourceManager.GetString("mReportNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The value entered is not a number.
        /// </summary>
        public static string msgInputNoNumber {
            get {
                return ResourceManager.GetString("msgInputNoNumber", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Switched from {0} to {1} at {2}.
        /// </summary>
        public static string msgSwitchKtp {
            get {
                return ResourceManager.GetString("msgSwitchKtp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Table editor error.
        /// </summary>
        public static string mTableEditorErr {
            get {
                return ResourceManager.GetString("mTableEditorErr", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Nothing is chosen in the tree.
        /// </summary>
        public static string mTreeNotChosen {
            get {
                return ResourceManager.GetString("mTreeNotChosen", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} Try again (attempts left: {1}).
        /// </summary>
        public static string mTryOnesMore {
            get {
                return ResourceManager.GetString("mTryOnesMore", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to An update is available: version {0} -&gt; {1}. Install it now?.
        /// </summary>
        public static string mUpdateAvailable {
            get {
                return ResourceManager.GetString("mUpdateAvailable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to User {0} may not use this application.
        /// </summary>
        public static string mUserAppDisabled {
            get {
                return ResourceManager.GetString("mUserAppDisabled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to User {0} was not found.
        /// </summary>
        public static string mUserNotFound {
            get {
                return ResourceManager.GetString("mUserNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to User {0} is blocked.
        /// </summary>
        public static string mUserWasBlocked {
            get {
                return ResourceManager.GetString("mUserWasBlocked", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to User {0} is closed.
        /// </summary>
        public static string mUserWasClosed {
            get {
                return ResourceManager.GetString("mUserWasClosed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Without transport.
        /// </summary>
        public static string mWithoutTransport {
            get {
                return ResourceManager.GetString("mWithoutTransport", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Wrong element type.
        /// </summary>
        public static string mWrongType {
            get {
                return ResourceManager.GetString("mWrongType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Consumption.
        /// </summary>
        public static string tabConsumption {
            get {
                return ResourceManager.GetString("tabConsumption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Supply.
        /// </summary>
        public static string txtPostach {
            get {
                return ResourceManager.GetString("txtPostach", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Relay.
        /// </summary>
        public static string txtRelayState {
            get {
                return ResourceManager.GetString("txtRelayState", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Save.
        /// </summary>
        public static string txtSave {
            get {
                return ResourceManager.GetString("txtSave", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Select a node.
        /// </summary>
        public static string txtSelectNode {
            get {
                return ResourceManager.GetString("txtSelectNode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Transit.
        /// </summary>
        public static string txtTransit {
            get {
                return ResourceManager.GetString("txtTransit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Wrong tag in the 30900 message.
        /// </summary>
        public static string txtWrong30900Tag {
            get {
                return ResourceManager.GetString("txtWrong30900Tag", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Wrong tag attribute value in the 30900 message.
        /// </summary>
        public static string txtWrong30900TagAttributVal {
            get {
                return ResourceManager.GetString("txtWrong30900TagAttributVal", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Edit filter.
        /// </summary>
        public static string wFilterEditF {
            get {
                return ResourceManager.GetString("wFilterEditF", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Switch the interface language to {0}? The program must be restarted..
        /// </summary>
        public static string wQLang {
            get {
                return ResourceManager.GetString("wQLang", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Switch the interface language for all users?.
        /// </summary>
        public static string wQLangAll {
            get {
                return ResourceManager.GetString("wQLangAll", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The object is read-only.
        /// </summary>
        public static string wReadonlyObject {
            get {
                return ResourceManager.GetString("wReadonlyObject", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Interface language.
        /// </summary>
        public static string wSetLang {
            get {
                return ResourceManager.GetString("wSetLang", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Language for all users.
        /// </summary>
        public static string wSetLangAll {
            get {
                return ResourceManager.GetString("wSetLangAll", resourceCulture);
            }
        }
    }
}
