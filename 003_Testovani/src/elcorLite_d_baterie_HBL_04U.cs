/*
 * Runs the test sequence for this board. It opens the tester, walks the grid rows chosen for
 * testing and, for each named parameter without a value yet, calls the step that measures it.
 * Several row names lead to the same call. The tester is closed on every exit from the loop,
 * including exceptions.
 */
using System;
using System.Data;

namespace Testovani
{
    static partial class Testy
    {
        public static partial class elcorLite_d_baterie_HBL_04U
        {

            public static void Parametry()
            {
                DataTable dt = (DataTable)frm.grid.DataSource;
                try
                {
                // When the TESTUJ column is visible only rows with TESTUJ = 1 are taken. Otherwise
                // DataTable.Select with an empty filter returns every row.
                DataRow[] tabulkaTestu = dt.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                // This return sits inside try, so the finally block calls Tester_Close even though
                // the tester was never opened.
                if (tabulkaTestu == null || tabulkaTestu.Length.Equals(0)) return;
                Tester_Open("PPZ401", 10);
            foreach (DataRow r in tabulkaTestu)
            {
                string nazev = r["PARAMETR"].ToString();
                // Rows whose parameter already has a value are skipped. This lets one grouped call
                // fill several rows without being repeated for each of them.
                if (String.IsNullOrEmpty(nazev) || !String.IsNullOrEmpty(Namereno(nazev))) continue;
                // The row is highlighted before the switch, so a name with no case is still
                // highlighted and then skipped.
                frm.Blikej_gridem(nazev);
                switch (nazev)
                {
                    case "POLE":
                    case "POLE_D_VYR_C":
                    case "TESTER_VYR_C":
                        Tester_identif();
                        break;
                    case "VER_DPS":
                        VER_DPS();
                        break;
                    case "KONT_VYR_CISLA":
                        KONT_VYR_CISLA();
                        break;
                    case "EEPROM_HBL_04U_WR":
                        EEPROM_HBL_04U_WR();
                        break;
                    case "EEPROM_HBL_04U_RD":
                        EEPROM_HBL_04U_RD();
                        break;
                    case "BAT_U_BAT_MIN":
                    case "BAT_U_BAT_MAX":
                    case "BAT_U_ZAT_MIN":
                    case "BAT_U_ZAT_MAX":
                        BAT_U_BAT_MIN();
                        break;
                    case "D1_R_MIN":
                    case "D1_R_MAX":
                        D1_R_MIN();
                        break;
                    case "D2_R_MIN":
                    case "D2_R_MAX":
                        D2_R_MIN();
                        break;
                    case "I_VYST_MAX_MIN":
                    case "I_VYST_MAX_MAX":
                    case "R1_MIN":
                    case "R1_MAX":
                    case "R9_MIN":
                    case "R9_MAX":
                    case "F1_MIN":
                    case "F1_MAX":
                    case "Q1_MIN":
                    case "Q1_MAX":
                    case "U_I_MAX_MIN":
                    case "U_I_MAX_MAX":
                        I_VYST_MAX_MIN();
                        break;
                    case "Iklid_7V2_MIN":
                    case "Iklid_7V2_MAX":
                        Iklid_7V2_MIN();
                        break;
                    case "KALIBZ0P_6V5":
                    case "VBAT_6V5_MIN":
                    case "VBAT_6V5_MAX":
                    case "EEPROM_U_MIN":
                    case "EEPROM_U_MAX":
                    case "I_ZKRAT_6V0_MIN":
                    case "I_ZKRAT_6V0_MAX":
                        KALIBZ0P_6V5();
                        break;
                    case "U_COMP_OFF_MIN":
                    case "U_COMP_OFF_MAX":
                    case "U_COMP_ON_MIN":
                    case "U_COMP_ON_MAX":
                    case "U_COMP_OFF2_MIN":
                    case "U_COMP_OFF2_MAX":
                        U_COMP_OFF_MIN();
                        break;
                    // Unknown parameter names move on to the next row without any call.
                    default:
                        continue;
                }   // switch (nazev)
            }       //foreach (DataRow r in tabulkaTestu)
        }           // try
        finally
        {
            // Runs after normal completion, the early return and any exception thrown by a step.
            Tester_Close();
        }
    }           //public static void Parametry()
}               //public static class elcorLite_d_baterie_HBL_04U
}               //static partial class Testy
}
