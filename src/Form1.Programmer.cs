/*
 * Drives a programmer over serialPort1 by sending two kinds of commands: text frames that end in
 * "Z", and binary OutBuffer blocks. Every sender clears a flag, writes, then polls until the
 * receive thread sets that flag (ret_ok for a 'K' answer, ret_simple for a 'D' or 'S' answer) or
 * until escape is raised. Lines come from str_out or from files, and the cursors str_addr,
 * addr_sdrv and pfra record how far each sender has read. mpc_prog_novo sends four driver sections
 * from str_out, with an 8192-byte block of mpc_buffer, an address command and a status poll
 * between them. ThreadTask_serialrx must be running, because it is the only code that sets ret_ok
 * and ret_simple.
 */
using System;
using System.Drawing.Drawing2D;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Threading;
using System.Drawing.Imaging;
using TELDAZO.Properties;

namespace TELDAZO
{
    public partial class Form1 : Form
    {
        public delegate void updatelabel();
        /// <summary>
        /// Returns true only once the status poll matches; any failed send or an escape returns
        /// false.
        /// </summary>
        private bool mpc_prog_novo()
        {
            string strCommand;
            Boolean blockEnd;
            int count;
            int g;
            uint calc_addr;
            int i;
            rcode = 0x00;
            // Starts the driver cursor at str_out[0], so the four mpc5_send_drive_novo calls below
            // send the first four "FIM"-terminated sections in order.
            addr_sdrv = 0;

            mpc5_send_drive_novo();
            Thread.Sleep(4);

            blockEnd = false;

            // Only the first two bytes are set here; mpc_out_hex sends the whole array, so the
            // remaining bytes go out with whatever they held before.
            OutBuffer[0] = Convert.ToByte('0');
            OutBuffer[1] = Convert.ToByte('V');
            if (!mpc_out_hex())
            {
                lb_text("USB send V = Erro", 3);
                return false;
            }
            // Shows the start of the data block within mpc_buffer as six hex digits, taken before
            // the loops advance mpc_addr_buffer.
            lb_text(mpc_addr_buffer.ToString("X6"), 1);

            count = 0;
            // count is raised before the compare against 0x11, so the loop sends exactly 17
            // blocks.
            g = 0x11;

            Thread.Sleep(10);
            while (!blockEnd)
            {
                // Bytes 2-3 hold 0x0078, high byte first, which is 120, the number of 4-byte words
                // the loop copies from byte 4 on. Each block takes 480 bytes of mpc_buffer.
                OutBuffer[0] = Convert.ToByte('1');
                OutBuffer[1] = Convert.ToByte(' ');
                OutBuffer[2] = 0x00;
                OutBuffer[3] = 0x78;
                i = 4;
                for (int k = 0; k < 120; k++)
                {
                    OutBuffer[i++] = mpc_buffer[mpc_addr_buffer++];
                    OutBuffer[i++] = mpc_buffer[mpc_addr_buffer++];
                    OutBuffer[i++] = mpc_buffer[mpc_addr_buffer++];
                    OutBuffer[i++] = mpc_buffer[mpc_addr_buffer++];
                }
                ret_ok = false;
                if (!mpc_out_hex())
                {
                    lb_text("Prog Abortado!!!", 3);
                    blockEnd = true;
                    return false;
                }

                if ((count = count + 1) == g)
                    blockEnd = true;

                Thread.Sleep(4);
            }
            // Closing block with a count of 0x0008, so 32 more bytes. In total 17 × 480 + 32 =
            // 8192 bytes of mpc_buffer are consumed, and mpc_addr_buffer ends 8192 past its start.
            OutBuffer[0] = Convert.ToByte('0');
            OutBuffer[1] = Convert.ToByte(' ');
            OutBuffer[2] = 0x00;
            OutBuffer[3] = 0x08;
            i = 4;
            for (int k = 0; k < 8; k++)
            {
                OutBuffer[i++] = mpc_buffer[mpc_addr_buffer++];
                OutBuffer[i++] = mpc_buffer[mpc_addr_buffer++];
                OutBuffer[i++] = mpc_buffer[mpc_addr_buffer++];
                OutBuffer[i++] = mpc_buffer[mpc_addr_buffer++];
            }
            ret_ok = false;
            if (!mpc_out_hex())
            {
                lb_text("Prog Abortado!!!", 3);
                blockEnd = true;
                return false;
            }
            Thread.Sleep(4);

            // Only byte 2 changes here, so bytes 3 onward still hold the closing block's header
            // and data when the whole buffer is sent.
            OutBuffer[0] = Convert.ToByte('0');
            OutBuffer[1] = Convert.ToByte(' ');
            OutBuffer[2] = 0x01;
            if (!mpc_out_hex())
            {
                lb_text("Prog : Exit...", 3);
                return false;
            }

            Thread.Sleep(4);
            mpc5_send_drive_novo();
            Thread.Sleep(4);
            // The address is byte-reversed before being written as eight hex digits. For example,
            // 0x00012000 becomes 0x00200100, which is sent as "00200100".
            calc_addr = inverte_bytes(mpc_addr_write);
            strCommand = "W";
            strCommand += calc_addr.ToString("X8");
            strCommand += "000000000030000200F0FFFF0000846000040000MZ";
            escape = false;
            ret_ok = false;
            if (!_Write_str_WinUSB(iHandle, strCommand, '0', 1))
            {
                lb_text("USB = Erro", 3);
                return false;
            }
            ret_ok = false;
            count = 0;
            Thread.Sleep(1);
            // This wait has no timeout and only escape ends it; after 10 polls the counter is
            // shown on each further poll.
            while (!ret_ok && !escape)
            {
                if ((count = count + 1) > 10)
                    lb_text(" PG_ADDR " + count.ToString(), 1);
                Thread.Sleep(2);
            }
            if (escape)
            {
                lb_text("USB = wait addr", 3);
                return false;
            }

            mpc5_send_drive_novo();
            hex_addr = 0;
            usb_bfifo[4] = 0;
            usb_bfifo[5] = 0;
            Thread.Sleep(20);
            // Polls status until byte 0 or byte 1 of usb_bfifo reads 0x09. pbbfifo is reset on
            // each try so that a 'D' answer is stored from usb_bfifo[0].
            int procura = 0;
            int time_out = 0;
            while (procura == 0 && !escape)
            {
                pbbfifo = 0;
                OutBuffer[0] = Convert.ToByte('3');
                OutBuffer[1] = Convert.ToByte('3');
                OutBuffer[2] = 0xA2;
                OutBuffer[3] = 0x11;
                OutBuffer[4] = 0x01;
                jtag_read_status();
                if (usb_bfifo[0] == 0x09)
                    procura++;
                if (usb_bfifo[1] == 0x09)
                    procura++;
                if (procura == 0)
                {
                    Thread.Sleep(20);
                    // After more than 20 failed tries (about 400 ms of 20 ms pauses), the error
                    // text is shown again on every further miss. The loop itself still runs until
                    // a match or an escape.
                    if ((time_out = time_out + 1) > 20)
                    {
                        lb_text(" ERRO: ECU não responde...", 2);
                        lb_text("", 3);
                        lb_text(" Salução: Verifique se Apagou memória", 3);
                        lb_text(" Cansel:  click ESC", 3);
                    }
                }
            }
            // procura can only still be 0 here when escape ended the poll.
            if (procura == 0)
                return false;

            Thread.Sleep(20);
            mpc5_send_drive_novo();
            return true;
        }
        /// <summary>
        /// Sends the whole OutBuffer, header and data words, and waits for ret_ok with no timeout.
        /// escape is cleared first, so only an ESC during the wait cancels.
        /// </summary>
        private bool mpc_out_hex()
        {
            ret_ok = false;
            escape = false;
            if (!_Write_PicWinUSB(iHandle, OutBuffer, OutBuffer.Length))
            {
                lb_text("USB MPC out.... = Erro", 3);
                return false;
            }
            while (!ret_ok && !escape)
            {
                Thread.Sleep(1);
            }
            if (escape)
            {
                lb_text("USB MPC out.... = Canselado", 1);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Same wait as mpc_out_hex, but sends only the first 128 bytes of OutBuffer.
        /// </summary>
        private bool mpc_out()
        {
            ret_ok = false;
            escape = false;
            if (!_Write_PicWinUSB(iHandle, OutBuffer, 128))
            {
                lb_text("USB MPC out.... = Erro", 3);
                return false;
            }
            while (!ret_ok && !escape)
            {
                Thread.Sleep(1);
            }
            if (escape)
            {
                lb_text("USB MPC out.... = Canselado", 1);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Sends the first 128 bytes and waits for ret_simple instead of ret_ok, so it completes on
        /// a 'D' or 'S' data answer rather than on a 'K' acknowledgement.
        /// </summary>
        private bool mpc_outs()
        {
            ret_simple = false;
            escape = false;
            if (!_Write_PicWinUSB(iHandle, OutBuffer, 128))
            {
                lb_text("USB MPC out.... = Erro", 3);
                return false;
            }
            while (!ret_simple && !escape)
            {
                Thread.Sleep(1);
            }
            if (escape)
            {
                lb_text("USB MPC out.... = Canselado", 1);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Packs consecutive lines of fdrive into frames shorter than 52 characters plus "Z", and
        /// waits for each frame's acknowledgement. The array must contain "FIM", because reading
        /// stops only there or on escape.
        /// </summary>
        private void mpc_send_drivelist(string[] fdrive)
        {
            string strbuffer = " ";
            string strframe = "0";
            string strout = "";
            int strlen;
            int apllen = 0;
            int count;
            str_addr = 0;
            while (strbuffer != "FIM" && !escape)
            {
                strbuffer = fdrive[str_addr++];
                strframe = strbuffer;
                // A "FIM" reached with nothing packed ends the loop without sending an empty
                // frame.
                if (strbuffer == "FIM" && strout == "")
                    break;
                strlen = strframe.Length;
                // Example: 40 characters buffered plus a 12-character line gives 52, so the 40 are
                // sent as a 41-character frame.
                // At "FIM" the lines still packed go out as the last frame.
                if ((apllen + strlen) >= 52 || strbuffer == "FIM")
                {
                    strout += "Z";
                    ret_ok = false;
                    if (!_Write_str_WinUSB(iHandle, strout, '0', 1))
                    {
                        lb_text("USB = Erro", 3);
                    }
                    count = 0;
                    while (!ret_ok && !escape)
                    {
                        lb_text(count.ToString(), 1);
                        Thread.Sleep(2);
                        count++;
                    }
                    if (escape)
                    {
                        lb_text(strout, 3);
                        break;
                    }
                    // The line that did not fit starts the next frame.
                    strout = strframe;
                    apllen = strframe.Length;
                }
                else
                {
                    apllen += strlen;
                    strout += strframe;
                }
            }
        }
        /// <summary>
        /// Does the same packing as mpc_send_drivelist, but reads the lines from the file at
        /// fdrive, with end of file taking the place of "FIM".
        /// </summary>
        private void mpc_send_drive(string fdrive)
        {
            string strbuffer = " ";
            string strframe = "0";
            string strout = "";
            int strlen;
            int apllen = 0;
            int count;
            openFileDialog1.FileName = fdrive;
            StreamReader srd = new StreamReader(fdrive);
            while (strbuffer != null && !escape)
            {
                strframe = srd.ReadLine();
                strbuffer = strframe;
                // ReadLine returns null at end of file, so the lines still packed go out as the
                // last frame.
                if (strbuffer == null)
                {
                    strout += "Z";
                    ret_ok = false;
                    if (!_Write_str_WinUSB(iHandle, strout, '0', 1))
                    {
                        lb_text("USB = Erro", 3);
                    }
                    count = 0;
                    while (!ret_ok && !escape)
                    {
                        lb_text(count.ToString(), 1);
                        Thread.Sleep(2);
                        count++;
                    }
                    // Both paths leave the loop; the unsent text is shown only when escape ended
                    // the wait.
                    if (!escape)
                        break;
                    lb_text(strout, 3);
                    break;
                }
                strlen = strframe.Length;
                if ((apllen + strlen) >= 52)
                {
                    strout += "Z";
                    ret_ok = false;
                    if (!_Write_str_WinUSB(iHandle, strout, '0', 1))
                    {
                        lb_text("USB = Erro", 3);
                    }
                    count = 0;
                    while (!ret_ok && !escape)
                    {
                        lb_text(count.ToString(), 1);
                        Thread.Sleep(2);
                        count++;
                    }
                    if (escape)
                    {
                        lb_text(strout, 3);
                        break;
                    }
                    strout = strframe;
                    apllen = strframe.Length;
                }
                else
                {
                    apllen += strlen;
                    strout += strframe;
                }
            }
            srd.Close();
        }
        /// <summary>
        /// Sends str_out lines one per frame, starting at addr_sdrv. "TM" pauses 100 ms, "TTM"
        /// pauses 5 s, and every other line is sent with "Z" and waits for ret_ok.
        /// </summary>
        private void mpc5_send_drive_novo()
        {
            string strbuffer = " ";
            int count;
            while (strbuffer != "FIM" && !escape)
            {
                // addr_sdrv is left just past the "FIM", so the next call continues with the
                // following section. A "FIM" must follow addr_sdrv, because the loop has no other
                // end except escape.
                strbuffer = str_out[addr_sdrv++];
                if (strbuffer == "FIM")
                    break;
                if (strbuffer == "TM")
                    Thread.Sleep(100);
                else if (strbuffer == "TTM")
                {
                    Thread.Sleep(5000);
                }
                else
                {
                    strbuffer += "Z";
                    ret_ok = false;
                    if (!_Write_str_WinUSB(iHandle, strbuffer, '0', 1))
                    {
                        lb_text("USB = Erro", 3);
                    }
                    Thread.Sleep(1);
                    count = 0;
                    while (!ret_ok && !escape)
                    {
                        // Once more than 40 polls (at least 80 ms) have passed, the counter is
                        // shown on each further poll.
                        if ((count = count + 1) > 40)
                            lb_text(" SENDDRV " + count.ToString(), 1);
                        Thread.Sleep(2);
                    }
                    if (escape)
                        break;
                }
            }
        }
        /// <summary>
        /// Sends each line of the file at fdrive as its own frame, with the same "TM" and "TTM"
        /// pauses as mpc5_send_drive_novo. Reading stops only at a "FIM" line or on escape.
        /// </summary>
        private void mpc5_send_drive(string fdrive)
        {
            string strbuffer = " ";
            string strframe = "0";
            int count;
            int tlinhas = 0;
            StreamReader srd = new StreamReader(fdrive);
            while (strbuffer != "FIM" && !escape)
            {
                strframe = srd.ReadLine();
                strbuffer = strframe;
                if (strbuffer == "FIM")
                    break;
                tlinhas++;
                if (strframe == "TM")
                    Thread.Sleep(100);
                else if (strframe == "TTM")
                {
                    strframe = "";
                    Thread.Sleep(5000);
                }
                else
                {
                    strframe += "Z";
                    ret_ok = false;
                    if (!_Write_str_WinUSB(iHandle, strframe, '0', 1))
                    {
                        lb_text("USB = Erro", 3);
                    }
                    Thread.Sleep(10);
                    count = 0;
                    while (!ret_ok && !escape)
                    {
                        // tlinhas and fdrive are included in the message, so a stalled line can be
                        // found in the file.
                        if ((count = count + 1) > 20)
                            lb_text(" Travou : ESC = Canselar " + count.ToString() + " L:" + tlinhas.ToString() + fdrive, 1);
                        Thread.Sleep(3);
                    }
                    if (escape)
                    {
                        srd.Close();
                        break;
                    }
                }
            }
            srd.Close();
        }
        /// <summary>
        /// Skips str_out up to and including "START_LD", then sends each line up to "FIM" as its
        /// own frame. bar counts the sent lines starting from 5, and lb_text is called with 53
        /// after each line.
        /// </summary>
        private void mpc_load_drive()
        {
            string strbuffer = " ";

            int count = 0;
            lb_text("", 50);
            str_addr = 0;
            bar = 5;
            lb_text("", 53);
            // The search has no bound other than finding "START_LD", so str_out must contain it.
            while (strbuffer != "START_LD" && !escape)
            {
                strbuffer = str_out[str_addr++];

                if (escape)
                    break;
            }
            if (escape)
            {
                lb_text("busca: START_LD", 52);
                return;
            }
            Thread.Sleep(1);
            strbuffer = "";
            while (strbuffer != "FIM" && !escape)
            {
                strbuffer = str_out[str_addr++];
                if (strbuffer == "FIM")
                    break;

                if (strbuffer == "TM")
                    Thread.Sleep(100);
                else if (strbuffer == "BAR")
                { }
                else
                {
                    strbuffer += "Z";
                    Thread.Sleep(4);
                    ret_ok = false;
                    if (!_Write_str_WinUSB(iHandle, strbuffer, '0', 1))
                    {
                        lb_text("USB = Erro", 3);
                        return;
                    }
                    Thread.Sleep(4);
                    count = 0;
                    while (!ret_ok && !escape)
                    {
                        // After 1000 polls, each further poll adds a 100 ms pause and shows the
                        // counter and the cursor.
                        if ((count = count + 1) > 1000)
                        {
                            lb_text(" SENDDRVL " + count.ToString() + " + " + str_addr.ToString(), 1);
                            Thread.Sleep(100);
                        }
                        Thread.Sleep(1);
                    }
                    if (escape)
                        break;
                    // A fast acknowledgement (under 8 polls) is followed by an extra 4 ms pause
                    // before the next line.
                    if (count < 8)
                        Thread.Sleep(4);
                    lb_text("", 53);
                    bar++;
                }
            }
            lb_text("", 50);
        }
        /// <summary>
        /// Does the same under-52-character packing as mpc_send_drivelist over loader_mpc, and
        /// reports success or abort at the end.
        /// </summary>
        private void mpc_loader_drive(string[] loader_mpc)
        {
            string strbuffer = " ";
            string strframe = "0";
            string strout = "";
            int strlen;
            int apllen = 0;
            int count;
            vbar = 0;

            str_addr = 0;
            lb_text("Carregando driver...", 1);
            while (strbuffer != "FIM" && !escape)
            {
                strbuffer = loader_mpc[str_addr++];
                strframe = strbuffer;
                if (strbuffer == "FIM" && strout == "")
                    break;

                strlen = strframe.Length;
                // At "FIM" the lines still packed go out as the last frame.
                if ((apllen + strlen) >= 52 || strbuffer == "FIM")
                {
                    strout += "Z";

                    ret_ok = false;
                    if (!_Write_str_WinUSB(iHandle, strout, '0', 1))
                    {
                        lb_text("USB = Erro", 3);
                    }
                    count = 0;
                    while (!ret_ok && !escape)
                    {
                        Thread.Sleep(2);
                        count++;
                    }
                    if (escape)
                    {
                        lb_text(strout, 3);
                        break;
                    }
                    strout = strframe;
                    apllen = strframe.Length;
                }
                else
                {
                    apllen += strlen;
                    strout += strframe;
                }
            }
            // Resets pgt, so mpc_pgt's count starts again after each loader run.
            pgt = 0;
            if (escape)
                lb_text("Loader = Abortado...", 1);
            else
                lb_text("Loader = Sucesso", 1);
            vbar = 0;
            lb_text("", 20);
        }
        /// <summary>
        /// Sends "pg_ft.quatezo" in 52-character-limited frames, then waits for the programming
        /// acknowledgement.
        /// </summary>
        private void mpc_pgt()
        {
            string strbuffer = " ";
            string strframe = "0";
            string strout = "";
            int strlen;
            int apllen = 0;
            int count = 0;
            // The file name is relative, so it is resolved against the current directory.
            openFileDialog1.FileName = "pg_ft.quatezo";
            StreamReader srd = new StreamReader(openFileDialog1.FileName);
            while (strbuffer != null && !escape)
            {
                strframe = srd.ReadLine();
                strbuffer = strframe;
                if (strbuffer == null)
                {
                    strout += "Z";
                    ret_ok = false;
                    if (!_Write_str_WinUSB(iHandle, strout, '0', 1))
                    {
                        lb_text("USB = Erro", 3);
                    }
                    count = 0;
                    while (!ret_ok && !escape)
                    {
                        lb_text(count.ToString(), 1);
                        Thread.Sleep(1);
                        count++;
                    }
                    if (!escape)
                        break;
                    lb_text(strout, 3);
                    break;
                }
                strlen = strframe.Length;
                if ((apllen + strlen) >= 52)
                {
                    strout += "Z";
                    ret_ok = false;
                    if (!_Write_str_WinUSB(iHandle, strout, '0', 1))
                    {
                        lb_text("USB = Erro", 3);
                    }
                    count = 0;
                    while (!ret_ok && !escape)
                    {
                        lb_text(count.ToString(), 1);
                        Thread.Sleep(1);
                        count++;
                    }
                    if (escape)
                    {
                        lb_text(strout, 3);
                        break;
                    }
                    strout = strframe;
                    apllen = strframe.Length;
                }
                else
                {
                    apllen += strlen;
                    strout += strframe;
                }
            }
            srd.Close();
            // The last frame's acknowledgement is spent; the wait below is for the programming.
            ret_ok = false;
            if (escape)
            {
                lb_text("Prog = Abortado...", 3);
                return;
            }
            lb_text("Aguardando programar...", 3);
            while (!ret_ok && !escape)
            {
                lb_text(count.ToString(), 1);
                Thread.Sleep(1);
                count++;
            }
            // pgt counts programming waits since the last mpc_loader_drive, including one ended by
            // ESC.
            pgt++;
            lb_text("PGT = " + pgt.ToString(), 1);
            if (escape)
            {
                lb_text("Prog = Abortado...", 3);
                return;
            }
            lb_text("Prog = Sucesso", 3);
        }
        /// <summary>
        /// Sends "LMZ", then the str_out link lines from read_frame packed into frames under 60
        /// characters, then "HMZ". pfra is reset so that read_frame searches for "START_LD" again.
        /// </summary>
        private void mpc_boot()
        {
            int count = 0;
            string sframe = "0";
            string strout = "";
            int strlen;
            int apllen = 0;
            pfra = 0;
            // "LMZ" is not followed by a wait for ret_ok; the 100 ms pause stands in before the
            // frames begin.
            if (!_Write_str_WinUSB(iHandle, "LMZ", '0', 1))
            {
                lb_text("USB = Erro", 3);
            }
            Thread.Sleep(100);
            while (sframe != "Z")
            {
                sframe = read_frame();
                if (sframe == "Z")
                    strout += "Z";
                else
                {
                    strlen = sframe.Length;
                    // For example, 50 characters packed plus a 12-character line gives 62, which
                    // is ≥ 60, so the 50 are sent and the 12 start a new frame.
                    if ((apllen + strlen) >= 60)
                    {
                        strout += "Z";
                        ret_ok = false;
                        if (!_Write_str_WinUSB(iHandle, strout, '0', 1))
                        {
                            lb_text("USB = Erro", 3);
                        }
                        while (!ret_ok && !escape)
                        {
                            lb_text(count.ToString(), 1);
                            Thread.Sleep(1);
                            count++;
                        }
                        strout = sframe;
                        apllen = sframe.Length;
                    }
                    else
                    {
                        apllen += strlen;
                        strout += sframe;
                    }
                }
            }
            // strout already ends with the "Z" appended when read_frame returned "Z", so this last
            // frame needs no further terminator.
            ret_ok = false;
            if (!_Write_str_WinUSB(iHandle, strout, '0', 1))
            {
                lb_text("USB = Erro", 3);
            }
            while (!ret_ok && !escape)
            {
                lb_text(count.ToString(), 1);
                Thread.Sleep(1);
                count++;
            }
            Thread.Sleep(10);
            ret_ok = false;
            if (!_Write_str_WinUSB(iHandle, "HMZ", '0', 1))
            {
                lb_text("USB = Erro", 3);
            }
            while (!ret_ok && !escape)
            {
                lb_text(count.ToString(), 1);
                Thread.Sleep(1);
                count++;
            }
            if (escape)
            {
                lb_text("boot = Abortado...", 1);
                return;
            }
        }
        private bool mpc_set_addr_read(uint addr)
        {
            string strbuffer = "R7CA0MW13MW";
            UInt32 shift;
            UInt32 shift1 = 0;
            // Same byte reversal as inverte_bytes. 0x00123456 is written as "56341200".
            shift = addr;
            shift <<= 24;
            shift1 = shift;
            shift = addr;
            shift &= 0x0000FF00;
            shift <<= 8;
            shift1 |= shift;
            shift = addr;
            shift &= 0x00FF0000;
            shift >>= 8;
            shift1 |= shift;
            shift = addr;
            shift &= 0xFF000000;
            shift >>= 24;
            shift1 |= shift;
            ret_ok = false;
            escape = false;
            // The reversed address is placed between fixed command text; both fixed parts are sent
            // unchanged.
            strbuffer += shift1.ToString("X8");
            strbuffer += "MW0FMW0080C090MZ";
            if (!_Write_str_WinUSB(iHandle, strbuffer, '0', 1))
            {
                lb_text("USB = Erro", 3);
                return false;
            }
            Thread.Sleep(1);
            while (!ret_ok && !escape)
            {
                Thread.Sleep(2);
            }
            if (escape)
            {
                lb_text("Boot read = Erro", 3);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Reverses the four bytes of value. For example, 0x12345678 returns 0x78563412, which
        /// gives the little-endian address used in the 'W' command.
        /// </summary>
        uint inverte_bytes(uint value)
        {
            uint shift;
            uint shift1;
            uint shift2;
            shift = value;
            shift >>= 24;
            shift1 = shift;
            shift = value;
            shift &= 0x00FF0000;
            shift >>= 8;
            shift2 = shift1 | shift;
            shift = value;
            shift &= 0x0000FF00;
            shift <<= 8;
            shift1 = shift2 | shift;
            shift = value;
            shift &= 0x000000FF;
            shift <<= 24;
            return shift1 | shift;
        }
        /// <summary>
        /// Opens serialPort1, the programmer's port, and sets conectado. Until the port opens the
        /// programmer counts as not connected, and opening is tried again each second while the
        /// window lasts.
        /// </summary>
        private void usb_conecta()
        {
            // Checking IsDisposed ends the retry loop when the window closes, even if the port
            // never opens.
            while (!serialPort1.IsOpen && !IsDisposed)
            {
                try
                {
                    serialPort1.Open();
                }
                catch (Exception)
                {
                    Thread.Sleep(1000);
                }
            }
            // conectado is false only when the window was disposed before the port opened.
            conectado = serialPort1.IsOpen;
        }
        /// <summary>
        /// Sends one command: its kind ('B' OutBuffer bytes, 'T' text), its length in two bytes,
        /// low first, then the command, so the programmer can tell one command from the next.
        /// </summary>
        private bool usb_send(char kind, byte[] data, int len)
        {
            byte[] frame = new byte[len + 3];
            frame[0] = Convert.ToByte(kind);
            // For example, a len of 300 (0x012C) gives frame[1] = 0x2C and frame[2] = 0x01.
            frame[1] = (byte)len;
            frame[2] = (byte)(len >> 8);
            // len must not exceed data.Length. This copy is outside the try block.
            Array.Copy(data, 0, frame, 3, len);
            try
            {
                // Any write failure, such as a closed port or a timeout, is turned into a false
                // return.
                serialPort1.Write(frame, 0, frame.Length);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
        private bool _Write_PicWinUSB(IntPtr handle, byte[] buffer, int len)
        {
            // handle is not used; every write goes through serialPort1.
            return usb_send('B', buffer, len);
        }
        private bool _Write_str_WinUSB(IntPtr handle, string command, char mode, int count)
        {
            // mode and count are not used. ASCII encoding gives one byte per character, so
            // command.Length matches the byte count.
            return usb_send('T', Encoding.ASCII.GetBytes(command), command.Length);
        }
        /// <summary>
        /// Receive thread. Each answer is a kind byte, a two-byte length (low first) and its data:
        /// 'K' acknowledges a command (ret_ok); 'D' answers a '2' data request and is stored at
        /// usb_bfifo[pbbfifo] onward; 'S' is a status or id answer, stored from usb_bfifo[0].
        /// </summary>
        private void ThreadTask_serialrx()
        {
            byte[] head = new byte[3];
            int len;
            while (!IsDisposed)
            {
                if (!serialPort1.IsOpen)
                {
                    Thread.Sleep(10);
                    continue;
                }
                try
                {
                    // Reads only once an answer has begun to arrive, so that the thread never
                    // waits inside serialPort1.Read and leaves when the window closes.
                    if (serialPort1.BytesToRead == 0)
                    {
                        Thread.Sleep(1);
                        continue;
                    }
                    usb_read(head, 0, 3);
                    // For example, header bytes 'D', 0x40, 0x00 give a length of 64.
                    len = head[1] | (head[2] << 8);
                    // A 'K' answer is taken from its header alone; no data bytes are read for it.
                    if (head[0] == 'K')
                        ret_ok = true;
                    else if (head[0] == 'D')
                    {
                        // 'D' data is appended at pbbfifo and the offset advances, so consecutive
                        // answers collect one after another until a caller resets pbbfifo.
                        usb_read(usb_bfifo, pbbfifo, len);
                        pbbfifo += len;
                        count_frame++;
                        ret_simple = true;
                    }
                    else if (head[0] == 'S')
                    {
                        usb_read(usb_bfifo, 0, len);
                        ret_simple = true;
                    }
                }
                catch (Exception)
                {
                    // Exceptions from a read, such as the port closing, are swallowed, and the
                    // loop retries after 10 ms.
                    Thread.Sleep(10);
                }
            }
        }
        private void usb_read(byte[] buffer, int offset, int len)
        {
            while (len > 0)
            {
                // SerialPort.Read can return fewer bytes than requested, so the loop continues
                // until all len bytes have arrived.
                int n = serialPort1.Read(buffer, offset, len);
                offset += n;
                len -= n;
            }
        }
        /// <summary>
        /// Next frame for mpc_boot: the link lines of str_out after "START_LD", then "Z" at its
        /// "FIM".
        /// </summary>
        private string read_frame()
        {
            // When "START_LD" is absent, IndexOf returns -1, so reading begins at str_out[0].
            if (pfra == 0)
                pfra = Array.IndexOf(str_out, "START_LD") + 1;
            // At "FIM" the cursor is not advanced, so every later call also returns "Z".
            if (str_out[pfra] == "FIM")
                return "Z";
            return str_out[pfra++];
        }
        /// <summary>
        /// Asks the programmer for its two ids; the answer holds them in bytes 0-3 and 4-7, high
        /// byte first. Shows both, keeps the second in _idn and returns the first.
        /// </summary>
        private uint get_id_due()
        {
            uint id;
            ret_simple = false;
            escape = false;
            if (!_Write_str_WinUSB(iHandle, "IDMZ", '0', 1))
            {
                lb_text("USB = Erro", 3);
                return 0;
            }
            while (!ret_simple && !escape)
                Thread.Sleep(1);
            // For example, bytes 12 34 56 78 give id 0x12345678.
            id = (uint)(usb_bfifo[0] << 24 | usb_bfifo[1] << 16 | usb_bfifo[2] << 8 | usb_bfifo[3]);
            _idn = (uint)(usb_bfifo[4] << 24 | usb_bfifo[5] << 16 | usb_bfifo[6] << 8 | usb_bfifo[7]);
            lb_text(id.ToString("X8"), 91);
            lb_text(_idn.ToString("X8"), 92);
            return id;
        }
    }
}
