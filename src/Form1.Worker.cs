/*
 * Runs the background worker that drives a USB programmer attached to an ECU, together with the
 * reads, erases and programming passes it carries out. ThreadTask_mpc waits for the USB link and
 * checks a licence or prepaid file against the programmer id, then hands over to mpc_app. The loop
 * in mpc_app polls flags set from the UI every 2 ms and clears each one it serves. Every exchange
 * follows one pattern: a command goes out from OutBuffer or as a string, a completion flag such as
 * ret_ok or ret_simple is cleared, and the worker sleeps until that flag is set elsewhere or
 * escape is raised. Results are read from usb_bfifo; each read first resets pbbfifo to zero and
 * later uses it as the count of bytes received. Status text and progress go through lb_text, whose
 * second argument picks where the text goes.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.IO;
using System.Media;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Net.Sockets;
using System.Security.AccessControl;
using System.Security.Principal;   
    

namespace TELDAZO
{
    public partial class Form1 : System.Windows.Forms.Form
    {
        /// <summary>
        /// Condition of the wait in mpc_app after the helper fails to load; while it is false, that
        /// wait ends at once and the menu loop starts anyway.
        /// </summary>
        private bool Terminar = false;
        /// <summary>
        /// Command list passed to mpc_send_drivelist by mpc_prog_agile for every mpc_size other
        /// than 1; it has thirteen entries, and they are sent in this order.
        /// </summary>
        public readonly string[] loader_mpc563 = new string[13]{"30I329", "298AAFFFFFF8", "400030000000000400", "280130002021CC3F", "2801300C64106802", "2A010000", "2801210080A40828", "2A010000", "280120000000B09E", "2801210082A40001", "2800210080020000", "3001210082A40000", "400121000080002201"};
        /// <summary>
        /// Counterpart of loader_mpc563, used where mpc_size is 1; it also has thirteen entries.
        /// </summary>
        public readonly string[] loader_mpc_1m = new string[13]{"30I329", "29A00008FC000003", "2A00000D", "28003C10C3E70342", "2801300115A40029", "420C3C10C3E70341", "4000300000000000BC", "283110000000B02E", "2A003C50", "283110000000B028", "29A02009CFF42800", "2A000000", "3801300115C00001"};

        /// <summary>
        /// Cleared before the menu loop starts and at the start of the erase and programming
        /// branches; set again once mpc_prog_agile returns.
        /// </summary>
        private bool running = false;
        /// <summary>
        /// Outgoing command buffer shared by the sends: bytes 0 and 1 hold the command and later
        /// bytes its arguments. Most sends pass 15 bytes, while jtag_read_status passes 128. Bytes
        /// that the current command does not set keep whatever earlier commands left in them.
        /// </summary>
        private byte[] OutBuffer = new byte[484];
        private byte[] rdBuffer = new byte[128];
        /// <summary>
        /// Receive buffer that results are read from. A full read is copied to disk from here, the
        /// first four bytes hold the status word after a one-frame read, bytes 4 and 5 hold the
        /// processor id, and bytes 2 to 9 hold the erase status. It is cleared before reads whose
        /// content is inspected.
        /// </summary>
        private byte[] usb_bfifo = new byte[BUFFER_BFIFO_LEN];
        /// <summary>
        /// Keeps the worker alive. It is set once usb_conecta has been called, and every wait that
        /// must outlast an error spins on it, so clearing it is how the worker is stopped.
        /// </summary>
        private bool thread_run = false;
        /// <summary>
        /// Path of the file to program; an empty string stops mpc_prog_agile before any USB
        /// traffic.
        /// </summary>
        private string mpc_prog_dir = "";
        /// <summary>
        /// Image to program. It is cleared and then filled from mpc_prog_dir; bytes past the file's
        /// end stay zero, and file bytes beyond BUFFER_BFIFO_LEN are not loaded.
        /// </summary>
        private byte[] mpc_buffer = new byte[BUFFER_BFIFO_LEN];

        /// <summary>
        /// Worker thread: connects USB, checks the licence, loads the helper if needed, then serves
        /// the flags set by the UI until thread_run is cleared.
        /// </summary>
        private void ThreadTask_mpc()
        {
            // Id returned by get_id_due; it is compared with the licence id below.
            uint id = 0;

                // Shows the disconnected state and clears conectado, so the waits below hold until
                // the link is reported up.
                lb_text("USB: Desconectado", 7);
                
                
                conectado = false;
                show_dsp = false;

                // usb_conecta starts the connection after a two-second pause. The loops below poll
                // conectado rather than using a return value.
                Thread.Sleep(2000);
                usb_conecta();
                thread_run = true;
                ret_ok = true;
                hex_addr = 0;
                show_dsp = false;

                // Checks conectado every 2 ms. This wait does not look at thread_run, so it lasts
                // until the link is up.
                while (conectado == false)
                {
                    Thread.Sleep(2);
                }
                
                while ((thread_run) && (conectado == false))
                    Thread.Sleep(1);
                
                lb_text("USB: Conectado", 7);

                // The id is read before the licence file. A licence is accepted if its id equals
                // either this value or _idn.
                id = get_id_due();
                lb_text("Procurando: Licença...", 1);
                // With LICENCA.COD readable, an id matching neither value shows the error and
                // parks the thread until thread_run is cleared; it then returns without entering
                // mpc_app.
                if (get_id_lic())
                {
                    if ((id != id_license) && (_idn != id_license))
                    {
                        lb_text("Programador...error", 1);
                        lb_text(" Programador não respondeu !", 2);
                        lb_text("", 3);
                        lb_text(" Update ??", 3);
                        lb_text(" Exit  ??", 3);
                        conectado = false;

                        while (thread_run)
                            Thread.Sleep(10);

                        return;
                    }
                }
                else
                {
                    // Without LICENCA.COD, PREPAGO.COD is checked against _idn through id_compare.
                    // If neither file is accepted, the worker stays in demo mode and serves only
                    // the pin test until it is stopped.
                    id_compare = _idn;
                    if (!get_lic_pre())
                    {
                        lb_text("DEMO", 1);
                        lb_text(" Licença não encontrada", 3);
                        while (thread_run)
                        {
                            if (teste_pin)
                            {
                                Thread.Sleep(100);
                                test_bus();
                                teste_pin = false;
                            }
                            Thread.Sleep(2);
                        }
                        return;
                    }
                    // timer_prepago marks a prepaid session before falling through to the shared
                    // success path below.
                    timer_prepago = true;
                    lb_text("Pronto: Prepago", 2);
                }

                lb_text(" Licença ok", 2);
                // Both accepted paths run mpc_app on this same thread, so the menu loop lives here
                // until thread_run is cleared.
                mpc_app();
        }
        /// <summary>
        /// What the worker does once the licence is checked: loads the helper if needed, then serves
        /// the flags set by the UI until thread_run is cleared.
        /// </summary>
        private void mpc_app()
        {

                // thread_run may already be cleared by the time the licence check ends; in that
                // case nothing is loaded and the worker ends.
                if (thread_run == false)
                    return;

                Thread.Sleep(2000);

                /////////////////////////////
                
                if (app_status == false)
                {
                    // The helper is loaded only while app_status is false. loader_app stores its
                    // answer in app_status, so a later call to mpc_app skips this step once the
                    // helper has answered.
                    lb_text("load App...", RTBH_ADDLIN);
                    if (loader_app())
                    {
                        lb_text("USB: Conectado", 1);
                        lb_text("", 3);
                        lb_text(" Conectado e Pronto", 3);
                        lb_text("App... On", RTBH_ADDLIN);
                    }
                    else
                    {
                        lb_text(" Erro App", 2);
                        lb_text("", 3);
                        lb_text("Re-start App, Pulse USB", 3);

                        // Runs only while Terminar is set, so a failed load still leads into the
                        // menu loop below.
                        while (Terminar)
                            Thread.Sleep(1);
                    }
                    
                }
                else
                {
                    lb_text("USB: Conectado", 1);
                    lb_text("", 3);
                    lb_text(" Conectado e Pronto", 3);
                }
                
                lb_text("Inicializado e Pronto", 1);
                lb_text("", 3);
                lb_text(" Botão: CONECTAR--> INFO--> Outros", 3);
                lb_text(" ler/programar, depois de conectar na ecu...", 3);

                running = false;

                // Each pass tests the flags in a fixed order, and each branch clears its own flag
                // so that a request runs once. A 2 ms sleep ends every pass that reaches the
                // bottom of the loop.
                while (thread_run)
                {
                    if (ler16k)
                    {
                        Thread.Sleep(20);
                        ler16k = false;
                        // l collects the status word read just below.
                        uint l = 0;
                        // HORA
                        lb_text(System.DateTime.Now.ToString("hhmmss"), 8);
                        lb_text("", 9);

                        ler16k = false;
                        show_dsp = false;
                        escape = false;
                        hex_addr = 0;
                        pbbfifo = 0;
                        mpc_addr_read = base_memory;
                        // Reads one frame from address 0x40000000. Its first four bytes are then
                        // taken big-endian; for example, bytes 12 34 56 78 give l = 0x12345678.
                        mpc_read_x256(0x40000000,1);
                        Thread.Sleep(100);
                        l = usb_bfifo[0];
                        l = l << 24;
                        l = l | (uint)(usb_bfifo[1] << 16);
                        l = l | (uint)(usb_bfifo[2] << 8);
                        l = l | usb_bfifo[3];

                        // All ones or all zeros counts as no answer. ler16k was already cleared,
                        // so the loop drops this request instead of retrying it.
                        if (l == 0xffffffff || l == 0)
                        {
                            lb_text(" Status = " + l.ToString("X8"), 3);
                            lb_text(" ECU não responde: re-conectando...", 3);
                            Thread.Sleep(1000);
                            continue;
                        }

                        // A status word other than ltz7gf_9gv makes the worker call mpc_load_drive
                        // before reading, as the messages shown announce a link being set up.
                        if (l != ltz7gf_9gv)
                        {
                            show_dsp = false;
                            escape = false;
                            lb_text("", 3);
                            lb_text(" PC ----   ----> ECU  sem link...", 3);
                            lb_text(" Boot CPU32 = ok...", 3);
                            lb_text(" Montando o link agora aguarde...", 3);
                            mpc_load_drive();
                            // Dados da ECU
                        }
                            lb_text("", 2);
                            show_dsp = true;
                            escape = false;
                            // dados_ecu reads one block at mpc_addr_read (set to base_memory
                            // above) and prints its first 4096 bytes.
                            dados_ecu();
                            // The page-scroll update happens only when the read was not cancelled.
                            if (escape == false)
                                lb_text("", 70); // Dar Sobe em todos pag.
                    }

                    // Programming request. Display updates stay off while mpc_prog_agile runs, and
                    // the flag is cleared only after it returns.
                    if (mpc_teste)
                    {
                        running = false;
                        show_dsp = false;
                        Thread.Sleep(100);
                        show_dsp = false;
                        mpc_prog_agile();
                        mpc_teste = false;
                        running = true;
                    }

                    // The erase runs in two stages: a first-stage file chosen by mpc_size, then a
                    // status poll until the chip reports done, then a second-stage file.
                    if (_eraall)
                    {
                        int n = 0;
                        string m = "";
                        running = false;
                        _eraall = false;
                        // Text sobe
                        lb_text("", 1);
                        Thread.Sleep(100);
                        // Text status
                        lb_text(" Iniciando o apagamento aguarde...", 2);
                        lb_text("", 3);
                        {
                            // mpc_size 1 to 4 picks the first-stage file, and case 4 with
                            // select_index 3 uses a file of its own. Any other size only shows a
                            // message, and the poll below still runs.
                            switch (mpc_size)
                            {
                                case 1:
                                    mpc5_send_drive("ERALL11.atp");
                                    break;
                                case 2:
                                    mpc5_send_drive("ERALL21.atp");
                                    break;
                                case 3:
                                    mpc5_send_drive("ERALL31.atp");
                                    break;
                                case 4:
                                    if (select_index == 3)
                                    {
                                        mpc5_send_drive("ERAHB5_41.atp");
                                        lb_text(" Tunning: Memoria apagando...", RTBH_ADDLIN);
                                    }
                                    else
                                    {
                                        mpc5_send_drive("ERALL41.atp");
                                    }
                                    break;
                                default:
                                    lb_text(" Size: ????", 3);
                                    break;
                            }
                        }
                        pbbfifo = 0;
                        hex_addr = 0;
                        usb_bfifo[4] = 0;
                        escape = false;
                        Thread.Sleep(2000);

                        // Clears the first 256 bytes, which covers status bytes 2 to 9 tested
                        // below, so a reply left from an earlier command can't pass as done.
                        for (int i = 0; i < 256; i++)
                            usb_bfifo[i] = 0;

                        escape = false;
                        bool m7ok = false;
                        int s = 0;
                        while ((m7ok == false) && (escape == false))
                        {
                            pbbfifo = 0;
                            // The status query '3','3',0xA2,17,1 is built here because
                            // jtag_read_status sends whatever OutBuffer holds.
                            OutBuffer[0] = Convert.ToByte('3');OutBuffer[1] = Convert.ToByte('3');OutBuffer[2] = 0xa2;OutBuffer[3] = 17;OutBuffer[4] = 1;
                            jtag_read_status();
                            s = 0;
                            m = "";
                            // Bytes 2 to 9 are shown as hex, and any byte equal to 9 is counted.
                            // One such byte ends the poll; for example, 00.09.00.00.00.00.00.00
                            // gives s = 1.
                            for (int i = 2; i < 10; i++)
                            {
                                m += usb_bfifo[i].ToString("X2") + ".";
                                if (usb_bfifo[i] == 9)
                                    s++;
                            }
                            lb_text("", 2);
                            lb_text(" Apagando... " + m + " = " + n.ToString("d2"), 3);
                            if (s != 0)
                                m7ok = true;
                            else
                                Thread.Sleep(1000);
                            // n counts polls. After the tenth poll without success escape is
                            // raised, so the wait lasts about ten seconds with 1 s between tries.
                            n++;
                            if (n == 10 && m7ok == false)
                                escape = true;
                        }
                        // escape here covers both the timeout and a user cancel. Either way the
                        // second stage is skipped and the menu loop goes on.
                        if (escape)
                        {
                            lb_text(" Falha: não apagou", 2);
                            lb_text("", 3);
                            lb_text(" Solução: desligue Power 10s, liga e re-conecte", 3);
                            continue;
                        }
                        
                        Thread.Sleep(200);

                        {
                            // The second-stage file follows the same choice as above. Case 4 sends
                            // the same file as the first stage, and a size outside 1 to 4 sends
                            // nothing.
                            switch (mpc_size)
                            {
                                case 1:
                                    mpc5_send_drive("ERALL12.atp");
                                    break;
                                case 2:
                                    mpc5_send_drive("ERALL22.atp");
                                    break;
                                case 3:
                                    mpc5_send_drive("ERALL32.atp");
                                    break;
                                case 4:
                                    if (select_index == 3)
                                    {
                                        mpc5_send_drive("ERAHB5_41.atp");
                                        lb_text(" Tunning: Memoria apagada", RTBH_ADDLIN);
                                    }
                                    else
                                    {
                                        mpc5_send_drive("ERALL41.atp");
                                    }
                                    break;
                            }
                        }

                        // Finish text .
                        lb_text("", 2);
                        lb_text(" Memoria foi apagada", 3);
                        lb_text("", 3);
                        lb_text(" DADOS ECU: verifique se esta tudo em FF", 3);
                        lb_text("", 1);
                        lb_text(" Apagada", 1);
                        _eraall = false;
                    }

                    /// ler e salvar 10F OU10M no PC...
                    if (read_while)
                    {
                        // Full read: covers base_memory up to base_memory + max_read in 16 KB
                        // steps, then saves the result under Lidos.
                        read_while = false;
                        mpc_addr_read = base_memory;
                        escape = false;
                        lb_text("", 50);
                        bar_rw = 0;
                        lb_text(" Time init: " + System.DateTime.Now.ToString("hh:mm:ss"), 2);
                        lb_text("", 3);
                        lb_text(mpc_addr_read.ToString("X6"), 1);
                        pbbfifo = 0;
                        hex_addr = 0;
                        show_dsp = false;
                        // The whole receive buffer is cleared, so bytes that never arrive stay
                        // zero in the saved file.
                        Array.Clear(usb_bfifo, 0, BUFFER_BFIFO_LEN);
                        uint k = 0;
                        read_while = false;
                        mpc_addr_read = base_memory;
                        k = mpc_addr_read;
                        // k is the end address, and reads go on while mpc_addr_read is below it.
                        // For example, max_read 0x80000 gives 32 reads of 0x4000 bytes.
                        k += (uint)max_read;
                        while (mpc_addr_read < k && (escape == false))
                        { 
                            mpc_read_16k(mpc_addr_read);
                            Thread.Sleep(1);
                            mpc_addr_read += 0x4000;
                            lb_text(mpc_addr_read.ToString("X6"), 1);
                            // bar_rw grows by 0x2000 per 16 KB block, half the byte count, and
                            // feeds the progress display updated next.
                            bar_rw += 0x2000;
                            lb_text("", 54);
                        }
                        // A cancel skips the save entirely, so a partial read is not written to
                        // disk.
                        if (escape)
                        {
                            lb_text("OP: Canselada pelo usuario", 3);
                            continue;
                        }
                        // HORA
                        lb_text(System.DateTime.Now.ToString("hhmmss"), 9);

                        // Verifica se a pasta existe
                        if (Directory.Exists("Lidos") == false)
                        {
                            // Lidos is relative to the current directory, as are the file names
                            // below.
                            System.IO.Directory.CreateDirectory("Lidos");
                            Thread.Sleep(10);
                        }

                        // Nome do arquivo
                        Thread.Sleep(100);
                        // The name prefix follows select_index 1 to 3. The stamp ddMMhhmmss uses
                        // hh, the 12-hour hour.
                        switch (select_index)
                        {
                            case 1:
                                opd_openw95.FileName = "./Lidos/10GF_" + System.DateTime.Now.ToString("ddMMhhmmss") + ".cod";
                                break;
                            case 2:
                                opd_openw95.FileName = "./Lidos/10GM_" + System.DateTime.Now.ToString("ddMMhhmmss") + ".cod";
                                break;
                            case 3:
                                opd_openw95.FileName = "./Lidos/10GF_TUN_" + System.DateTime.Now.ToString("ddMMhhmmss") + ".cod";
                                break;
                        }

                        // Salva arquivo.
                        FileStream arquivo;
                        // A complete read leaves pbbfifo at max_read + 1. With any other count,
                        // the pbbfifo bytes received are still saved, but under an Erro_length_
                        // name, so a short read is kept and marked.
                        if (pbbfifo != (max_read + 0x01))
                        {
                            arquivo = File.Create("./Lidos/Erro_length_" + Path.GetFileName(opd_openw95.FileName));
                            lb_text(" Erro: tamanho do arquivo, file length", 3);
                            lb_text(" Solução: Internet Off, Cabo USB 2.0, Ruidos", 3);
                            lb_text("", 3);
                        }
                        else
                        {
                            arquivo = File.Create(opd_openw95.FileName);
                        }
                        arquivo.Write(usb_bfifo, 0, pbbfifo);
                        arquivo.Close();

                        // display
                        lb_text(" Guardado em: " + opd_openw95.FileName, 3);
                        lb_text(" Time end: " + System.DateTime.Now.ToString("hh:mm:ss"), 3);
                        // Cleared so that the next save sets a fresh name.
                        opd_openw95.FileName = "";
                        lb_text("LEITURA = OK", 1);
                        read_while = false;
                        lb_text("", RTBHT_CLEAR);
                        lb_text("", 50);
                        read_while = false;
                    }

                    if (teste_pin)
                    {
                        // The pin test waits 100 ms before running test_bus.
                        Thread.Sleep(100);
                        test_bus();
                        teste_pin = false;
                    }

                    
                    if (read_idmpc)
                    {
                        // Pauses 1.5 s in all, with the power-on message, before querying the
                        // processor id.
                        Thread.Sleep(500);
                        lb_text("Ligando a fonte", 3);
                        Thread.Sleep(1000);
                        read_idmpc = false;
                        read_id_mpc();
                    }

                    if (dadosecu)
                    {
                        // Resets mpc_addr_read to base_memory first, because the full read leaves
                        // it at the end address.
                        mpc_addr_read = base_memory;
                        dados_ecu();
                        dadosecu = false;
                    }
                    Thread.Sleep(2);
                }

                lb_text("MPC: THread = close", 3);

                return;
        }
        /// <summary>
        /// Reads one block at mpc_addr_read through mpc_read_16k. It prints the first 4096 bytes of
        /// usb_bfifo as 256 lines of 16 bytes, each with a hex offset from hex_addr and a text
        /// column. It stops early only if the read is cancelled.
        /// </summary>
        public void dados_ecu()
        {
            string linha = "";
            string texto = " - ";
            int count = 0;
            escape = false;
            lb_text("", 50);
            lb_text("", 2);
            lb_text(" Lendo info, Aguarde...", 3);
            pbbfifo = 0;
            hex_addr = 0;
            show_dsp = false;
            escape = false;
            // Cleared so that the dump shows zero wherever nothing arrived.
            Array.Clear(usb_bfifo, 0, BUFFER_BFIFO_LEN);
            mpc_read_16k(mpc_addr_read);
            if (escape)
            {
                lb_text("OP: Canselada pelo usuario", 3);
                return;
            }
            lb_text("Info subiu....", 2);
            lb_text("", 50);
            Thread.Sleep(400);
            lb_text("Leitura de dados = ok", 1);
            lb_text("", 2);
            for (int i1 = 0; i1 < 256; i1++)
            {
                // hex_addr starts at 0, so offsets are relative to the block; for example, the
                // third line starts 0020.
                linha = hex_addr.ToString("X4") + ": ";
                for (int j1 = 0; j1 < 16; j1++)
                {
                    linha += usb_bfifo[count].ToString("X2");
                    // Only bytes 33 to 111 are printed as characters, and others become '.'. For
                    // example, 0x41 shows 'A' while 0x7A shows '.'.
                    if (usb_bfifo[count] <= 32 || usb_bfifo[count] >= 112)
                    {
                        texto += ".";
                    }
                    else
                    {
                        // Encoding.Default decodes the single byte with the system's default code
                        // page.
                        texto += Encoding.Default.GetString(new byte[]{usb_bfifo[count]});
                    }
                    count++;
                }
                linha += texto;
                lb_text(linha, 3);
                linha = "";
                texto = "";
                hex_addr += 16;
                Thread.Sleep(1);
            }
            lb_text("", 3);
            lb_text("Digite:  Ctrl + a + c = copiar o texto, e pode salvar no Bloco de notas", 3);
        }
        /// <summary>
        /// Asks for the processor id with command '0','i',0x50,1. If bytes 4 and 5 of the reply
        /// equal ID_SPC10GM, it sets ler16k so the next menu pass reads the ECU data; otherwise it
        /// lists checks for the user.
        /// </summary>
        public void read_id_mpc() // 10G-F & 10G-M
        {
            uint idd = 0;
            uint wt_out = 0;
            // mpc_size 0 means no ECU has been chosen, so nothing is sent.
            if (mpc_size == 0)
            {
                lb_text(" Falha: Escolha uma ECU",2);
                return;
            }
            
            lb_text("", 2);
            show_dsp = false;
            ret_ok = false;
            ret_simple = false;
            pbbfifo = 0;
            hex_addr = 0;

            OutBuffer[0] = Convert.ToByte('0');
            OutBuffer[1] = Convert.ToByte('i');
            OutBuffer[2] = 0x50;
            OutBuffer[3] = 1;
            if (_Write_PicWinUSB(iHandle, OutBuffer, 15) == false)
            {
                lb_text("USB MPC out.... = Erro", 3);
                return;
            }
            wt_out = 0;
            // Waits in two phases, first for ret_ok and then for ret_simple. Neither wait has a
            // time limit: past 100 passes the counter is shown, and gkey is turned into escape to
            // leave.
            while ((ret_ok == false) && (escape == false))
            {
                if (++wt_out > 100)
                {
                    lb_text("wait info " + wt_out, 1);
                }
                Thread.Sleep(1);
                if (gkey == true)
                    escape = true;
            }
            wt_out = 0;
            while ((ret_simple == false) && (escape == false))
            {
                if (++wt_out > 100)
                {
                    lb_text("wait info Processor " + wt_out, 1);
                }
                Thread.Sleep(1);
                if (gkey == true)
                    escape = true;
            }
            
            // The id is big-endian; for example, usb_bfifo[4] = 0x12 and usb_bfifo[5] = 0x34 give
            // 0x1234.
            idd = usb_bfifo[4];
            idd <<= 8;
            idd += usb_bfifo[5];

            if (idd == ID_SPC10GM)
            {
                lb_text("", 70);
                ler16k = true;
                return;
            }

            lb_text(" ECU não responde...", 2);
            lb_text("", 3);
            lb_text(" Verifique ligações", 3);
            lb_text(" Verifique fonte ( 13.8V ) minimo", 3);
            lb_text(" Verifique as tensões de referências, 13.8v, 5v, 3.3v", 3);
            lb_text(" Pulse a fonte ( DESLIGA + 20segundos + LIGA )", 3);
            lb_text("  Erro: " + idd.ToString("X4"), 3);

            return;
        }
        /// <summary>
        /// Reads a block from addr. It sets the read address, requests frames with command '2',120
        /// until count_frame reaches 34, sends '2',16, then sends the string command and waits for
        /// ret_ok. It returns false on an address error, on a failed send of '2',16, or when escape
        /// was raised.
        /// </summary>
        private bool mpc_read_16k(uint addr)
        {
            int erro = 0;
            int frame = 0;

            // Inicia e prepara recepção
            escape = false;
            ret_ok = false;

            if (mpc_set_addr_read(addr) == false)
            {
                lb_text(" erro set addr", RTBH_ADDLIN);
                return false;
            }

            Thread.Sleep(10);
            show_dsp = false;
            // ret_ok stays true during the frame loop and is cleared only before the final string
            // command, whose reply sets it again.
            ret_ok = true;
            escape = false;
            count_frame = 0;

            // count_frame is reset to 0 above and is advanced outside this method as frames
            // arrive; the loop ends when it equals 34.
            while ((count_frame != 34) && (escape == false))
            {
                OutBuffer[0] = Convert.ToByte('2');
                OutBuffer[1] = Convert.ToByte(120);
                ret_simple = false;
                if (_Write_PicWinUSB(iHandle, OutBuffer, 15) == false)
                {
                    lb_text("USB = Erro", 3);
                    break;
                }
                erro = 0;
                Thread.Sleep(1);
                // Spins without sleeping for the first four checks, then sleeps 2 ms per check, so
                // a quick reply is caught with little delay.
                while ((ret_simple == false) && (escape == false))
                {
                    if (++erro > 4)
                        Thread.Sleep(2);
                }
                if (++frame >= (68))
                {
                    frame = 0;
                }
            }
            
            OutBuffer[0] = Convert.ToByte('2');
            OutBuffer[1] = Convert.ToByte(16);
            ret_simple = false;
            if (_Write_PicWinUSB(iHandle, OutBuffer, 15) == false)
            {
                lb_text("USB = Erro", 3);
                return false;
            }
            erro = 0;
            // The counter only shows a message past 1000 passes; it does not end the wait.
            while ((ret_simple == false) && (escape == false))
            {
                if (++erro > 1000)
                {
                    lb_text("Travou..." + erro.ToString(), 11);
                }
                Thread.Sleep(2);
            }
            Thread.Sleep(2);
            ret_ok = false;
            if (_Write_str_WinUSB(iHandle, "R02A2MW00000000MZ", '0', 1) == false)
            {
                lb_text("USB = Erro", 3);
            }
            // erro carries over from the previous wait, so this message can appear after fewer
            // passes.
            while ((ret_ok == false) && (escape == false))
            {
                if (++erro > 1000)
                {
                    lb_text("ret..." + erro.ToString(), 11);
                }
                Thread.Sleep(2);
            }
            if (escape) return false;
            return true;
        }

        /// <summary>
        /// Same sequence as mpc_read_16k, but with command '2',64, x256 frames chosen by the
        /// caller, no '2',16 step, and a bar update every 68 frames. The callers here pass 1.
        /// </summary>
        private bool mpc_read_x256(uint addr,int x256)
        {
            int erro = 0;
            int frame = 0;

            // Inicia e prepara recepção
            escape = false;
            ret_ok = false;

            if (mpc_set_addr_read(addr) == false)
            {
                lb_text(" erro set addr", RTBH_ADDLIN);
                return false;
            }

            Thread.Sleep(10);
            show_dsp = false;
            ret_ok = true;
            escape = false;
            count_frame = 0;

            // With x256 = 0 the loop is skipped, since count_frame starts at 0.
            while ((count_frame != x256) && (escape == false))
            {
                OutBuffer[0] = Convert.ToByte('2');
                OutBuffer[1] = Convert.ToByte(64);
                ret_simple = false;
                if (_Write_PicWinUSB(iHandle, OutBuffer, 15) == false)
                {
                    lb_text("USB = Erro", 3);
                    break;
                }
                erro = 0;
                Thread.Sleep(1);
                while ((ret_simple == false) && (escape == false))
                {
                    if (++erro > 4)
                        Thread.Sleep(2);
                }
                if (++frame >= (68))
                {
                    lb_text("", 52);
                    frame = 0;
                }
            }
            
            Thread.Sleep(2);
            ret_ok = false;
            if (_Write_str_WinUSB(iHandle, "R02A2MW00000000MZ", '0', 1) == false)
            {
                lb_text("USB = Erro", 3);
            }
            while ((ret_ok == false) && (escape == false))
            {
                if (++erro > 1000)
                {
                    lb_text("ret..." + erro.ToString(), 11);
                }
                Thread.Sleep(2);
            }
            if (escape) return false;
            return true;
        }

        /// <summary>
        /// Larger variant: 512 + 34 = 546 frames with command '2',15, a bar update every 136
        /// frames, and closing command '2',2. A failed address set is only shown, and the read
        /// still goes on.
        /// </summary>
        private bool mpc_read_32k(uint addr)
        {
            int erro = 0;
            int frame = 0;
            escape = false;
            ret_ok = false;
            lb_text("", 50);
            if (mpc_set_addr_read(addr) == false)
            {
                lb_text(" erro set addr", 2);
            }
            Thread.Sleep(10);
            show_dsp = false;
            ret_ok = true;
            escape = false;
            count_frame = 0;
            while ((count_frame != (512 + 34)) && (escape == false))
            {
                OutBuffer[0] = Convert.ToByte('2');
                OutBuffer[1] = Convert.ToByte(15);
                ret_simple = false;
                if (_Write_PicWinUSB(iHandle, OutBuffer, 15) == false)
                {
                    lb_text("USB = Erro", 3);
                    break;
                }
                erro = 0;
                Thread.Sleep(1);
                while ((ret_simple == false) && (escape == false))
                {
                    if (++erro > 4)
                        Thread.Sleep(2);
                }
                if (++frame >= (68 * 2))
                {
                    lb_text("", 52);
                    frame = 0;
                }
            }
            OutBuffer[0] = Convert.ToByte('2');
            OutBuffer[1] = Convert.ToByte(2);
            ret_simple = false;
            if (_Write_PicWinUSB(iHandle, OutBuffer, 15) == false)
            {
                lb_text("USB = Erro", 3);
                return false;
            }
            erro = 0;
            while ((ret_simple == false) && (escape == false))
            {
                if (++erro > 1000)
                {
                    lb_text("Travou..." + erro.ToString(), 11);
                }
                Thread.Sleep(2);
            }
            Thread.Sleep(2);
            ret_ok = false;
            if (_Write_str_WinUSB(iHandle, "R02A2MW00000000MZ", '0', 1) == false)
            {
                lb_text("USB = Erro", 3);
            }
            while ((ret_ok == false) && (escape == false))
            {
                if (++erro > 1000)
                {
                    lb_text("ret..." + erro.ToString(), 11);
                }
                Thread.Sleep(2);
            }
            if (escape) return false;
            return true;
        }
        /////////////////////////////////////////////////////////////// READ STATUS APAGA CHIP
        private void jtag_read_status()
        {
            int erro = 0;
            show_dsp = false;
            // ret_ok is set true and escape cleared. The erase poll in mpc_app reads the reply
            // from usb_bfifo after this returns.
            ret_ok = true;
            escape = false;
            ret_simple = false;

            // Sends the first 128 bytes of the OutBuffer prepared by the caller and waits for ret_simple
            // without a time limit, ending only on escape.
            if (_Write_PicWinUSB(iHandle, OutBuffer, 128) == false)
            {
                lb_text("USB MPC out.... = Erro", 3);
                return;
            }
            while ((ret_simple == false) && (escape == false))
            {
                Thread.Sleep(1);
                erro++;
            }
        }
        /////////////////////////////////////////////////////////////// Programar MPC
        private void mpc_prog_agile()
        {
            // Programs the file at mpc_prog_dir across base_memory to base_memory + max_prog.
            // mpc_prog_novo writes each block, then the 32 bytes below the current buffer position
            // are read back with mpc_read_x256 and compared with mpc_buffer. A mismatch ends the
            // pass with an error report.
            string st = "";
            bool fim = false;
            // Nonzero means unfinished. It drops by one per block, but only the end-of-area check
            // sets it to 0, and the mismatch break skips that check, so success is reported only
            // when the end is reached.
            int erro = 8; // falhas
            uint fim_buffer = 0;
            uint pos_buffer = 0;
            int tentativas = 0;
            uint tmpaddr = 0;
            int falhas = 0;

            reprog = 0;
            // The flash write address is 0x30000000 plus base_memory, and mpc_addr_buffer is the
            // offset into mpc_buffer starting at 0. For example, with base_memory 0x10000 the
            // first write goes to 0x30010000.
            mpc_addr_write = 0x30000000;
            mpc_addr_buffer = base_memory;
            fim_buffer = mpc_addr_buffer;
            // fim_buffer marks the end of the area to program: base_memory plus max_prog.
            fim_buffer += max_prog; // Fim do buffer
            mpc_addr_read = mpc_addr_buffer;
            mpc_addr_write += mpc_addr_buffer;
            mpc_addr_buffer = 0;//
            lb_text("", RTBHT_CLEAR);
            val = 0xff000000;

            // Carregando arquivo
            
            if (mpc_prog_dir == "")
            {
                lb_text(" Falha: Arquivo vazio !!! ", 2);
                lb_text("", 3);
                lb_text(" Va em ABRIR e carregue um arquivo ", 3);
                lb_text("c:\\ ", 6);
                opd_openw95.FileName = "";
                return; // Arquivo...
            }

            if (File.Exists(mpc_prog_dir) == false)
            {
                lb_text("Falha: Arquivo não Existe!!! ", 2);
                lb_text("", 3);
                lb_text("Va em ABRIR e carregue um arquivo ", 3);
                lb_text("c:\\ ", 6);
                opd_openw95.FileName = "";
                return; // Arquivo...
            }
            lb_text(mpc_prog_dir, 6);

            // The file is read into mpc_buffer from offset zero, as far as BUFFER_BFIFO_LEN.
            FileStream arquivo = new FileStream(mpc_prog_dir, FileMode.Open, FileAccess.Read);
            // j is the file's full length; it is used only to detect an empty file after the read.
            int j = (int)arquivo.Length;
            Array.Clear(mpc_buffer, 0, BUFFER_BFIFO_LEN);
            arquivo.Read(mpc_buffer, 0, Math.Min(j, BUFFER_BFIFO_LEN));
            arquivo.Close();

            if (j == 0)
            {
                lb_text("Erro: Arquivo vazio !!! ", 3);
                return;
            }

            // Hora:
            lb_text(" Time init: " + System.DateTime.Now.ToString("hh:mm:ss"), 2);
            lb_text("", 3);

            lb_text("Programando  Aguarde... ", 3);

            // Sends the same string command that the reads end with and waits for ret_ok with no
            // limit; only escape ends the wait.
            ret_ok = false;
            escape = false;
            if (_Write_str_WinUSB(iHandle, "R02A2MW00000000MZ", '0', 1) == false)
            {
                lb_text("USB = Erro", 3);
                return;
            }
            while ((ret_ok == false) && (escape == false))
            {
                Thread.Sleep(1);
            }
            if (escape)
            {
                lb_text("OP: Canselada!!!", 3);
                return;
            }
            bar = 0;
            bar_rw = 0;
            lb_text("", 54);

            Thread.Sleep(100);

            /////////////////////////
            while (fim == false)
            {
                
                    // PROGRAMAR E VERIFICAR
                    if (mpc_prog_novo())
                    {
                        // On success, erro drops by one and mpc_addr_write moves 0x2000 ahead.
                        erro--;
                        mpc_addr_write += 0x2000; // next
                        // tmpaddr = mpc_addr_buffer + base_memory - 32. For example, with
                        // base_memory 0 and mpc_addr_buffer 0x2000 it reads 0x1FE0 and compares
                        // against mpc_buffer[0x1FE0..0x1FFF].
                        tmpaddr = mpc_addr_buffer;
                        tmpaddr += base_memory;
                        tmpaddr -= 32;

                        falhas = 0;
                        Thread.Sleep(20);
                        if (mpc_read_x256(tmpaddr,1))
                        {
                            // COMPARA GRAVAÇÂO
                            for (int i = 0; i < 32; i++)
                            {
                                // The index subtracts base_memory again, turning the device
                                // address back into an mpc_buffer offset.
                                if (usb_bfifo[i] != mpc_buffer[tmpaddr++ - base_memory])
                                {
                                    falhas++; // falha comparação
                                }
                            }
                            // Tá Tendo Falhas
                            if (falhas != 0)
                            {
                                // Any mismatch sets erro to 1, so the report below runs and the
                                // loop ends there.
                                erro = 1;
                                // Ultimo bloco read
                                if (erro == 1)
                                {
                                    
                                    // The address reported is mpc_addr_write minus 0x30001000. For
                                    // example, with base_memory 0, after two blocks 0x30004000
                                    // prints as 00003000.
                                    mpc_addr_write -= 0x30001000;
                                    lb_text(" Erro no útimo Bloco 16K : " + mpc_addr_write.ToString("X8"), 3);
                                    lb_text(" PROG Erro =  verificação", 3);
                                    lb_text(" Esta versão não corrige, re-inicie, apague e programe ou", 3);
                                    lb_text(" Suestão: Pulse a fonte, inicie Apague e programe", 3);
                                    lb_text("", 3);
                                    lb_text(" Caso estiver dando muitos erros, verificar( FONTE 13.5V, NET e Ligações )", 3);
                                    fim = true;
                                    break;
                                }
                                // Tenta Corrigir
                                lb_text("prog_cmp32 = falha", 3);
                                tmpaddr = mpc_addr_buffer - 32;
                                lb_text(tmpaddr.ToString("X8"), 3);

                                if (++tentativas == 2)
                                {
                                    lb_text("corrige = falha", 3);
                                    fim = true;
                                    break;
                                }
                                mpc_addr_write -= 0x2000;
                                mpc_addr_buffer -= 0x2000;
                                pos_buffer = mpc_addr_buffer;
                                st = "Buf: ";
                                for (int i = 0; i < 32; i++)
                                    st += mpc_buffer[pos_buffer++].ToString("X2");
                                lb_text(st, 3);

                                st = "Lid";
                                for (int i = 1; i < 33; i++)
                                    st += rdBuffer[i].ToString("X2");
                                lb_text(st, 3);
                                erro++;

                                // Confirma as falhas...
                                lb_text("corrigindo bloco" + mpc_addr_write.ToString("X8"), 3);
                                Thread.Sleep(500);

                                lb_text("reboot...", 3);
                                mpc_boot();
                                lb_text("reloader...", 3);

                                if (mpc_size == 1)
                                    mpc_send_drivelist(loader_mpc_1m);
                                else
                                    mpc_send_drivelist(loader_mpc563);

                                reprog++;
                                lb_text(reprog.ToString(), 10);

                            }
                            else
                                tentativas = 0;
                        }
                    }
                    else
                    {
                        fim = true;
                        lb_text("Erro: mpc_Prog", 3);
                    }

                    // Programming ends once the buffer position plus base_memory passes fim_buffer.
                    if ((mpc_addr_buffer + base_memory) > fim_buffer)
                    {
                        erro = 0;
                        fim = true;
                    }
                    else
                        lb_text("", 54);

                    // A cancel ends the loop after the current block, with erro still nonzero
                    // unless the end was reached.
                    if (escape) fim = true;
                }
            
                
            // Fim texto da barra.
            lb_text("", 50);
            // Any nonzero erro shows the error in both places and skips the end time.
            if (erro != 0)
            {
                lb_text("Erro durante a programação", 1);
                lb_text("Erro durante a programação", 2);
                return;
            }

            // feito temp gasto,
            lb_text("", 3);
            lb_text(" Time end: " + System.DateTime.Now.ToString("hh:mm:ss"), 3);

            lb_text("", 3);
            lb_text("Programado com Sucesso", 1);
            lb_text("Programado com Sucesso", 3);
        }
        ////////////////////////////////////////////////////////// MPC: PROGRAMAÇÂO
        private void mpc_prog_agile_old()
        {
            // Variant of mpc_prog_agile. Writes start at 0x30000000 without base_memory, read-back
            // and comparison use the same offset tmpaddr, the check runs on every eighth block
            // only, and the pass ends once mpc_addr_buffer exceeds max_prog.
            bool fim = false;
            int erro = 8; // falhas
            uint tmpaddr = 0;
            int falhas = 0;
            int bloco = 0;

            reprog = 0;
            lb_text(reprog.ToString(), 10);

            mpc_addr_write = 0x30000000;
            mpc_addr_buffer = 0;//
            mpc_addr_read = mpc_addr_buffer;
            mpc_addr_write += mpc_addr_buffer;
            val = 0xff000000;

            // Carregando arquivo
            if (mpc_prog_dir == "")
            {
                lb_text(" Falha: Arquivo vazio !!! ", 2);
                lb_text("", 3);
                lb_text(" Va em ABRIR e carregue um arquivo ", 3);
                lb_text("c:\\ ", 6);
                opd_openw95.FileName = "";
                return; // Arquivo...
            }

            if (File.Exists(mpc_prog_dir) == false)
            {
                lb_text("Falha: Arquivo não Existe!!! ", 2);
                lb_text("", 3);
                lb_text("Va em ABRIR e carregue um arquivo ", 3);
                lb_text("c:\\ ", 6);
                opd_openw95.FileName = "";
                return; // Arquivo...
            }
            lb_text(mpc_prog_dir, 6);

            FileStream arquivo = new FileStream(mpc_prog_dir, FileMode.Open, FileAccess.Read);
            int j = (int)arquivo.Length;
            Array.Clear(mpc_buffer, 0, BUFFER_BFIFO_LEN);
            // tmpaddr is still 0 here, so the file lands at offset 0 of mpc_buffer.
            arquivo.Read(mpc_buffer, (int)tmpaddr, Math.Min(j, BUFFER_BFIFO_LEN));
            arquivo.Close();

            if (j == 0)
            {
                lb_text("Erro: Arquivo vazio !!! ", 3);
                return;
            }

            // Hora:
            lb_text("i: " + System.DateTime.Now.ToString("hhmmss"), 8);
            lb_text("", 9);
            lb_text(" Time init: " + System.DateTime.Now.ToString("hh:mm:ss"), 2);
            lb_text("", 3);

            lb_text("Programando  Aguarde... ", 3);

            rcode = 0;
            ret_ok = false;
            escape = false;
            if (_Write_str_WinUSB(iHandle, "R02A2MW00000000MZ", '0', 1) == false)
            {
                lb_text("USB = Erro", 3);
                return;
            }
            while ((ret_ok == false) && (escape == false))
            {
                Thread.Sleep(1);
            }
            if (escape)
            {
                lb_text("OP: Canselada!!!", 3);
                return;
            }
            Thread.Sleep(100);
            bar_rw = 0;
            lb_text("", 50);
            while (fim == false)
            {
                if (mpc_prog_novo())
                {
                    erro--;
                    mpc_addr_write += 0x2000; // next
                    // Points 32 bytes below the current buffer offset; for example, offset 0x10000
                    // gives 0xFFE0.
                    tmpaddr = mpc_addr_buffer - 32;

                    falhas = 0;
                    Thread.Sleep(20);
                    // bloco runs 1 to 8, so blocks 8, 16, 24 and so on are verified, while the
                    // others only move on.
                    if (((++bloco) % 8) == 0)
                    {
                        bloco = 0;
                        if (mpc_read_x256(tmpaddr, 1))
                        {
                            // COMPARA GRAVAÇÂO
                            for (int i = 0; i < 32; i++)
                            {
                                if (usb_bfifo[i] != mpc_buffer[tmpaddr++])
                                    falhas++; // falha comparação
                            }

                            // Tá Tendo Falhas
                            if (falhas != 0)
                            {
                                erro = 1;
                                // Ultimo bloco read
                                if (erro == 1)
                                {
                                    // Same report as in mpc_prog_agile: mpc_addr_write minus
                                    // 0x30001000.
                                    mpc_addr_write -= 0x30001000;
                                    lb_text(" Erro no útimo Bloco 16K : " + mpc_addr_write.ToString("X8"), 3);
                                    lb_text(" PROG Erro =  verificação", 3);
                                    lb_text(" Esta versão não corrige, re-inicie, apague e programe ou", 3);
                                    lb_text(" Suestão: Pulse a fonte, inicie Apague e programe", 3);
                                    lb_text("", 3);
                                    lb_text(" Caso estiver dando muitos erros, verificar( FONTE 13.5V, NET e Ligações )", 3);
                                    fim = true;
                                    break;
                                }
                            }
                        }
                    }
                }
                else
                {
                    fim = true;
                    lb_text("Erro: mpc_Prog", 3);
                }

                // The test is strictly greater, so the pass continues until the offset goes above
                // max_prog.
                if (mpc_addr_buffer > max_prog)
                {
                    erro = 0;
                    fim = true;
                }
                if (escape) fim = true;
                lb_text("", 54);
            }
            // Fim texto da barra.
            lb_text("", 50);
            if (erro != 0)
            {
                lb_text("Erro durante a programação", 2);
                lb_text("Erro durante a programação", 1);
                return;
            }

            // feito temp gasto,
            lb_text("", 3);
            lb_text(" Time end: " + System.DateTime.Now.ToString("hh:mm:ss"), 3);

            lb_text("", 3);
            lb_text("Programado com Sucesso", 3);
            lb_text("Programado com Sucesso", 1);
        }
        /// <summary>
        /// Reads the programmer id, in hex, that a licence file beside the program holds. False
        /// where there is no such file or no id in it.
        /// </summary>
        private bool read_lic(string file, out uint id)
        {
            // id is set to 0 first, so callers see 0 when the file is missing or can't be parsed.
            id = 0;
            // A relative name resolves against the current directory.
            if (File.Exists(file) == false)
                return false;
            // HexNumber takes hex digits without a 0x prefix and fails on more than eight digits.
            // For example, "A1B2C3D4" gives 0xA1B2C3D4, while "0xA1B2" fails.
            return uint.TryParse(File.ReadAllText(file).Trim(), NumberStyles.HexNumber, null, out id);
        }
        /// <summary>
        /// Reads id_license from the licence file LICENCA.COD. False where there is none.
        /// </summary>
        private bool get_id_lic()
        {
            // id_license is written even on failure, and then holds 0.
            return read_lic("LICENCA.COD", out id_license);
        }
        /// <summary>
        /// The prepaid licence PREPAGO.COD is for one programmer; true only where that is
        /// id_compare.
        /// </summary>
        private bool get_lic_pre()
        {
            uint id;
            // The && evaluates the comparison only after a successful parse. id_compare must
            // already be set, as ThreadTask_mpc does with _idn.
            return read_lic("PREPAGO.COD", out id) && id == id_compare;
        }
        /// <summary>
        /// Starts the programmer's helper application and waits up to two seconds for its answer;
        /// app_status keeps whether it answered.
        /// </summary>
        private bool loader_app()
        {
            int count = 0;
            ret_ok = false;
            escape = false;
            // A send failure returns false and leaves app_status unchanged.
            if (!_Write_str_WinUSB(iHandle, "AMZ", '0', 1))
                return false;
            // The pre-increment stops after 999 sleeps of 2 ms, at least two seconds in all.
            // escape ends the wait sooner, and the load then fails unless ret_ok was already set.
            while (!ret_ok && !escape && ++count < 1000)
                Thread.Sleep(2);
            // app_status takes ret_ok, so a timeout or a cancel leaves it false and the next
            // mpc_app tries again.
            app_status = ret_ok;
            return app_status;
        }
        /// <summary>
        /// Bus test: asks the programmer for the state of its lines to the ECU, one byte a line
        /// from usb_bfifo[1] on after their count in usb_bfifo[0], and shows each.
        /// </summary>
        private void test_bus()
        {
            // ret_simple is cleared before the send so an older reply can't end the wait.
            ret_simple = false;
            escape = false;
            lb_text(" Teste de pinos...", 2);
            lb_text("", 3);
            if (!_Write_str_WinUSB(iHandle, "TMZ", '0', 1))
            {
                lb_text("USB = Erro", 3);
                return;
            }
            // Waits without a time limit; only a reply or escape ends it.
            while (!ret_simple && !escape)
                Thread.Sleep(1);
            for (int i = 1; i <= usb_bfifo[0]; i++)
                lb_text(" Linha " + i.ToString("d2") + (usb_bfifo[i] != 0 ? " = ok" : " = falha"), 3);
        }
    }
}
