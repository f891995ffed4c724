using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using TELDAZO.Stubs;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TELDAZO.Tests
{
    /// <summary>
    /// Runs Form1 in a fresh folder holding the program's data files, as its run folder; with a
    /// programmer, the stand-in serves the other end of a pty pair whose link COM31 lies there.
    /// Without a window it only lays out the folder, for the program run as a process there.
    /// </summary>
    public sealed class Harness : IDisposable
    {
        public readonly string Dir;
        public readonly Form1 Form;
        public Programmer Programmer;
        private readonly string oldDir = Environment.CurrentDirectory;
        private Process socat;
        private FileStream input, output;

        public Harness(bool programmer = false, string language = "001", byte[] image = null, bool window = true)
        {
            string bin = AppDomain.CurrentDomain.BaseDirectory;
            Dir = Path.Combine(Path.GetTempPath(), "teldazo-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(Dir, "Lan"));
            foreach (string f in new[] { "Lan/001.txt", "Lan/002.txt", "Lan/003.txt", "LD5565.txt", "ERALL41.atp", "ERAHB5_41.atp" })
                File.Copy(Path.Combine(bin, f), Path.Combine(Dir, f));
            File.WriteAllText(Path.Combine(Dir, "Lan/lan_cfg.txt"), language + "\n");
            Environment.CurrentDirectory = Dir;
            if (programmer)
            {
                socat = Process.Start(new ProcessStartInfo("socat", "pty,raw,echo=0,link=COM31 pty,raw,echo=0,link=COM31.dev") { UseShellExecute = false });
                Until(() => File.Exists("COM31.dev") && File.Exists("COM31"), 10);
                Programmer = new Programmer(image);
                input = new FileStream("COM31.dev", FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                output = new FileStream("COM31.dev", FileMode.Open, FileAccess.Write, FileShare.ReadWrite);
                new Thread(() => Programmer.Serve(input, output)) { IsBackground = true }.Start();
            }
            if (!window)
                return;
            Form = new Form1();
            Form.Show();
        }

        public T Get<T>(string name)
        {
            object o = Member(name) is FieldInfo f ? f.GetValue(Form) : ((PropertyInfo)Member(name)).GetValue(Form);
            return (T)o;
        }

        public void Set(string name, object value)
        {
            ((FieldInfo)Member(name)).SetValue(Form, value);
        }

        public object Call(string name, params object[] args)
        {
            return typeof(Form1).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Form, args);
        }

        public string Text(string control)
        {
            return Get<Control>(control).Text;
        }

        /// <summary>Pumps the window's messages until cond holds; fails after seconds.</summary>
        public void Until(Func<bool> cond, int seconds)
        {
            Stopwatch sw = Stopwatch.StartNew();
            while (!cond())
            {
                Assert.True(sw.Elapsed.TotalSeconds < seconds, Form == null ? "timed out" : string.Format(
                    "timed out; lb_msg: {0}; pbbfifo {1}, count_frame {2}, ret_ok {3}, ret_simple {4}; rtb_main: {5}",
                    Text("lb_msg"), Get<int>("pbbfifo"), Get<int>("count_frame"), Get<bool>("ret_ok"), Get<bool>("ret_simple"), Text("rtb_main")));
                Application.DoEvents();
                Thread.Sleep(5);
            }
        }

        public void Pump(int milliseconds)
        {
            Stopwatch sw = Stopwatch.StartNew();
            Until(() => sw.ElapsedMilliseconds > milliseconds, milliseconds / 1000 + 5);
        }

        /// <summary>
        /// Waits for ThreadTask_mpc to stop at DEMO (no licence here), then runs what it runs
        /// behind the licence, mpc_app, on a worker thread, until it stands ready.
        /// </summary>
        public void StartBehindLicence(int ecu)
        {
            Until(() => Text("lb_msg") == "DEMO", 30);
            Get<ComboBox>("comboBox1").SelectedIndex = ecu;
            new Thread(() => Call("mpc_app")) { IsBackground = true }.Start();
            Until(() => Text("lb_msg") == "Inicializado e Pronto", 30);
        }

        private MemberInfo Member(string name)
        {
            const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            return (MemberInfo)typeof(Form1).GetField(name, all) ?? typeof(Form1).GetProperty(name, all);
        }

        public void Dispose()
        {
            if (Form != null)
            {
                // Lets the workers see the flag and leave their loops before the window goes.
                Set("thread_run", false);
                Pump(100);
                Form.Close();
                Form.Dispose();
            }
            if (socat != null)
            {
                socat.Kill();
                socat.WaitForExit();
            }
            Environment.CurrentDirectory = oldDir;
            Directory.Delete(Dir, true);
        }
    }
}
