// Stand-in for the robot behind the NetVyroba production server: it moves devices between the boxes and the
// tester, presses the buttons and flips the switches of the device in the tester.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Threading;

namespace NetVyrobaService
{
    /// <summary>
    /// Box 1 holds the devices to test (their QR codes, slot by slot), box 2 takes the good ones and box 3 the
    /// bad ones. Every command it takes is one robot move that lasts MoveMs. Replies are those NetVyrobaServerRespose
    /// parses: "OK|QR|X|Y|Rotation|Duration|Set|Box|Slot" or "ERROR|phase|message". There is no camera, so
    /// X, Y and Rotation stay empty; Set is what the move left (the button pressed, a switch's new position,
    /// the box the device went to).
    /// </summary>
    public class Robot
    {
        public const int BOX_IN = 1, BOX_OK = 2, BOX_NOK = 3;

        readonly List<string> boxIn;
        int nextIn = 0;
        readonly Dictionary<int, List<string>> boxOut = new Dictionary<int, List<string>> { { BOX_OK, new List<string>() }, { BOX_NOK, new List<string>() } };
        public readonly Dictionary<string, string> Switches = new Dictionary<string, string>();
        public string InTester { get; private set; }
        public int MoveMs { get; set; }

        public Robot(IEnumerable<string> devices, int moveMs)
        {
            boxIn = new List<string>(devices);
            MoveMs = moveMs;
        }

        public string Execute(string command)
        {
            Stopwatch sw = Stopwatch.StartNew();
            string qr = InTester ?? string.Empty;
            if (command == "Inicializace")
                return Ok(qr, sw, "INIT", "", "");

            if (command == "LoadToTester")
            {
                if (InTester != null) return "ERROR|LOAD|V testeru už je zařízení " + InTester;
                if (nextIn >= boxIn.Count) return "ERROR|LOAD|Bedna " + BOX_IN + " je prázdná";
                InTester = boxIn[nextIn++];
                return Ok(InTester, sw, "LOADED", BOX_IN.ToString(), nextIn.ToString());
            }

            if (command == "UnloadFromTester_OK" || command == "UnloadFromTester_NOK")
            {
                if (InTester == null) return "ERROR|UNLOAD|V testeru není žádné zařízení";
                int box = command.EndsWith("_OK") ? BOX_OK : BOX_NOK;
                boxOut[box].Add(InTester);
                InTester = null;
                return Ok(qr, sw, box == BOX_OK ? "OK" : "NOK", box.ToString(), boxOut[box].Count.ToString());
            }

            // The device may also have been put into the tester by hand, so buttons and switches work without a load.
            if (command.StartsWith("ButtonTest_S") && int.TryParse(command.Substring("ButtonTest_S".Length), out int button) && button >= 1 && button <= 6)
                return Ok(qr, sw, "S" + button, "", "");

            if (command.StartsWith("SwitchTest_"))
            {
                int sep = command.LastIndexOf('_');
                string name = command.Substring("SwitchTest_".Length, Math.Max(0, sep - "SwitchTest_".Length));
                string position = command.Substring(sep + 1);
                if (name.Length > 0 && (position == "ON" || position == "OFF"))
                {
                    Switches[name] = position;
                    return Ok(qr, sw, name + "=" + position, "", "");
                }
            }

            return "ERROR|COMMAND|Neznámý příkaz: " + command;
        }

        /// <summary> A refused command does not move the robot; one it takes does, for MoveMs. </summary>
        string Ok(string qr, Stopwatch sw, string set, string box, string slot)
        {
            Thread.Sleep(MoveMs);
            string duration = sw.Elapsed.TotalSeconds.ToString("0.000", CultureInfo.InvariantCulture);
            return string.Join("|", "OK", qr, "", "", "", duration, set, box, slot);
        }
    }
}
