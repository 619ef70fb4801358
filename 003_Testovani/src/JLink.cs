/*
 * Drives the GPIO and clock registers of a microcontroller target from a PC test program. Each
 * register write is queued as a "monitor memu32" command, and the queue is sent to the target
 * through a local GDB server and a gdb process. JLink resolves the programmer serial number and
 * the TCP ports, then locates the CPU's header files, which the static HeaderParser reads for base
 * addresses, register offsets and port layout. It also builds one GdbClient, which the GPIO and
 * CMU helpers share to queue their writes. Every flush starts the server if needed, runs gdb with
 * the queued commands and waits for the server's output handler to put a matching reply into the
 * static receivedMsg. A read is a flush of one read command whose reply text is parsed as hex, so
 * each read-modify-write takes at least two gdb sessions.
 */
using System;
using System.IO.Ports;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using System.Net.Sockets;
using System.Linq.Expressions;
using System.Security.Cryptography.X509Certificates;


using System.Management.Instrumentation;
using System.Runtime.CompilerServices;
using WAIT_MS_US;
using System.Globalization;

namespace Testovani
{
    /// <summary>
    /// Main class the test code uses for one target. The constructor fixes the serial number and
    /// the three TCP ports and wires up the helpers. InitCommands sets up every port of a supported
    /// board in one batch, and the other public methods change or read one pin or run a clock
    /// setup. Every public call ends with a flush on the shared GdbClient, so queued commands do
    /// not outlive the call that queued them unless that flush throws.
    /// </summary>
    public class JLink
    {
        /*  ARM-embedded dokumentation:
            EFM32G: https://www.silabs.com/documents/public/reference-manuals/EFM32G-RM.pdf
            EFM32GG: https://www.silabs.com/documents/public/reference-manuals/EFM32GG-RM.pdf
            https://www.silabs.com/documents/public/reference-manuals/EFM32LG-RM.pdf
        */

        #region GPIO

        private string Cpu { get; }
        private ELCORTYP ElcorTyp { get; }

        /// <summary>
        /// Last line from any server's output that mentions a read or a write. It is static, so
        /// every JLink instance and every server started here share it. GdbClient.Write clears it
        /// before each gdb run, the output handler fills it from the process's asynchronous read,
        /// and WriteWithAnswer polls it.
        /// </summary>
        protected static string receivedMsg = null;

        /// <summary>
        /// The single command queue and server connection. Gpio and Cmu receive this same object,
        /// so all their commands go to the one port chosen in the constructor.
        /// </summary>
        private GdbClient Client { get; }
        private GPIO Gpio { get; }
        private CMU Cmu { get; }
        /// <summary>
        /// Null or empty when neither the argument nor the configuration supplies a value; the
        /// server is then started with a bare USB selection instead of a numbered one.
        /// </summary>
        public string ProgrammerSerialNumber { get; }
        public int Port { get; }
        public int SWOPort { get; }
        public int TelnetPort { get; }
        /// <summary> Načtena z konfigurace </summary>
        public static string ConfiguredSerialNumber { get; set; } = null;
        /// <summary> Načtena z konfigurace </summary>
        public static int ConfiguredPort { get; set; } = 0;
        /// <summary> Načtena z konfigurace </summary>
        public static int ConfiguredSWOPort { get; set; } = 0;
        /// <summary> Načtena z konfigurace </summary>
        public static int ConfiguredTelnetPort { get; set; } = 0;
        /// <summary> Pokud konfigurační soubor existuje, tak je nutné, aby byl vyplněn SerialNumber </summary>
        public static bool ConfigExists { get; set; } = false;
        /// <summary>
        /// Vytvořte nový objekt pro práci s GPIO 
        /// </summary>
        /// <param name="programmerSN">Sériové číslo programátoru (pokud není zadáno, použije se konfigurace)</param>
        /// <param name="cpuType">Typ procesoru: Testy.GetCpuName()</param>
        /// <param name="port">JLink port (default = 2331)</param>
        public JLink(string cpuType, ELCORTYP elTyp, string programmerSN = null, int port = 0)
        {
            // Priorita: parametr > konfigurace > automaticky
            if (!string.IsNullOrEmpty(programmerSN))
            {
                // Použij explicitně zadaný parametr (pokud je neprázdný)
                ProgrammerSerialNumber = programmerSN;
            }
            else
            {
                // Pokud konfigurace existuje, musí být SerialNumber vyplněn
                if (ConfigExists && string.IsNullOrEmpty(ConfiguredSerialNumber))
                {
                    // An existing configuration must name the programmer. Only when no
                    // configuration exists may the serial number stay empty and fall back to
                    // automatic selection.
                    throw new InvalidOperationException("Konfigurační soubor existuje, ale JLink SerialNumber není zadáno nebo je prázdné. Buď zadejte SerialNumber v konfiguračním souboru [JLink] -> SerialNumber, nebo odstraňte/přejmenujte konfigurační soubor pro automatické připojení.");
                }
                
                // Načti z konfigurace
                ProgrammerSerialNumber = ConfiguredSerialNumber;
            }

            // Same priority as for the serial number: a positive argument wins, then a positive
            // configured port, then 2331. Zero or a negative value counts as not given.
            if (port > 0)
            {
                // Použij explicitně zadaný port
                Port = port;
            }
            else if (ConfiguredPort > 0)
            {
                // Použij port z konfigurace
                Port = ConfiguredPort;
            }
            else
            {
                // Default port
                Port = 2331;
            }

            // Unless configured, the SWO and Telnet ports follow the GDB port directly. With all
            // defaults they are 2331, 2332 and 2333; with port 2400 passed in they become 2401 and
            // 2402. With derived ports, two instances whose GDB ports are less than three apart
            // would share a port.
            SWOPort = ConfiguredSWOPort > 0 ? ConfiguredSWOPort : Port + 1;
            TelnetPort = ConfiguredTelnetPort > 0 ? ConfiguredTelnetPort : Port + 2;
            // Removes the log left by an earlier run on the same port, so the log holds only this
            // session's server output; GdbServer.LogAppend recreates the file on the first line.
            GdbServer.LogDelete(Port);
            Cpu = cpuType;
            ElcorTyp = elTyp;
            // Must run before GPIO and CMU are built, because their constructors read the header
            // paths this call stores in HeaderParser's static fields. It throws if the GPIO
            // subfolder named after the CPU type under the startup path is missing or lacks one of
            // the three header kinds.
            HeaderParser.DefineHeaders(Application.StartupPath + @"\GPIO\" + Cpu);
            // Only stores the settings. No process starts here; the GDB server is launched on the
            // first flush.
            Client = new GdbClient(cpuType, ProgrammerSerialNumber, Port, SWOPort, TelnetPort);
            Gpio = new GPIO(Client);
            // CMU chooses its register names from the CPU type, so an unlisted CPU leaves its
            // Registers map null.
            Cmu = new CMU(Client, cpuType, ElcorTyp);
        }

        /// <summary> Nastaví GPIO na adaptéru v závislosti na verzi ELC-1998 </summary>
        public void InitCommands()
        {
            // Queues the whole pin setup for the board and sends it in one gdb session at the end,
            // instead of one session per register. For a CPU and board pair not listed below,
            // nothing is queued.
            Testy.MonitorPrint("\r\nStart JLink InitCommands");

            // Port addresses and register offsets come from the parsed headers. Each lookup throws
            // KeyNotFoundException if the header gave fewer than six ports or lacks one of these
            // register names, even when the board branch below would not use it.
            uint addrPortA = Gpio.Ports["PA"];
            uint addrPortB = Gpio.Ports["PB"];
            uint addrPortC = Gpio.Ports["PC"];
            uint addrPortD = Gpio.Ports["PD"];
            uint addrPortE = Gpio.Ports["PE"];
            uint addrPortF = Gpio.Ports["PF"];
            uint regModel = Gpio.Registers["MODEL"];
            uint regModeh = Gpio.Registers["MODEH"];
            uint regDOUT = Gpio.Registers["DOUT"];
            // The branch is chosen by exact CPU type string, then by board type. Each supported
            // pair writes one fixed register first, then writes MODEL, MODEH and DOUT for ports A
            // to F in turn. These are whole-register values that replace every pin's setting
            // rather than merging with the current contents.
            switch (Cpu)
            {
                case "EFM32GG280F1024":
                    if (ElcorTyp == ELCORTYP.ELCORplus)
                    {
                        // Queued ahead of the port writes, so it runs first within the same gdb
                        // session.
                        Client.WrCommand(0x400C8044, 8192);

                        //PortA
                        Client.WrCommand(addrPortA + regModel, 289685913); // PA_MODEL
                        Client.WrCommand(addrPortA + regModeh, 1145127956); // PA_MODEH
                        Client.WrCommand(addrPortA + regDOUT, 6887); // PA_DOUT
                                                                        //PortB
                        Client.WrCommand(addrPortB + regModel, 71517252); // PB_MODEL
                        Client.WrCommand(addrPortB + regModeh, 627776); // PB_MODEH
                        Client.WrCommand(addrPortB + regDOUT, 6169); // PB_DOUT
                                                                        //PortC
                        Client.WrCommand(addrPortC + regModel, 2433827857); // PC_MODEL
                        Client.WrCommand(addrPortC + regModeh, 338971025); // PC_MODEH
                        Client.WrCommand(addrPortC + regDOUT, 45427); // PC_DOUT
                                                                        //PortD
                        Client.WrCommand(addrPortD + regModel, 1142178868); // PD_MODEL
                        Client.WrCommand(addrPortD + regModeh, 213825); // PD_MODEH
                        Client.WrCommand(addrPortD + regDOUT, 6507); // PD_DOUT
                                                                        //PortE
                        Client.WrCommand(addrPortE + regModel, 1234453556); // PE_MODEL
                        Client.WrCommand(addrPortE + regModeh, 872682513); // PE_MODEH
                        Client.WrCommand(addrPortE + regDOUT, 35588); // PE_DOUT
                                                                        //PortF
                        Client.WrCommand(addrPortF + regModel, 1142165504); // PF_MODEL
                        Client.WrCommand(addrPortF + regModeh, 68); // PF_MODEH
                        Client.WrCommand(addrPortF + regDOUT, 232); // PF_DOUT
                    }
                    break;
                
                // This chip has four board variants, each with its own register values. The
                // ELCORplus values match the EFM32GG280F1024 ELCORplus branch except for the first
                // write.
                case "EFM32GG11B320F2048":
                    if (ElcorTyp == ELCORTYP.ELCORplus) // Verze m-ELCORplus
                    {
                        Client.WrCommand(0x400E40B0, 32);

                        //PortA
                        Client.WrCommand(addrPortA + regModel, 289685913); // PA_MODEL
                        Client.WrCommand(addrPortA + regModeh, 1145127956); // PA_MODEH
                        Client.WrCommand(addrPortA + regDOUT, 6887); // PA_DOUT
                                                                        //PortB
                        Client.WrCommand(addrPortB + regModel, 71517252); // PB_MODEL
                        Client.WrCommand(addrPortB + regModeh, 627776); // PB_MODEH
                        Client.WrCommand(addrPortB + regDOUT, 6169); // PB_DOUT
                                                                        //PortC
                        Client.WrCommand(addrPortC + regModel, 2433827857); // PC_MODEL
                        Client.WrCommand(addrPortC + regModeh, 338971025); // PC_MODEH
                        Client.WrCommand(addrPortC + regDOUT, 45427); // PC_DOUT
                                                                        //PortD
                        Client.WrCommand(addrPortD + regModel, 1142178868); // PD_MODEL
                        Client.WrCommand(addrPortD + regModeh, 213825); // PD_MODEH
                        Client.WrCommand(addrPortD + regDOUT, 6507); // PD_DOUT
                                                                        //PortE
                        Client.WrCommand(addrPortE + regModel, 1234453556); // PE_MODEL
                        Client.WrCommand(addrPortE + regModeh, 872682513); // PE_MODEH
                        Client.WrCommand(addrPortE + regDOUT, 35588); // PE_DOUT
                                                                        //PortF
                        Client.WrCommand(addrPortF + regModel, 1142165504); // PF_MODEL
                        Client.WrCommand(addrPortF + regModeh, 68); // PF_MODEH
                        Client.WrCommand(addrPortF + regDOUT, 232); // PF_DOUT
                    }
                    else if (ElcorTyp == ELCORTYP.ELCORlite ) // Verze m-ELCORlite
                    {
                        Client.WrCommand(0x400E40B0, 32);

                        //PortA
                        Client.WrCommand(addrPortA + regModel, 289685577); // PA_MODEL
                        Client.WrCommand(addrPortA + regModeh, 322978820); // PA_MODEH
                        Client.WrCommand(addrPortA + regDOUT, 58592); // PA_DOUT
                                                                    //PortB
                        Client.WrCommand(addrPortB + regModel, 340017204); // PB_MODEL
                        Client.WrCommand(addrPortB + regModeh, 300096); // PB_MODEH
                        Client.WrCommand(addrPortB + regDOUT, 6347); // PB_DOUT
                                                                    //PortC
                        Client.WrCommand(addrPortC + regModel, 68240401); // PC_MODEL
                        Client.WrCommand(addrPortC + regModeh, 70522000); // PC_MODEH
                        Client.WrCommand(addrPortC + regDOUT, 10291); // PC_DOUT
                                                                    //PortD
                        Client.WrCommand(addrPortD + regModel, 1141982260); // PD_MODEL
                        Client.WrCommand(addrPortD + regModeh, 200769); // PD_MODEH
                        Client.WrCommand(addrPortD + regDOUT, 6522); // PD_DOUT
                                                                    //PortE
                        Client.WrCommand(addrPortE + regModel, 1127483668); // PE_MODEL
                        Client.WrCommand(addrPortE + regModeh, 340005953); // PE_MODEH
                        Client.WrCommand(addrPortE + regDOUT, 51555); // PE_DOUT
                                                                    //PortF
                        Client.WrCommand(addrPortF + regModel, 1142525952); // PF_MODEL
                        Client.WrCommand(addrPortF + regModeh, 65); // PF_MODEH
                        Client.WrCommand(addrPortF + regDOUT, 376); // PF_DOUT
                    }
                    else if (ELCORTYP.ULTRAlite == ElcorTyp) // Verze m-ULTRAlite
                    {
                        Client.WrCommand(0x400E40B0, 32);

                        //PortA
                        Client.WrCommand(addrPortA + regModel, 73); // PA_MODEL
                        Client.WrCommand(addrPortA + regModeh, 268715012); // PA_MODEH
                        Client.WrCommand(addrPortA + regDOUT, 1024); // PA_DOUT
                                                                    //PortB
                        Client.WrCommand(addrPortB + regModel, 268714036); // PB_MODEL
                        Client.WrCommand(addrPortB + regModeh, 300096); // PB_MODEH
                        Client.WrCommand(addrPortB + regDOUT, 6155); // PB_DOUT
                                                                    //PortC
                        Client.WrCommand(addrPortC + regModel, 67174417); // PC_MODEL
                        Client.WrCommand(addrPortC + regModeh, 70456464); // PC_MODEH
                        Client.WrCommand(addrPortC + regDOUT, 4096); // PC_DOUT
                                                                    //PortD
                        Client.WrCommand(addrPortD + regModel, 1131572); // PD_MODEL
                        Client.WrCommand(addrPortD + regModeh, 196657); // PD_MODEH
                        Client.WrCommand(addrPortD + regDOUT, 4106); // PD_DOUT
                                                                    //PortE
                        Client.WrCommand(addrPortE + regModel, 1127483668); // PE_MODEL
                        Client.WrCommand(addrPortE + regModeh, 4461632); // PE_MODEH
                        Client.WrCommand(addrPortE + regDOUT, 97); // PE_DOUT
                                                                    //PortF
                        Client.WrCommand(addrPortF + regModel, 1142525952); // PF_MODEL
                        Client.WrCommand(addrPortF + regModeh, 65); // PF_MODEH
                        Client.WrCommand(addrPortF + regDOUT, 24); // PF_DOUT
                    }
                    else if (ELCORTYP.pico2 == ElcorTyp) // Verze m-pico2
                    {
                        Client.WrCommand(0x400C8044, 8192);

                        //PortA
                        Client.WrCommand(addrPortA + regModel, 20971520); // PA_MODEL
                        Client.WrCommand(addrPortA + regModeh, 17476); // PA_MODEH
                        Client.WrCommand(addrPortA + regDOUT, 1056); // PA_DOUT
                                                                    //PortB
                        Client.WrCommand(addrPortB + regModel, 1073741876); // PB_MODEL
                        Client.WrCommand(addrPortB + regModeh, 299329); // PB_MODEH
                        Client.WrCommand(addrPortB + regDOUT, 6659); // PB_DOUT
                                                                    //PortC
                        Client.WrCommand(addrPortC + regModel, 2483093521); // PC_MODEL
                        Client.WrCommand(addrPortC + regModeh, 12432); // PC_MODEH
                        Client.WrCommand(addrPortC + regDOUT, 2048); // PC_DOUT
                                                                    //PortD
                        Client.WrCommand(addrPortD + regModel, 1140851764); // PD_MODEL
                        Client.WrCommand(addrPortD + regModeh, 201792); // PD_MODEH
                        Client.WrCommand(addrPortD + regDOUT, 5314); // PD_DOUT
                                                                    //PortE
                        Client.WrCommand(addrPortE + regModel, 1127500032); // PE_MODEL
                        Client.WrCommand(addrPortE + regModeh, 336860160); // PE_MODEH
                        Client.WrCommand(addrPortE + regDOUT, 104); // PE_DOUT
                                                                    //PortF
                        Client.WrCommand(addrPortF + regModel, 1073741824); // PF_MODEL
                        Client.WrCommand(addrPortF + regModeh, 68); // PF_MODEH
                        Client.WrCommand(addrPortF + regDOUT, 0); // PF_DOUT
                    }
                    
                    break;

                // Two board variants; any other board type on this chip queues nothing.
                case "EFM32GG330F1024":
                    if (ELCORTYP.picoELCOR2 == ElcorTyp ) // verze picoELCOR2 
                    {
                        Client.WrCommand(0x400C8044, 8192);

                        //PortA
                        Client.WrCommand(addrPortA + regModel, 70533440); // PA_MODEL
                        Client.WrCommand(addrPortA + regModeh, 1073742643); // PA_MODEH
                        Client.WrCommand(addrPortA + regDOUT, 1892); // PA_DOUT
                                                                        //PortB
                        Client.WrCommand(addrPortB + regModel, 1073741824); // PB_MODEL
                        Client.WrCommand(addrPortB + regModeh, 299009); // PB_MODEH
                        Client.WrCommand(addrPortB + regDOUT, 6400); // PB_DOUT
                                                                        //PortC
                        Client.WrCommand(addrPortC + regModel, 338760721); // PC_MODEL
                        Client.WrCommand(addrPortC + regModeh, 17561); // PC_MODEH
                        Client.WrCommand(addrPortC + regDOUT, 2303); // PC_DOUT
                                                                        //PortD
                        Client.WrCommand(addrPortD + regModel, 1141969988); // PD_MODEL
                        Client.WrCommand(addrPortD + regModeh, 1); // PD_MODEH
                        Client.WrCommand(addrPortD + regDOUT, 506); // PD_DOUT
                                                                        //PortE
                        Client.WrCommand(addrPortE + regModel, 0); // PE_MODEL
                        Client.WrCommand(addrPortE + regModeh, 340005955); // PE_MODEH
                        Client.WrCommand(addrPortE + regDOUT, 35072); // PE_DOUT
                                                                        //PortF
                        Client.WrCommand(addrPortF + regModel, 0); // PF_MODEL
                        Client.WrCommand(addrPortF + regModeh, 279552); // PF_MODEH
                        Client.WrCommand(addrPortF + regDOUT, 0); // PF_DOUT
                    }
                    else if (ELCORTYP.EXT2 == ElcorTyp ) //  verze EXT2
                    {
                        Client.WrCommand(0x400C8044, 8192);

                        //PortA
                        Client.WrCommand(addrPortA + regModel, 16384); // PA_MODEL
                        Client.WrCommand(addrPortA + regModeh, 64); // PA_MODEH
                        Client.WrCommand(addrPortA + regDOUT, 8); // PA_DOUT
                                                                    //PortB
                        Client.WrCommand(addrPortB + regModel, 0); // PB_MODEL
                        Client.WrCommand(addrPortB + regModeh, 0); // PB_MODEH
                        Client.WrCommand(addrPortB + regDOUT, 0); // PB_DOUT
                                                                    //PortC
                        Client.WrCommand(addrPortC + regModel, 272); // PC_MODEL
                        Client.WrCommand(addrPortC + regModeh, 16); // PC_MODEH
                        Client.WrCommand(addrPortC + regDOUT, 518); // PC_DOUT
                                                                    //PortD
                        Client.WrCommand(addrPortD + regModel, 1075068928); // PD_MODEL
                        Client.WrCommand(addrPortD + regModeh, 0); // PD_MODEH
                        Client.WrCommand(addrPortD + regDOUT, 176); // PD_DOUT
                                                                    //PortE
                        Client.WrCommand(addrPortE + regModel, 0); // PE_MODEL
                        Client.WrCommand(addrPortE + regModeh, 67372032); // PE_MODEH
                        Client.WrCommand(addrPortE + regDOUT, 0); // PE_DOUT
                                                                    //PortF
                        Client.WrCommand(addrPortF + regModel, 4194304); // PF_MODEL
                        Client.WrCommand(addrPortF + regModeh, 267264); // PF_MODEH
                        Client.WrCommand(addrPortF + regDOUT, 2048); // PF_DOUT
                    }
                    break;

                    // Only the ELCORlite2 board has a setup on this chip.
                    case "EFM32GG380F1024":
                        if (ELCORTYP.ELCORlite2 == ElcorTyp ) // verze m-ELCORlite2
                        {
                            Client.WrCommand(0x400C8044, 8192);

                            //PortA
                            Client.WrCommand(addrPortA + regModel, 289407049); // PA_MODEL
                            Client.WrCommand(addrPortA + regModeh, 4211780); // PA_MODEH
                            Client.WrCommand(addrPortA + regDOUT, 1248); // PA_DOUT
                                                                        //PortB
                            Client.WrCommand(addrPortB + regModel, 1140851764); // PB_MODEL
                            Client.WrCommand(addrPortB + regModeh, 627008); // PB_MODEH
                            Client.WrCommand(addrPortB + regDOUT, 7683); // PB_DOUT
                                                                        //PortC
                            Client.WrCommand(addrPortC + regModel, 2484142097); // PC_MODEL
                            Client.WrCommand(addrPortC + regModeh, 4240); // PC_MODEH
                            Client.WrCommand(addrPortC + regDOUT, 2099); // PC_DOUT
                                                                        //PortD
                            Client.WrCommand(addrPortD + regModel, 68228148); // PD_MODEL
                            Client.WrCommand(addrPortD + regModeh, 5184); // PD_MODEH
                            Client.WrCommand(addrPortD + regDOUT, 3194); // PD_DOUT
                                                                        //PortE
                            Client.WrCommand(addrPortE + regModel, 1127500052); // PE_MODEL
                            Client.WrCommand(addrPortE + regModeh, 873731137); // PE_MODEH
                            Client.WrCommand(addrPortE + regDOUT, 10595); // PE_DOUT
                                                                        //PortF
                            Client.WrCommand(addrPortF + regModel, 1140850688); // PF_MODEL
                            Client.WrCommand(addrPortF + regModeh, 68); // PF_MODEH
                            Client.WrCommand(addrPortF + regDOUT, 64); // PF_DOUT
                        }
                    break;

                    // Only the indexer board has a setup on this chip. CMU has no register list
                    // for this CPU, and both clock setup calls return without sending anything for
                    // it.
                    case "EFM32LG230F256":
                        if (ELCORTYP.indexer == ElcorTyp ) // verze indexer
                        {
                            Client.WrCommand(0x400C8044, 8192);

                            //PortA
                            Client.WrCommand(addrPortA + regModel, 16384); // PA_MODEL
                            Client.WrCommand(addrPortA + regModeh, 16384); // PA_MODEH
                            Client.WrCommand(addrPortA + regDOUT, 8); // PA_DOUT
                                                                        //PortB
                            Client.WrCommand(addrPortB + regModel, 16384); // PB_MODEL
                            Client.WrCommand(addrPortB + regModeh, 0); // PB_MODEH
                            Client.WrCommand(addrPortB + regDOUT, 0); // PB_DOUT
                                                                        //PortC
                            Client.WrCommand(addrPortC + regModel, 272); // PC_MODEL
                            Client.WrCommand(addrPortC + regModeh, 1); // PC_MODEH
                            Client.WrCommand(addrPortC + regDOUT, 262); // PC_DOUT
                                                                        //PortD
                            Client.WrCommand(addrPortD + regModel, 1075052544); // PD_MODEL
                            Client.WrCommand(addrPortD + regModeh, 0); // PD_MODEH
                            Client.WrCommand(addrPortD + regDOUT, 176); // PD_DOUT
                                                                        //PortE
                            Client.WrCommand(addrPortE + regModel, 0); // PE_MODEL
                            Client.WrCommand(addrPortE + regModeh, 1024); // PE_MODEH
                            Client.WrCommand(addrPortE + regDOUT, 0); // PE_DOUT
                                                                        //PortF
                            Client.WrCommand(addrPortF + regModel, 262144); // PF_MODEL
                            Client.WrCommand(addrPortF + regModeh, 0); // PF_MODEH
                            Client.WrCommand(addrPortF + regDOUT, 0); // PF_DOUT
                        }
                    break;
            }
            // Flushes the batch and requires the server to report a write. An exception here means
            // no write reply was accepted within the retry loop.
            Client.WriteWithAnswer(false);
        }

        /// <summary>
        /// Delegates to CMU.SetupClk. Which clock registers are written depends on both CPU and
        /// board type, and an unsupported CPU sends nothing.
        /// </summary>
        public void SetupCmuClk()
        {
            Testy.MonitorPrint("\r\nStart JLink SetupCmuClk");
            Cmu.SetupClk();
        }

        /// <summary>
        /// Runs CMU.SetupClkHF. That method writes for EFM32GG330F1024 and EFM32GG380F1024 whatever
        /// the board, and on EFM32GG11B320F2048 and EFM32GG280F1024 only for pico2 boards.
        /// </summary>
        public void SetupCmuClkHF()
        {
            Testy.MonitorPrint("\r\nStart JLink SetupCmuDbg");
            Cmu.SetupClkHF();
        }

        /// <summary>
        /// Nastaví mod pinu
        /// </summary>
        /// <param name="port">ID portu (A, B, C, ..)</param>
        /// <param name="pin">Číslo pinu od 0 do FMC_MAX_PORT_PIN_INDEX</param>
        /// <param name="mode">Mod pinu pomoci stringu (Disable, Input_STD, Input_PUP, Input_PDN, PushPull, PushPull_DS, OpenCollector, OpenCollector_DS)</param>
        public void SetMode(string port, int pin, string mode)
        {
            Testy.MonitorPrint(string.Format("\r\nStart JLink SetMode({0},{1},{2})", port, pin, mode));
            // Both lookups use dictionaries, so the port must be a key built as "P" plus a letter,
            // such as "PA", and the mode must be one of the names in GPIO.Mode. An unknown string
            // throws KeyNotFoundException before anything is sent.
            Gpio.SetMode(Gpio.Ports[port], pin, Gpio.Mode[mode]);
        }

        /// <summary>
        /// Nastaví úroveň na pinu
        /// </summary>
        /// <param name="port">ID portu (A, B, C, ..)</param>
        /// <param name="pin">Číslo pinu od 0 do FMC_MAX_PORT_PIN_INDEX</param>
        /// <param name="value">true = 1(HIGH), false = 0(LOW)</param>
        public void SetValue(string port, int pin, bool value)
        {
            Testy.MonitorPrint(string.Format("\r\nStart JLink SetValue({0},{1},{2})", port, pin, value));
            // Read-modify-write of the port's DOUT register, so the other pins keep their levels.
            // It costs one read session and one write session.
            Gpio.DoutSetClr(Gpio.Ports[port], pin, value);
        }

        /// <summary>
        /// Přečte hodnotu na pinu
        /// </summary>
        /// <param name="port">ID portu (A, B, C, ..)</param>
        /// <param name="pin">Číslo pinu od 0 do FMC_MAX_PORT_PIN_INDEX</param>
        /// <returns>0 až 1</returns>
        public uint ReadPin(string port, int pin)
        {
            Testy.MonitorPrint(string.Format("\r\nStart JLink ReadPin({0},{1})", port, pin));
            // Reads the whole DIN register of the port and reduces it to the requested bit,
            // returning 0 or 1.
            return Client.ReadPin(Gpio.Ports[port] + Gpio.Registers["DIN"], pin);
        }

        #endregion

        /// <summary>
        /// Shared delay helper, used for the server start-up pause and for polling receivedMsg.
        /// </summary>
        public static WAIT_MS_US.Wait wait = new Wait();

        /// <summary>
        /// Common fields of the register helpers. The setters are protected, so only the
        /// constructors of GPIO and CMU fill them; GPIO leaves Cpu and ElcorTyp unset.
        /// </summary>
        private class Periphery
        {
            public string Cpu { get; protected set; }
            public ELCORTYP ElcorTyp { get; protected set; }
            public uint BaseAddress { get; protected set; }
            public Dictionary<string, uint> Registers { get; protected set; }
            public GdbClient Client { get; protected set; }
            
        }

        /// <summary>
        /// Resolves GPIO port addresses and register offsets from the headers and changes single
        /// pins as read-modify-write sequences on the shared client.
        /// </summary>
        private class GPIO : Periphery
        {
            public Dictionary<string, uint> Ports { get; }
            /// <summary>
            /// Maps mode names to the 4-bit values written into a pin's field of MODEL or MODEH;
            /// SetMode shifts each value into place.
            /// </summary>
            public Dictionary<string, uint> Mode = new Dictionary<string, uint>
            {
                {"Disable", 0 },
                {"Input_STD", 1 },
                {"Input_PUP", 3 },
                {"Input_PDN", 3 },
                {"PushPull", 4 },
                {"PushPull_DS", 5 },
                {"OpenCollector", 9 },
                {"OpenCollector_DS", 13 }
            };

            public GPIO(GdbClient client)
            {
                // The GPIO base address from the main header is the address of port A;
                // ParseGpioPortAddress adds one port stride per letter to it.
                BaseAddress = HeaderParser.ParseBaseAddr(HeaderParser.path1, "GPIO");
                // Offsets are byte offsets inside one port's register block, four bytes per 32-bit
                // word counted in the GPIO_P struct. They are added to a port address, not to the
                // GPIO base.
                Registers = HeaderParser.ParseStructRegs(HeaderParser.path2, "GPIO_P", new string[] { "CTRL", "MODEL", "MODEH", "DOUT", "DIN" }, out uint regCount);
                Ports = HeaderParser.ParseGpioPortAddress(HeaderParser.path3, HeaderParser.path2, BaseAddress);
                Client = client;
            }

            /// <param name="port"> Base Address port </param>
            /// <param name="logicLevel">true = 1(HIGH), false = 0(LOW)</param>
            /// <param name="pin">Číslo pinu od 0 do FMC_MAX_PORT_PIN_INDEX</param>
            public void DoutSetClr(uint port, int pin, bool logicLevel)
            {
                // ReadReg flushes its own read session, so the current value is fetched before the
                // write is queued; the write then goes out in a second session.
                uint regDoutAddress = port + Registers["DOUT"];
                uint dout = Client.ReadReg(regDoutAddress);
                // Example: DOUT holding 0x0F becomes 0x1F when pin 4 is set high, and 0x0E when
                // pin 0 is set low.
                if (logicLevel) dout |= (uint)(1 << pin);
                else dout &= ~(uint)(1 << pin);

                Client.WrCommand(regDoutAddress, dout);
                Client.WriteWithAnswer(false);
            }

            /// <summary> Sets mode of GPIO pin </summary>
            /// <param name="port"> GPIO port </param>
            /// <param name="pin"> GPIO port pin (0-15) </param>
            /// <param name="mode"> Pin mode to set </param>
            public void SetMode(uint port, int pin, uint mode)
            {
                // Pins 0 to 7 live in MODEL and pins 8 to 15 in MODEH, four bits per pin. Pin n
                // therefore uses bits (n % 8) * 4 up to (n % 8) * 4 + 3 of its register.
                uint modeRegAddress;
                if (pin >= 0 && pin <= 7) modeRegAddress = port + Registers["MODEL"];
                else modeRegAddress = port + Registers["MODEH"];
                uint value;
                // Shifts the mode into the pin's 4-bit field. Paired cases such as 2 and 10 share
                // a shift because they are the same position in different registers.
                switch (pin)
                {
                    case 0:
                    case 8:
                        value = mode;
                        break;
                    case 1:
                    case 9:
                        value = mode << 4;
                        break;
                    case 2:
                    case 10:
                        value = mode << 8;
                        break;
                    case 3:
                    case 11:
                        value = mode << 12;
                        break;
                    case 4:
                    case 12:
                        value = mode << 16;
                        break;
                    case 5:
                    case 13:
                        value = mode << 20;
                        break;
                    case 6:
                    case 14:
                        value = mode << 24;
                        break;
                    case 7:
                    case 15:
                        value = mode << 28;
                        break;
                    default:
                        value = 0;
                        break;
                }
                // Reading flushes a session before the write is queued. Any commands already
                // waiting on the client go out in that same session.
                uint current = Client.ReadReg(modeRegAddress);
                // Clears only the target pin's field in the current value and keeps the rest. For
                // example, pin 10 with mode 4 and MODEH at 0x12345678 gives 0x400 | 0x12345078 =
                // 0x12345478.
                if (pin >= 0 && pin <= 15) value |= current & ~(0xFu << ((pin % 8) * 4));
                Client.WrCommand(modeRegAddress, value);
                Client.WriteWithAnswer(false);
            }
        }

        /// <summary>
        /// Queues clock setup writes whose register names, values and bit offsets depend on the CPU
        /// type and, for some CPUs, on the board type.
        /// </summary>
        private class CMU : Periphery
        {
            public CMU(GdbClient client, string cpuType, ELCORTYP elTyp)
            {
                Cpu = cpuType;
                ElcorTyp = elTyp;
                BaseAddress = HeaderParser.ParseBaseAddr(HeaderParser.path1, "CMU");
                Client = client;
                uint regCount;
                // EFM32GG11B320F2048 gets its own list of names, and the three other EFM32GG CPUs
                // share one list. Only listed names get offsets, so a setup step using another
                // name throws KeyNotFoundException, and any other CPU leaves Registers null.
                switch (Cpu)
                {
                    case "EFM32GG11B320F2048":
                        Registers = HeaderParser.ParseStructRegs(HeaderParser.path1, "CMU", new string[] { "CTRL", "ROUTELOC0", "ROUTEPEN", "LFXOCTRL", "OSCENCMD", "HFBUSCLKEN0", "HFCLKSEL", "HFPRESC", "HFEXPPRESC" }, out regCount);
                        break;
                    case "EFM32GG280F1024":
                    case "EFM32GG330F1024":
                    case "EFM32GG380F1024":
                        Registers = HeaderParser.ParseStructRegs(HeaderParser.path1, "CMU", new string[] { "CTRL", "ROUTE", "OSCENCMD", "HFPERCLKEN0", "CMD" }, out regCount);
                        break;
                }
            }

            /// <summary>
            /// Each write goes through the three-argument WrCommand, which shifts the value left by
            /// the given bit offset before queueing. For example, the first EFM32GG280F1024 write
            /// puts 6145 &lt;&lt; 12 = 0x1801000 at the CMU base, the register at offset 0.
            /// </summary>
            public void SetupClk()
            {
                switch (Cpu)
                {
                    case "EFM32GG11B320F2048":
                        // On this CPU the board type picks the write sequence. A board type not
                        // listed queues nothing, but the flush after the switch still runs.
                        if (ElcorTyp == ELCORTYP.ELCORplus)
                        {
                            //Clocks
                            Client.WrCommand(BaseAddress, 3, 5);
                            Client.WrCommand(BaseAddress + Registers["ROUTEPEN"], 1, 1);
                            Client.WrCommand(BaseAddress + Registers["LFXOCTRL"], 2, 8);
                            Client.WrCommand(BaseAddress + Registers["OSCENCMD"], 1, 8);
                            Client.WrCommand(BaseAddress + Registers["HFBUSCLKEN0"], 1, 5);
                        }
                        else if (ElcorTyp == ELCORTYP.ELCORlite)
                        {
                            //Clocks
                            Client.WrCommand(BaseAddress, 3, 5); //Use CLOCKCONTROL register to enable clock.
                            Client.WrCommand(BaseAddress + Registers["ROUTEPEN"], 1, 1); //Enables LFXO pins.
                            Client.WrCommand(BaseAddress + Registers["LFXOCTRL"], 2, 8); //Sets the LFXO to use a 32.768kHz reference.
                            Client.WrCommand(BaseAddress + Registers["OSCENCMD"], 1, 8); //Enables the Low Frequency Crystal Oscillator as the SW selectable LFB clock source
                            Client.WrCommand(BaseAddress + Registers["HFBUSCLKEN0"], 1, 5); //Enable the High Frequency bus Low Energy Peripheral clock.
                        }
                        else if (ElcorTyp == ELCORTYP.ULTRAlite)
                        {
                            //Clocks
                            Client.WrCommand(BaseAddress, 3, 0); //Use CLOCKCONTROL register to enable clock.
                            // ULTRAlite also writes ROUTELOC0, and it uses offset 0 for the base
                            // register, ROUTELOC0 and ROUTEPEN, so 3, 5 and 1 land in the lowest
                            // bits.
                            Client.WrCommand(BaseAddress + Registers["ROUTELOC0"], 5, 0); //Enables LFXO pins.
                            Client.WrCommand(BaseAddress + Registers["ROUTEPEN"], 1, 0); //Enables LFXO pins.
                            Client.WrCommand(BaseAddress + Registers["LFXOCTRL"], 2, 8); //Sets the LFXO to use a 32.768kHz reference.
                            Client.WrCommand(BaseAddress + Registers["OSCENCMD"], 1, 8); //Enables the Low Frequency Crystal Oscillator as the SW selectable LFB clock source
                            Client.WrCommand(BaseAddress + Registers["HFBUSCLKEN0"], 1, 5); //Enable the High Frequency bus Low Energy Peripheral clock.
                        }
                        else if (ELCORTYP.pico2 == ElcorTyp)
                        {
                            //Clocks
                            Client.WrCommand(BaseAddress, 3, 5); //Use CLOCKCONTROL register to enable clock.
                            Client.WrCommand(BaseAddress + Registers["ROUTEPEN"], 1, 1); //Enables LFXO pins.
                            Client.WrCommand(BaseAddress + Registers["ROUTELOC0"], 2, 8); //Enables LFXO pins.
                            Client.WrCommand(BaseAddress + Registers["LFXOCTRL"], 2, 8); //Sets the LFXO to use a 32.768kHz reference.
                            Client.WrCommand(BaseAddress + Registers["OSCENCMD"], 1, 8); //Enables the Low Frequency Crystal Oscillator as the SW selectable LFB clock source
                            Client.WrCommand(BaseAddress + Registers["HFBUSCLKEN0"], 1, 5); //Enable the High Frequency bus Low Energy Peripheral clock.
                        }
                        break;
                    case "EFM32GG280F1024":
                        //Clocks
                        Client.WrCommand(BaseAddress, 6145, 12); //Use CLOCKCONTROL register to enable clock.
                        // The three other EFM32GG CPUs share this sequence except for the ROUTE
                        // value: 1 << 1 = 2 here and on EFM32GG380F1024, and 5 << 1 = 10 on
                        // EFM32GG330F1024.
                        Client.WrCommand(BaseAddress + Registers["ROUTE"], 1, 1); //Enables LFXO pins.
                        Client.WrCommand(BaseAddress + Registers["OSCENCMD"], 1, 8); //Enables the Low Frequency Crystal Oscillator as the SW selectable LFB clock source
                        Client.WrCommand(BaseAddress + Registers["HFPERCLKEN0"], 1, 13);  //Enable the High Frequency bus Low Energy Peripheral clock.
                        break;
                    case "EFM32GG330F1024":
                        //Clocks
                        Client.WrCommand(BaseAddress, 6145, 12); //Use CLOCKCONTROL register to enable clock.
                        Client.WrCommand(BaseAddress + Registers["ROUTE"], 5, 1); //Enables LFXO pins.
                        Client.WrCommand(BaseAddress + Registers["OSCENCMD"], 1, 8); //Enables the Low Frequency Crystal Oscillator as the SW selectable LFB clock source
                        Client.WrCommand(BaseAddress + Registers["HFPERCLKEN0"], 1, 13);  //Enable the High Frequency bus Low Energy Peripheral clock.
                        break;
                    case "EFM32GG380F1024":
                        //Clocks
                        Client.WrCommand(BaseAddress, 6145, 12); //Use CLOCKCONTROL register to enable clock.
                        Client.WrCommand(BaseAddress + Registers["ROUTE"], 1, 1); //Enables LFXO pins.
                        Client.WrCommand(BaseAddress + Registers["OSCENCMD"], 1, 8); //Enables the Low Frequency Crystal Oscillator as the SW selectable LFB clock source
                        Client.WrCommand(BaseAddress + Registers["HFPERCLKEN0"], 1, 13);  //Enable the High Frequency bus Low Energy Peripheral clock.
                        break;
                    // Any other CPU returns before the flush, so nothing is sent and no reply is
                    // awaited.
                    default:
                        return;
                }
                // One gdb session carries all the queued clock writes; it throws if the server
                // does not report a write.
                Client.WriteWithAnswer(false);
            }

            /// <summary>
            /// For EFM32GG330F1024 and EFM32GG380F1024 the writes are flushed and the method
            /// returns inside the switch. The EFM32GG11B320F2048 and EFM32GG280F1024 cases break
            /// out to the pico2 check below, and any other CPU returns without sending.
            /// </summary>
            public void SetupClkHF()
            {
                switch (Cpu)
                {
                    case "EFM32GG11B320F2048":
                        break;
                    case "EFM32GG280F1024":
                        break;
                    case "EFM32GG330F1024":
                    case "EFM32GG380F1024":
                        //Clocks
                        Client.WrCommand(BaseAddress, 5359136, 0); //Use CLOCKCONTROL register to enable clock.
                        // These writes use offset 0, so the values go in unshifted, except
                        // OSCENCMD, where 1 << 2 = 4 is written.
                        Client.WrCommand(BaseAddress + Registers["ROUTE"], 9, 0); //Enables LFXO pins.
                        Client.WrCommand(BaseAddress + Registers["OSCENCMD"], 1, 2); //Enables the Low Frequency Crystal Oscillator as the SW selectable LFB clock source
                        Client.WrCommand(BaseAddress + Registers["HFPERCLKEN0"], 1, 13);  //Enable the High Frequency bus Low Energy Peripheral clock.
                        // CMD is queued last, after the oscillator enable and the peripheral clock
                        // writes of the same session.
                        Client.WrCommand(BaseAddress + Registers["CMD"], 2, 0); //LFXO OSCENCMD
                        Client.WriteWithAnswer(false);
                        return;
                    default:
                        return;
                }
                // Reached only from the two CPUs that break out of the switch. The block uses
                // ROUTELOC0, ROUTEPEN, HFPRESC, HFEXPPRESC, HFBUSCLKEN0 and HFCLKSEL, so it needs
                // the EFM32GG11B320F2048 register list to resolve them.
                if (ELCORTYP.pico2 == ElcorTyp)
                {
                    //Clocks
                    Client.WrCommand(BaseAddress, 7, 0); //Use CLOCKCONTROL register to enable clock.
                    Client.WrCommand(BaseAddress + Registers["ROUTELOC0"], 2, 0); //Enables LFXO pins.
                    Client.WrCommand(BaseAddress + Registers["ROUTEPEN"], 1, 0); //Enables LFXO pins.
                    // 15 << 8 = 0xF00 and, on the next line, 7 << 8 = 0x700 are written to the two
                    // prescaler registers.
                    Client.WrCommand(BaseAddress + Registers["HFPRESC"], (uint)15, 8); //Use CLOCKCONTROL register to enable clock.
                    Client.WrCommand(BaseAddress + Registers["HFEXPPRESC"], (uint)7, 8); //Use CLOCKCONTROL register to enable clock.
                    Client.WrCommand(BaseAddress + Registers["OSCENCMD"], 1, 2); //Enables the Low Frequency Crystal Oscillator as the SW selectable LFB clock source
                    Client.WrCommand(BaseAddress + Registers["HFBUSCLKEN0"], 1, 5); //Enable the High Frequency bus Low Energy Peripheral clock.
                    Client.WrCommand(BaseAddress + Registers["HFCLKSEL"], 2, 0); //LFXO OSCENCMD
                }
                // Reached for both CPUs that break out of the switch, even when the board is not
                // pico2; in that case nothing was queued by this call.
                Client.WriteWithAnswer(false);
            }
        }

        /// <summary>
        /// Finds the three C header files for a CPU and extracts addresses, register offsets and
        /// port layout from them by plain text matching. Results are kept in static fields, so the
        /// headers chosen by the latest DefineHeaders call serve every later parse.
        /// </summary>
        private static class HeaderParser
        {
            /// <summary>
            /// Any .h file that is neither a _gpio.h nor a _gpio_p.h file; it supplies the
            /// peripheral base addresses and the CMU register layout.
            /// </summary>
            public static string path1;   // _All path
            /// <summary>
            /// Holds the per-port struct that gives the GPIO register offsets and the port stride.
            /// </summary>
            public static string path2;   // _gpio_p.h path
            /// <summary>
            /// Holds the line with the P[...] port array whose length gives the port count.
            /// </summary>
            public static string path3;   // _gpio.h path

            public static void DefineHeaders(string path)
            {
                if (!Directory.Exists(path)) throw new Exception("Slozka s Header soubory neexistuje.(" + path + ")");
                foreach (string file in Directory.GetFiles(path))
                { 
                    // Suffixes are checked from most to least specific, because a _gpio.h name
                    // also ends in .h. If several other headers exist, the last one enumerated
                    // becomes path1.
                    if (file.EndsWith("_gpio.h")) { path3 = file; }
                    else if (file.EndsWith("_gpio_p.h")) { path2 = file; }
                    else if (file.EndsWith(".h")) { path1 = file; }
                }
                // Throws unless all three header kinds were assigned.
                if (path1 == null || path2 == null || path3 == null) throw new Exception("Definovani Header souboru se nezdarilo.");
            }

            /// <summary>
            /// Takes the first line that contains "#define " followed by the periphery name and
            /// also contains "(0x", then reads the hex literal between the parentheses. Matching is
            /// by substring, so the first such line in file order wins.
            /// </summary>
            public static uint ParseBaseAddr(string path1, string periphery)
            {
                List<string> all = File.ReadAllLines(path1).ToList();
                string line = all.Where(x => x.Contains("#define " + periphery) && x.Contains("(0x")).FirstOrDefault();
                if (line == null) throw new Exception("Base address " + periphery + " nenalezena.");
                uint value;
                try
                {
                    // The length drops the last two characters before ')', an integer suffix such
                    // as UL. For "(0x40006000UL)" the text "0x40006000" is parsed, and
                    // Convert.ToUInt32 with base 16 accepts the 0x prefix. Any substring or parse
                    // failure is rethrown with the offending line.
                    value = Convert.ToUInt32(line.Substring(line.IndexOf('(') + 1, line.IndexOf(')') - line.IndexOf('(') - 3), 16);
                }
                catch (Exception)
                {
                    throw new Exception("Neplatna hodnota Base Address " + periphery + " (" + line.Trim() + ")");
                }
                return value;
            }

            public static Dictionary<string, uint> ParseStructRegs(string headerFile, string periphery, string[] registers, out uint regCount)
            {
                regCount = 0;
                // Becomes true at the @brief line and stays true; uint32_t lines before it are not
                // counted.
                bool flag = false;
                Dictionary<string, uint> dictionary = new Dictionary<string, uint>();
                foreach (string line in File.ReadAllLines(headerFile))
                {
                    if (string.IsNullOrWhiteSpace(line)) continue;
                    if (line.Contains("@brief") && line.Contains(periphery)) flag = true;
                    else if (line.Contains(periphery + "_TypeDef;")) break;
                    else if (flag && line.Contains("uint32_t"))
                    {
                        // Arrays add their length to the count but are never matched against the
                        // requested names. With CTRL, a [3U] array and MODEL in that order, CTRL
                        // gets offset 0 and MODEL gets offset 16.
                        if (line.Contains("U]"))
                        {
                            // Takes the text between '[' and "U]", so "[3U]" gives 3; a size that
                            // does not parse as int adds nothing.
                            string range = line.Substring(line.IndexOf('[') + 1, line.IndexOf("U]") - line.IndexOf('[') - 1);
                            if (int.TryParse(range, out int value))
                            {
                                for (int i = 0; i < value; i++)
                                {
                                    regCount++;
                                }
                            }
                        }
                        else
                        {
                            // Splits on single spaces and matches a token equal to a requested
                            // name followed by ';', so comment text after the semicolon does not
                            // disturb the match.
                            string[] split = line.Split(' ');
                            for (int i = 0; i < split.Length; i++)
                            {
                                if (string.IsNullOrWhiteSpace(split[i])) continue;
                                // With registers null, as ParseGpioPortAddress passes it, nothing
                                // matches and the call only counts words.
                                string reg = registers?.FirstOrDefault(x => split[i].Equals(x + ";"));
                                if (reg != null)
                                {
                                    // Dictionary.Add throws if the same name is matched twice
                                    // before the end line.
                                    dictionary.Add(reg, regCount * 4);
                                    break;
                                }
                            }
                            // Counted whether or not the line matched a requested name, so
                            // unrequested registers still shift the offsets of later ones.
                            regCount++;
                        }
                    }
                }
                // A struct with no counted words is treated as not found. The dictionary may still
                // be empty or lack requested names without an error here; that shows up later as a
                // KeyNotFoundException at lookup.
                if (regCount == 0) throw new Exception("Regs = 0 (" + periphery + ")");
                return dictionary;
            }

            /// <summary>
            /// Reads the port count from the P[...] array in path3 and the size of one port block
            /// from path2, then gives consecutive port letters consecutive blocks starting at
            /// baseAddress.
            /// </summary>
            public static Dictionary<string, uint> ParseGpioPortAddress(string path3, string path2, uint baseAddress)
            {
                int portCount = 0;
                List<string> all = File.ReadAllLines(path3).ToList();
                string line = all.Where(x => x.Contains("GPIO_P_TypeDef P[")).FirstOrDefault();
                if (line == null) throw new Exception("Pocet portu nenalezen.");
                try
                {
                    // The length drops the character before ']', so "P[6U]" yields "6".
                    portCount = Convert.ToInt32(line.Substring(line.IndexOf('[') + 1, line.IndexOf(']') - line.IndexOf('[') - 2));
                }
                catch (Exception)
                {
                    throw new Exception("Neplatny pocet portu.");
                }
                // REGISTERS is the port stride in 32-bit words, counted by ParseStructRegs with no
                // names to match.
                ParseStructRegs(path2, "GPIO", null, out uint REGISTERS);
                Dictionary<string, uint> result = new Dictionary<string, uint>();
                for (uint i = 0; i < portCount; i++)
                {
                    string portString = $"P{(char)('A' + i)}";
                    // Example: with base B and a stride of 12 words, PA is B, PB is B + 48 and PC
                    // is B + 96.
                    result.Add(portString, baseAddress + (i * REGISTERS * 4));
                }
                return result;
            }

        }

        /// <summary>
        /// Owns the GDB server process for one port. Start launches it once and reuses it while it
        /// runs, and its output handler both logs every line and fills the static receivedMsg that
        /// GdbClient waits on.
        /// </summary>
        private class GdbServer
        {
            /// <summary>
            /// Static, so appends from every server in the process wait on the same flag.
            /// </summary>
            private static bool wrLocked = false;
            private Process ServerApp { get; set; }
            private string CpuType { get; set; }
            private string ProgrammerSN { get; set; }
            private int Port { get; set; }
            private int SWOPort { get; set; }
            private int TelnetPort { get; set; }
            private string LogPath { get; set; }

            public GdbServer(string cpuType, string programmerSN, int port, int swoPort, int telnetPort)
            {
                CpuType = cpuType;
                ProgrammerSN = programmerSN;
                Port = port;
                SWOPort = swoPort;
                TelnetPort = telnetPort;
                // One log per GDB port in the temporary folder; LogDelete builds the same name.
                LogPath = TestCfg.TmpDir + "GDB_Log_" + port + ".txt";
            }

            public void Start()
            {
                // A live process is reused, so the server stays up between gdb sessions. One that
                // has exited, or that the output handler dropped, is replaced by a new one.
                if (IsRunning()) return;
                string serverAppPath = Application.StartupPath + @"\JLinkGDBServerCL.exe";
                try
                {
                    ServerApp = new Process();
                    ServerApp.StartInfo.FileName = serverAppPath;
                    // With a serial number the server selects that exact programmer; without one
                    // it gets a bare USB selection. Either way it listens only on localhost, which
                    // is where GdbClient connects.
                    if (!string.IsNullOrEmpty(ProgrammerSN)) ServerApp.StartInfo.Arguments = $"-select USB={ProgrammerSN} -device {CpuType} -endian little -if SWD -speed 1000 -noir -LocalhostOnly -port {Port} -SWOPort {SWOPort} -TelnetPort {TelnetPort}";
                    else ServerApp.StartInfo.Arguments = $"-select USB -device {CpuType} -endian little -if SWD -speed 1000 -noir -LocalhostOnly -port {Port} -SWOPort {SWOPort} -TelnetPort {TelnetPort}";
                    ServerApp.StartInfo.UseShellExecute = false;
                    ServerApp.StartInfo.CreateNoWindow = true;
                    // Output and error are redirected and read asynchronously into the same
                    // handler, so error lines are logged and scanned just like normal output.
                    ServerApp.StartInfo.RedirectStandardOutput = true;
                    ServerApp.StartInfo.RedirectStandardError = true;
                    ServerApp.EnableRaisingEvents = true;
                    ServerApp.OutputDataReceived += new DataReceivedEventHandler(Process_OutputDataReceived);
                    ServerApp.ErrorDataReceived += new DataReceivedEventHandler(Process_OutputDataReceived);
                    ServerApp.Start();
                    ServerApp.BeginOutputReadLine();
                    ServerApp.BeginErrorReadLine();
                    // A fixed two-second pause before gdb is allowed to connect; Start does not
                    // wait for any ready message.
                    wait.ms(2000);
                }
                catch (Exception e)
                {
                    throw new Exception($"StartGdbServer process error:({e})");
                }
            }

            private bool IsRunning()
            {
                // A null handle covers both a server never started and one dropped by the output
                // handler.
                return !(ServerApp == null || ServerApp.HasExited);
            }

            public void LogAppend(string text)
            {
                string logFolder = Path.GetDirectoryName(LogPath);
                if (!Directory.Exists(logFolder)) Directory.CreateDirectory(logFolder);
                while (wrLocked) { };
                wrLocked = true;
                File.AppendAllText(LogPath, text + "\r\n");
                wrLocked = false;
            }

            public static void LogDelete(int port)
            {
                // Same name pattern as LogPath, so it removes the log that an instance on this
                // port would write.
                string path = TestCfg.TmpDir + $"GDB_Log_{port}.txt";
                if (File.Exists(path)) File.Delete(path);
            }

            private void Process_OutputDataReceived(object sender, DataReceivedEventArgs e)
            {
                // Every non-empty line is logged first. A null line marks the end of the stream,
                // and empty lines are skipped.
                if (e.Data != null && !string.IsNullOrEmpty(e.Data))
                {
                    LogAppend(e.Data);
                    // Only the most recent read or write report is kept; a later line overwrites
                    // an earlier one before WriteWithAnswer reads it.
                    if (e.Data.Contains("Reading from address") || e.Data.Contains("Writing"))
                    {
                        receivedMsg = e.Data;
                    }
                    else if (e.Data.Contains("WARNING: Target connection lost. Resetting server") ||
                        e.Data.Contains("ERROR: Failed to open remote socket. GDBServer will be closed") ||
                        e.Data.Contains("Restoring target state and closing J-Link connection") ||
                        e.Data.Contains("Connecting to target failed") ||
                        e.Data.Contains("Shutting down"))
                    {
                        // On any of these shutdown or connection-loss messages the process handle
                        // is dropped, so the next Start launches a fresh server.
                        ServerApp?.Close();
                        ServerApp = null;
                    }
                }
            }
        }

        /// <summary>
        /// Collects monitor commands in a list and sends them in one gdb session per flush. Reads
        /// use the same mechanism with one read command whose reply text is parsed.
        /// </summary>
        private class GdbClient
        {
            private List<string> Commands { get; set; }
            private GdbServer Server { get; set; }
            private int Port { get; set; }
            public GdbClient(string cpuType, string programmerSN, int port, int swoPort, int telnetPort)
            {
                Commands = new List<string>();
                Port = port;
                Server = new GdbServer(cpuType, programmerSN, port, swoPort, telnetPort);
            }

            /// <summary>
            /// Flushes the queue and waits for a reply of the matching kind. A read needs "Reading
            /// from address", a write needs "Writing", and any reply containing "Failed" is
            /// rejected. The queue is cleared only on success; when this throws, the commands stay
            /// queued and go out again with the next flush.
            /// </summary>
            public string WriteWithAnswer(bool read)
            {
                string receivedMessage = string.Empty;
                Write();
                // Two checks, and each failed check re-sends the whole queue, so the same commands
                // can reach the target more than once.
                for (int i = 1; i < 3; i++)
                {
                    if (receivedMsg == null)
                    {
                        int l = 10;
                        // Waits up to 10 × 300 ms = 3 s for the output handler to report
                        // something.
                        while (receivedMsg == null && l > 0) { l--; wait.ms(300); }
                    }
                    if (receivedMsg != null)
                    {
                        // A reply of the wrong kind, such as a write report while a read is
                        // expected, is discarded so it cannot be taken as the answer.
                        if (read && !receivedMsg.Contains("Reading from address")
                            || !read && !receivedMsg.Contains("Writing")) receivedMsg = null;
                    }
                    if (receivedMsg != null && !receivedMsg.Contains("Failed"))
                    {
                        receivedMessage = receivedMsg;
                        break;
                    }

                    Testy.MonitorPrint($"\r\nJLink Write opakování č.{i}");
                    Write();
                }
                // An empty result means no reply was accepted by the checks above.
                if (string.IsNullOrEmpty(receivedMessage)) throw new Exception($"Zápis/čtení pomocí JLink se nezdařil !");
                Commands = new List<string>();
                return receivedMessage;
            }

            /// <summary>
            /// Does nothing when the queue is empty. Otherwise it clears receivedMsg so only output
            /// from this session can answer, makes sure the server runs, and starts a new gdb
            /// process that reads the commands from standard input.
            /// </summary>
            private void Write()
            {
                if (Commands != null && !Commands.Count().Equals(0))
                {
                    receivedMsg = null;
                    string path = Application.StartupPath + "\\arm-atollic-eabi-gdb.exe";
                    Server.Start();
                    using (Process m_GdbApp = new Process())
                    {
                        m_GdbApp.StartInfo.FileName = path;
                        m_GdbApp.StartInfo.UseShellExecute = false;
                        m_GdbApp.StartInfo.CreateNoWindow = true;
                        m_GdbApp.StartInfo.RedirectStandardInput = true;
                        m_GdbApp.StartInfo.RedirectStandardOutput = true;
                        m_GdbApp.Start();
                        StreamWriter input = m_GdbApp.StandardInput;
                        // Connects to the local server port and halts the core before the queued
                        // monitor commands run.
                        input.WriteLine($"target remote localhost:{Port}");
                        input.WriteLine("monitor halt");
                        foreach (string command in Commands) input.WriteLine(command);
                        // Closing standard input ends gdb's input, so it exits after the last
                        // command and WaitForExit returns. The answer comes from the server's
                        // output handler, not from gdb's output.
                        input.Close();
                        m_GdbApp.WaitForExit();
                        m_GdbApp.Close();
                    }
                }
            }

            /// <summary>
            /// Builds "monitor memu32 0x" plus the address in upper-case hex without padding, for
            /// example 0x400C8044.
            /// </summary>
            public void RdCommand(uint address)
            {
                Commands.Add("monitor memu32 0x" + address.ToString("X"));
            }

            /// <summary>
            /// Writes one whole 32-bit word: address 0x10 and value 255 give "monitor memu32 0x10 =
            /// 0xFF".
            /// </summary>
            public void WrCommand(uint address, uint value)
            {
                Commands.Add("monitor memu32 0x" + address.ToString("X") + " = 0x" + value.ToString("X"));
            }

            /// <summary>
            /// Shifts the value left by offset bits. For example, value 5 with offset 1 is written
            /// as 0xA, and bits shifted past bit 31 are lost.
            /// </summary>
            public void WrCommand(uint address, uint value, uint offset)
            {
                WrCommand(address, value << (int)offset);
            }

            /// <summary>
            /// Queues the read and flushes, so anything already queued goes out in the same
            /// session, ahead of the read.
            /// </summary>
            public uint ReadReg(uint address)
            {
                RdCommand(address);
                string result = WriteWithAnswer(true);
                try
                {
                    // Parses as hex the eight characters before the last character of the reply. A
                    // reply ending in "0000A0B4" plus one more character gives 0xA0B4; anything
                    // else there throws with the reply text.
                    return uint.Parse(result.Substring(result.Length - 9, 8), System.Globalization.NumberStyles.HexNumber);
                }
                catch (Exception)
                {
                    throw new Exception("ReadReg Err: " + result);
                }
            }

            public uint ReadPin(uint address, int pin)
            {
                uint data = ReadReg(address);
                data &= (uint)(1 << pin);
                data >>= pin;
                // Mask and shift leave 0 or 1. For DIN 0x24 and pin 2, 0x24 & 0x4 = 0x4, and 0x4
                // >> 2 = 1.
                return data == 0 ? data : 1;
            }
        }
    }
}
