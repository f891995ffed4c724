/*
 * Checks the USB link to the programmer. It covers what Form1 shows once connected without a
 * licence and that it stays disconnected when no programmer answers. It also checks that closing
 * the window ends a separately started TELDAZO process. That last test runs the program under mono
 * and drives the X server through libX11 directly: it finds the window by title and sends it the
 * close message a window manager's close box would.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using Xunit;

namespace TELDAZO.Tests
{
    public class LinkTests
    {
        [Fact]
        public void Connects_ShowsTheProgrammersIds_AndInDemoServesOnlyTheBusTest()
        {
            using (Harness h = new Harness(programmer: true))
            {
                h.Until(() => h.Text("lb_msg") == "DEMO", 30);
                Assert.Equal("USB: Conectado", h.Text("lb_usb"));
                // Both ids show as eight uppercase hex digits, zero-padded.
                Assert.Equal(h.Programmer.DueId.ToString("X8"), h.Text("tbx_id"));
                Assert.Equal(h.Programmer.DueIdn.ToString("X8"), h.Text("tbx_nid"));

                // Lines counts from zero but the report numbers from one, so clearing Lines[2]
                // fails Linha 03.
                h.Programmer.Lines[2] = 0;
                h.Set("read_while", true);
                h.Call("btn_tstpins_Click", null, System.EventArgs.Empty);
                h.Until(() => h.Text("rtb_main").Contains(" Linha 08 = ok"), 10);
                Assert.Contains(" Linha 03 = falha", h.Text("rtb_main"));
                // read_while is set before the pin test and must still be set after it.
                Assert.True(h.Get<bool>("read_while"));
            }
        }

        [Fact]
        public void WithoutTheProgrammer_StaysDisconnected()
        {
            using (Harness h = new Harness())
            {
                // Past the worker's first try to open the port.
                h.Pump(4000);
                Assert.Equal("USB: Desconectado", h.Text("lb_usb"));
            }
        }

        [Fact]
        public void ClosingTheWindow_EndsTheProgram_WhileConnected()
        {
            using (Harness h = new Harness(programmer: true, window: false))
            using (Process p = Process.Start(new ProcessStartInfo("mono", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TELDAZO.exe")) { UseShellExecute = false }))
            {
                try
                {
                    ulong window = 0;
                    // Polls until a top-level window with the form's title exists; window keeps
                    // its id for SendClose.
                    h.Until(() => (window = FindWindow(" PROGRAMADOR DE ECU [ V1.0]")) != 0, 30);
                    // The port opens as the window loads; by now it waits for answers.
                    System.Threading.Thread.Sleep(3000);
                    SendClose(window);
                    // WaitForExit returns false if the process is still running after 10000 ms.
                    Assert.True(p.WaitForExit(10000), "TELDAZO still runs after its window closed");
                }
                finally
                {
                    // Kills a process still running, so a failed test does not leave it behind.
                    if (!p.HasExited)
                        p.Kill();
                }
            }
        }

        [DllImport("libX11.so.6")] private static extern IntPtr XOpenDisplay(IntPtr name);
        [DllImport("libX11.so.6")] private static extern ulong XDefaultRootWindow(IntPtr display);
        [DllImport("libX11.so.6")] private static extern int XQueryTree(IntPtr display, ulong w, out ulong root, out ulong parent, out IntPtr children, out uint count);
        [DllImport("libX11.so.6")] private static extern int XFetchName(IntPtr display, ulong w, out IntPtr name);
        [DllImport("libX11.so.6")] private static extern ulong XInternAtom(IntPtr display, string name, bool onlyIfExists);
        [DllImport("libX11.so.6")] private static extern int XSendEvent(IntPtr display, ulong w, bool propagate, long mask, long[] ev);
        [DllImport("libX11.so.6")] private static extern int XCloseDisplay(IntPtr display);

        /// <summary>The top-level window titled title on this display, or 0.</summary>
        private static ulong FindWindow(string title)
        {
            IntPtr d = XOpenDisplay(IntPtr.Zero);
            ulong found = 0;
            // Only the root's direct children are searched, so a window reparented under a frame
            // would not be found.
            XQueryTree(d, XDefaultRootWindow(d), out ulong root, out ulong parent, out IntPtr children, out uint count);
            for (int i = 0; i < count && found == 0; i++)
            {
                // children points to an array of 64-bit Window ids, read one 8-byte slot at a
                // time.
                ulong w = (ulong)Marshal.ReadInt64(children, 8 * i);
                // XFetchName returns nonzero only when the window has a name to give.
                if (XFetchName(d, w, out IntPtr name) != 0 && Marshal.PtrToStringAnsi(name) == title)
                    found = w;
            }
            XCloseDisplay(d);
            return found;
        }

        /// <summary>Sends WM_DELETE_WINDOW, as a window manager's close box does (Xvfb has none).</summary>
        private static void SendClose(ulong window)
        {
            IntPtr d = XOpenDisplay(IntPtr.Zero);
            // An XClientMessageEvent, laid out in longs: type, serial, send_event, display, window,
            // message_type, format, then its data.
            long[] ev = new long[24];
            // 33 is the X11 ClientMessage event type, and the array is 24 longs, the size of an
            // XEvent.
            ev[0] = 33;
            ev[4] = (long)window;
            ev[5] = (long)XInternAtom(d, "WM_PROTOCOLS", false);
            // Format 32 marks the data as 32-bit items; the first, ev[7], carries the
            // WM_DELETE_WINDOW atom.
            ev[6] = 32;
            ev[7] = (long)XInternAtom(d, "WM_DELETE_WINDOW", false);
            // With propagate false and a mask of 0, the event goes to the client that created the
            // window.
            XSendEvent(d, window, false, 0, ev);
            XCloseDisplay(d);
        }
    }
}
