using System;
using System.Globalization;

namespace Testovani
{
    /// <summary>
    /// Odpověď ze serveru NetVyroba.
    /// Vrací výsledek načtení bedny a slotu.
    /// </summary>
    public class NetVyrobaServerRespose
    {
        /// <summary>
        /// Úspěšnost načtení bedny a slotu
        /// </summary>
        public bool Success { get; set; }

        /// <summary>
        /// Exaktní odpověd serveru
        /// </summary>
        public string Response { get; set; }

        /// <summary>
        /// Chybová hláška
        /// </summary>
        public string ErrorMessage { get; set; }

        /// <summary>
        /// Čas odpovědi serveru
        /// </summary>
        public DateTime Timestamp { get; set; }

        /// <summary>
        /// Identifikátor instance (pro multi-client scénáře)
        /// </summary>
        public string InstanceId { get; set; }

        /// <summary>
        /// Typ zprávy (OK, ERROR, IDENTIFIED, ACK)
        /// </summary>
        public NetVyrobaMessageType MessageType { get; private set; }

        /// <summary>
        /// QR kód načteného zařízení
        /// </summary>
        public string QRCode { get; private set; }

        /// <summary>
        /// Pozice X (mm)
        /// </summary>
        public double? X { get; private set; }

        /// <summary>
        /// Pozice Y (mm)
        /// </summary>
        public double? Y { get; private set; }

        /// <summary>
        /// Otočení (°)
        /// </summary>
        public double? Rotation { get; private set; }

        /// <summary>
        /// Doba odečtu (s)
        /// </summary>
        public double? Duration { get; private set; }

        /// <summary>
        /// Set/Stav zařízení
        /// </summary>
        public string Set { get; private set; }

        /// <summary>
        /// Číslo bedny
        /// </summary>
        public int? Box { get; private set; }

        /// <summary>
        /// Číslo slotu
        /// </summary>
        public int? Slot { get; private set; }

        /// <summary>
        /// Fáze, ve které došlo k chybě (pro ERROR)
        /// </summary>
        public string ErrorPhase { get; private set; }

        /// <summary>
        /// Konstruktor s prázdnými hodnotami
        /// </summary>
        public NetVyrobaServerRespose()
        {
            Timestamp = DateTime.Now;
            MessageType = NetVyrobaMessageType.Unknown;
        }

        /// <summary>
        /// Konstruktor s parsováním odpovědi
        /// </summary>
        /// <param name="rawResponse">Surová odpověď ze serveru</param>
        public NetVyrobaServerRespose(string rawResponse)
            : this(rawResponse, null)
        {
        }

        /// <summary>
        /// Konstruktor s parsováním odpovědi a identifikátorem instance
        /// </summary>
        /// <param name="rawResponse">Surová odpověď ze serveru</param>
        /// <param name="instanceId">Identifikátor instance</param>
        public NetVyrobaServerRespose(string rawResponse, string instanceId)
        {
            Timestamp = DateTime.Now;
            InstanceId = instanceId;
            ParseResponse(rawResponse);
        }

        /// <summary>
        /// Parsování odpovědi serveru
        /// </summary>
        /// <param name="response">Odpověď ze serveru</param>
        private void ParseResponse(string response)
        {
            // For empty input, Response stays null and the other fields keep their defaults.
            if (string.IsNullOrEmpty(response))
            {
                Success = false;
                MessageType = NetVyrobaMessageType.Unknown;
                ErrorMessage = "Prázdná odpověď";
                return;
            }

            Response = response;

            try
            {
                // Parsování IDENTIFIED: ModbusClient_Name
                if (response.StartsWith("IDENTIFIED:", StringComparison.OrdinalIgnoreCase))
                {
                    Success = true;
                    MessageType = NetVyrobaMessageType.Identified;
                    return;
                }

                // Parsování ACK (heartbeat)
                if (response.Equals("ACK", StringComparison.OrdinalIgnoreCase))
                {
                    Success = true;
                    MessageType = NetVyrobaMessageType.Ack;
                    return;
                }

                // Parsování formátu IP klienta: OK|QRCode|X|Y|Rotation|Duration|Set|Box|Slot
                var parts = response.Split('|');

                // Parsování PENDING_RESULT|...
                if (parts[0].Equals("PENDING_RESULT", StringComparison.OrdinalIgnoreCase))
                {
                    // MessageType stays PendingResult even when the inner reply is OK or ERROR.
                    // Only Success and the fields show the outcome.
                    MessageType = NetVyrobaMessageType.PendingResult;
                    // Rozparsuj vnitřní odpověď
                    string innerResponse = parts.Length >= 2
                        ? response.Substring("PENDING_RESULT|".Length)
                        : string.Empty;
                    ParseInnerResponse(innerResponse);
                    return;
                }

                // Parsování OK odpovědi
                if (parts[0].Equals("OK", StringComparison.OrdinalIgnoreCase))
                {
                    Success = true;
                    MessageType = NetVyrobaMessageType.Ok;

                    // An OK with fewer than 9 parts is still a success, but all of its data fields
                    // stay null.
                    if (parts.Length >= 9)
                    {
                        QRCode = parts[1];
                        X = ParseDouble(parts[2]);
                        Y = ParseDouble(parts[3]);
                        Rotation = ParseDouble(parts[4]);
                        Duration = ParseDouble(parts[5]);
                        Set = parts[6];
                        Box = ParseInt(parts[7]);
                        Slot = ParseInt(parts[8]);
                    }
                    return;
                }

                // Parsování ERROR odpovědi
                if (parts[0].Equals("ERROR", StringComparison.OrdinalIgnoreCase))
                {
                    Success = false;
                    MessageType = NetVyrobaMessageType.Error;

                    // "ERROR|phase|msg" fills both fields, and "ERROR|msg" fills only the message.
                    // A bare "ERROR" leaves both null.
                    if (parts.Length >= 3)
                    {
                        ErrorPhase = parts[1];
                        ErrorMessage = parts[2];
                    }
                    else if (parts.Length >= 2)
                    {
                        ErrorMessage = parts[1];
                    }
                    return;
                }

                // Neznámý formát
                Success = false;
                MessageType = NetVyrobaMessageType.Unknown;
                ErrorMessage = "Neznámý formát: " + response;
            }
            catch (Exception ex)
            {
                Success = false;
                MessageType = NetVyrobaMessageType.Unknown;
                ErrorMessage = "Chyba parsování: " + ex.Message;
            }
        }

        /// <summary>
        /// Parsování vnitřní odpovědi (pro PENDING_RESULT)
        /// </summary>
        private void ParseInnerResponse(string inner)
        {
            if (string.IsNullOrEmpty(inner))
            {
                Success = false;
                ErrorMessage = "Prázdný PENDING_RESULT";
                return;
            }

            var parts = inner.Split('|');

            // Unlike the top level, an inner OK with fewer than 9 parts falls through to the
            // unknown-format branch and fails.
            if (parts[0].Equals("OK", StringComparison.OrdinalIgnoreCase) && parts.Length >= 9)
            {
                Success = true;
                QRCode = parts[1];
                X = ParseDouble(parts[2]);
                Y = ParseDouble(parts[3]);
                Rotation = ParseDouble(parts[4]);
                Duration = ParseDouble(parts[5]);
                Set = parts[6];
                Box = ParseInt(parts[7]);
                Slot = ParseInt(parts[8]);
            }
            else if (parts[0].Equals("ERROR", StringComparison.OrdinalIgnoreCase))
            {
                Success = false;
                ErrorPhase = parts.Length >= 2 ? parts[1] : null;
                ErrorMessage = parts.Length >= 3 ? parts[2] : (parts.Length >= 2 ? parts[1] : "Neznámá chyba");
            }
            else
            {
                Success = false;
                ErrorMessage = "Neznámý formát PENDING_RESULT: " + inner;
            }
        }

        /// <summary>
        /// Bezpečné parsování double
        /// </summary>
        private double? ParseDouble(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
                return null;

            // The invariant culture makes "12.5" parse the same under any system locale. A value
            // with a decimal comma returns null.
            if (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out double result))
                return result;

            return null;
        }

        /// <summary>
        /// Bezpečné parsování int
        /// </summary>
        private int? ParseInt(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
                return null;

            // Uses the current culture. A non-numeric or overflowing value returns null instead of
            // throwing.
            if (int.TryParse(value, out int result))
                return result;

            return null;
        }

        /// <summary>
        /// Textová reprezentace odpovědi
        /// </summary>
        public override string ToString()
        {
            string prefix = !string.IsNullOrEmpty(InstanceId) ? $"[{InstanceId}] " : "";

            if (MessageType == NetVyrobaMessageType.Identified)
                return $"{prefix}[{Timestamp:HH:mm:ss.fff}] IDENTIFIED";
            if (MessageType == NetVyrobaMessageType.Ack)
                return $"{prefix}[{Timestamp:HH:mm:ss.fff}] ACK";
            // Every unsuccessful reply, including Unknown and a failed PendingResult, prints as
            // ERROR.
            if (Success)
                return $"{prefix}[{Timestamp:HH:mm:ss.fff}] OK - QR: {QRCode}, Pozice: ({X}, {Y}), Otočení: {Rotation}°";
            else
                return $"{prefix}[{Timestamp:HH:mm:ss.fff}] ERROR - {(!string.IsNullOrEmpty(ErrorPhase) ? ErrorPhase + ": " : "")}{ErrorMessage}";
        }
    }
}
