/*
 * Parses the modem's AT-command entries in an ini file into dictionaries keyed by tvalue. It
 * relies on the base reader's GetValue, Existkey and GetKeys. GetDictLast picks the last key of a
 * section and passes it to GetDict, which checks and splits the line.
 */
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Čtení *.ini souboru modemu. Řádek AT příkazu: KLIC=prikaz|odpoved|opakovani|timeout[|mapovani];
/// bez mapování je mapováním klíč.
/// </summary>
public class IniReaderModem : IniReader
{
    public enum tvalue
    {
        answer,
        command,
        retry,
        timeout,
        mapped,
    }

    public IniReaderModem(string path) : base(path) { }

    public uint GetUInt(string section, string key, uint def = 0)
    {
        string h = GetValue(section, key);
        // Only an empty string falls back to def. Any other text must parse as uint or uint.Parse
        // throws, for example on "-1" or "12a".
        return h == "" ? def : uint.Parse(h);
    }

    /// <summary> Rozloží řádek AT příkazu; chybějící klíč vyhodí výjimku. </summary>
    public Dictionary<tvalue, string> GetDict(string section, string key)
    {
        if (!Existkey(section, key)) throw new Exception("V souboru " + ini_file + " chybí [" + section + "] " + key);
        // Each field is trimmed, so "ATZ| OK | 3 |500" gives ATZ, OK, 3 and 500. Fields past the
        // fifth are ignored.
        string[] pole = GetValue(section, key).Split('|').Select(t => t.Trim()).ToArray();
        if (pole.Length < 4) throw new Exception("Chybný AT příkaz [" + section + "] " + key + " (prikaz|odpoved|opakovani|timeout)");
        return new Dictionary<tvalue, string>
        {
            { tvalue.command, pole[0] },
            { tvalue.answer, pole[1] },
            { tvalue.retry, pole[2] },
            { tvalue.timeout, pole[3] },
            { tvalue.mapped, pole.Length > 4 ? pole[4] : key },
        };
    }

    /// <summary> Poslední AT příkaz sekce. </summary>
    public Dictionary<tvalue, string> GetDictLast(string section)
    {
        string[] klice = GetKeys(section);
        if (klice.Length == 0) throw new Exception("V souboru " + ini_file + " chybí sekce [" + section + "]");
        // The last key is taken in the order GetKeys returns them. An empty key list is reported
        // as a missing section.
        return GetDict(section, klice[klice.Length - 1]);
    }
}
