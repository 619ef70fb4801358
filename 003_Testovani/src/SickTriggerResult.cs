using System;
using System.Text;

namespace Testovani
{
    /// <summary>
    /// Třída pro uchování výsledků TriggerApp požadavku
    /// </summary>
    public class SickTriggerResult
    {
        /// <summary>
        /// Úspěšnost požadavku
        /// </summary>
        public bool Success { get; set; }

        /// <summary>
        /// Odpověď od serveru (text)
        /// </summary>
        public string Response { get; set; }

        /// <summary>
        /// Odpověď od serveru (binary data)
        /// </summary>
        public byte[] Data { get; set; }

        /// <summary>
        /// Odpověď jako string (pro data)
        /// </summary>
        public string DataAsString => Data != null ? Encoding.UTF8.GetString(Data) : string.Empty;

        /// <summary>
        /// Výsledek testu - TranslationX
        /// </summary>
        public double? TranslationX { get; private set; }

        /// <summary>
        /// Výsledek testu - TranslationY
        /// </summary>
        public double? TranslationY { get; private set; }

        /// <summary>
        /// Výsledek testu - Angle
        /// </summary>
        public double? Angle { get; private set; }

        /// <summary>
        /// Výsledek testu - Pass (0 = Failed, 1 = Passed)
        /// </summary>
        public bool? Pass { get; private set; }

        /// <summary>
        /// Error message pokud selhal
        /// </summary>
        public string ErrorMessage { get; set; }

        /// <summary>
        /// Čas kdy byl request proveden
        /// </summary>
        public DateTime Timestamp { get; set; }

        /// <summary>
        /// Počet pokusů než byl request úspěšný
        /// </summary>
        public int AttemptNumber { get; set; }

        public SickTriggerResult()
        {
            // Local time, set when the object is created, not when the reply arrives.
            Timestamp = DateTime.Now;
            AttemptNumber = 1;
        }

        /// <summary>
        /// Parsuje data ze serveru
        /// Format: [&lt;START&gt;{"VanishPoint":{"X":1130.0,"Y":649.0};"RotationAngle":null;"TranslationX":371.0;"TranslationY":82.0;"Pass":1}&lt;END&gt;
        /// </summary>
        public void ParseData()
        {
            // With no data all results stay null, which callers read as "not measured".
            if (Data == null || Data.Length == 0)
                return;

            try
            {
                string content = DataAsString;

                // Najdi mezi <START> a <END>
                int startIndex = content.IndexOf("<START>");
                int endIndex = content.IndexOf("<END>");

                // Missing tags, or an <END> before <START>, leave every result null.
                if (startIndex == -1 || endIndex == -1 || endIndex <= startIndex)
                    return;

                // 7 is the length of "<START>", so the substring runs from just after that tag up
                // to, not including, "<END>".
                string dataContent = content.Substring(startIndex + 7, endIndex - startIndex - 7);

                // Parse jednotlivé hodnoty
                TranslationX = ParseValue(dataContent, "TranslationX");
                TranslationY = ParseValue(dataContent, "TranslationY");
                // The "Angle" pattern does not match "RotationAngle" because the search includes
                // the opening quote; with no separate "Angle" key this stays null.
                Angle = ParseValue(dataContent, "Angle");
                Pass = ParseBool(dataContent, "Pass");
            }
            catch
            {
                // Silently fail - pokud nemůže parsovat, nechá null hodnoty
            }
        }

        /// <summary>
        /// Parsuje double hodnotu z JSON-like stringu
        /// </summary>
        private double? ParseValue(string content, string key)
        {
            // Hledej "KEY":VALUE nebo "KEY":null
            int keyIndex = content.IndexOf($"\"{key}\":");
            if (keyIndex == -1)
                return null;

            // Skips the key plus the quote, colon and opening quote of the search pattern; for
            // "Pass" the value starts 4 + 3 characters after keyIndex.
            int valueStart = keyIndex + key.Length + 3; // +3 for "\":

            // Najdi konec hodnoty (; nebo } nebo ,)
            int valueEnd = content.IndexOfAny(new[] { ';', '}', ',' }, valueStart);
            if (valueEnd == -1)
                return null;

            string valueStr = content.Substring(valueStart, valueEnd - valueStart).Trim();

            // Invariant culture keeps "371.0" as 371 on machines whose decimal separator is a
            // comma; a value of null fails TryParse and gives null.
            if (double.TryParse(valueStr, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double result))
                return result;

            return null;
        }

        /// <summary>
        /// Parsuje bool hodnotu (0 = false, 1 = true) z JSON-like stringu
        /// </summary>
        private bool? ParseBool(string content, string key)
        {
            int keyIndex = content.IndexOf($"\"{key}\":");
            if (keyIndex == -1)
                return null;

            int valueStart = keyIndex + key.Length + 3; // +3 for "\":

            // Najdi konec hodnoty
            int valueEnd = content.IndexOfAny(new[] { ';', '}', ',' }, valueStart);
            if (valueEnd == -1)
                return null;

            string valueStr = content.Substring(valueStart, valueEnd - valueStart).Trim();

            if (valueStr == "1")
                return true;
            if (valueStr == "0")
                return false;

            // Besides 1 and 0, the words true and false are accepted in any letter case.
            if (bool.TryParse(valueStr, out bool result))
                return result;

            return null;
        }
    }
}
