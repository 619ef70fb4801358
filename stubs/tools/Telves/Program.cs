// Stand-in for the maker's Telves.exe as 003_Testovani Telves.cs runs it:
// "Parametrizace1 VyrC=<n> Jmeno=<user> Heslo=<password> Zakazka=<order> Helios=Yes|No"; exit code 0 = done.
using System;
using System.Collections.Generic;

namespace StandIn
{
    /// <summary>
    /// Checks the call the way the parametrisation needs it: the function Parametrizace1, a numeric production
    /// number, an order and Helios Yes/No, all keys given. Exit codes: 0 done, 1 unknown function, 2 a
    /// missing or invalid parameter. There is no device or Helios behind it, so nothing is written.
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length == 0 || args[0] != "Parametrizace1")
            {
                Console.WriteLine("Neznámá funkce: " + (args.Length == 0 ? "(žádná)" : args[0]));
                return 1;
            }
            Dictionary<string, string> p = new Dictionary<string, string>();
            for (int i = 1; i < args.Length; i++)
            {
                int eq = args[i].IndexOf('=');
                if (eq > 0) p[args[i].Substring(0, eq)] = args[i].Substring(eq + 1);
            }
            foreach (string key in new[] { "VyrC", "Jmeno", "Heslo", "Zakazka", "Helios" })
                if (!p.ContainsKey(key))
                {
                    Console.WriteLine("Chybí parametr " + key + "=");
                    return 2;
                }
            long vyrC;
            if (!long.TryParse(p["VyrC"], out vyrC))
            {
                Console.WriteLine("Neplatné VyrC = " + p["VyrC"]);
                return 2;
            }
            if (p["Zakazka"].Length == 0)
            {
                Console.WriteLine("Chybí zakázka pro VyrC = " + vyrC);
                return 2;
            }
            if (p["Helios"] != "Yes" && p["Helios"] != "No")
            {
                Console.WriteLine("Neplatné Helios = " + p["Helios"]);
                return 2;
            }
            Console.WriteLine("Parametrizace1 VyrC=" + vyrC + " Zakazka=" + p["Zakazka"] + " Jmeno=" + p["Jmeno"] +
                              (p["Helios"] == "Yes" ? ", zápis do Helios" : ", bez Helios") + ": OK");
            return 0;
        }
    }
}
