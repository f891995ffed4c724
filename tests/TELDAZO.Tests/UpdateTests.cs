/*
 * Runs the UPDATE handler against an updater script installed in atpdueup and checks the result
 * line in lb_update.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace TELDAZO.Tests
{
    public class UpdateTests
    {
        [Fact]
        public void Update_ShowsTheUpdatersResult()
        {
            using (Harness h = new Harness())
            {
                Directory.CreateDirectory("atpdueup");
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "atpdueup.sh"), "atpdueup/atpdueup");
                // The copied script must be executable for the handler to run it.
                Process.Start("chmod", "+x atpdueup/atpdueup").WaitForExit();
                // The result follows dueupdate.dll: when present, the first line reports success;
                // once deleted, it reports failure.
                File.WriteAllBytes("atpdueup/dueupdate.dll", new byte[0]);
                h.Call("bt_update_Click", null, EventArgs.Empty);
                Assert.StartsWith("Update = Sucesso\r\n", h.Text("lb_update"));

                File.Delete("atpdueup/dueupdate.dll");
                h.Call("bt_update_Click", null, EventArgs.Empty);
                Assert.StartsWith("Update = , falhou, failure\r\n", h.Text("lb_update"));
            }
        }
    }
}
