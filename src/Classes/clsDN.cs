/*
 * Drains a shared queue of outgoing chat lines through a list of bots, sending each line from the
 * first connected bot whose send budget can cover it. A timer fires every millisecond, takes the
 * queue's monitor, and sends or drops at most one line per tick. Each send subtracts a
 * length-based cost from that bot's queuecount, so lines spread across bots as their budgets run
 * low.
 */
using System;
using System.Collections.Generic;
using System.Timers;
using System.Collections;
using Ixviren.Structs;
using System.Drawing;
using BNSharp.BattleNet;
using BNSharp.BattleNet.Clans;

namespace Ixviren.Classes
{
    public class clsDN
    {
        public clsObjects o;
        /// <summary>
        /// Order matters: earlier bots are tried first on every tick.
        /// </summary>
        public List<BNET> bots;
        public System.Timers.Timer t = new System.Timers.Timer();
        // Every bot's handlers and the chat tabs add to it on their own threads while ticks remove from it.
        public ArrayList q = ArrayList.Synchronized(new ArrayList());

        public clsDN(clsObjects o, List<BNET> bots)
        {
            this.o = o;
            this.bots = bots;
            // The 1 ms interval keeps the queue polled continuously. Elapsed runs on thread-pool
            // threads; a tick that finds another still running skips.
            t.Interval = 1;
            t.Elapsed += new ElapsedEventHandler(t_Elapsed);
            t.Enabled = true;
        }

        private void t_Elapsed(object sender, ElapsedEventArgs e)
        {
            // A tick that overlaps a running one skips: two at once sent, or dropped, the same line twice.
            if (System.Threading.Monitor.TryEnter(q))
            {
                try
                {
                    send();
                }
                finally
                {
                    System.Threading.Monitor.Exit(q);
                }
            }
        }

        private void send()
        {
            if (q.Count > 0)
            {
                for (int i = 0; i != bots.Count; i++)
                {
                    // The cost in queuecount units grows with length and is steeper above 60
                    // characters: a 20-character line costs 3500 + 20*32 = 4140, and a
                    // 100-character one costs 5000 + 100*42 = 9200.
                    long topwait = 0;
                    string txt = q[0].ToString();
                    if (txt.Length > 60)
                    {
                        topwait = 5000 + (txt.Length * 42);
                    }
                    else
                    {
                        topwait = 3500 + (txt.Length * 32);
                    }

                    // A bot is used only if its budget stays above zero after paying. Otherwise
                    // the next bot is tried, and if none qualifies the line waits for a later
                    // tick.
                    if (bots[i].bot.queuecount - topwait > 0)
                    {
                        if (bots[i].client.IsConnected)
                        {
                            bool allowed = true;
                            // Splitting into at most three parts keeps the whole reason in
                            // space[2]; for "/ban name reason", space[1] is the name.
                            string[] space = txt.Split(" ".ToCharArray(), 3);
                            
                            // Bypass for account banning (cannot check for chatban).
                            if (space.Length > 2 && txt.StartsWith("/ban"))
                            {
                                // A ban whose reason carries one of these markers is sent only
                                // when the named user is in this bot's channel list, compared
                                // after formatname and case-insensitively; otherwise the line is
                                // dropped.
                                if (space[2].Contains("Pingban(") || space[2].Contains("Tagban:") || space[2].Contains("Ban Evasion"))
                                {
                                    allowed = false;
                                    if (txt.Split(" ".ToCharArray()).Length > 1)
                                    {
                                        bots[i].bot.chan.ForEach(delegate(clsChannel g)
                                        {
                                            if (bots[i].bot.server.formatname(q[0].ToString().Split(new char[] { ' ' })[1]).ToLower() == g.username.ToLower())
                                            {
                                                allowed = true;
                                            }
                                        });
                                    }
                                }
                            }

                            if (allowed)
                            {
                                bots[i].client.SendMessage(txt);
                                bots[i].bot.queuecount = bots[i].bot.queuecount - topwait;
                                q.RemoveAt(0);

                                if (!bots[i].bot.gui)
                                {
                                    bots[i].bot.r.rtbADD(bots[i].bot.TheRTB, new message(Color.White, "<" + bots[i].bot.server.formatname(bots[i].bot.client.Settings.Username) + "> " + txt));
                                }
                                break;
                            }
                            // Reached only when the line was refused, so it is discarded rather
                            // than retried.
                            q.RemoveAt(0);
                            break;
                        }
                    }
                }
            }
        }
    }
}
