/*
 * Wraps Windows Forms list views, list boxes and rich text boxes with helpers that can be called
 * from any thread. Each helper checks InvokeRequired, re-runs itself on the control's UI thread
 * through Invoke, and returns. The list-view helpers keep one row per name by looking names up
 * with lwFIND and keep items with ImageIndex 0 at the top; all except the P variants write the row
 * count into the second column header. rtbADD writes timestamped colored log lines and trims the
 * oldest once the box reaches 500 lines.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Ixviren.Forms;

namespace Ixviren.Classes
{
    public class interfaceControl
    {
        /// <summary>
        /// Built once in the constructor from the three fields below, so changing them later does
        /// not update it.
        /// </summary>
        public string ver;
        public string botname = "Ixviren";
        public string build = "23";
        public string author = "Rowan";

        public interfaceControl()
        {
            ver = string.Format("{0} Build {1} By {2}", botname, build, author);
        }

        public void lwCHANNEL(ListView lw, string txt)
        {
            // Used delegate for cross threading control.
            if (lw.InvokeRequired)
            {
                // Invoke blocks the calling thread until the UI thread has run the call, so the
                // change is in place when the method returns.
                frmBot.EmptyDelegate lam = () =>
                {
                    lwCHANNEL(lw, txt);
                };
                lw.Invoke(lam);
                return;
            }
            // The first column header carries this caption, while the helpers below put the row
            // count in the second.
            lw.Columns[0].Text = txt;
        }

        /// <summary>
        /// Finds the first item whose text equals txt case-insensitively and returns its index, or
        /// -1. It does no marshalling of its own, and the helpers below call it only after
        /// marshalling. Any exception, such as from a null txt, also gives -1.
        /// </summary>
        public int lwFIND(ListView lw, string txt)
        {
            try
            {
                for (int i = 0; i != lw.Items.Count; i++)
                {
                    if (lw.Items[i].Text.ToLower() == txt.ToLower())
                    {
                        return i;
                    }
                }
                return -1;
            }
            catch
            {
                return -1;
            }
        }

        public void lwADD(ListView lw, ListViewItem item)
        {
            // Used delegate for cross threading control.
            if (lw.InvokeRequired)
            {
                frmBot.EmptyDelegate lam = () =>
                {
                    lwADD(lw, item);
                };
                lw.Invoke(lam);
                return;
            }

            // Removing an existing row with the same name first keeps one row per user, so
            // re-adding moves the user rather than duplicating them.
            if (lwFIND(lw, item.Text) > -1)
            {
                lwREM(lw, item.Text);
            }

            if (item.ImageIndex == 0) //people in channel group, insert at top
            {
                int index = lwFIND(lw, item.Text);
                if (index > -1)
                {
                    lw.Items.RemoveAt(index);
                }
                lw.Items.Insert(0, item);
            }
            else
            {
                lw.Items.Add(item);
            }

            // The second column's header text doubles as the row count.
            lw.Columns[1].Text = lw.Items.Count.ToString();
        }

        /// <summary>
        /// Like lwADD, but it removes the old row in each branch, so an updated user moves to the
        /// top for ImageIndex 0 and to the end otherwise.
        /// </summary>
        public void lwUPDATE(ListView lw, ListViewItem item)
        {
            // Used delegate for cross threading control.
            if (lw.InvokeRequired)
            {
                frmBot.EmptyDelegate lam = () =>
                {
                    lwUPDATE(lw, item);
                };
                lw.Invoke(lam);
                return;
            }

            if (item.ImageIndex == 0) //people in channel, insert at top
            {
                int index = lwFIND(lw, item.Text);
                if (index > -1)
                {
                    lw.Items.RemoveAt(index);
                }
                lw.Items.Insert(0, item);
            }
            else
            {
                int index = lwFIND(lw, item.Text);
                if (index > -1)
                {
                    lw.Items.RemoveAt(index);
                }
                lw.Items.Add(item);
            }

            lw.Columns[1].Text = lw.Items.Count.ToString();
        }

        /// <summary>
        /// Follows the same placement rules as lwADD but leaves the count in the column header
        /// alone.
        /// </summary>
        public void lwPADD(ListView lw, ListViewItem item)
        {
            // Used delegate for cross threading control.
            if (lw.InvokeRequired)
            {
                frmBot.EmptyDelegate lam = () =>
                {
                    lwPADD(lw, item);
                };
                lw.Invoke(lam);
                return;
            }

            if (lwFIND(lw, item.Text) > -1)
            {
                lwPREM(lw, item.Text);
            }

            if (item.ImageIndex == 0)
            {
                int index = lwFIND(lw, item.Text);
                if (index > -1)
                {
                    lw.Items.RemoveAt(index);
                }
                lw.Items.Insert(0, item);
            }
            else
            {
                lw.Items.Add(item);
            }
        }

        /// <summary>
        /// Replaces the row in place, keeping its position. A name not already listed is not added.
        /// </summary>
        public void lwPUPDATE(ListView lw, ListViewItem item)
        {
            // Used delegate for cross threading control.
            if (lw.InvokeRequired)
            {
                frmBot.EmptyDelegate lam = () =>
                {
                    lwPUPDATE(lw, item);
                };
                lw.Invoke(lam);
                return;
            } 

            int index = lwFIND(lw, item.Text);
            if (index > -1)
            {
                lw.Items[index] = item;
            }
        }

        public void lwREM(ListView lw, string txt)
        {
            // Used delegate for cross threading control.
            if (lw.InvokeRequired)
            {
                frmBot.EmptyDelegate lam = () =>
                {
                    lwREM(lw, txt);
                };
                lw.Invoke(lam);
                return;
            }

            int index = lwFIND(lw, txt);
            if (index > -1)
            {
                lw.Items.RemoveAt(index);
            }
            lw.Columns[1].Text = lw.Items.Count.ToString();
        }

        /// <summary>
        /// Like lwREM, but without updating the count header.
        /// </summary>
        public void lwPREM(ListView lw, string txt)
        {
            // Used delegate for cross threading control.
            if (lw.InvokeRequired)
            {
                frmBot.EmptyDelegate lam = () =>
                {
                    lwPREM(lw, txt);
                };
                lw.Invoke(lam);
                return;
            }

            int index = lwFIND(lw, txt);
            if (index > -1)
            {
                lw.Items.RemoveAt(index);
            }
        }

        public void lwCLEAR(ListView lw)
        {
            // Used delegate for cross threading control.
            if (lw.InvokeRequired)
            {
                frmBot.EmptyDelegate lam = () =>
                {
                    lwCLEAR(lw);
                };
                lw.Invoke(lam);
                return;
            }
            lw.Items.Clear();
            lw.Columns[1].Text = lw.Items.Count.ToString();
        }

        public void lbCLEAR(ListBox lb)
        {
            // Used delegate for cross threading control.
            if (lb.InvokeRequired)
            {
                frmBot.EmptyDelegate lam = () =>
                {
                    lbCLEAR(lb);
                };
                lb.Invoke(lam);
                return;
            } 
            lb.Items.Clear();
        }

        public void lbADD(ListBox lb, string txt)
        {
            // Used delegate for cross threading control.
            if (lb.InvokeRequired)
            {
                frmBot.EmptyDelegate lam = () =>
                {
                    lbADD(lb, txt);
                };
                lb.Invoke(lam);
                return;
            } 
            lb.Items.Add(txt);
        }

        public void lbREM(ListBox lb, string txt)
        {
            // Used delegate for cross threading control.
            if (lb.InvokeRequired)
            {
                frmBot.EmptyDelegate lam = () =>
                {
                    lbREM(lb, txt);
                };
                lb.Invoke(lam);
                return;
            } 
            // Removes the first entry equal to txt and does nothing if none matches.
            lb.Items.Remove(txt);
        }
        
        public void rtbADD(RichTextBox r, params Ixviren.Structs.message[] o)
        {
            // When the call is marshalled, the UI-thread call computes its own timestamp, so the
            // time shown is when the line is actually written.
            string timestamp = string.Format("[{0}] ", DateTime.Now.ToLongTimeString());
            // Any exception while writing, such as on a disposed box, is swallowed, so logging
            // never throws back to callers.
            try
            {
                // Used delegate for cross threading control.
                if (r.InvokeRequired)
                {
                    frmBot.EmptyDelegate lam = () =>
                    {
                        rtbADD(r, o);
                    };
                    r.Invoke(lam);
                    return;
                }

                // Timestamp.
                r.SelectionStart = r.TextLength;
                r.SelectionLength = 0;
                r.SelectionColor = System.Drawing.Color.White;
                r.SelectedText = timestamp;

                // Parameter text.
                for (int i = 0; i != o.Length; i++)
                {
                    r.SelectionStart = r.TextLength;
                    r.SelectionLength = 0;
                    r.SelectionColor = o[i].c;
                    // Each fragment is appended in its own color, and only the last ends with a
                    // newline, so one call writes one log line.
                    if (i == o.Length - 1)
                    {
                        r.SelectedText = o[i].txt + Environment.NewLine;
                    }
                    else
                    {
                        r.SelectedText = o[i].txt;
                    }
                }

                // Check for RTB clearing.
                if (r.Lines.Length >= 500)
                {
                    // Find beginning of first timestamp and remove.
                    r.SelectionStart = 0;
                    // The oldest line is cut in two steps. First it is replaced by a single space.
                    // Then the span up to the next "]" loses its first character, which is that
                    // space. For " [10:00:01] hi" left after the first step, " [10:00:01" is
                    // rewritten as "[10:00:01".
                    r.SelectionLength = r.Text.IndexOf('\n') + 1;
                    r.SelectedText = " ";

                    // Remove bracket of first timestamp and remove.
                    r.SelectionStart = 0;
                    r.SelectionLength = r.Text.IndexOf(']');
                    r.SelectedText = r.SelectedText.Substring(1);

                    // Move caret to the end of the text.
                    r.SelectionStart = r.Text.Length;
                    r.ScrollToCaret();
                }
                else
                {
                    // Move caret to the end of the text.
                    r.SelectionStart = r.TextLength;
                    r.ScrollToCaret();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Writes fragments the same way as rtbADD but with no timestamp, and it never trims the
        /// box itself.
        /// </summary>
        public void rtbADDBlank(RichTextBox r, params Ixviren.Structs.message[] o)
        {
            try
            {
                // Used delegate for cross threading control.
                if (r.InvokeRequired)
                {
                    frmBot.EmptyDelegate lam = () =>
                    {
                        rtbADDBlank(r, o);
                    };
                    r.Invoke(lam);
                    return;
                }

                for (int i = 0; i != o.Length; i++)
                {
                    r.SelectionStart = r.TextLength;
                    r.SelectionLength = 0;
                    r.SelectionColor = o[i].c;
                    if (i == o.Length - 1)
                    {
                        r.SelectedText = o[i].txt + Environment.NewLine;
                    }
                    else
                    {
                        r.SelectedText = o[i].txt;
                    }
                }

                // Move caret to the end of the text.
                r.SelectionStart = r.TextLength;
                r.ScrollToCaret();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Shows a modal prompt, reads InputResponse once the dialog closes, disposes the dialog
        /// and returns that value.
        /// </summary>
        public string InputBox(string prompt, string title, string defaultValue)
        {
            InputBoxDialog dialog = new InputBoxDialog();
            dialog.FormPrompt = prompt;
            dialog.FormCaption = title;
            dialog.DefaultValue = defaultValue;
            dialog.ShowDialog();
            string Response = dialog.InputResponse;
            dialog.Close();
            dialog.Dispose();
            return Response;
        }
        
        /// <summary>
        /// Returns the index of the first bot whose formatted username equals user exactly, case
        /// included, or -1 if none does.
        /// </summary>
        public int findprofile(List<BNET> p, string user)
        {
            for (int i = 0; i != p.Count; i++)
            {
                if (p[i].bot.server.formatname(p[i].bot.set.Username) == user)
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
