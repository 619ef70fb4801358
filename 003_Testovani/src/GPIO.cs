using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace Testovani
{
    public static class GPIO
    {
        /* <Declared variables> */
        public static Dictionary<string, uint> Port = new Dictionary<string, uint>();
        public static Dictionary<string, uint> Mode = new Dictionary<string, uint>()
        {
            { "Disable",            0U },   /*!< Pin is disabled. The pin will be overriden and left floating. */
            { "Input_STD",          1U },
            { "Input_PUP",          3U },
            { "Input_PDN",          3U },
            { "PushPull",           4U },   /*!< Pin is driven low or driven high. */
            { "PushPull_DS",        5U },   /*!< Pin is driven low or driven high but has a higher maximum output current. */
            { "OpenCollector",      9U },   /*!< Pin will be driven low or left floating. A pull-up resistor is required to drive the pin high. Do not use this mode together with @ref gpioModeInput. */
            { "OpenCollector_DS",   13U }   /*!< Pin will be driven low or left floating. A pull-up resistor is required to drive the pin high but this pin has a higher maximum output current than @ref gpioModeWiredAndPullUp. Do not use this mode together with @ref gpioModeInput. */
        };
        public static uint CTRL, MODEL, MODEH, DOUT, DIN;
        private static string message, error;
        private static List<string> gdbServerLog;
        private static Process gdbServer;
        private static bool receivedMsg, shuttingDown;

        private static uint baseAddress, structSize;
        private static string pathGdbClient = Application.StartupPath + "\\arm-atollic-eabi-gdb.exe",
                              pathGdbServer = Application.StartupPath + "\\JLinkGDBServerCL.exe",
                              pathLogFile   = TestCfg.TmpDir + "GDB_Log.txt";
        private static List<string> commands = new List<string>();
        /* </Declared variables> */

        private static void GetBaseInfo(string cpuType)
        {
            /* <Načtení cest ke konfiguračním souborům> */
            string folderPath = "GPIO" + "/" + cpuType;
            string pathFileGpioH=null, pathFileGpioPH=null, pathFileGpioBase=null;
            if (!Directory.Exists(folderPath))
                throw new Exception("Slozka " + folderPath + " neexistuje.");
            // If several files match a pattern, the last one listed wins. "_gpio.h" and
            // "_gpio_p.h" are tested first so they are not taken as the base header.
            foreach (string file in Directory.GetFiles(folderPath))
            {
                if (file.EndsWith("_gpio.h"))
                {
                    pathFileGpioH = file;
                }
                else if (file.EndsWith("_gpio_p.h"))
                {
                    pathFileGpioPH = file;
                }
                else if (file.EndsWith(".h"))
                {
                    pathFileGpioBase = file;
                }
            }
            if (pathFileGpioH == null || pathFileGpioPH == null || pathFileGpioBase == null)
                throw new Exception("gpio_h || gpio_p_h || gpio_base == null");
            /* </Načtení cest ke konfiguračním souborům> */

            /* <Načtení Base Address ze souboru EFM32XXXXXXX.h> */
            List<string> listOfWords = File.ReadAllLines(pathFileGpioBase).ToList();
            // Takes the first "#define GPIO_BASE" line that contains "(0x". A line without that
            // parenthesised form is ignored.
            string stringWithBaseAddress = listOfWords.Where(x => x.Contains("#define GPIO_BASE") && x.Contains("(0x")).FirstOrDefault();
            if (stringWithBaseAddress == null)
                throw new Exception("Base address nenalezena.");
            /* </Načtení Base Address ze souboru EFM32XXXXXXX.h> */

            /* <Převod nalezené hodnoty Base Address do uint> */
            try
            {
                // Takes the text between '(' and ')' minus its last two characters, so a line
                // ending "(0x1000UL)" yields "0x1000". Convert.ToUInt32 with base 16 accepts the
                // "0x" prefix. Any parse failure is rethrown as an invalid base address.
                baseAddress = Convert.ToUInt32(stringWithBaseAddress.Substring(stringWithBaseAddress.IndexOf('(') + 1, stringWithBaseAddress.IndexOf(')') - stringWithBaseAddress.IndexOf('(') - 3), 16);
            }
            catch (Exception)
            {
                throw new Exception("Neplatna hodnota Base Address");
            }
            /* </Převod nalezené hodnoty Base Address do uint> */

            /* <Vyhledání adres Ctrl a ostatních registrů v souboru EFM32XXXXXXX_gpio_p.h> */
            bool activity = false;
            uint structCounter = 0;
            foreach (string line in File.ReadAllLines(pathFileGpioPH))
            {
                if (line.Contains("typedef struct {"))
                {
                    activity = true;
                }
                else if (line.Contains("} GPIO_P_TypeDef;"))
                {
                    activity = false;
                    break;
                }
                else if (activity == true)
                {
                    /* <Kontrola datových typů> */
                    if (!line.Contains("uint32_t"))
                        throw new Exception("Neznamy datovy typ registru.");
                    /* </Kontrola datových typů> */

                    /* <Určení adres jednotlivých registrů> */
                    if (line.Contains("CTRL;"))
                        CTRL = (uint)4 * structCounter;
                    if (line.Contains("MODEL;"))
                        MODEL = (uint)4 * structCounter;
                    if (line.Contains("MODEH;"))
                        MODEH = (uint)4 * structCounter;
                    if (line.Contains("DOUT;"))
                        DOUT = (uint)4 * structCounter;
                    if (line.Contains("DIN;"))
                        DIN = (uint)4 * structCounter;
                    /* </Určení adres jednotlivých registrů> */

                    /* <Zjištění velikosti struktury GPIO_P_TypeDef> */
                    if (line.Contains("__") && line.Contains("uint32_t") && !line.Contains("U];"))
                    {
                        // Single members are counted only when the line also contains "__". A
                        // uint32_t line without it and without "U];" adds nothing to the size.
                        structCounter += 1;
                    }
                    else if (line.Contains("uint32_t") && line.Contains("U];"))
                    {
                        // Reads the count between '[' and ']' without its trailing character, so
                        // "[3U];" adds 3 words. The matching test requires the "U];" form.
                        structCounter += Convert.ToUInt32(line.Substring(line.IndexOf('[') + 1, line.IndexOf(']') - line.IndexOf('[') - 2));
                    }
                    /* </Zjištění velikosti struktury GPIO_P_TypeDef> */
                }
            }
            if (structCounter == 0)
                throw new Exception("GPIO.Regs = 0.");
            /* </Vyhledání adres Ctrl a ostatních registrů v souboru EFM32XXXXXXX_gpio_p.h> */

            /* <Nastavení adresy jednotlivých GPIO portů v paměti> */
            structSize = (uint)4 * structCounter;
            // Ports are consecutive structSize blocks from the base. With structSize 0x24, PB is
            // base + 0x24 and PC is base + 0x48. PA to PK are always created, whatever the CPU
            // has.
            Port = new Dictionary<string, uint>
            {
                { "PA",(uint)0                       + baseAddress},
                { "PB",(uint)structSize              + baseAddress},
                { "PC",(uint)structSize * 2          + baseAddress},
                { "PD",(uint)structSize * 3          + baseAddress},
                { "PE",(uint)structSize * 4          + baseAddress},
                { "PF",(uint)structSize * 5          + baseAddress},
                { "PG",(uint)structSize * 6          + baseAddress},
                { "PH",(uint)structSize * 7          + baseAddress},
                { "PI",(uint)structSize * 8          + baseAddress},
                { "PJ",(uint)structSize * 9          + baseAddress},
                { "PK",(uint)structSize * 10          + baseAddress}
            };
            /* </Nastavení adresy jednotlivých GPIO portů v paměti> */
        }

        private static void InitCommands(string cpuType, bool druhaGen)
        {
            // Register values are written exactly as given for each CPU. A cpuType matching
            // neither branch queues nothing, and the following GdbClientWrite then throws.
            IsError();
            uint oGPIO_EXTIPSELL = 0x4, oGPIO_EXTIPSELH = 0x8, oGPIO_EXTIFALL = 0xC;
            /* <oGPIO_EXTIPSELL> = Nastavení pinu v pozadovaném portu v registru oGPIO_EXTIPSELL */
            /* <oGPIO_EXTIPSELH> = Nastavení pinu v pozadovaném portu v registru oGPIO_EXTIPSELH */
            /* <oGPIO_EXTIFALL>  = Povolení překladu B/L pro daný vstup (1=hodnota vstupu je invertována) v registru oGPIO_EXTIFALL */
            commands = new List<string>();

            // With druhaGen set, EFM32GG11B320F2048 takes this first set of values instead of its
            // own branch.
            if (cpuType.Equals("EFM32GG280F1024") | (druhaGen && cpuType.Equals("EFM32GG11B320F2048")))
            {
                /* <Enable GPIO clock> */
                AddCommand(1074561092, 8192);

                /* <PORT_A> */
                AddCommand(Port["PA"] + oGPIO_EXTIPSELL, 289685913);
                AddCommand(Port["PA"] + oGPIO_EXTIPSELH, 1145127956);
                AddCommand(Port["PA"] + oGPIO_EXTIFALL,  6887);

                /* <PORT_B> */
                AddCommand(Port["PB"] + oGPIO_EXTIPSELL, 71517252);
                AddCommand(Port["PB"] + oGPIO_EXTIPSELH, 627776);
                AddCommand(Port["PB"] + oGPIO_EXTIFALL,  6169);

                /* <PORT_C> */
                AddCommand(Port["PC"] + oGPIO_EXTIPSELL, 2433827857);
                AddCommand(Port["PC"] + oGPIO_EXTIPSELH, 338971025);
                AddCommand(Port["PC"] + oGPIO_EXTIFALL,  45427);

                /* <PORT_D> */
                AddCommand(Port["PD"] + oGPIO_EXTIPSELL, 1142178868);
                AddCommand(Port["PD"] + oGPIO_EXTIPSELH, 607041);
                AddCommand(Port["PD"] + oGPIO_EXTIFALL,  2411);

                /* <PORT_E> */
                AddCommand(Port["PE"] + oGPIO_EXTIPSELL, 1234453556);
                AddCommand(Port["PE"] + oGPIO_EXTIPSELH, 872682513);
                AddCommand(Port["PE"] + oGPIO_EXTIFALL,  35588);

                /* <PORT_F> */
                AddCommand(Port["PF"] + oGPIO_EXTIPSELL, 1142165504);
                AddCommand(Port["PF"] + oGPIO_EXTIPSELH, 68);
                AddCommand(Port["PF"] + oGPIO_EXTIFALL,  232);
            }
            else if (cpuType.Equals("EFM32GG11B320F2048"))
            {
                /* <Enable GPIO clock> */
                AddCommand(1074675888, 32);

                /* <PORT_A> */
                AddCommand(Port["PA"] + oGPIO_EXTIPSELL, 289685577);
                AddCommand(Port["PA"] + oGPIO_EXTIPSELH, 322978820);
                AddCommand(Port["PA"] + oGPIO_EXTIFALL,  58592);

                /* <PORT_B> */
                AddCommand(Port["PB"] + oGPIO_EXTIPSELL, 340017204);
                AddCommand(Port["PB"] + oGPIO_EXTIPSELH, 300096);
                AddCommand(Port["PB"] + oGPIO_EXTIFALL,  6347);

                /* <PORT_C> */
                AddCommand(Port["PC"] + oGPIO_EXTIPSELL, 68240401);
                AddCommand(Port["PC"] + oGPIO_EXTIPSELH, 70522000);
                AddCommand(Port["PC"] + oGPIO_EXTIFALL,  10291);

                /* <PORT_D> */
                AddCommand(Port["PD"] + oGPIO_EXTIPSELL, 1141982260);
                AddCommand(Port["PD"] + oGPIO_EXTIPSELH, 200769);
                AddCommand(Port["PD"] + oGPIO_EXTIFALL,  6522);

                /* <PORT_E> */
                AddCommand(Port["PE"] + oGPIO_EXTIPSELL, 1127483668);
                AddCommand(Port["PE"] + oGPIO_EXTIPSELH, 340005953);
                AddCommand(Port["PE"] + oGPIO_EXTIFALL,  51555);

                /* <PORT_F> */
                AddCommand(Port["PF"] + oGPIO_EXTIPSELL, 1142525952);
                AddCommand(Port["PF"] + oGPIO_EXTIPSELH, 65);
                AddCommand(Port["PF"] + oGPIO_EXTIFALL,  376);
            }
        }

        private static void StartGdbServer(string cpuType)
        {
            // Vytvoření listu do kterého se bude ukládat log poslaný z GdbServeru
            gdbServerLog = new List<string>();
            shuttingDown = false;
            error = null;
            
            /* <Start JLinkGDbServerCL.exe> */
            try
            {
                gdbServer = new Process();
                gdbServer.StartInfo.FileName = pathGdbServer;
                gdbServer.StartInfo.Arguments = "-select USB -device " + cpuType + " -endian little -if SWD -speed 4000 -noir -LocalhostOnly";
                gdbServer.StartInfo.UseShellExecute = false;
                gdbServer.StartInfo.CreateNoWindow = true;
                gdbServer.StartInfo.RedirectStandardOutput = true;
                gdbServer.StartInfo.RedirectStandardError = true;
                gdbServer.EnableRaisingEvents = true;
                gdbServer.OutputDataReceived += new DataReceivedEventHandler(Process_OutputDataReceived);
                gdbServer.ErrorDataReceived += new DataReceivedEventHandler(Process_OutputDataReceived);
                gdbServer.Start();
                gdbServer.BeginOutputReadLine();
                gdbServer.BeginErrorReadLine();
            }
            catch (Exception ex)
            {
                throw new Exception("StartGdbServer process error:(" + ex.ToString()+")");
            }
            /* </Start jLinkGDbServerCL.exe> */
        }

        /// <summary>
        /// Runs on the process's reader threads for both stdout and stderr. It only sets fields,
        /// and the test thread polls them.
        /// </summary>
        private static void Process_OutputDataReceived(object sender, DataReceivedEventArgs e)
        {
            if (e.Data != null && !string.IsNullOrEmpty(e.Data))
            {
                gdbServerLog.Add(e.Data);
                /* Kontrola adresy čtěného z Registru výstupů. Tato adresa se jako první vypisuje na standardní chybový výstup. */
                if (e.Data.Contains("Reading from address"))
                {
                    message = e.Data;
                    receivedMsg = true;
                }
                /* Kontrola, zda nedošlo k chybě uvnitř Gdb serveru. */
                if (!shuttingDown && ((e.Data.Contains("WARNING: Target connection lost. Resetting server") ||
                    e.Data.Contains("ERROR: Failed to open remote socket. GDBServer will be closed") ||
                    e.Data.Contains("Restoring target state and closing J-Link connection")) ||
                     e.Data.Contains("Shutting down")))
                {
                    shuttingDown = true;
                    error = "GdbServer ukoncen predcasne. Zkontrolujte pripojeni programatoru JLink.";
                }
            }
        }

        /// <summary>
        /// Once error is set, every public call throws here. CloseGdbServer clears the error, so
        /// the next InitCpu starts clean.
        /// </summary>
        private static void IsError()
        {
            if (!string.IsNullOrEmpty(error))
            {
                string chyba = error;
                WriteLogFile();
                CloseGdbServer();
                throw new Exception(chyba);
            }       
        }

        private static void AddCommand(uint adresa, uint hodnota)
        {
            commands.Add("monitor memu32 0x" + adresa.ToString("X") + " = 0x" + hodnota.ToString("X"));
        }

        private static void AddCommand(uint adresa)
        {
            commands.Add("monitor memu32 0x" + adresa.ToString("X"));
        }

        public static uint ReadReg(uint port, uint reg)
        {
            IsError();
            uint adresa = port + reg;
            // The flag is cleared before sending, so a reply from an earlier read is not taken as
            // this one.
            receivedMsg = false;
            AddCommand(adresa);
            // This also sends every command queued before the read, so earlier queued writes reach
            // the target before the value is read.
            GdbClientWrite();
            // Spins with no delay or timeout until the output handler sees a read reply or sets an
            // error. IsError is the only other way out.
            while (!receivedMsg)
            {
                IsError();
            }
            receivedMsg = false;
            if (message.Contains("Failed"))
            {
                error = "Chyba čtení registru.";
                IsError();
            }
            // Assumes the reply ends with eight hex digits followed by one more character. It
            // takes the 8 characters before the last one.
            uint result = uint.Parse(message.Substring(message.Length - 9, 8), System.Globalization.NumberStyles.HexNumber);
            return result;
        }

        /* <Funkce pro volání ostatních funkcí ukončených prefixem Major.Gpio v Testech v Progalu(TestXX.RS)> */

        /// <summary>
        /// Funkce pro načtení Base Address ve vybraném procesoru,
        /// start JLinkGDbServerCL.exe a připojení GDB Clienta.
        /// </summary>
        /// <param name="cpuType">Vybraný procesor</param>
        public static void InitCpu(string cpuType, bool druhaGen = false)
        {
            // GetBaseInfo must run before InitCommands, because the commands use the Port
            // addresses. The server must be running before GdbClientWrite connects to it.
            IsError();
            GetBaseInfo(cpuType);
            StartGdbServer(cpuType);
            InitCommands(cpuType, druhaGen);
            GdbClientWrite();
        }

        /// <summary>
        /// Funkce pro změnu módu pinu.
        /// </summary>
        /// <param name="port">Označení portu.</param>
        /// <param name="pin">Pin, u kterého je požadavek na změnu módu.</param>
        /// <param name="mode">Mód z listu <see cref="Mode"/>.</param>
        public static void SetMode(uint port, int pin, uint mode)
        {
            IsError();
            // Each pin has a 4-bit field. Pins 0–7 are in MODEL and 8–15 in MODEH. For example,
            // pin 10 with mode 4 writes 0x400 to MODEH.
            uint targetRegister;
            if (pin >= 0 && pin <= 7)
                targetRegister = port + MODEL;
            else
                targetRegister = port + MODEH;
            uint targetValue;
            switch (pin)
            {
                case 0:
                case 8:
                    targetValue = mode;
                    break;
                case 1:
                case 9:
                    targetValue = mode << 4;
                    break;
                case 2:
                case 10:
                    targetValue = mode << 8;
                    break;
                case 3:
                case 11:
                    targetValue = mode << 12;
                    break;
                case 4:
                case 12:
                    targetValue = mode << 16;
                    break;
                case 5:
                case 13:
                    targetValue = mode << 20;
                    break;
                case 6:
                case 14:
                    targetValue = mode << 24;
                    break;
                case 7:
                case 15:
                    targetValue = mode << 28;
                    break;
                default:
                    targetValue = 0;
                    break;
            }
            // The other seven pins in the register keep their modes (read back first). A pin
            // outside 0–15 writes 0 to MODEH.
            if (pin >= 0 && pin <= 15) targetValue |= ReadReg(port, targetRegister - port) & ~(0xFu << ((pin % 8) * 4));
            AddCommand(targetRegister, targetValue);
        }

        /// <summary>
        /// Funkce pro nastavení/zrušení logické úrovně na daném pinu.
        /// </summary>
        /// <param name="port">Označení portu.</param>
        /// <param name="pin">Pin, na kterém se má nastavit/zrušit nastavení logické úrovně.</param>
        /// <param name="logickaUroven">Logická úroveň 1 nebo 0.</param>
        public static void DoutSetClr(uint port, int pin, bool logickaUroven)
        {
            IsError();
            // Read-modify-write keeps the other pins' output levels. The write is only queued and
            // needs GdbClientWrite to reach the target.
            uint result = ReadReg(port, DOUT);
            if (logickaUroven)
            {
                result |= (uint)1 << pin;
            }
            else
            {
                result &= ~((uint)1 << pin);
            }
            AddCommand(port + DOUT, result);
        }

        /// <summary>
        /// Zápis příkazů do proměnné commands a spuštění GdbClienta. Po dokončení zápisu je proměnná commands vymazána.
        /// </summary>
        public static void GdbClientWrite()
        {
            IsError();
            // Each call starts a new GDB client, attaches to the server on port 2331 and halts the
            // target before sending the queue. An empty queue throws.
            if (commands != null && !commands.Count().Equals(0))
            {
                using (Process process = new Process())
                {
                    /* <Inicializace GdbClienta> */
                    process.StartInfo.FileName = pathGdbClient;
                    process.StartInfo.UseShellExecute = false;
                    process.StartInfo.CreateNoWindow = true;
                    process.StartInfo.RedirectStandardInput = true;
                    process.StartInfo.RedirectStandardOutput = true;
                    process.Start();
                    StreamWriter sw = process.StandardInput;
                    sw.WriteLine("target remote localhost:2331");
                    sw.WriteLine("monitor halt");
                    /* </Inicializace GdbClienta> */

                    /* <Zápis všech příkazů pro GdbClienta> */
                    foreach (string command in commands)
                        sw.WriteLine(command);
                    /* </Zápis všech příkazů pro GdbClienta> */

                    sw.Close();
                    // Waits for the client to exit after stdin closes, so all commands have run
                    // before the queue is cleared.
                    process.WaitForExit();
                    process.Close();
                    commands = new List<string>();
                }
            }
            else
            {
                throw new Exception("Neexistuji prikazy k zapsani!");
            }

        }

        /// <summary>
        /// Funkce pro nastavení/zrušení logické úrovně na daném pinu.
        /// </summary>
        /// <param name="port">Označení portu.</param>
        /// <param name="pin">Pin, na kterém se má nastavit/zrušit nastavení logické úrovně.</param>
        /// <param name="logickaUroven">Logická úroveň 1 nebo 0.</param>
        public static void GdbClientWriteSingleCommand(uint port, int pin, bool logickaUroven)
        {
            IsError();
            DoutSetClr(port, pin, logickaUroven);
            GdbClientWrite();
        }

        /// <summary>
        /// Funkce pro ukončení JLinkGDBServerCL.exe
        /// </summary>
        public static void CloseGdbServer()
        {
            // Set first, so the server's closing output is not reported as an unexpected shutdown.
            shuttingDown = true;
            error = null;
            if (gdbServer != null && !gdbServer.HasExited)
            {
                try
                {
                    if (!gdbServer.CloseMainWindow())
                        gdbServer.Kill();
                    gdbServer.Dispose();
                    WriteLogFile();
                    gdbServer = null;
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Funkce pro vytvoření log.txt
        /// </summary>
        public static void WriteLogFile()
        {
            if (gdbServerLog != null && gdbServerLog.Count > 0)
            {
                File.WriteAllLines(pathLogFile, gdbServerLog.ToArray());
            }
            else
            {
                MessageBox.Show("gdbServerLog je prazdny");
            }
        }

        /// <summary>
        /// Funkce pro zjištění, zda se na vybraném pinu nachází logická úroveň 1 nebo 0.
        /// </summary>
        /// <param name="port">Označení portu.</param>
        /// <param name="pin">Pin, u kterého se má zjišťovat jeho logická úroveň.</param>
        /// <param name="reg">Registr, ze kterého se úroveň načítá. (výchozí je DIN)</param>
        /// <returns>1 nebo 0 </returns>
        public static uint ReadReg(uint port, int pin, uint reg = 28)
        {
            IsError();
            uint result = ReadReg(port, reg);

            /* <Načtení pinu> */
            result &= (uint)1 << pin;
            result >>= pin;
            /* </Načtení pinu> */
            return result == 0 ? (uint)0 : (uint)1;
        }

        /// <summary>
        /// Funkce pro nastavení základních hodnot v CMU.
        /// </summary>
        public static void SetupCMU()
        {
            uint oCMU_CTRL = 0x0, oCMU_WDOGCTRL = 0x174, oCMU_PCNTCTRL = 0x170, oCMU_HFPERCLKDIV = 0x38, oCMU_HFPERCLKEN0 = 0x60, oCMU_HFCORECLKEN0 = 0xB0;
            // The CMU registers are written at this fixed base plus offsets, whatever CPU was
            // initialised.
            uint baseAdress = (uint)1074675712;
            AddCommand(baseAdress + oCMU_CTRL, 3);
            AddCommand(baseAdress + oCMU_WDOGCTRL, 1);
            AddCommand(baseAdress + oCMU_PCNTCTRL, 1);
            AddCommand(baseAdress + oCMU_HFPERCLKDIV, 512);
            AddCommand(baseAdress + oCMU_HFPERCLKEN0, 256);
            AddCommand(baseAdress + oCMU_HFCORECLKEN0, 32);
            GdbClientWrite();
        }

        /// <summary>
        /// Funkce pro spuštěni nového bootloaderu v destičkách 1.0, kde není překreslen bootloader.
        /// </summary>
        /// <param name="cpuType">Vybraný procesor.</param>
        public static void BrokenBootloader(string cpuType)
        {
            uint testadress = (uint)266403840;
            StartGdbServer(cpuType);
            // The factory bootloader is loaded only when the word at testadress reads 0xFFFFFFFF.
            // Otherwise the server is just started and closed again.
            if (ReadReg(testadress, (uint)0x0).Equals(uint.MaxValue))
            {
                USBFLASHPROEFM.USBFlashProEFM.LoadFile(cpuType, Application.StartupPath + "\\GPIO\\" + "efm32gg11_FactoryBootloader.srec", testadress);
            }
            CloseGdbServer();
        }
        /* </Funkce pro volání ostatních funkcí ukončených prefixem Major.Gpio v Testech v Progalu(TestXX.RS)> */

        /// <summary>
        /// Funkce pro testování LED diody na destičce.
        /// </summary>
        /// <param name="lightOn">Logická hodnota pro rozsvícení LED diody.</param>
        public static void TestLed(bool lightOn)
        {
            // Sets the LED pin, pin 4 of port PF, and sends the command at once.
            GdbClientWriteSingleCommand(Port["PF"], 4, lightOn);
        }
    }
}
