/*
 * Provides a chat window for a Battle.net client, with a read-only rich text log, a channel user
 * list with ping and client icons, and a combo box for typed input with a history. The constructor
 * takes the BNET profile and copies its client and its bot's interfaceControl. The Load handler
 * then hands the log box to the bot and subscribes to the client's events. Each event handler
 * formats text through r.rtbADD, or changes the user list through the r.lw methods. Typed lines
 * are either handled here (queue clearing, profile requests) or passed to the bot's queue. The
 * mouse and selection handlers share the rtbclicked flag.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using Ixviren.Classes;
using Ixviren.Structs;
using BNSharp.BattleNet;
using System.Diagnostics;
namespace Ixviren
{
	public class GUI : UserControl
	{
		#region "variables"
		/// <summary>
		/// Container for the components that take it (the image list and the context menu), so
		/// Dispose can release them together.
		/// </summary>
		IContainer components;
		ComboBox comboBox1;
		ImageList imageList1;
		ListView listView1;
		ColumnHeader columnHeader1;
		RichTextBox richTextBox1;
		ColumnHeader columnHeader2;
		ContextMenuStrip contextMenuStrip1;
		ToolStripMenuItem toolStripMenuItem1;
		/// <summary>
		/// The owning profile; its bot supplies name formatting, icons, colours, the send queue and
		/// the ops state used by every handler below.
		/// </summary>
		BNET profile;
		/// <summary>
		/// Set on any mouse press in the log box; the selection and mouse-up handlers use it so
		/// that only selections made with the mouse are copied to the clipboard.
		/// </summary>
		bool rtbclicked;
		BNSharp.BattleNet.BattleNetClient client;
		/// <summary>
		/// Helper through which all log text and user-list changes are made, instead of touching
		/// richTextBox1 or listView1 directly.
		/// </summary>
		interfaceControl r;
		#endregion
		#region "dispose & init"
		/// <summary>
		/// Releases the component container only on an explicit dispose; on finalization, managed
		/// objects must not be touched, so only the base class runs.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		#region "component designer"
		void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GUI));
			this.comboBox1 = new System.Windows.Forms.ComboBox();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.listView1 = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.richTextBox1 = new System.Windows.Forms.RichTextBox();
			this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
			this.contextMenuStrip1.SuspendLayout();
			this.SuspendLayout();
			// 
			// comboBox1
			// 
			this.comboBox1.BackColor = System.Drawing.Color.Black;
			this.comboBox1.ForeColor = System.Drawing.Color.White;
			this.comboBox1.FormattingEnabled = true;
			this.comboBox1.Location = new System.Drawing.Point(12, 261);
			this.comboBox1.Name = "comboBox1";
			this.comboBox1.Size = new System.Drawing.Size(590, 21);
			this.comboBox1.TabIndex = 0;
			// 
			// imageList1
			// 
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
			this.imageList1.Images.SetKeyName(0, "bnet-channelops.gif");
			this.imageList1.Images.SetKeyName(1, "bnet-diablo2.gif");
			this.imageList1.Images.SetKeyName(2, "bnet-diablo2exp.gif");
			this.imageList1.Images.SetKeyName(3, "bnet-starcraft.gif");
			this.imageList1.Images.SetKeyName(4, "bnet-starcraftexp.gif");
			this.imageList1.Images.SetKeyName(5, "bnet-unknown.gif");
			this.imageList1.Images.SetKeyName(6, "bnet-war2bne.gif");
			this.imageList1.Images.SetKeyName(7, "war3.gif");
			this.imageList1.Images.SetKeyName(8, "war3x.gif");
			this.imageList1.Images.SetKeyName(9, "bnet-blizzard.gif");
			this.imageList1.Images.SetKeyName(10, "tier1-orc.gif");
			this.imageList1.Images.SetKeyName(11, "tier2-orc.gif");
			this.imageList1.Images.SetKeyName(12, "tier3-orc.gif");
			this.imageList1.Images.SetKeyName(13, "tier4-orc.gif");
			this.imageList1.Images.SetKeyName(14, "tier5-orc.gif");
			this.imageList1.Images.SetKeyName(15, "tier2-human.gif");
			this.imageList1.Images.SetKeyName(16, "tier3-human.gif");
			this.imageList1.Images.SetKeyName(17, "tier4-human.gif");
			this.imageList1.Images.SetKeyName(18, "tier5-human.gif");
			this.imageList1.Images.SetKeyName(19, "tier2-nightelf.gif");
			this.imageList1.Images.SetKeyName(20, "tier3-nightelf.gif");
			this.imageList1.Images.SetKeyName(21, "tier4-nightelf.gif");
			this.imageList1.Images.SetKeyName(22, "tier5-nightelf.gif");
			this.imageList1.Images.SetKeyName(23, "tier2-random.gif");
			this.imageList1.Images.SetKeyName(24, "tier3-random.gif");
			this.imageList1.Images.SetKeyName(25, "tier4-random.gif");
			this.imageList1.Images.SetKeyName(26, "tier5-random.gif");
			this.imageList1.Images.SetKeyName(27, "tier2-undead.gif");
			this.imageList1.Images.SetKeyName(28, "tier3-undead.gif");
			this.imageList1.Images.SetKeyName(29, "tier4-undead.gif");
			this.imageList1.Images.SetKeyName(30, "tier5-undead.gif");
			this.imageList1.Images.SetKeyName(31, "W3H2.gif");
			this.imageList1.Images.SetKeyName(32, "W3H3.gif");
			this.imageList1.Images.SetKeyName(33, "W3H4.gif");
			this.imageList1.Images.SetKeyName(34, "W3H5.gif");
			this.imageList1.Images.SetKeyName(35, "W3H6.gif");
			this.imageList1.Images.SetKeyName(36, "W3N2.gif");
			this.imageList1.Images.SetKeyName(37, "W3N3.gif");
			this.imageList1.Images.SetKeyName(38, "W3N4.gif");
			this.imageList1.Images.SetKeyName(39, "W3N5.gif");
			this.imageList1.Images.SetKeyName(40, "W3N6.gif");
			this.imageList1.Images.SetKeyName(41, "W3O2.gif");
			this.imageList1.Images.SetKeyName(42, "W3O3.gif");
			this.imageList1.Images.SetKeyName(43, "W3O4.gif");
			this.imageList1.Images.SetKeyName(44, "W3O5.gif");
			this.imageList1.Images.SetKeyName(45, "W3O6.gif");
			this.imageList1.Images.SetKeyName(46, "W3R2.gif");
			this.imageList1.Images.SetKeyName(47, "W3R3.gif");
			this.imageList1.Images.SetKeyName(48, "W3R4.gif");
			this.imageList1.Images.SetKeyName(49, "W3R5.gif");
			this.imageList1.Images.SetKeyName(50, "W3R6.gif");
			this.imageList1.Images.SetKeyName(51, "W3U2.gif");
			this.imageList1.Images.SetKeyName(52, "W3U3.gif");
			this.imageList1.Images.SetKeyName(53, "W3U4.gif");
			this.imageList1.Images.SetKeyName(54, "W3U5.gif");
			this.imageList1.Images.SetKeyName(55, "W3U6.gif");
			// 
			// listView1
			// 
			this.listView1.AllowColumnReorder = true;
			this.listView1.BackColor = System.Drawing.Color.Black;
			this.listView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2});
			this.listView1.ForeColor = System.Drawing.Color.White;
			this.listView1.Location = new System.Drawing.Point(345, 14);
			this.listView1.Name = "listView1";
			this.listView1.ShowItemToolTips = true;
			this.listView1.Size = new System.Drawing.Size(257, 241);
			this.listView1.SmallImageList = this.imageList1;
			this.listView1.TabIndex = 7;
			this.listView1.UseCompatibleStateImageBehavior = false;
			this.listView1.View = System.Windows.Forms.View.Details;
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "Channel";
			this.columnHeader1.Width = 200;
			// 
			// columnHeader2
			// 
			this.columnHeader2.Text = "Ping";
			this.columnHeader2.Width = 40;
			// 
			// richTextBox1
			// 
			this.richTextBox1.BackColor = System.Drawing.Color.Black;
			this.richTextBox1.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.richTextBox1.Location = new System.Drawing.Point(12, 14);
			this.richTextBox1.Name = "richTextBox1";
			this.richTextBox1.ReadOnly = true;
			this.richTextBox1.Size = new System.Drawing.Size(327, 241);
			this.richTextBox1.TabIndex = 8;
			this.richTextBox1.Text = "";
			// 
			// contextMenuStrip1
			// 
			this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem1});
			this.contextMenuStrip1.Name = "contextMenuStrip1";
			this.contextMenuStrip1.Size = new System.Drawing.Size(153, 48);
			// 
			// toolStripMenuItem1
			// 
			this.toolStripMenuItem1.Name = "toolStripMenuItem1";
			this.toolStripMenuItem1.Size = new System.Drawing.Size(152, 22);
			this.toolStripMenuItem1.Text = "Profile";
			this.toolStripMenuItem1.Click += new System.EventHandler(this.toolStripMenuItem1_Click);
			// 
			// GUI
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.Black;
			this.Controls.Add(this.richTextBox1);
			this.Controls.Add(this.listView1);
			this.Controls.Add(this.comboBox1);
			this.Name = "GUI";
			this.Size = new System.Drawing.Size(610, 295);
			this.Load += new System.EventHandler(this.GUI_Load);
			this.contextMenuStrip1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
		#endregion
		#region "startup & config"
		public GUI(BNET x)
		{
			// client and r are taken from the profile before the controls are built, so every
			// handler wired later in GUI_Load reads these same instances.
			profile = x;
			client = x.client;
			r = x.bot.r;
			InitializeComponent();
		}
		/// <summary>
		/// Subscriptions are made in Load rather than in the constructor, so no client event can
		/// reach a handler before the controls exist. Setting bot.TheRTB and bot.gui makes this log
		/// the bot's output target, and client_Disconnected checks the gui flag.
		/// </summary>
		private void GUI_Load(object sender, EventArgs e)
		{
			Resize += new EventHandler(GUI_Resize);
			comboBox1.KeyPress += new KeyPressEventHandler(comboBox1_KeyPress);
			profile.bot.TheRTB = richTextBox1;
			profile.bot.gui=true;
			listView1.DoubleClick += new EventHandler(listView1_DoubleClick);
			listView1.MouseClick += new MouseEventHandler(listView1_MouseClick);
			#region "handlers"
			#region "whispers"
			client.WhisperReceived += new BNSharp.ChatMessageEventHandler(client_WhisperReceived);
			client.WhisperSent += new BNSharp.ChatMessageEventHandler(client_WhisperSent);
			#endregion
			#region "chat"
			client.UserJoined += new BNSharp.UserEventHandler(client_UserJoined);
			client.UserLeft += new BNSharp.UserEventHandler(client_UserLeft);
			client.UserSpoke += new BNSharp.ChatMessageEventHandler(client_UserSpoke);
			client.UserEmoted += new BNSharp.ChatMessageEventHandler(client_UserEmoted);
			client.UserShown += new BNSharp.UserEventHandler(client_UserShown);
			client.UserFlagsChanged += new BNSharp.UserEventHandler(client_UserFlagsChanged);
			#endregion
			#region "information"
			client.InformationReceived += new BNSharp.ServerChatEventHandler(client_InformationReceived);
			client.Information += new BNSharp.InformationEventHandler(client_Information);
			#endregion
			#region "errors"
			client.ChannelDidNotExist += new BNSharp.ServerChatEventHandler(client_ChannelDidNotExist);
			client.ChannelWasFull += new BNSharp.ServerChatEventHandler(client_ChannelWasFull);
			client.ChannelWasRestricted += new BNSharp.ServerChatEventHandler(client_ChannelWasRestricted);
			client.Error += new BNSharp.ErrorEventHandler(client_Error);
			client.ServerErrorReceived += new BNSharp.ServerChatEventHandler(client_ServerErrorReceived);
			#endregion
			#region "connection"
			// Inline handler that logs the formatted username and the server from the client's
			// settings once the connection is made.
			client.Connected += new EventHandler(delegate(object b, EventArgs c)
			{
				r.rtbADD(richTextBox1, new message(Color.Green ,string.Format("{0} connected to {1}", profile.bot.server.formatname(client.Settings.Username) , client.Settings.Server)));
			});
			client.Disconnected += new EventHandler(client_Disconnected);
			client.ClientCheckFailed += new BNSharp.ClientCheckFailedEventHandler(client_ClientCheckFailed);
			client.ClientCheckPassed += new EventHandler(client_ClientCheckPassed);
			client.EnteredChat += new BNSharp.EnteredChatEventHandler(client_EnteredChat);
			client.LoginFailed += new BNSharp.LoginFailedEventHandler(client_LoginFailed);
			// Inline handler that confirms the accepted login, using the same name formatting as
			// the connect line.
			client.LoginSucceeded += new EventHandler(delegate(object b, EventArgs c)
			{
				r.rtbADD(richTextBox1, new message(Color.Green, string.Format("Login accepted for: {0}", profile.bot.server.formatname(client.Settings.Username))));
			});
			#endregion
			#region "server chat"
			client.ServerBroadcast += new BNSharp.ServerChatEventHandler(client_ServerBroadcast);
			client.JoinedChannel += new BNSharp.ServerChatEventHandler(client_JoinedChannel);
			#endregion
			#region "Profiles"
			client.UserProfileReceived += new BNSharp.BattleNet.UserProfileEventHandler(client_UserProfileReceived);
			#endregion
			#endregion
			richTextBox1.MouseUp += new MouseEventHandler(richTextBox1_MouseUp);
			richTextBox1.MouseDown += new MouseEventHandler(richTextBox1_MouseDown);
			richTextBox1.LinkClicked += new LinkClickedEventHandler(richTextBox1_LinkClicked);
			richTextBox1.SelectionChanged += new EventHandler(richTextBox1_SelectionChanged);
		}
		#endregion
		#region "Info"
		/// <summary>
		/// Only a right click opens the Profile menu, placed at the cursor position relative to the
		/// list.
		/// </summary>
		void listView1_MouseClick(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Right)
			{contextMenuStrip1.Show(listView1, new Point(e.X, e.Y));}
		}
		/// <summary>
		/// Turns a double-clicked user into a whisper: the list shows formatted names, so
		/// unformatname turns the name back before "/w name " is put in front of any text already
		/// typed. The caret is then moved to the end so typing continues after it.
		/// </summary>
		void listView1_DoubleClick(object sender, EventArgs e)
		{
			if (listView1.SelectedItems[0].Text != null)
			{
				comboBox1.Text="/w " + profile.bot.server.unformatname(listView1.SelectedItems[0].Text) + " " + comboBox1.Text;		
				comboBox1.Focus();
				comboBox1.SelectionStart = comboBox1.Text.Length;
			}
		}
		#endregion
		#region "Handlers"
		#region "Feature Rich Textbox"
		/// <summary>
		/// Only absolute http or https links are passed to Process.Start; any other scheme, or text
		/// that does not parse as an absolute URI, is ignored.
		/// </summary>
		private void richTextBox1_LinkClicked(object sender, LinkClickedEventArgs e)
		{
			Uri link;
			if (Uri.TryCreate(e.LinkText, UriKind.Absolute, out link) && (link.Scheme == Uri.UriSchemeHttp || link.Scheme == Uri.UriSchemeHttps))
			{
				Process.Start(link.AbsoluteUri);
			}
		}
		/// <summary>
		/// Copies the selection on mouse-up only when it holds more than one character, then clears
		/// the flag. A click with no selection, or with a one-character selection, leaves
		/// rtbclicked set.
		/// </summary>
		private void richTextBox1_MouseUp(object sender, MouseEventArgs e)
		{
			if (rtbclicked && richTextBox1.SelectedText.Length > 1)
			{
				Clipboard.Clear();
				Clipboard.SetText(richTextBox1.SelectedText);
				rtbclicked = false;
			}
		}
		void richTextBox1_MouseDown(object sender, MouseEventArgs e)
		{
			rtbclicked = true;
		}
		/// <summary>
		/// Copies while the mouse is selecting in the focused box. The empty catch swallows
		/// failures from Clipboard.SetText, which throws on an empty selection.
		/// </summary>
		private void richTextBox1_SelectionChanged(object sender, EventArgs e)
		{
			try
			{
				if (richTextBox1.Focused && rtbclicked)
				{
					Clipboard.SetText(richTextBox1.SelectedText);
				}
			}
			catch { }
		}
		#endregion
		#region "rt bxs"
		/// <summary>
		/// Acts only on Enter. The text is split on spaces and the first word, lower-cased, picks
		/// the branch. Each branch sets Handled, saves the line to the history and clears the box.
		/// </summary>
		void comboBox1_KeyPress(object sender, KeyPressEventArgs e)
		{
			if (e.KeyChar == '\r')
			{
				// An empty line splits into one empty word, so it falls through to the default
				// branch.
				string[] commands = comboBox1.Text.Split(' ');
				switch (commands[0].ToLower())
				{
					case "/cq":
						profile.bot.queue.Clear();
						e.Handled = true;
						// Trims the history before inserting at the top. The last entry is removed
						// only when more than 100 are held, so the list stays at most 101 entries.
						if (comboBox1.Items.Count > 100)
						{
							comboBox1.Items.RemoveAt(comboBox1.Items.Count - 1);
						}
						comboBox1.Items.Insert(0, comboBox1.Text);
						comboBox1.Text = null;
						break;
					case "/profile":
						// Asks only when a name follows "/profile". Any "*" is stripped from the
						// unformatted name before the request.
						if (commands.Length > 1)
						{
							// For "/profile Foo", commands[1] is "Foo". Words after the second are
							// ignored.
							BNSharp.BattleNet.UserProfileRequest request = new BNSharp.BattleNet.UserProfileRequest(profile.bot.server.unformatname(commands[1]).Replace("*", null));
							request.Add(BNSharp.BattleNet.UserProfileKey.Description);
							request.Add(BNSharp.BattleNet.UserProfileKey.Location);
							request.Add(BNSharp.BattleNet.UserProfileKey.Sex);
							profile.bot.client.RequestUserProfile(profile.bot.server.unformatname(commands[1]).Replace("*", null), request);
						}
						e.Handled = true;
						if (comboBox1.Items.Count > 100)
						{
							comboBox1.Items.RemoveAt(comboBox1.Items.Count - 1);
						}
						comboBox1.Items.Insert(0, comboBox1.Text);
						comboBox1.Text = null;
						break;
					default:
						e.Handled = true;
						// Lines of 224 characters or more are not queued, but they are still saved
						// in the history and cleared from the box. Shorter lines, empty ones
						// included, go to the bot's queue.
						if (comboBox1.Text.Length < 224)
						{
							profile.bot.qtadd(comboBox1.Text, false, null);
						}
						if (comboBox1.Items.Count > 100)
						{
							comboBox1.Items.RemoveAt(comboBox1.Items.Count - 1);
						}
						comboBox1.Items.Insert(0, comboBox1.Text);
						comboBox1.Text = null;
						break;
				}

			}
		}
		#endregion
		#region "resize"
		/// <summary>
		/// Lays the three controls out from the control's size, with 10-pixel margins. The list
		/// keeps its width and the log box takes the rest. At 610×295 with a 21-pixel combo and a
		/// 257-pixel list, the log is 323 wide and 244 high, the list starts at x 343, and the
		/// combo sits at y 264 with a width of 590.
		/// </summary>
		void GUI_Resize(object sender, EventArgs e)
		{
			richTextBox1.Top = 10;
			richTextBox1.Height = Height - 30 - (comboBox1.Height);
			richTextBox1.Left = 10;
			richTextBox1.Width = Width - listView1.Width - 30;
			listView1.Top = 10;
			listView1.Height = Height - 30 - (comboBox1.Height);
			listView1.Left = richTextBox1.Width + 20;
			comboBox1.Top = richTextBox1.Height + 20;
			comboBox1.Width = Width - 20;
			comboBox1.Left = 10;
		}
		#endregion
		#region "errors"
		void client_ChannelWasRestricted(object sender, BNSharp.ServerChatEventArgs e)
		{
			r.rtbADD(richTextBox1, new message(Color.Red, string.Format("ERROR: {0}", e.Text)));
		}
		void client_ChannelWasFull(object sender, BNSharp.ServerChatEventArgs e)
		{
			r.rtbADD(richTextBox1, new message(Color.Red, string.Format("ERROR: {0}", e.Text)));
		}
		void client_ChannelDidNotExist(object sender, BNSharp.ServerChatEventArgs e)
		{
			r.rtbADD(richTextBox1, new message(Color.Red, string.Format("ERROR: {0}", e.Text)));
		}
		void client_Error(object sender, BNSharp.ErrorEventArgs e)
		{
			r.rtbADD(richTextBox1, new message(Color.DarkRed, string.Format("ERROR: {0}", e.Error)));
		}
		void client_ServerErrorReceived(object sender, BNSharp.ServerChatEventArgs e)
		{
			r.rtbADD(richTextBox1, new message(Color.Red, string.Format("ERROR: {0}", e.Text)));
		}
		#endregion
		#region "connection"
		/// <summary>
		/// While bot.gui is false, the disconnect is not logged here.
		/// </summary>
		void client_Disconnected(object sender, EventArgs e)
		{
			// The disconnect line is logged while this control is the bot's log (bot.gui).
			if (profile.bot.gui)
			{
				r.rtbADD(richTextBox1, new message(Color.Green ,string.Format("Disconnected from {0}", client.Settings.Server)));
			}
		}
		#endregion
		#region "chat"
		/// <summary>
		/// Logs the departure and removes the user from the list by formatted name, the same key
		/// used when the user was added.
		/// </summary>
		void client_UserLeft(object sender, BNSharp.UserEventArgs e)
		{
			string name = profile.bot.server.formatname(e.User.Username);
			r.rtbADD(richTextBox1, new message(Color.Red ,string.Format("User left: {0}", name)));
			r.lwREM(listView1, name);
		}
		void client_UserEmoted(object sender, BNSharp.ChatMessageEventArgs e)
		{
			string name = profile.bot.server.formatname(e.Username);
			r.rtbADD(richTextBox1, new message(Color.Yellow, string.Format("<{0} {1}>", name, e.Text)));
		}
		void client_UserSpoke(object sender, BNSharp.ChatMessageEventArgs e)
		{
			string name = profile.bot.server.formatname(e.Username);
			r.rtbADD(richTextBox1, new message(Color.Yellow , string.Format("<{0}> ", name)), new message(Color.White , e.Text));
		}
		/// <summary>
		/// Builds a list row for the joining user. The Stats text split on spaces is passed to the
		/// bot's icon and flag-text helpers. With UseItemStyleForSubItems off, the ping cell can
		/// take its own colour from getpingcolor.
		/// </summary>
		void client_UserJoined(object sender, BNSharp.UserEventArgs e)
		{
			string name = profile.bot.server.formatname(e.User.Username);
			#region "flags"
			string[] stats = e.User.Stats.LiteralText.Split(' ');
			#endregion
			ListViewItem lvi = new ListViewItem();
			lvi.Text = name;
			lvi.UseItemStyleForSubItems = false;
			lvi.ImageIndex = profile.bot.clienticon(e, stats);
			lvi.ForeColor = profile.bot.clientcolor(e);
			lvi.ToolTipText = name + Environment.NewLine + "Client: " + e.User.Stats.Product.Name + Environment.NewLine + "Flags: " + e.User.Flags + Environment.NewLine + profile.bot.ftxt(e, stats);
			ListViewItem.ListViewSubItem lvsi= new ListViewItem.ListViewSubItem();
			lvsi.Text = e.User.Ping.ToString();
			lvsi.ForeColor = profile.bot.getpingcolor(e.User.Ping);
			lvi.SubItems.Add(lvsi);
			r.lwADD(listView1, lvi);
			// The log line is built from separately coloured segments: the name, the product, the
			// ping and the flags.
			r.rtbADD(richTextBox1, new message(Color.SeaGreen ,"Joined: ") , new message(Color.SandyBrown ,string.Format("{0}",name)), new message(Color.SlateBlue ,string.Format(" [{0}]", e.User.Stats.Product.Name)), new message(Color.SlateGray, " (" + e.User.Ping + ")"), new message(Color.RoyalBlue , " {" + e.User.Flags + "} "));
		}
		/// <summary>
		/// The header line is printed only when the profile holds none of Sex, Location and
		/// Description. The requests made from this control ask for exactly those keys, yet none of
		/// their values are printed here.
		/// </summary>
		void client_UserProfileReceived(object sender, BNSharp.BattleNet.UserProfileEventArgs e)
		{
			bool save = false;
			if (e.Profile.Contains(UserProfileKey.Sex) || e.Profile.Contains(UserProfileKey.Location) || e.Profile.Contains(UserProfileKey.Description))
			{
				save = true;
			}
			if (!save) 
			{
				r.rtbADD(richTextBox1, new message(Color.BlueViolet, "Information for " + e.Profile.UserName));
			}
			if (e.Profile.Contains(UserProfileKey.AccountCreated))
			{
				// The value is read as two space-separated numbers, the high and low halves of a
				// Windows file time in 100-nanosecond ticks. If the low half is missing or does
				// not parse, it stays 0. For example, "1 5" gives (1 << 32) | 5 = 4294967301
				// ticks.
				string[] acc = e.Profile[UserProfileKey.AccountCreated].Split(' ');
				uint accLow = 0;
				if (acc.Length > 1) { uint.TryParse(acc[1], out accLow); }
				ulong AccountCreated = ((ulong)Convert.ToInt32(acc[0]) << 32) | accLow;
				// FromFileTime reads the combined value as a UTC file time. The result is shown in
				// local time.
				DateTime AccountCreatedd = DateTime.FromFileTime((long)AccountCreated);
				DateTime accountcreated = AccountCreatedd.ToLocalTime();
				r.rtbADD(richTextBox1, new message(Color.BlueViolet, "AccountCreated: " + accountcreated.ToLongDateString() + " " + accountcreated.ToLongTimeString()));
			}
			if (e.Profile.Contains(UserProfileKey.LastLogon))
			{
				// Same two-part file-time decoding as AccountCreated, here for the last logon.
				string[] lastl = e.Profile[UserProfileKey.LastLogon].Split(' ');
				uint lastLow = 0;
				if (lastl.Length > 1) { uint.TryParse(lastl[1], out lastLow); }
				ulong LastLogon = ((ulong)Convert.ToInt32(lastl[0]) << 32) | lastLow;
				DateTime LastLogonn = DateTime.FromFileTime((long)LastLogon);
				DateTime lastlogon = LastLogonn.ToLocalTime();
				r.rtbADD(richTextBox1, new message(Color.BlueViolet, "LastLogon: " + lastlogon.ToLongDateString() + " " + lastlogon.ToLongTimeString()));
			}
			if (e.Profile.Contains(UserProfileKey.LastLogoff))
			{
				// Same decoding again, here for the last logoff.
				string[] lastl = e.Profile[UserProfileKey.LastLogoff].Split(' ');
				uint lastLow = 0;
				if (lastl.Length > 1) { uint.TryParse(lastl[1], out lastLow); }
				ulong LastLogoff = ((ulong)Convert.ToInt32(lastl[0]) << 32) | lastLow;
				DateTime LastLogoffd = DateTime.FromFileTime((long)LastLogoff);
				DateTime lastlogoff = LastLogoffd.ToLocalTime();
				r.rtbADD(richTextBox1, new message(Color.BlueViolet, "LastLogoff: " + lastlogoff.ToLongDateString() + " " + lastlogoff.ToLongTimeString()));
			}
			if (e.Profile.Contains(UserProfileKey.TotalTimeLogged))
			{
				// The value is a count of seconds. For example, "90061" prints as 1 day(s), 1
				// hour(s), 1 minute(s) and 1 second(s).
				TimeSpan tlog = TimeSpan.FromSeconds(Convert.ToDouble(e.Profile[UserProfileKey.TotalTimeLogged]));
				r.rtbADD(richTextBox1, new message(Color.BlueViolet, "TotalTimeLogged: " + tlog.Days + " day(s), " + tlog.Hours + " hour(s), " + tlog.Minutes + " minutes(s), " + tlog.Seconds + " second(s)."));
			}
		}
		#endregion
		#region "Profiling"
		void client_LoginFailed(object sender, BNSharp.LoginFailedEventArgs e)
		{
			r.rtbADD(richTextBox1, new message(Color.Red ,string.Concat("Login Failed..." , e.Reason)) , new message(Color.Red ,string.Concat(e.StatusCode , " " , e.Description)));
		}
		private void client_ClientCheckPassed(object sender, EventArgs e)
		{
			r.rtbADD(richTextBox1, new message(Color.Green ,"Client check passed... "));
		}
		private void client_ClientCheckFailed(object sender, BNSharp.ClientCheckFailedEventArgs e)
		{
			r.rtbADD(richTextBox1, new message(Color.Red ,"Client check failed... " + e.Reason));
		}
		/// <summary>
		/// Logs the unique name the server assigned, together with the raw stat string.
		/// </summary>
		private void client_EnteredChat(object sender, BNSharp.EnteredChatEventArgs e)
		{
			r.rtbADD(richTextBox1, new message(Color.LightSkyBlue ,"Entered chat as " + e.UniqueUsername + " " + e.Statstring));
		}
		/// <summary>
		/// Handles users already in the channel as they are listed. When the shown user is the
		/// configured account and isops is true, it sets bot.iamops. It only sets the flag and
		/// never clears it.
		/// </summary>
		void client_UserShown(object sender, BNSharp.UserEventArgs e)
		{
			string name = profile.bot.server.formatname(e.User.Username);
			#region "flags"
			string[] stats = e.User.Stats.LiteralText.Split(' ');
			#endregion
			if (profile.bot.server.formatname(profile.bot.set.Username).ToLower() == name.ToLower() && profile.bot.isops(e))
			{
				profile.bot.iamops = true;
			}
			// No row is added and no ops message is logged when the username equals bot.lastname.
			if (profile.bot.lastname != e.User.Username)
			{
				// Reports operator status when the shown user matches the connected account name,
				// compared without case after formatting.
				if (name.ToLower() == profile.bot.server.formatname(client.Settings.Username).ToLower() && profile.bot.iamops)
				{
					r.rtbADD(richTextBox1, new message(Color.Crimson , "I have aquired operator status."));
				}
				ListViewItem lvi = new ListViewItem();
				lvi.Text = name;
				lvi.UseItemStyleForSubItems = false;
				lvi.ImageIndex = profile.bot.clienticon(e , stats);
				lvi.ForeColor = profile.bot.clientcolor(e);
				lvi.ToolTipText = name + Environment.NewLine + "Client: " + e.User.Stats.Product.Name + Environment.NewLine + "Flags: " + e.User.Flags + Environment.NewLine + profile.bot.ftxt(e, stats);
				ListViewItem.ListViewSubItem lvsi= new ListViewItem.ListViewSubItem();
				lvsi.Text = e.User.Ping.ToString();
				lvsi.ForeColor = profile.bot.getpingcolor(e.User.Ping);
				lvi.SubItems.Add(lvsi);
				r.lwADD(listView1, lvi);
			}
		}
		/// <summary>
		/// Joining a channel clears the list first, so rows from the previous channel do not carry
		/// over. lwCHANNEL then receives the new channel name.
		/// </summary>
		void client_JoinedChannel(object sender, BNSharp.ServerChatEventArgs e)
		{
			r.rtbADD(richTextBox1, new message(Color.Green, profile.bot.server.formatname(client.Settings.Username) + " joined channel: " + e.Text + " (" + e.Flags + ")"));
			r.lwCLEAR(listView1);
			r.lwCHANNEL(listView1, e.Text);
		}
		void client_ServerBroadcast(object sender, BNSharp.ServerChatEventArgs e)
		{
			r.rtbADD(richTextBox1, new message(Color.Blue ,"Broadcast: " + e.Text));
		}
		#endregion
		#region "information"
		/// <summary>
		/// The registration prompt is matched by substring. The line then logs either the email
		/// configured in the bot's settings or a notice that none is set. Every other message is
		/// logged as plain information.
		/// </summary>
		void client_Information(object sender, BNSharp.InformationEventArgs e)
		{
			if (e.Information.Contains("Battle.net has requested that you register an e-mail address with this account.  You will not be notified again."))
			{
				if (profile.bot.set.email.Length > 0)
				{
					r.rtbADD(richTextBox1, new message(Color.DarkOrchid ,"Email registered to: "), new message(Color.Goldenrod , profile.bot.set.email));
				}
				else
				{
					r.rtbADD(richTextBox1, new message(Color.YellowGreen , "You haven't set an email in the config, unable to registered this account to an email."));
				}
			}
			else
			{
				r.rtbADD(richTextBox1, new message(Color.Teal ,"Information: " + e.Information));
			}
		}
		void client_InformationReceived(object sender, BNSharp.ServerChatEventArgs e)
		{
			r.rtbADD(richTextBox1, new message(Color.Yellow , "Information: " + e.Text));
		}
		#endregion
		#region "whispers"
		void client_WhisperReceived(object sender, BNSharp.ChatMessageEventArgs e)
		{
			string name = profile.bot.server.formatname(e.Username);
			r.rtbADD(richTextBox1, new message(Color.Blue ,"FROM: <" + name + "> " + e.Text));
		}
		void client_WhisperSent(object sender, BNSharp.ChatMessageEventArgs e)
		{
			r.rtbADD(richTextBox1, new message(Color.White , "TO: <" + profile.bot.server.formatname(e.Username) + "> " + e.Text));
		}
		/// <summary>
		/// Rebuilds the whole row the way the join handler does, but passes it to lwUPDATE so the
		/// existing entry is replaced rather than duplicated. It also sets iamops when the changed
		/// user is this account with ops.
		/// </summary>
		void client_UserFlagsChanged(object sender, BNSharp.UserEventArgs e)
		{
			string name = profile.bot.server.formatname(e.User.Username);
			#region "flags"
			string[] stats = e.User.Stats.LiteralText.Split(' ');
			#endregion
			if (profile.bot.server.formatname(profile.bot.set.Username).ToLower() == name.ToLower() && profile.bot.isops(e))
			{
				profile.bot.iamops = true;
			}
			ListViewItem lvi = new ListViewItem();
			lvi.Text = name;
			lvi.UseItemStyleForSubItems = false;
			lvi.ImageIndex = profile.bot.clienticon(e , stats);
			lvi.ForeColor = profile.bot.clientcolor(e);
			lvi.ToolTipText = name + Environment.NewLine + "Client: " + e.User.Stats.Product.Name + Environment.NewLine + "Flags: " + e.User.Flags + Environment.NewLine + profile.bot.ftxt(e, stats);
			ListViewItem.ListViewSubItem lvsi= new ListViewItem.ListViewSubItem();
			lvsi.Text = e.User.Ping.ToString();
			lvsi.ForeColor = profile.bot.getpingcolor(e.User.Ping);
			lvi.SubItems.Add(lvsi);
			r.lwUPDATE(listView1 , lvi);
			r.rtbADD(richTextBox1, new message(Color.Salmon, "Flags: "), new message(Color.SandyBrown ,string.Format("{0}", name)), new message(Color.SlateBlue ,string.Format(" [{0}]", e.User.Stats.Product.Name)), new message(Color.SlateGray, " (" + e.User.Ping + ")"), new message(Color.RoyalBlue , " {" + e.User.Flags + "} "));
		}
		/// <summary>
		/// Requests the selected user's profile with the same three keys as "/profile", using the
		/// name unformatted and with any "*" stripped. Nothing is requested when no row is
		/// selected.
		/// </summary>
		private void toolStripMenuItem1_Click(object sender, EventArgs e)
		{
			if (listView1.SelectedItems.Count > 0 && listView1.SelectedItems[0].Text != null)
			{
				BNSharp.BattleNet.UserProfileRequest request = new BNSharp.BattleNet.UserProfileRequest(profile.bot.server.unformatname(listView1.SelectedItems[0].Text).Replace("*", null));
				request.Add(BNSharp.BattleNet.UserProfileKey.Description);
				request.Add(BNSharp.BattleNet.UserProfileKey.Location);
				request.Add(BNSharp.BattleNet.UserProfileKey.Sex);
				profile.bot.client.RequestUserProfile(profile.bot.server.unformatname(listView1.SelectedItems[0].Text).Replace("*", null), request);
			}
		}
		#endregion
		#endregion
	}
}
