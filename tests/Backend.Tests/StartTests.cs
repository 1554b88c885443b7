/*
 * Checks what starting the main window produces. Each profile gets one bot, one tab page and one
 * list entry, in the order given, with an @realm suffix only for profiles on a listed gateway, and
 * every tab is filled from its own bot. A start with no profiles only writes a message to the main
 * log.
 */
using System.Linq;
using System.Windows.Forms;
using Ixviren.Classes;
using Xunit;

namespace Backend.Tests
{
    public class StartTests
    {
        [Fact]
        public void Start_makes_a_bot_with_tab_and_list_entry_per_profile()
        {
            using (Harness h = new Harness())
            {
                Settings three = h.Profile("Three");
                three.Server = "localhost"; // not a listed gateway: no realm, so names stay as they are
                h.Start(h.Profile("One"), h.Profile("Two"), three);
                // Tab pages and list entries follow the order in which the profiles were passed to
                // Start.
                Assert.Equal(3, h.Main.bots.Count);
                Assert.Equal(new[] { "One@USEast", "Two@USEast", "Three" }, Harness.Find<TabControl>(h.Main, "tabControl1").TabPages.Cast<TabPage>().Select(p => p.Text));
                Assert.Equal(new[] { "One@USEast", "Two@USEast", "Three" }, Harness.Find<ListBox>(h.Main, "listBox1").Items.Cast<string>());
                // The main log begins with the version string from interfaceControl.
                Assert.StartsWith(new interfaceControl().ver, h.MainLog);
                Harness.Until(() => h.MainLog.Contains("Login accepted for: Two@USEast") && h.MainLog.Contains("Login accepted for: Three"));
                // Every tab shows its own bot from the start, not only the one selected.
                Harness.Until(() => h.Main.Controls.Find("listView1", true).Cast<ListView>().All(l => l.Items.Count == 3));
                // Find searches all nested controls, so index 1 is the second tab's rich text box,
                // which must show Two's own logon.
                Assert.Contains("Login accepted for: Two@USEast", ((RichTextBox)h.Main.Controls.Find("richTextBox1", true)[1]).Text);
            }
        }

        [Fact]
        public void Start_without_profiles_says_so_in_the_main_log()
        {
            using (Harness h = new Harness())
            {
                h.Start();
                Assert.Contains("profiles.xml is missing", h.MainLog);
                Assert.Empty(h.Main.bots);
            }
        }
    }
}
