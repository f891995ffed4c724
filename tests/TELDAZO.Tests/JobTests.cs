/*
 * Drives each flash job end to end. A Harness starts Form1 behind the licence with an ECU chosen,
 * and a handler or request flag starts the job. Until then waits for the text a worker leaves in a
 * control, and the test checks the programmer's Flash and Ram or the files written. Images are
 * seeded random 2 MB buffers, so every byte of a read, write or dump can be checked against its
 * source. The tests treat the StartBehindLicence argument as the comboBox1 index: 0 none, 1 10G-F,
 * 3 10G-F Tuning.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace TELDAZO.Tests
{
    /// <summary>
    /// Each job from the request flag that its button sets, run behind the licence check by
    /// mpc_app on a Form1 connected to the stand-in.
    /// </summary>
    public class JobTests
    {
        /// <summary>
        /// Fills 0x200000 bytes, the whole 2 MB flash, from Random(seed), so one seed always gives
        /// the same image and different tests get different contents.
        /// </summary>
        private static byte[] Image(int seed)
        {
            byte[] image = new byte[0x200000];
            new Random(seed).NextBytes(image);
            return image;
        }

        /// <summary>
        /// Formats the 16 bytes from at as uppercase hex with no separators, matching one hex dump
        /// row after its address; for example, Row(image, 0xFF0) is the row labelled 0FF0.
        /// </summary>
        private static string Row(byte[] data, int at)
        {
            return string.Concat(data.Skip(at).Take(16).Select(b => b.ToString("X2")));
        }

        [Fact]
        public void Read_WritesTheWholeFlashToLidos()
        {
            byte[] image = Image(1);
            using (Harness h = new Harness(true, image: image))
            {
                h.StartBehindLicence(1);
                h.Call("button1_Click", null, EventArgs.Empty);
                h.Until(() => h.Text("lb_msg") == "LEITURA = OK", 180);
                // Single() fails if the read left no file or more than one, and the whole image
                // must come back, so the read covers all 0x200000 bytes.
                string file = Directory.GetFiles("Lidos", "10GF_*.cod").Single();
                Assert.Equal(image, File.ReadAllBytes(file));
            }
        }

        [Fact]
        public void Esc_DuringARead_CancelsIt()
        {
            using (Harness h = new Harness(true))
            {
                h.StartBehindLicence(1);
                h.Call("button1_Click", null, EventArgs.Empty);
                // A value of 0x4000 on the bar marks the end of the first 16K block.
                h.Until(() => h.Get<ProgressBar>("pBar1").Value >= 0x4000, 30);
                // Into the next 16K block: its start clears escape.
                h.Pump(50);
                h.Call("Form1_KeyPress", null, new KeyPressEventArgs('\u001b'));
                h.Until(() => h.Text("rtb_main").Contains("OP: Canselada pelo usuario"), 30);
                // A cancelled read leaves nothing in Lidos.
                Assert.False(Directory.GetFiles("Lidos").Any());
            }
        }

        [Fact]
        public void Info_LoadsTheLinkWhenMissing_ThenShowsTheFirst4K()
        {
            byte[] image = Image(2);
            using (Harness h = new Harness(true, image: image))
            {
                h.StartBehindLicence(1);
                // A word of 0 at 0x40000000 is no answer from the ECU.
                Array.Clear(h.Programmer.Ram, 0, 4);
                h.Call("button2_Click", null, EventArgs.Empty);
                h.Until(() => h.Text("rtb_main").Contains(" ECU não responde: re-conectando..."), 30);

                // With the word now nonzero the ECU answers. After the call, RAM starts with the
                // four bytes checked below in place of 0x5A.
                h.Programmer.Ram[0] = 0x5A;
                h.Call("button2_Click", null, EventArgs.Empty);
                h.Until(() => h.Text("rtb_main").Contains("Digite:"), 60);
                Assert.Equal(new byte[] { 0x00, 0x30, 0x09, 0x3C }, h.Programmer.Ram.Take(4));
                // 0FF0 is the last 16-byte row of the first 4K, so both ends of the dump are
                // checked.
                Assert.Contains("0000: " + Row(image, 0), h.Text("rtb_main"));
                Assert.Contains("0FF0: " + Row(image, 0xFF0), h.Text("rtb_main"));
                // Reading is enabled only after the info has come back.
                h.Until(() => h.Get<Button>("button1").Enabled, 10);
            }
        }

        [Fact]
        public void Program_WritesTheOpenedFileIntoFlash()
        {
            using (Harness h = new Harness(true))
            {
                h.StartBehindLicence(3);
                h.Call("button3_Click", null, EventArgs.Empty);
                // With no file chosen, the job fails as an empty file and lb_arquivo shows the
                // path it tried.
                h.Until(() => h.Text("lb_arquivo") == "c:\\ ", 30);
                Assert.StartsWith(" Falha: Arquivo vazio !!! ", h.Text("rtb_main"));
                // The worker clears the flag after its last message.
                h.Pump(200);

                // 0x40000 bytes from 0x1C0000 end exactly at 0x200000, the end of flash, so the
                // file fills the tuning block.
                byte[] file = Image(3).Take(0x40000).ToArray();
                File.WriteAllBytes("tuning.cod", file);
                h.Set("mpc_prog_dir", Path.GetFullPath("tuning.cod"));
                h.Call("button3_Click", null, EventArgs.Empty);
                h.Until(() => h.Text("lb_msg") == "Programado com Sucesso", 180);
                Assert.Equal(file, h.Programmer.Flash.Skip(0x1C0000));
                // Everything below the tuning block stays 0xFF, so nothing outside it was written.
                Assert.All(h.Programmer.Flash.Take(0x1C0000), b => Assert.Equal(0xFF, b));

                // Over a block not erased the read-back differs: the first block fails. A file
                // longer than the 2 MB buffer is read as far as it fits.
                File.WriteAllBytes("tuning.cod", Image(6).Concat(new byte[1]).ToArray());
                h.Pump(200);
                // Cleared so the wait below cannot match the success text left from the previous
                // run.
                h.Get<Label>("lb_msg").Text = "";
                h.Call("button3_Click", null, EventArgs.Empty);
                h.Until(() => h.Text("lb_msg").StartsWith("Erro") || h.Text("lb_msg").StartsWith("Programado"), 180);
                Assert.Equal("Erro durante a programação", h.Text("lb_msg"));
            }
        }

        [Fact]
        public void Erase_ClearsTheTuningBlockOrTheWholeFlash()
        {
            byte[] image = Image(4);
            using (Harness h = new Harness(true, image: image))
            {
                h.StartBehindLicence(3);
                // Setting the flag starts the erase directly, with no button call.
                h.Set("_eraall", true);
                h.Until(() => h.Text("lb_msg") == " Apagada", 60);
                // The erase clears its flag once more after its last message.
                h.Pump(200);
                // With ECU 3, only the block from 0x1C0000 is erased and the rest keeps the image.
                Assert.Equal(image.Take(0x1C0000), h.Programmer.Flash.Take(0x1C0000));
                Assert.All(h.Programmer.Flash.Skip(0x1C0000), b => Assert.Equal(0xFF, b));

                h.Get<ComboBox>("comboBox1").SelectedIndex = 1;
                h.Set("_eraall", true);
                // lb_msg still reads Apagada from the first erase, so the wait also needs byte 0
                // to be erased.
                h.Until(() => h.Text("lb_msg") == " Apagada" && h.Programmer.Flash[0] == 0xFF, 60);
                Assert.All(h.Programmer.Flash, b => Assert.Equal(0xFF, b));
            }
        }

        [Fact]
        public void ProcessorId_NeedsAnEcu_ThenMatchesAndTheInfoFollows()
        {
            using (Harness h = new Harness(true))
            {
                h.StartBehindLicence(0);
                h.Call("button5_Click", null, EventArgs.Empty);
                h.Until(() => h.Text("rtb_main") == " Falha: Escolha uma ECU", 30);

                h.Get<ComboBox>("comboBox1").SelectedIndex = 2;
                // 0x1234 is not the id the 10G-M entry accepts, and the id read is shown in hex
                // after Erro.
                h.Programmer.ProcessorId = 0x1234;
                h.Call("button5_Click", null, EventArgs.Empty);
                h.Until(() => h.Text("rtb_main").Contains("  Erro: 1234"), 30);

                h.Programmer.ProcessorId = 0x564A;
                h.Call("button5_Click", null, EventArgs.Empty);
                h.Until(() => h.Text("rtb_main").Contains("Digite:"), 60);
            }
        }

        [Fact]
        public void EcuData_ShowsTheHexDumpFromBaseMemory()
        {
            byte[] image = Image(5);
            using (Harness h = new Harness(true, image: image))
            {
                h.StartBehindLicence(3);
                h.Call("button8_Click", null, EventArgs.Empty);
                h.Until(() => h.Text("rtb_main").Contains("Digite:"), 60);
                // The dump's addresses count from base_memory, so row 0000 holds the image at
                // 0x1C0000.
                Assert.Contains("0000: " + Row(image, 0x1C0000), h.Text("rtb_main"));
            }
        }
    }
}
