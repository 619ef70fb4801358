using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

/// <summary>
/// Čtení souboru *.ini: [sekce], klic=hodnota; řádky začínající ';' nebo '#' jsou komentáře.
/// Názvy sekcí a klíčů nerozlišují velikost písmen, pořadí klíčů v sekci zůstává jako v souboru.
/// </summary>
public class IniReader
{
    /// <summary> sekce -> klic -> hodnota </summary>
    public Dictionary<string, Dictionary<string, string>> ini = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
    /// <summary> cesta ke čtenému souboru </summary>
    public string ini_file;

    public IniReader(string path) : this(path, Encoding.UTF8) { }

    public IniReader(string path, Encoding encoding)
    {
        ini_file = path;
        Dictionary<string, string> sekce = null;
        foreach (string radek in File.ReadAllLines(path, encoding))
        {
            string r = radek.Trim();
            if (r.Length == 0 || r[0] == ';' || r[0] == '#') continue;
            if (r[0] == '[' && r.IndexOf(']') > 0)
            {
                string nazev = r.Substring(1, r.IndexOf(']') - 1).Trim();
                if (!ini.TryGetValue(nazev, out sekce))
                {
                    sekce = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    ini.Add(nazev, sekce);
                }
                continue;
            }
            int rovnase = r.IndexOf('=');
            if (sekce == null || rovnase <= 0) continue;
            sekce[r.Substring(0, rovnase).Trim()] = r.Substring(rovnase + 1).Trim();
        }
    }

    public bool Existkey(string section, string key)
    {
        Dictionary<string, string> sekce;
        return ini.TryGetValue(section, out sekce) && sekce.ContainsKey(key);
    }

    /// <summary> Hodnota klíče; chybí-li, vrátí def. </summary>
    public string GetValue(string section, string key, string def = "")
    {
        Dictionary<string, string> sekce;
        string hodnota;
        if (ini.TryGetValue(section, out sekce) && sekce.TryGetValue(key, out hodnota)) return hodnota;
        return def;
    }

    /// <summary> Klíče sekce v pořadí souboru (chybějící sekce = žádné). </summary>
    public string[] GetKeys(string section)
    {
        Dictionary<string, string> sekce;
        return ini.TryGetValue(section, out sekce) ? sekce.Keys.ToArray() : new string[0];
    }

    public void RemoveKey(string section, string key)
    {
        Dictionary<string, string> sekce;
        if (ini.TryGetValue(section, out sekce)) sekce.Remove(key);
    }

    /// <summary> "1", "true", "ano", "yes" (bez ohledu na velikost) je true; chybějící klíč dá def. </summary>
    public bool GetBool(string section, string key, bool def = false)
    {
        if (!Existkey(section, key)) return def;
        string h = GetValue(section, key).ToLowerInvariant();
        return h == "1" || h == "true" || h == "ano" || h == "yes";
    }

    public int GetInt(string section, string key, int def = 0)
    {
        return (int)GetCislo(section, key, def);
    }

    public byte GetByte(string section, string key, byte def = 0)
    {
        return (byte)GetCislo(section, key, def);
    }

    public ulong GetUInt64(string section, string key, ulong def = 0)
    {
        string h = GetValue(section, key);
        if (h == "") return def;
        if (h.StartsWith("0x", StringComparison.OrdinalIgnoreCase)) return ulong.Parse(h.Substring(2), NumberStyles.HexNumber);
        return ulong.Parse(h, CultureInfo.InvariantCulture);
    }

    /// <summary> Desetinné číslo s tečkou i čárkou. </summary>
    public double GetDouble(string section, string key, double def = 0)
    {
        string h = GetValue(section, key);
        if (h == "") return def;
        return double.Parse(h.Replace(',', '.'), CultureInfo.InvariantCulture);
    }

    /// <summary> Celé číslo, desítkově nebo 0x.. šestnáctkově; prázdná hodnota dá def. </summary>
    long GetCislo(string section, string key, long def)
    {
        string h = GetValue(section, key);
        if (h == "") return def;
        if (h.StartsWith("0x", StringComparison.OrdinalIgnoreCase)) return long.Parse(h.Substring(2), NumberStyles.HexNumber);
        return long.Parse(h, CultureInfo.InvariantCulture);
    }
}
