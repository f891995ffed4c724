namespace TELDAZO
{
    partial class Form1
    {
        private System.ComponentModel.IContainer components = null;

        public Form1()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.rtb_main = new System.Windows.Forms.RichTextBox();
            this.rtb_historico = new System.Windows.Forms.RichTextBox();
            this.rtb_cfg = new System.Windows.Forms.RichTextBox();
            this.comboBox1 = new System.Windows.Forms.ComboBox();
            this.comboBox2 = new System.Windows.Forms.ComboBox();
            this.button1 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.button3 = new System.Windows.Forms.Button();
            this.button4 = new System.Windows.Forms.Button();
            this.button5 = new System.Windows.Forms.Button();
            this.button7 = new System.Windows.Forms.Button();
            this.button8 = new System.Windows.Forms.Button();
            this.bt_power = new System.Windows.Forms.Button();
            this.btn_tstpins = new System.Windows.Forms.Button();
            this.bt_update = new System.Windows.Forms.Button();
            this.lb_msg = new System.Windows.Forms.Label();
            this.lb_arquivo = new System.Windows.Forms.Label();
            this.lb_usb = new System.Windows.Forms.Label();
            this.lb_pwr = new System.Windows.Forms.Label();
            this.lb_sys = new System.Windows.Forms.Label();
            this.lb_update = new System.Windows.Forms.Label();
            this.tbx_id = new System.Windows.Forms.TextBox();
            this.tbx_nid = new System.Windows.Forms.TextBox();
            this.pBar1 = new System.Windows.Forms.ProgressBar();
            this.opd_openw95 = new System.Windows.Forms.OpenFileDialog();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.serialPort1 = new System.IO.Ports.SerialPort(this.components);
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.menuStrip1.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem1});
            this.menuStrip1.Name = "menuStrip1";
            this.fileToolStripMenuItem1.Name = "fileToolStripMenuItem1";
            this.fileToolStripMenuItem1.Text = "ABRIR";
            this.fileToolStripMenuItem1.Click += new System.EventHandler(this.fileToolStripMenuItem1_Click);
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Location = new System.Drawing.Point(185, 35);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.Size = new System.Drawing.Size(500, 470);
            this.tabPage1.Controls.Add(this.rtb_main);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Text = "Principal";
            this.rtb_main.Dock = System.Windows.Forms.DockStyle.Fill;
            this.rtb_main.Font = new System.Drawing.Font("Courier New", 9F);
            this.rtb_main.Name = "rtb_main";
            this.rtb_main.Text = "";
            // 
            // rtb_historico, rtb_cfg, tbx_id, tbx_nid
            // 
            this.rtb_historico.Location = new System.Drawing.Point(695, 35);
            this.rtb_historico.Name = "rtb_historico";
            this.rtb_historico.Size = new System.Drawing.Size(190, 300);
            this.rtb_historico.Text = "";
            this.rtb_cfg.Location = new System.Drawing.Point(695, 345);
            this.rtb_cfg.Name = "rtb_cfg";
            this.rtb_cfg.Size = new System.Drawing.Size(190, 80);
            this.rtb_cfg.Text = "";
            this.tbx_id.Location = new System.Drawing.Point(695, 435);
            this.tbx_id.Name = "tbx_id";
            this.tbx_id.ReadOnly = true;
            this.tbx_id.Size = new System.Drawing.Size(190, 20);
            this.tbx_nid.Location = new System.Drawing.Point(695, 465);
            this.tbx_nid.Name = "tbx_nid";
            this.tbx_nid.ReadOnly = true;
            this.tbx_nid.Size = new System.Drawing.Size(190, 20);
            // 
            // comboBox1: index 0 is no ECU
            // 
            this.comboBox1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox1.Items.AddRange(new object[] {
            "ECU...",
            "10G-F",
            "10G-M",
            "10G-F Tuning"});
            this.comboBox1.Location = new System.Drawing.Point(12, 35);
            this.comboBox1.Name = "comboBox1";
            this.comboBox1.Size = new System.Drawing.Size(160, 21);
            this.comboBox1.SelectedIndexChanged += new System.EventHandler(this.comboBox1_SelectedIndexChanged);
            // 
            // comboBox2: the languages 001, 002, 003
            // 
            this.comboBox2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox2.Items.AddRange(new object[] {
            "001 Português",
            "002 English",
            "003 Español"});
            this.comboBox2.Location = new System.Drawing.Point(12, 65);
            this.comboBox2.Name = "comboBox2";
            this.comboBox2.Size = new System.Drawing.Size(160, 21);
            this.comboBox2.SelectedIndexChanged += new System.EventHandler(this.comboBox2_SelectedIndexChanged);
            // 
            // buttons: button1 to button4 wait for the ECU info (lb_text code 70)
            // 
            this.button5.Location = new System.Drawing.Point(12, 100);
            this.button5.Name = "button5";
            this.button5.Size = new System.Drawing.Size(160, 28);
            this.button5.Text = "CONECTAR";
            this.button5.Click += new System.EventHandler(this.button5_Click);
            this.button2.Enabled = false;
            this.button2.Location = new System.Drawing.Point(12, 135);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(160, 28);
            this.button2.Text = "INFO";
            this.button2.Click += new System.EventHandler(this.button2_Click);
            this.button1.Enabled = false;
            this.button1.Location = new System.Drawing.Point(12, 170);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(160, 28);
            this.button1.Text = "LER";
            this.button1.Click += new System.EventHandler(this.button1_Click);
            this.button3.Enabled = false;
            this.button3.Location = new System.Drawing.Point(12, 205);
            this.button3.Name = "button3";
            this.button3.Size = new System.Drawing.Size(160, 28);
            this.button3.Text = "PROGRAMAR";
            this.button3.Click += new System.EventHandler(this.button3_Click);
            this.button4.Enabled = false;
            this.button4.Location = new System.Drawing.Point(12, 240);
            this.button4.Name = "button4";
            this.button4.Size = new System.Drawing.Size(160, 28);
            this.button4.Text = "APAGAR";
            this.button4.Click += new System.EventHandler(this.button4_Click);
            this.button8.Location = new System.Drawing.Point(12, 275);
            this.button8.Name = "button8";
            this.button8.Size = new System.Drawing.Size(160, 28);
            this.button8.Text = "DADOS ECU";
            this.button8.Click += new System.EventHandler(this.button8_Click);
            this.bt_power.Location = new System.Drawing.Point(12, 310);
            this.bt_power.Name = "bt_power";
            this.bt_power.Size = new System.Drawing.Size(160, 28);
            this.bt_power.Text = "FONTE";
            this.btn_tstpins.Location = new System.Drawing.Point(12, 345);
            this.btn_tstpins.Name = "btn_tstpins";
            this.btn_tstpins.Size = new System.Drawing.Size(160, 28);
            this.btn_tstpins.Text = "TESTE PINOS";
            this.btn_tstpins.Click += new System.EventHandler(this.btn_tstpins_Click);
            this.button7.Location = new System.Drawing.Point(12, 380);
            this.button7.Name = "button7";
            this.button7.Size = new System.Drawing.Size(160, 28);
            this.button7.Text = "LD5565";
            this.button7.Click += new System.EventHandler(this.button7_Click);
            this.bt_update.Location = new System.Drawing.Point(12, 415);
            this.bt_update.Name = "bt_update";
            this.bt_update.Size = new System.Drawing.Size(160, 28);
            this.bt_update.Text = "UPDATE";
            this.bt_update.Click += new System.EventHandler(this.bt_update_Click);
            // 
            // labels and progress bar
            // 
            this.pBar1.Location = new System.Drawing.Point(185, 515);
            this.pBar1.Name = "pBar1";
            this.pBar1.Size = new System.Drawing.Size(500, 20);
            this.lb_msg.Location = new System.Drawing.Point(185, 545);
            this.lb_msg.Name = "lb_msg";
            this.lb_msg.Size = new System.Drawing.Size(500, 20);
            this.lb_arquivo.Location = new System.Drawing.Point(185, 570);
            this.lb_arquivo.Name = "lb_arquivo";
            this.lb_arquivo.Size = new System.Drawing.Size(500, 20);
            this.lb_usb.Location = new System.Drawing.Point(12, 545);
            this.lb_usb.Name = "lb_usb";
            this.lb_usb.Size = new System.Drawing.Size(160, 20);
            this.lb_pwr.Location = new System.Drawing.Point(12, 570);
            this.lb_pwr.Name = "lb_pwr";
            this.lb_pwr.Size = new System.Drawing.Size(160, 20);
            this.lb_sys.Location = new System.Drawing.Point(12, 595);
            this.lb_sys.Name = "lb_sys";
            this.lb_sys.Size = new System.Drawing.Size(160, 20);
            this.lb_update.Location = new System.Drawing.Point(695, 495);
            this.lb_update.Name = "lb_update";
            this.lb_update.Size = new System.Drawing.Size(190, 120);
            // 
            // opd_openw95, serialPort1, timer1
            // 
            this.opd_openw95.Filter = "Arquivos (*.cod;*.bin)|*.cod;*.bin|Todos (*.*)|*.*";
            this.serialPort1.PortName = "COM31";
            this.serialPort1.ErrorReceived += new System.IO.Ports.SerialErrorReceivedEventHandler(this.serialPort1_ErrorReceived);
            this.serialPort1.PinChanged += new System.IO.Ports.SerialPinChangedEventHandler(this.serialPort1_PinChanged);
            this.timer1.Enabled = true;
            this.timer1.Interval = 1000;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // Form1
            // 
            this.ClientSize = new System.Drawing.Size(900, 625);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.rtb_historico);
            this.Controls.Add(this.rtb_cfg);
            this.Controls.Add(this.tbx_id);
            this.Controls.Add(this.tbx_nid);
            this.Controls.Add(this.comboBox1);
            this.Controls.Add(this.comboBox2);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button3);
            this.Controls.Add(this.button4);
            this.Controls.Add(this.button5);
            this.Controls.Add(this.button7);
            this.Controls.Add(this.button8);
            this.Controls.Add(this.bt_power);
            this.Controls.Add(this.btn_tstpins);
            this.Controls.Add(this.bt_update);
            this.Controls.Add(this.pBar1);
            this.Controls.Add(this.lb_msg);
            this.Controls.Add(this.lb_arquivo);
            this.Controls.Add(this.lb_usb);
            this.Controls.Add(this.lb_pwr);
            this.Controls.Add(this.lb_sys);
            this.Controls.Add(this.lb_update);
            this.Controls.Add(this.menuStrip1);
            this.KeyPreview = true;
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "Form1";
            this.Load += new System.EventHandler(this.Form1_Load);
            this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.Form1_KeyPress);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form1_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.Form1_FormClosed);
            this.menuStrip1.ResumeLayout(false);
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem1;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.RichTextBox rtb_main;
        private System.Windows.Forms.RichTextBox rtb_historico;
        private System.Windows.Forms.RichTextBox rtb_cfg;
        private System.Windows.Forms.ComboBox comboBox1;
        private System.Windows.Forms.ComboBox comboBox2;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.Button button3;
        private System.Windows.Forms.Button button4;
        private System.Windows.Forms.Button button5;
        private System.Windows.Forms.Button button7;
        private System.Windows.Forms.Button button8;
        private System.Windows.Forms.Button bt_power;
        private System.Windows.Forms.Button btn_tstpins;
        private System.Windows.Forms.Button bt_update;
        private System.Windows.Forms.Label lb_msg;
        private System.Windows.Forms.Label lb_arquivo;
        private System.Windows.Forms.Label lb_usb;
        private System.Windows.Forms.Label lb_pwr;
        private System.Windows.Forms.Label lb_sys;
        private System.Windows.Forms.Label lb_update;
        private System.Windows.Forms.TextBox tbx_id;
        private System.Windows.Forms.TextBox tbx_nid;
        private System.Windows.Forms.ProgressBar pBar1;
        private System.Windows.Forms.OpenFileDialog opd_openw95;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
        private System.IO.Ports.SerialPort serialPort1;
        private System.Windows.Forms.Timer timer1;
    }
}
