using System.Windows.Forms;
using Ixviren.Classes;

namespace Ixviren.Forms
{
    /// <summary>
    /// The bot's own window. Its log is the bot's TheRTB until a chat tab loads the bot's GUI, and
    /// for good for a profile that runs in its own window. BNET invokes forms on it.
    /// </summary>
    public partial class frmBot : Form
    {
        public delegate void EmptyDelegate();

        public frmBot(BNET b)
        {
            InitializeComponent();
            Text = b.bot.server.formatname(b.bot.set.Username);
            b.bot.TheRTB = richTextBox1;
        }
    }
}
