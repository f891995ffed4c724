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
                Assert.Equal(h.Programmer.DueId.ToString("X8"), h.Text("tbx_id"));
                Assert.Equal(h.Programmer.DueIdn.ToString("X8"), h.Text("tbx_nid"));

                h.Programmer.Lines[2] = 0;
                h.Set("read_while", true);
                h.Call("button6_Click_1", null, System.EventArgs.Empty);
                h.Until(() => h.Text("rtb_main").Contains(" Linha 08 = ok"), 10);
                Assert.Contains(" Linha 03 = falha", h.Text("rtb_main"));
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
    }
}
