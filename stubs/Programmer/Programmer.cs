// Stand-in for the USB programmer and the ECU behind it (the real device is not rebuilt). It
// serves TELDAZO's commands on the other end of a pty pair whose first end, COM31, is the
// program's serialPort1, and holds a 2 MB flash image, 64 KB of RAM at 0x40000000 and the ids.
//
// Usage: mono Programmer.exe <pty> [--in image] [--out file]
// The flash is read from --in, else erased to 0xFF. It is written to --out on a line "save" on
// standard input, and when the stand-in ends: on a line "quit", or when the pty closes.
//
// Frames both ways: a kind byte, the length in two bytes (low first), then the bytes. The program
// sends 'B' (its OutBuffer) and 'T' (a text command ending in 'Z'); this answers 'K' (acknowledge),
// 'D' (data for a '2' request) and 'S' (status or id answer).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;

namespace TELDAZO.Stubs
{
    public class Programmer
    {
        public const int FLASH_LEN = 0x200000;
        public const uint RAM_BASE = 0x40000000;
        public const uint FLASH_WRITE_BASE = 0x30000000;
        public readonly byte[] Flash = new byte[FLASH_LEN];
        public readonly byte[] Ram = new byte[0x10000];
        public uint ProcessorId = 0x564A;
        public uint DueId = 0x00D0E001;
        public uint DueIdn = 0x00D0E002;
        // One byte a line to the ECU: 1 where the line answers.
        public byte[] Lines = { 1, 1, 1, 1, 1, 1, 1, 1 };
        public string OutFile;

        private readonly object flashLock = new object();
        private readonly List<byte> collected = new List<byte>();
        private uint readAddr;
        private bool done;
        private Stream port;
        private Stream answers;

        public Programmer(byte[] image)
        {
            for (int i = 0; i < FLASH_LEN; i++)
                Flash[i] = image != null && i < image.Length ? image[i] : (byte)0xFF;
            // RAM holds no link yet: its words are neither 0, 0xFFFFFFFF nor the link word.
            for (int i = 0; i < Ram.Length; i++)
                Ram[i] = 0x5A;
        }

        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: Programmer.exe <pty> [--in image] [--out file]");
                return 2;
            }
            byte[] image = null;
            string outFile = null;
            for (int i = 1; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--in") image = File.ReadAllBytes(args[i + 1]);
                if (args[i] == "--out") outFile = args[i + 1];
            }
            Programmer p = new Programmer(image);
            p.OutFile = outFile;
            Thread console = new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    if (line.Trim() == "save" || line.Trim() == "quit") p.Save();
                    if (line.Trim() == "quit") Environment.Exit(0);
                }
            });
            console.IsBackground = true;
            console.Start();
            Console.WriteLine("programmer stand-in on " + args[0]);
            // One stream a direction: Mono's FileStream would send read bytes back out of its
            // shared buffer on the next write.
            using (FileStream input = new FileStream(args[0], FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (FileStream output = new FileStream(args[0], FileMode.Open, FileAccess.Write, FileShare.ReadWrite))
                p.Serve(input, output);
            p.Save();
            return 0;
        }

        public void Save()
        {
            if (OutFile == null) return;
            lock (flashLock)
                File.WriteAllBytes(OutFile, Flash);
            Console.WriteLine("flash saved to " + OutFile);
        }

        /// <summary>Serves commands until the stream ends or fails.</summary>
        public void Serve(Stream input, Stream output)
        {
            port = input;
            answers = output;
            byte[] head = new byte[3];
            try
            {
                while (true)
                {
                    ReadAll(head);
                    byte[] data = new byte[head[1] | (head[2] << 8)];
                    ReadAll(data);
                    if (head[0] == 'B')
                        Command(data);
                    else if (head[0] == 'T')
                        Text(Encoding.ASCII.GetString(data));
                }
            }
            catch (IOException)
            {
            }
        }

        private void ReadAll(byte[] buffer)
        {
            for (int got = 0, n; got < buffer.Length; got += n)
                if ((n = port.Read(buffer, got, buffer.Length - got)) <= 0)
                    throw new EndOfStreamException();
        }

        private void Answer(char kind, byte[] data)
        {
            // A USB device answers a frame later at the earliest.
            Thread.Sleep(1);
            byte[] frame = new byte[data.Length + 3];
            frame[0] = (byte)kind;
            frame[1] = (byte)data.Length;
            frame[2] = (byte)(data.Length >> 8);
            Array.Copy(data, 0, frame, 3, data.Length);
            answers.Write(frame, 0, frame.Length);
            answers.Flush();
        }

        private void Ack()
        {
            Answer('K', new byte[0]);
        }

        private void Command(byte[] b)
        {
            if (b[0] == '2')
            {
                byte[] data = new byte[4 * b[1]];
                for (int i = 0; i < data.Length; i++)
                    data[i] = Peek(readAddr++);
                Answer('D', data);
            }
            else if (b[0] == '3')
            {
                byte[] status = new byte[10];
                for (int i = 0; i < status.Length; i++)
                    status[i] = done ? (byte)0x09 : (byte)0;
                Answer('S', status);
            }
            else if (b[0] == '0' && b[1] == 'i')
            {
                Ack();
                Answer('S', new byte[] { 0, 0, 0, 0, (byte)(ProcessorId >> 8), (byte)ProcessorId, 0, 0 });
            }
            else if (b[0] == '0' && b[1] == 'V')
            {
                collected.Clear();
                done = false;
                Ack();
            }
            else if ((b[0] == '0' || b[0] == '1') && b[1] == ' ')
            {
                // Bytes 2-3: the count of data words that follow; 0x01 in byte 2 ends the data.
                if (b[2] == 0)
                    for (int i = 0; i < 4 * b[3]; i++)
                        collected.Add(b[4 + i]);
                Ack();
            }
            else
                Ack();
        }

        private void Text(string t)
        {
            if (t.StartsWith("R7CA0MW13MW"))
                readAddr = Reverse(Hex(t, 11));
            else if (t[0] == 'W')
                Write(Reverse(Hex(t, 1)) - FLASH_WRITE_BASE);
            else if (t[0] == 'E')
                Erase(Hex(t, 1), Hex(t, 9));
            else if (t[0] == 'P')
            {
                uint addr = Hex(t, 1) - RAM_BASE;
                for (int i = 11; i + 8 <= t.Length && t[i] != 'M'; i += 8, addr += 4)
                    for (int k = 0; k < 4; k++)
                        Ram[addr + k] = (byte)(Hex(t, i) >> (24 - 8 * k));
            }
            Ack();
            if (t == "IDMZ")
                Answer('S', new byte[] { (byte)(DueId >> 24), (byte)(DueId >> 16), (byte)(DueId >> 8), (byte)DueId,
                    (byte)(DueIdn >> 24), (byte)(DueIdn >> 16), (byte)(DueIdn >> 8), (byte)DueIdn });
            else if (t == "TMZ")
            {
                byte[] answer = new byte[Lines.Length + 1];
                answer[0] = (byte)Lines.Length;
                Array.Copy(Lines, 0, answer, 1, Lines.Length);
                Answer('S', answer);
            }
        }

        private void Write(uint offset)
        {
            lock (flashLock)
                for (int i = 0; i < collected.Count; i++)
                    // Programming only clears bits, as in flash; an erase sets them again.
                    Flash[offset + i] &= collected[i];
            done = true;
        }

        private void Erase(uint start, uint end)
        {
            lock (flashLock)
                for (uint i = start; i <= end; i++)
                    Flash[i] = 0xFF;
            done = true;
        }

        private byte Peek(uint addr)
        {
            if (addr < FLASH_LEN)
                return Flash[addr];
            if (addr - RAM_BASE < Ram.Length)
                return Ram[addr - RAM_BASE];
            return 0xFF;
        }

        private static uint Hex(string t, int at)
        {
            return uint.Parse(t.Substring(at, 8), NumberStyles.HexNumber);
        }

        private static uint Reverse(uint v)
        {
            return v >> 24 | (v >> 8 & 0xFF00) | (v << 8 & 0xFF0000) | v << 24;
        }
    }
}
