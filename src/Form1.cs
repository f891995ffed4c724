using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.IO.Ports;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace TELDAZO
{
 public partial class Form1 : Form
 {

  private string LD_MPC;
  private int swmsg;

  // lb_text codes for the history box: add a line, clear it.
  private const int RTBH_ADDLIN = 43;
  private const int RTBHT_CLEAR = 42;
  // Receive buffer and program image: a whole 2 MB flash.
  private const int BUFFER_BFIFO_LEN = 0x200000;
  // Processor id that the 10G-F and 10G-M ECUs answer in bytes 4-5.
  private const uint ID_SPC10GM = 0x564A;
  private string lbmsg;
  private string[] str_lan;
  private string[] str_out;
  private Assembly _assembly;
  private StreamReader _textStreamReader;
  private bool escape;
  private bool gkey;
  private bool ret_ok;
  private bool ret_simple;
  private bool conectado;
  private bool show_dsp;
  private bool aberto;
  private bool read_while;
  private bool ler16k;
  private bool mpc_teste;
  private bool _eraall;
  private bool read_idmpc;
  private bool dadosecu;
  private bool teste_pin;
  private bool timer_prepago;
  private bool Pin_Changed;
  private bool pin_cdc;
  private bool app_status;
  private int mpc_size;
  private uint select_index;
  private uint ltz7gf_9gv;
  private int max_read;
  private uint max_prog;
  private uint base_memory;
  private uint mpc_addr_read;
  private uint mpc_addr_write;
  private uint mpc_addr_buffer;
  private int pbbfifo;
  private int count_frame;
  private int hex_addr;
  private int str_addr;
  private int addr_sdrv;
  private int pfra;
  private int bar;
  private int bar_rw;
  private int bar_max;
  private int vbar;
  private int pgt;
  private int reprog;
  private int rcode;
  private uint val;
  private uint t_pre;
  private uint id_license;
  private uint id_compare;
  private uint _idn;
  private IntPtr iHandle = IntPtr.Zero;

  private void Form1_Load(object sender, EventArgs e)
  {
   // Both workers are background threads, so they do not keep the process alive after the form
   // closes.
   Thread thread = new Thread(new ThreadStart(this.ThreadTask_mpc));
   thread.IsBackground = true;
   thread.Priority = ThreadPriority.Normal;
   thread.Start();
   // Serial receive runs at Highest priority so incoming programmer data is taken ahead of the
   // ThreadTask_mpc worker.
   Thread thread2 = new Thread(new ThreadStart(this.ThreadTask_serialrx));
   thread2.IsBackground = true;
   thread2.Priority = ThreadPriority.Highest;
   thread2.Start();
   this.comboBox1.SelectedIndex = 0;
   if (!File.Exists("NAMEINFO.COD"))
   {
    this.Text = " PROGRAMADOR DE ECU [ V1.0]";
   }
   else
   {
    this.Text = File.ReadAllText("NAMEINFO.COD");
   }
   if (!Directory.Exists("Lidos"))
   {
    Directory.CreateDirectory("Lidos");
    Thread.Sleep(10);
   }
   if (!File.Exists("Lan/lan_cfg.txt"))
   {
    this.Text = " text not fond";
   }
   else
   {
    // Paths here are relative to the current working directory, not the executable's folder. The
    // first line of lan_cfg.txt names the language file to load from the same folder; comboBox2
    // writes that line.
    this.str_lan = File.ReadAllLines("./Lan/lan_cfg.txt", Encoding.UTF8);
    this.str_lan = File.ReadAllLines("./Lan/" + this.str_lan[0] + ".txt", Encoding.UTF8);
    this.update_lan();
   }
   if (File.Exists("ico.ico"))
   {
    base.Icon = new Icon("ico.ico");
   }
  }

  /// <summary>
  /// Passes work to the UI thread through the swmsg and lbmsg fields. They are set on the UI
  /// thread, just before Updatelabel runs there, so callers on other threads cannot overwrite them.
  /// </summary>
  private void lb_text(string text, int sw)
  {
   this.lb_msg.Invoke(new updatelabel(delegate
   {
    this.swmsg = sw;
    this.lbmsg = text;
    this.Updatelabel();
   }));
  }

  private void Updatelabel()
  {
   switch (this.swmsg)
   {
    case 1:
     this.lb_msg.Text = this.lbmsg;
     return;
    case 2:
     this.rtb_main.Text = this.lbmsg;
     break;
    case 3:
     this.rtb_main.AppendText(this.lbmsg + "\n");
     return;
    case 4:
    // These codes are accepted but change nothing.
    case 44:
    case 46:
    case 47:
    case 48:
    case 49:
    case 64:
     break;
    case 5:
     this.rtb_main.Text = this.rtb_main.Text + this.lbmsg;
     return;
    case 6:
     this.lb_arquivo.Text = this.lbmsg;
     return;
    case 7:
     this.lb_usb.Text = this.lbmsg;
     return;
    case RTBHT_CLEAR:
     this.rtb_historico.Text = this.lbmsg;
     return;
    case RTBH_ADDLIN:
     this.rtb_historico.AppendText(this.lbmsg + "\n");
     return;
    case 45:
     this.rtb_historico.Text += this.lbmsg;
     return;
    case 50:
     this.pBar1.Value = 0;
     break;
    case 51:
     if (this.pBar1.Value >= this.pBar1.Maximum)
     {
      break;
     }
     // Maximum / Maximum is 1, so each message moves the bar one step. A zero Maximum never
     // reaches the division, because Value >= 0 already breaks out above.
     this.pBar1.Value += this.pBar1.Maximum / this.pBar1.Maximum;
     return;
    case 52:
     if (this.pBar1.Value >= this.pBar1.Maximum)
     {
      break;
     }
     // Each message adds a fifth of the range; with Maximum 100 that is 20 per call.
     this.pBar1.Value += this.pBar1.Maximum / 5;
     return;
    case 53:
     this.pBar1.Value = this.bar;
     return;
    case 54:
     if (this.bar_rw < this.bar_max)
     {
      // Steps of 8192 match the 8192 of headroom added to Maximum in button1_Click. With bar_max
      // 2097151, the last step reaches 2097152, which is under Maximum 2105343.
      this.bar_rw += 8192;
      this.pBar1.Value = this.bar_rw;
      return;
     }
     break;
    case 62:
     this.rtb_cfg.Text = this.lbmsg;
     return;
    case 63:
     this.rtb_cfg.AppendText(this.lbmsg + "\n");
     return;
    case 65:
     this.rtb_cfg.Text = this.rtb_cfg.Text + this.lbmsg;
     return;
    case 70:
     this.button1.Enabled = true;
     this.button2.Enabled = true;
     this.button3.Enabled = true;
     this.button4.Enabled = true;
     return;
    case 90:
     this.lb_pwr.Text = this.lbmsg;
     return;
    case 91:
     this.tbx_id.Text = this.lbmsg;
     return;
    case 92:
     this.tbx_nid.Text = this.lbmsg;
     return;
    case 100:
     this.lb_sys.Text = this.lbmsg;
     return;
    case 110:
     this.lb_update.Text = this.lbmsg;
     break;
    default:
     return;
   }
  }

  private void button1_Click(object sender, EventArgs e)
  {
   this.rtb_main.Text = "";
   this.show_dsp = false;
   // An mpc_size of 0 means no ECU is selected in comboBox1. The button only sets read_while; it
   // does not read the chip itself.
   if (this.mpc_size == 0)
   {
    this.rtb_main.Text = "Escolha uma ECU....";
    return;
   }
   this.bar_max = (int)this.max_prog;
   this.pBar1.Maximum = this.bar_max + 8192;
   this.pbbfifo = 0;
   this.read_while = true;
  }

  private void Form1_KeyPress(object sender, KeyPressEventArgs e)
  {
   if (e.KeyChar == '\u001b')
   {
    this.lb_text("Canselado", RTBHT_CLEAR);
    this.escape = true;
   }
  }

  private void button2_Click(object sender, EventArgs e)
  {
   this.rtb_main.Text = "";
   if (this.mpc_size == 0)
   {
    this.rtb_main.Text = " Falha: Escolha uma ECU";
    return;
   }
   this.ler16k = true;
   this.rtb_historico.Text = "";
  }

  private void button3_Click(object sender, EventArgs e)
  {
   this.rtb_main.Text = "";
   this.show_dsp = false;
   this.pbbfifo = 0;
   this.bar_max = (int)this.max_prog;
   this.pBar1.Maximum = this.bar_max + 8192;
   this.mpc_teste = true;
  }

  private void button4_Click(object sender, EventArgs e)
  {
   this.rtb_main.Text = "";
   if (this.mpc_size == 0)
   {
    this.rtb_main.Text = " Falha: Escolha uma ECU";
    return;
   }
   if (MessageBox.Show("Erase Memory ?", "Confirmar", MessageBoxButtons.YesNo) == DialogResult.Yes)
   {
    this.rtb_main.Text = "Erase All = Yes\n";
    this._eraall = true;
   }

  }

  private void button5_Click(object sender, EventArgs e)
  {
   this.read_idmpc = true;
  }

  /// <summary>
  /// Index 0 leaves mpc_size at 0, and the read, ID and erase buttons refuse to run.
  /// </summary>
  private void comboBox1_SelectedIndexChanged(object sender, EventArgs e)
  {
   string line = "";
   int lines = 0;
   this.mpc_size = 0;
   switch (this.comboBox1.SelectedIndex)
   {
   case 1:
   case 2:
    if (this.comboBox1.SelectedIndex == 1)
    {
     this.select_index = 1u;
    }
    else
    {
     this.select_index = 2u;
    }
    this.mpc_size = 4;
    this.ltz7gf_9gv = 3148092u;
    try
    {
     this._assembly = Assembly.GetExecutingAssembly();
     this._textStreamReader = new StreamReader(this._assembly.GetManifestResourceStream("TELDAZO.LDSPC564A70.txt"));
      }
    catch
    {
     MessageBox.Show("Error accessing resources!");
     return;
    }
    this.LD_MPC = this._textStreamReader.ReadToEnd();
    this._textStreamReader.Close();
    // The character count is an upper bound on the line count, plus 10 spare slots. The resource
    // must contain a line that is exactly "END"; the loop stops only there.
    this.str_out = new string[this.LD_MPC.Length + 10];
    StringReader stringReader = new StringReader(this.LD_MPC);
    lines = 0;
    while (line != "END")
    {
     line = stringReader.ReadLine();
     this.str_out[lines++] = line;
    }
    stringReader.Close();
    // 2097151 is 0x1FFFFF, read from base 0.
    this.max_read = 2097151;
    this.max_prog = 2097151u;
    this.base_memory = 0u;
    // lines counts every line up to and including "END".
    this.pBar1.Maximum = lines - 10;
    this.pBar1.Value = 0;
    this.bar_max = (int)this.max_prog;
    this.bar_rw = 0;
    break;
   case 3:
    this.select_index = 3u;
    this.mpc_size = 4;
    this.ltz7gf_9gv = 3148092u;
    try
    {
     this._assembly = Assembly.GetExecutingAssembly();
     this._textStreamReader = new StreamReader(this._assembly.GetManifestResourceStream("TELDAZO.LDSPC564A70.txt"));
      }
    catch
    {
     MessageBox.Show("Error accessing resources!");
     return;
    }
    this.LD_MPC = this._textStreamReader.ReadToEnd();
    this._textStreamReader.Close();
    this.str_out = new string[this.LD_MPC.Length + 10];
    StringReader stringReader2 = new StringReader(this.LD_MPC);
    lines = 0;
    while (line != "END")
    {
     line = stringReader2.ReadLine();
     this.str_out[lines++] = line;
    }
    stringReader2.Close();
    this.max_read = 262143;
    this.max_prog = 262143u;
    // 1835008 + 262143 = 2097151, so this 256 KiB window ends at the same top address as the full
    // range used by indices 1 and 2.
    this.base_memory = 1835008u;
    this.pBar1.Value = 0;
    this.pBar1.Maximum = lines - 10;
    this.bar_max = (int)this.max_prog;
    this.bar_rw = 0;
    break;
   default:
    this.mpc_size = 0;
    break;
   }
   this.rtb_main.Text = "";
  }

  private void Form1_FormClosing(object sender, FormClosingEventArgs e)
  {
   this.conectado = false;
   this.Terminar = false;
  }

  private void button6_Click(object sender, EventArgs e)
  {
  }

  private void fileToolStripMenuItem1_Click(object sender, EventArgs e)
  {
   this.opd_openw95.FileName = "";
   if (this.opd_openw95.ShowDialog() != DialogResult.OK)
   {
    MessageBox.Show("Não foi Aberto!!!");
    this.lb_arquivo.Text = "c:\\";
    this.aberto = false;
    return;
   }
   this.aberto = true;
   string fileName = Path.GetFileName(this.opd_openw95.FileName);
   this.lb_arquivo.Text = "..\\" + fileName;
   // The full path is kept for programming; the label shows only the file name.
   this.mpc_prog_dir = this.opd_openw95.FileName;
   this.opd_openw95.FileName = "";
  }

  private void button7_Click(object sender, EventArgs e)
  {
   int joined_len = 0;
   int line_len = 0;
   string joined = "";
   string[] lines = File.ReadAllLines("LD5565.txt", Encoding.UTF8);
   for (int i = 0; i < lines.Length; i++)
   {
    // The marker lines FIM, START_LD, BAR and END first flush any pending joined text, so each
    // marker always prints on a line of its own.
    switch (lines[i])
    {
    case "FIM":
     if (joined_len != 0)
     {
      this.lb_text(joined, 3);
      joined_len = 0;
      joined = "";
     }
     this.lb_text(lines[i], 3);
     continue;
    case "START_LD":
     if (joined_len != 0)
     {
      this.lb_text(joined, 3);
      joined_len = 0;
      joined = "";
     }
     this.lb_text(lines[i], 3);
     continue;
    case "BAR":
     if (joined_len != 0)
     {
      this.lb_text(joined, 3);
      joined_len = 0;
      joined = "";
     }
     this.lb_text(lines[i], 3);
     continue;
    case "END":
     if (joined_len != 0)
     {
      this.lb_text(joined, 3);
      joined_len = 0;
      joined = "";
     }
     this.lb_text(lines[i], 3);
     continue;
    }
    line_len = lines[i].Length;
    if (joined_len + line_len >= 140)
    {
     if (joined_len + line_len > 200)
     {
      this.lb_text(joined, 3);
      joined = lines[i];
      joined_len = line_len;
     }
     else
     {
      this.lb_text(joined + lines[i], 3);
      joined = "";
      joined_len = 0;
     }
    }
    else
    {
     joined += lines[i];
     joined_len += line_len;
    }
   }
  }

  private void button8_Click(object sender, EventArgs e)
  {
   this.rtb_main.Text = "";
   this.dadosecu = true;
  }

  private void serialPort1_ErrorReceived(object sender, SerialErrorReceivedEventArgs e)
  {
   // SerialPort raises this event on a worker thread, which is why it goes through lb_text and
   // Invoke.
   this.lb_text("ERRO SERIAL ", RTBH_ADDLIN);
  }

  private void Form1_FormClosed(object sender, FormClosedEventArgs e)
  {
   this.thread_run = false;
  }

  private void serialPort1_PinChanged(object sender, SerialPinChangedEventArgs e)
  {
   this.Pin_Changed = true;
   this.pin_cdc = true;
  }

  private void btn_tstpins_Click(object sender, EventArgs e)
  {
   this.teste_pin = true;
  }

  private void timer1_Tick(object sender, EventArgs e)
  {
   if (this.timer_prepago)
   {
    this.t_pre += 1u;
   }
  }

  private void comboBox2_SelectedIndexChanged(object sender, EventArgs e)
  {
   string[] cfg = new string[1];
   switch (this.comboBox2.SelectedIndex)
   {
   case 0:
    if (!File.Exists("Lan/001.txt"))
    {
     this.Text = "File: 0001.txt, não encontrado";
     return;
    }
    this.str_lan = File.ReadAllLines("./Lan/001.txt", Encoding.UTF8);
    this.lb_text(this.str_lan[1], 62);
    cfg[0] = "001";
    // Persisting the code makes Form1_Load pick the same language at the next start.
    File.WriteAllLines("./Lan/lan_cfg.txt", cfg);
    this.update_lan();
    return;
   case 1:
    if (!File.Exists("Lan/002.txt"))
    {
     this.Text = "File: 0002.txt, não encontrado";
     return;
    }
    this.str_lan = File.ReadAllLines("./Lan/002.txt", Encoding.UTF8);
    this.lb_text(this.str_lan[1], 62);
    cfg[0] = "002";
    File.WriteAllLines("./Lan/lan_cfg.txt", cfg);
    this.update_lan();
    return;
   case 2:
    if (!File.Exists("Lan/003.txt"))
    {
     this.Text = "File: 0003.txt, não encontrado";
     return;
    }
    this.str_lan = File.ReadAllLines("./Lan/003.txt", Encoding.UTF8);
    this.lb_text(this.str_lan[1], 62);
    cfg[0] = "003";
    File.WriteAllLines("./Lan/lan_cfg.txt", cfg);
    this.update_lan();
    return;
   default:
    return;
   }
  }

  /// <summary>
  /// A language file must have at least 21 lines, since indices 3 to 10 and 20 are read.
  /// </summary>
  private void update_lan()
  {
   this.tabPage1.Text = this.str_lan[3];
   this.menuStrip1.Items[0].Text = this.str_lan[4];
   this.button1.Text = this.str_lan[5];
   this.button2.Text = this.str_lan[6];
   this.button3.Text = this.str_lan[7];
   this.button4.Text = this.str_lan[8];
   this.button5.Text = this.str_lan[9];
   this.bt_power.Text = this.str_lan[10];
   this.btn_tstpins.Text = this.str_lan[20];
  }

  private void bt_update_Click(object sender, EventArgs e)
  {
   string text = "";
   this.conectado = false;
   // The serial port is released so the external updater can open the programmer's port.
   this.serialPort1.Close();
   this.lb_text("Iniciando a programação", 110);
   this.lb_text("", 3);
   // This sleep runs on the UI thread, so the window does not respond during it.
   Thread.Sleep(4000);
   this.lb_text("Update agora, aguarde...", 110);
   Process process = new Process();
   process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
   process.StartInfo.FileName = "./atpdueup/atpdueup";
   process.StartInfo.WorkingDirectory = ".//atpdueup";
   // The updater is always pointed at COM31, whatever port serialPort1 uses.
   process.StartInfo.Arguments = " --port=COM31 -U true -e -w -v -b dueupdate.dll -s -R";
   process.StartInfo.UseShellExecute = false;
   process.StartInfo.RedirectStandardOutput = true;
   process.Start();
   Thread.Sleep(1000);
   // Redirected output is drained before WaitForExit so a full pipe cannot stall the child
   // process.
   process.StandardOutput.ReadToEnd();
   process.WaitForExit();
   int exitCode = process.ExitCode;
   process.Close();
   // Only exit code 1 is reported as a failure; any other code is shown as success.
   if (exitCode == 1)
   {
    text = "Update = , falhou, failure\r\n";
    text += "Fechar o programa, (USB  re-plug), re-abrir o programa\r\n";
    text += "e verifique se Led pisca( blink, parpadea)";
    this.lb_text(text, 110);
    return;
   }
   text = "Update = Sucesso\r\n";
   text += "Fechar o programa (Exit )...\r\n";
   text += "Pulse USB (re-plug )...\r\n";
   text += "...Re-start App\r\n";
   this.lb_text(text, 110);
  }

  protected override void Dispose(bool disposing)
  {
   if (disposing && (components != null))
   {
    components.Dispose();
   }
   base.Dispose(disposing);
  }
 }
}
