namespace Testovani.Properties
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Testovani.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string AccesDenied { get { return ResourceManager.GetString("AccesDenied", resourceCulture); } }
        internal static string buttonStart { get { return ResourceManager.GetString("buttonStart", resourceCulture); } }
        internal static string buttonStop { get { return ResourceManager.GetString("buttonStop", resourceCulture); } }
        internal static string checkBoxMonitor { get { return ResourceManager.GetString("checkBoxMonitor", resourceCulture); } }
        internal static string checkBoxOpravar { get { return ResourceManager.GetString("checkBoxOpravar", resourceCulture); } }
        internal static string ChybaKalibrace { get { return ResourceManager.GetString("ChybaKalibrace", resourceCulture); } }
        internal static string Clear { get { return ResourceManager.GetString("Clear", resourceCulture); } }
        internal static string CpuNeodpovida { get { return ResourceManager.GetString("CpuNeodpovida", resourceCulture); } }
        internal static string DeviceNotFound { get { return ResourceManager.GetString("DeviceNotFound", resourceCulture); } }
        internal static string DotazStopTest { get { return ResourceManager.GetString("DotazStopTest", resourceCulture); } }
        internal static string EepromAckErr { get { return ResourceManager.GetString("EepromAckErr", resourceCulture); } }
        internal static string EmptyTestDataTable { get { return ResourceManager.GetString("EmptyTestDataTable", resourceCulture); } }
        internal static string ErrXML { get { return ResourceManager.GetString("ErrXML", resourceCulture); } }
        internal static string FileNotFound { get { return ResourceManager.GetString("FileNotFound", resourceCulture); } }
        internal static string FormTest { get { return ResourceManager.GetString("FormTest", resourceCulture); } }
        internal static string FormTestKomunikace { get { return ResourceManager.GetString("FormTestKomunikace", resourceCulture); } }
        internal static string GdbNoFile { get { return ResourceManager.GetString("GdbNoFile", resourceCulture); } }
        internal static string GdbNoResult { get { return ResourceManager.GetString("GdbNoResult", resourceCulture); } }
        internal static string HodnotaMimo { get { return ResourceManager.GetString("HodnotaMimo", resourceCulture); } }
        internal static string Inicializace { get { return ResourceManager.GetString("Inicializace", resourceCulture); } }
        internal static string JehlovePoleNenalezeno { get { return ResourceManager.GetString("JehlovePoleNenalezeno", resourceCulture); } }
        internal static string label2 { get { return ResourceManager.GetString("label2", resourceCulture); } }
        internal static string label4 { get { return ResourceManager.GetString("label4", resourceCulture); } }
        internal static string labelPrijemka { get { return ResourceManager.GetString("labelPrijemka", resourceCulture); } }
        internal static string labelVyrC { get { return ResourceManager.GetString("labelVyrC", resourceCulture); } }
        internal static string MaxPozic { get { return ResourceManager.GetString("MaxPozic", resourceCulture); } }
        internal static string MonitorErorr { get { return ResourceManager.GetString("MonitorErorr", resourceCulture); } }
        internal static string MspNeodpovida { get { return ResourceManager.GetString("MspNeodpovida", resourceCulture); } }
        internal static string NejsouPodsestavy { get { return ResourceManager.GetString("NejsouPodsestavy", resourceCulture); } }
        internal static string NeukladaDB { get { return ResourceManager.GetString("NeukladaDB", resourceCulture); } }
        internal static string NevyctenyVyrC { get { return ResourceManager.GetString("NevyctenyVyrC", resourceCulture); } }
        internal static string NoDataIMEI { get { return ResourceManager.GetString("NoDataIMEI", resourceCulture); } }
        internal static string NoTest { get { return ResourceManager.GetString("NoTest", resourceCulture); } }
        internal static string NoXML { get { return ResourceManager.GetString("NoXML", resourceCulture); } }
        internal static string ObsadPozici { get { return ResourceManager.GetString("ObsadPozici", resourceCulture); } }
        internal static string OznacVse { get { return ResourceManager.GetString("OznacVse", resourceCulture); } }
        internal static string ParametrNenalezen { get { return ResourceManager.GetString("ParametrNenalezen", resourceCulture); } }
        internal static string PoziceObsazeny { get { return ResourceManager.GetString("PoziceObsazeny", resourceCulture); } }
        internal static string PoziceOK { get { return ResourceManager.GetString("PoziceOK", resourceCulture); } }
        internal static string PoziceTestErr { get { return ResourceManager.GetString("PoziceTestErr", resourceCulture); } }
        internal static string PoziceTestOK { get { return ResourceManager.GetString("PoziceTestOK", resourceCulture); } }
        internal static string PoziceUvolnena { get { return ResourceManager.GetString("PoziceUvolnena", resourceCulture); } }
        internal static string PrazdnaOperace { get { return ResourceManager.GetString("PrazdnaOperace", resourceCulture); } }
        internal static string PrepinaceNejsouOff { get { return ResourceManager.GetString("PrepinaceNejsouOff", resourceCulture); } }
        internal static string PrepinaceNejsouOn { get { return ResourceManager.GetString("PrepinaceNejsouOn", resourceCulture); } }
        internal static string PrepinaceOff { get { return ResourceManager.GetString("PrepinaceOff", resourceCulture); } }
        internal static string PrepinaceOn { get { return ResourceManager.GetString("PrepinaceOn", resourceCulture); } }
        internal static string PswErr { get { return ResourceManager.GetString("PswErr", resourceCulture); } }
        internal static string radioButtonGraph { get { return ResourceManager.GetString("radioButtonGraph", resourceCulture); } }
        internal static string radioButtonSegment { get { return ResourceManager.GetString("radioButtonSegment", resourceCulture); } }
        internal static string SensorSnFail { get { return ResourceManager.GetString("SensorSnFail", resourceCulture); } }
        internal static string ServerNoResult { get { return ResourceManager.GetString("ServerNoResult", resourceCulture); } }
        internal static string SestavaZmena { get { return ResourceManager.GetString("SestavaZmena", resourceCulture); } }
        internal static string SN_OK { get { return ResourceManager.GetString("SN_OK", resourceCulture); } }
        internal static string StartGPRS { get { return ResourceManager.GetString("StartGPRS", resourceCulture); } }
        internal static string StartGPRS_HIE { get { return ResourceManager.GetString("StartGPRS_HIE", resourceCulture); } }
        internal static string T_AI_Const_struct { get { return ResourceManager.GetString("T_AI_Const_struct", resourceCulture); } }
        internal static string T_AI4_Const_struct { get { return ResourceManager.GetString("T_AI4_Const_struct", resourceCulture); } }
        internal static string T_AO_Const_struct { get { return ResourceManager.GetString("T_AO_Const_struct", resourceCulture); } }
        internal static string T_Batterry_Default_struct { get { return ResourceManager.GetString("T_Batterry_Default_struct", resourceCulture); } }
        internal static string T_Battery_Const_struct { get { return ResourceManager.GetString("T_Battery_Const_struct", resourceCulture); } }
        internal static string T_Battery_Duration_struct { get { return ResourceManager.GetString("T_Battery_Duration_struct", resourceCulture); } }
        internal static string T_CLO_Const_struct { get { return ResourceManager.GetString("T_CLO_Const_struct", resourceCulture); } }
        internal static string T_ELCOR3_Const_struct { get { return ResourceManager.GetString("T_ELCOR3_Const_struct", resourceCulture); } }
        internal static string T_EXT1_Const_struct { get { return ResourceManager.GetString("T_EXT1_Const_struct", resourceCulture); } }
        internal static string T_EXT2_Const_struct { get { return ResourceManager.GetString("T_EXT2_Const_struct", resourceCulture); } }
        internal static string T_MechIndex_Const_struct { get { return ResourceManager.GetString("T_MechIndex_Const_struct", resourceCulture); } }
        internal static string T_moduleInfo_struct { get { return ResourceManager.GetString("T_moduleInfo_struct", resourceCulture); } }
        internal static string T_NAMUR_Const_struct { get { return ResourceManager.GetString("T_NAMUR_Const_struct", resourceCulture); } }
        internal static string T_SCR_Const_struct { get { return ResourceManager.GetString("T_SCR_Const_struct", resourceCulture); } }
        internal static string T_SELNEZO_Const_struct { get { return ResourceManager.GetString("T_SELNEZO_Const_struct", resourceCulture); } }
        internal static string TAB_PARAMETR_POR_CISLO1 { get { return ResourceManager.GetString("TAB_PARAMETR_POR_CISLO1", resourceCulture); } }
        internal static string TAB_PARAMETR_POR_CISLO2 { get { return ResourceManager.GetString("TAB_PARAMETR_POR_CISLO2", resourceCulture); } }
        internal static string TesterOtevritErr { get { return ResourceManager.GetString("TesterOtevritErr", resourceCulture); } }
        internal static string TestErr { get { return ResourceManager.GetString("TestErr", resourceCulture); } }
        internal static string TestKompletaceErr { get { return ResourceManager.GetString("TestKompletaceErr", resourceCulture); } }
        internal static string TestKompletaceHeliosErr { get { return ResourceManager.GetString("TestKompletaceHeliosErr", resourceCulture); } }
        internal static string TestOK { get { return ResourceManager.GetString("TestOK", resourceCulture); } }
        internal static string ToshibaNeodpovida { get { return ResourceManager.GetString("ToshibaNeodpovida", resourceCulture); } }
        internal static string VlozBaterii { get { return ResourceManager.GetString("VlozBaterii", resourceCulture); } }
        internal static string ZapojBatModem { get { return ResourceManager.GetString("ZapojBatModem", resourceCulture); } }
        internal static string ZarizeniNebyloNaprog { get { return ResourceManager.GetString("ZarizeniNebyloNaprog", resourceCulture); } }
        internal static string Zavada { get { return ResourceManager.GetString("Zavada", resourceCulture); } }
        internal static string ZrusOznaceni { get { return ResourceManager.GetString("ZrusOznaceni", resourceCulture); } }
    }
}
