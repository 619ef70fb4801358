/*
 * Tests key storage, the licence check without a dongle, and the EFM programmer. Each file-based
 * test gets its own new temporary directory from TmpDir, so stored keys and programmed files never
 * carry over between tests. The programmer is used in batches: Inic starts a batch, the erase,
 * program and read calls queue work, and Run executes it. Results are then taken with OK or
 * ReadOK, and the third OK call is expected to report the missing file.
 */
using System;
using System.IO;
using System.Linq;
using AHoHASP;
using KeyManager;
using Programmers;
using USBFLASHPROEFM;
using Xunit;

namespace Tests
{
    /// <summary> 003 KeyManager, the HASP licence check and the EFM programmer (J-Link stand-in). </summary>
    public class KeysTests
    {
        static string TmpDir()
        {
            // A GUID in "N" form (32 hex digits, no dashes) makes the directory name unique for
            // every call.
            string d = Path.Combine(Path.GetTempPath(), "keys" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(d);
            return d;
        }

        [Fact]
        public void KeyManager_GeneratesSavesAndLoadsBoardKeys()
        {
            // Two 16-byte keys must differ, and GeneratePasswords(1, 6) must give one password of
            // exactly six digits.
            byte[][] keys = ClassKeyManager.GenerateKeys(2);
            string[] hesla = ClassKeyManager.GeneratePasswords(1, 6);
            Assert.All(keys, k => Assert.Equal(16, k.Length));
            Assert.False(keys[0].SequenceEqual(keys[1]));
            Assert.Matches("^[0-9]{6}$", hesla[0]);

            // Storage points at an empty directory, so Load below can only find what Save wrote in
            // this test.
            ClassKeyManager.SetStorage("SQL", TmpDir());
            Assert.True(ClassKeyManager.Save(EnumKey.PPZ148, 1001, 2001, ref keys, ref hesla));
            // Load is handed empty arrays and must replace both through ref with the stored ones.
            byte[][] k2 = new byte[0][];
            string[] h2 = new string[0];
            Assert.True(ClassKeyManager.Load(EnumKey.PPZ148, 1001, ref k2, ref h2));
            Assert.Equal(keys, k2);
            Assert.Equal(hesla, h2);
            // another kind or board: nothing stored, both arrays null
            Assert.False(ClassKeyManager.Load(EnumKey.HARDKEY, 1001, ref k2, ref h2));
            Assert.Null(k2);
            Assert.Null(h2);
            // LoadOrGenerate gives a fresh key and password where none is stored
            Assert.False(ClassKeyManager.LoadOrGenerate(EnumKey.FACTORY, 1002, ref k2, ref h2));
            Assert.Equal(16, k2[0].Length);
            Assert.Equal(6, h2[0].Length);
        }

        [Fact]
        public void HaspLicence_NoDongle_RefusesFactoryAndSigning()
        {
            new ClassCryptKeys();
            Assert.NotEqual(HASP.HASP_Info.VARIANT_SW.Factory, HASP.HaspInfo.VariantaSW);
            byte[] data = { 1, 2, 3, 4 };
            ClassAppSign sign = new ClassAppSign();
            Assert.Null(sign.RSAHashCompute(data, HASP.DEF_KEY.SIGNATURES));
            // Without a dongle, signing yields null and verification yields false.
            Assert.False(sign.RSAHashVerify(data, new byte[128], HASP.DEF_KEY.TelvesKolArmHallMagnet));
        }

        [Fact]
        public void EfmProgrammer_ProgramsFilesAndReportsMissingOne()
        {
            string d = TmpDir();
            string srec = Path.Combine(d, "loader.s32"), bin = Path.Combine(d, "param.bin"), cteni = Path.Combine(d, "read.bin");
            // One S3 data record followed by an S7 termination record.
            File.WriteAllLines(srec, new[] { "S30900000000AABBCCDDE8", "S70500000000FA" });
            File.WriteAllBytes(bin, new byte[] { 0x11, 0x22 });

            USBFlashProEFM.Inic("EFM32GG280F1024", true);
            USBFlashProEFM.ErasePages();
            USBFlashProEFM.Prog_file_s32(srec);
            USBFlashProEFM.Prog_file(bin, 0xF7000);
            USBFlashProEFM.Prog_file(Path.Combine(d, "chybi.bin"), 0xF8000);
            USBFlashProEFM.Run();
            Assert.Equal("OK", USBFlashProEFM.OK());
            Assert.Equal("OK", USBFlashProEFM.OK());
            Assert.Contains("Could not open file", USBFlashProEFM.OK());

            USBFlashProEFM.Inic("EFM32GG280F1024", true);
            // Four bytes are read where only two were written; the two bytes past the data come
            // back as 0xFF, the erased-flash value.
            USBFlashProEFM.Read_memory(cteni, 0xF7000, 4);
            USBFlashProEFM.Run();
            Assert.Equal("OK", USBFlashProEFM.ReadOK());
            Assert.Equal(new byte[] { 0x11, 0x22, 0xFF, 0xFF }, File.ReadAllBytes(cteni));
            Assert.True(USBFlashProEFM.Test_FW("EFM32GG280F1024"));
        }
    }
}
