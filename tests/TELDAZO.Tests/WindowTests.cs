/*
 * Checks Form1's window text: the language read from Lan/lan_cfg.txt at start and the renaming
 * that follows a switch in comboBox2. It also checks how picking an ECU in comboBox1 sets the read
 * range and loads the loader script. The title stays the same in every language.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace TELDAZO.Tests
{
    public class WindowTests
    {
        [Fact]
        public void Opens_WithTheLanguageOfLanCfg()
        {
            using (Harness h = new Harness(language: "002"))
            {
                Assert.Equal(" PROGRAMADOR DE ECU [ V1.0]", h.Form.Text);
                Assert.Equal("OPEN", h.Get<MenuStrip>("menuStrip1").Items[0].Text);
                Assert.Equal("READ", h.Text("button1"));
                Assert.Equal("PIN TEST", h.Text("btn_tstpins"));
            }
        }

        [Fact]
        public void LanguageSwitch_RenamesTheControls_AndHoldsAtTheNextStart()
        {
            using (Harness h = new Harness())
            {
                Assert.Equal("LER", h.Text("button1"));
                h.Get<ComboBox>("comboBox2").SelectedIndex = 2;
                Assert.Equal("LEER", h.Text("button1"));
                Assert.Equal("Idioma: Español", h.Text("rtb_cfg"));
                // The switch writes its code to the first line of lan_cfg.txt, so a new Form1
                // opens in Spanish.
                Assert.Equal("003", File.ReadAllLines("Lan/lan_cfg.txt")[0]);
                using (Form1 next = new Form1())
                {
                    next.Show();
                    Assert.Equal("BORRAR", next.Controls["button4"].Text);
                }

                // With the language file gone, the switch reports it in the title and the controls
                // keep the previous language.
                File.Delete("Lan/001.txt");
                h.Get<ComboBox>("comboBox2").SelectedIndex = 0;
                Assert.Equal("File: 0001.txt, não encontrado", h.Form.Text);
                Assert.Equal("LEER", h.Text("button1"));
            }
        }

        [Fact]
        public void ChoosingAnEcu_SetsItsRange_AndLoadsTheLoaderScript()
        {
            using (Harness h = new Harness())
            {
                ComboBox ecu = h.Get<ComboBox>("comboBox1");
                ecu.SelectedIndex = 2;
                Assert.Equal(4, h.Get<int>("mpc_size"));
                // max_read is the last offset of the range, so 0x1FFFFF covers the whole 2 MB from
                // base 0.
                Assert.Equal(0x1FFFFF, h.Get<int>("max_read"));
                Assert.Equal(0u, h.Get<uint>("base_memory"));
                string[] script = h.Get<string[]>("str_out");
                int start = Array.IndexOf(script, "START_LD");
                // The script must have four FIM lines before START_LD; the lines between START_LD
                // and the next FIM are counted as links.
                Assert.Equal(4, script.Take(start).Count(l => l == "FIM"));
                int links = Array.IndexOf(script, "FIM", start) - start - 1;
                // mpc_load_drive moves the bar from 5 by one a link line.
                Assert.InRange(5 + links - 1, 0, h.Get<ProgressBar>("pBar1").Maximum);

                ecu.SelectedIndex = 3;
                // For the tuning entry, 0x1C0000 plus 0x3FFFF is 0x1FFFFF, the same last address
                // as the whole flash.
                Assert.Equal(0x3FFFF, h.Get<int>("max_read"));
                Assert.Equal(0x1C0000u, h.Get<uint>("base_memory"));

                ecu.SelectedIndex = 0;
                // With index 0 a read is refused and read_while is never set.
                h.Call("button1_Click", null, EventArgs.Empty);
                Assert.Equal("Escolha uma ECU....", h.Text("rtb_main"));
                Assert.False(h.Get<bool>("read_while"));
            }
        }

        [Fact]
        public void LoaderButton_ShowsLD5565()
        {
            using (Harness h = new Harness())
            {
                h.Call("button7_Click", null, EventArgs.Empty);
                string[] shown = h.Text("rtb_main").Split('\n');
                Assert.Contains("START_LD", shown);
                Assert.Contains("BAR", shown);
                // Splitting on newlines leaves an empty last element, so END is the file's last
                // line.
                Assert.Equal("END", shown[shown.Length - 2]);
                // Every line of the file shows, in its order.
                Assert.Equal(string.Concat(File.ReadAllLines("LD5565.txt")), string.Concat(shown));
            }
        }
    }
}
