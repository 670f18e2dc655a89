/*
 * Tray form that turns Notifier events into a looping bell, a log line and a balloon tip. The
 * constructor rejects an install whose service URL is still the placeholder, loads the highest
 * saved order id and starts polling from it. An "order" event may raise that saved id, remembers
 * the order and starts the bell. Any other channel stops the bell only when its id matches the
 * order that last started it. Closing hides the window instead of ending the app, except at
 * Windows shutdown.
 */
using System;
using System.Media;
using System.Net;
using System.Windows.Forms;

namespace BellNotifier
{
    public partial class MainForm : Form
    {
        private readonly Notifier notifier;
        private SoundPlayer sound;

        private bool ringing = false;
        private int ringingId;
        private int lastOrderId;

        public MainForm()
        {
            InitializeComponent();

            // OR-ing adds TLS 1.1 and 1.2 to the protocols already enabled without removing any.
            ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

            if (Properties.Settings.Default.ServiceUrl == InstallerHelper.SERVICE_PLACEHOLDER)
            {
                MessageBox.Show("Configuration missing", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                // Returning here sets up no sound, no notifier and no polling.
                return;
            }

            sound = new SoundPlayer(Properties.Resources.bell);

            int locationId = int.Parse(Properties.Settings.Default.LocationId);
            // "1" is used when no order has ever been saved.
            lastOrderId = int.Parse(Settings.GetValue("LastOrder", "1"));

            notifier = new Notifier(Properties.Settings.Default.ServiceUrl, locationId, lastOrderId);
            notifier.NotificationReceived += NotificationReceived;
            notifier.Start();

            notifyIcon.ShowBalloonTip(2000, "Bell Notifier", "The bell notifier has been started", ToolTipIcon.Info);
        }

        private void NotificationReceived(object sender, OrderEventArgs e)
        {
            if (e.Channel == "order")
            {
                // Only a higher id is saved, so a replayed older order never lowers the mark: with
                // 40 saved, an event for 38 leaves 40.
                if (e.OrderId > lastOrderId)
                {
                    lastOrderId = e.OrderId;
                    Settings.SetValue("LastOrder", lastOrderId.ToString());
                }

                // This tracks the latest order even when it is lower. After orders 5 and 6 arrive,
                // ringingId is 6, so a confirmation for 5 leaves the bell ringing.
                ringingId = e.OrderId;
                RingBell();

                txtOrders.AppendText($"{e.Date:HH:mm:ss}: New order arrived!\r\n");
                notifyIcon.ShowBalloonTip(2000, "Bell Notifier", "New order arrived!", ToolTipIcon.Info);
            }
            else
            {
                if (e.OrderId == ringingId)
                {
                    StopBell();
                }
            }
        }

        private void RingBell()
        {
            // The guard keeps a second order from restarting the loop while the bell already
            // rings.
            if (!ringing)
            {
                ringing = true;
                panelStop.Visible = true;
                sound.PlayLooping();
            }
        }

        private void StopBell()
        {
            if (ringing)
            {
                ringing = false;
                panelStop.Visible = false;
                sound.Stop();
            }
        }

        private void notifyIcon_Click(object sender, EventArgs e)
        {
            Show();
        }

        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (e.CloseReason != CloseReason.WindowsShutDown)
            {
                // Cancelling keeps the process and its polling alive.
                e.Cancel = true;
                Hide();
            }
        }

        private void btnStop_Click(object sender, EventArgs e)
        {
            StopBell();
        }
    }
}
