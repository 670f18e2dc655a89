/*
 * Polls a service every 4 seconds on a WinForms timer and raises NotificationReceived for each
 * matching message. Until it succeeds once, each tick first posts the saved order id to a second
 * endpoint and raises an "order" event for every returned order. Each tick then posts the stored
 * timestamp of each channel and saves the timestamps that come back. Messages are raised only if
 * the "order" timestamp was already positive, so the first answer just primes them. A locationId
 * of 0 accepts every location.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml;

namespace BellNotifier
{
    class Notifier
    {
        public event EventHandler<OrderEventArgs> NotificationReceived;

        private readonly HttpClient client = new HttpClient();
        /// <summary>
        /// This timer ticks on the UI thread and the awaits resume there, so handlers may touch
        /// form controls.
        /// </summary>
        private readonly Timer timer = new Timer { Interval = 4000 };
        /// <summary>
        /// Both timestamps start at 0 and are sent with every poll; ProcessResponse replaces them
        /// with the server's values.
        /// </summary>
        private readonly Dictionary<string, int> channels = new Dictionary<string, int>
        {
            { "order", 0 },
            { "confirmed", 0 }
        };

        private readonly string baseUrl;
        private readonly string orderUrl;
        private readonly int locationId;

        private bool requestInProgress;
        /// <summary>
        /// True only while a backlog request is running; GetOlderOrders checks it to avoid starting
        /// a second one.
        /// </summary>
        private bool olderOrdersRequested;
        private bool olderOrdersPending;

        private int lastOrderId;

        public Notifier(string baseUrl, int locationId, int lastOrderId)
        {
            this.orderUrl = baseUrl + "order.php";
            this.locationId = locationId;
            this.baseUrl = baseUrl;

            timer.Tick += OnTick;
            this.lastOrderId = lastOrderId;
        }

        private async void OnTick(object sender, EventArgs e)
        {
            // An await yields control back to the timer, so without this check ticks would
            // overlap.
            if (requestInProgress)
            {
                return;
            }

            try
            {
                // This is set before the backlog call too, so a slow backlog holds later ticks
                // back and no two polls run with the same timestamps.
                requestInProgress = true;

                if (!olderOrdersRequested)
                {
                    // A failed backlog leaves the flag false, so the next tick asks again.
                    olderOrdersRequested = await GetOlderOrders(lastOrderId);
                }

                // The poll still runs when the backlog call failed.
                HttpResponseMessage response = await MakeRequest();
                if (response.IsSuccessStatusCode)
                {
                    await ProcessResponse(response);
                }
            }
            catch
            {
            }
            finally
            {
                // Any exception above is dropped, so a failed poll is simply retried on the next
                // tick.
                requestInProgress = false;
            }
        }

        private async Task ProcessOlderOrders(HttpResponseMessage response)
        {
            XmlDocument doc = new XmlDocument();
            // With no resolver the parser fetches no external DTDs or entities.
            doc.XmlResolver = null;
            doc.LoadXml(await response.Content.ReadAsStringAsync());

            foreach (XmlNode item in doc.SelectNodes("orders/order"))
            {
                // A missing or non-numeric attribute throws, which GetOlderOrders turns into
                // false, so the backlog is requested again.
                int id = int.Parse(item.Attributes.GetNamedItem("id").InnerText);
                int locId = int.Parse(item.Attributes.GetNamedItem("location_id").InnerText);
                DateTime date = DateTime.Parse(item.Attributes.GetNamedItem("created").InnerText);

                if (locId == locationId || locationId == 0)
                {
                    NotificationReceived?.Invoke(this, new OrderEventArgs("order", id, date));
                }
            }
        }

        private async Task ProcessResponse(HttpResponseMessage response)
        {
            // This is read before the timestamps are overwritten. If the first answer carries
            // order timestamp 5000, channels takes 5000 but nothing is raised; messages in the
            // next answer are.
            bool initialized = channels["order"] > 0;
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(await response.Content.ReadAsStringAsync());

            XmlNodeList chNodes = doc.SelectNodes("channels/channel");
            foreach (XmlNode chNode in chNodes)
            {
                int ts = int.Parse(chNode.Attributes.GetNamedItem("timestamp").InnerText);
                string name = chNode.Attributes.GetNamedItem("name").InnerText;

                // A channel name the server sends that is not yet present gets added, but
                // MakeRequest only ever sends order and confirmed.
                channels[name] = ts;
            }

            if (!initialized)
            {
                return;
            }

            foreach (XmlNode chNode in chNodes)
            {
                XmlNodeList nodes = chNode.SelectNodes("message");
                string channel = chNode.Attributes.GetNamedItem("name").InnerText;

                foreach (XmlNode node in nodes)
                {
                    if (GetLocationIdFromNode(node) == locationId || locationId == 0)
                    {
                        // The date is the local time of receipt, not a time from the server.
                        NotificationReceived?.Invoke(this, new OrderEventArgs(channel, GetIdFromNode(node), DateTime.Now));
                    }
                }
            }
        }

        private int GetIdFromNode(XmlNode node)
        {
            // The text {"order_id": 42} gives 42; text without the field gives 0.
            var regex = new Regex("\"order_id\"\\s*:\\s*([0-9]+)");
            var match = regex.Match(node.InnerText);
            return match.Success ? int.Parse(match.Groups[1].Value) : 0;
        }

        private int GetLocationIdFromNode(XmlNode node)
        {
            var regex = new Regex("\"location_id\"\\s*:\\s*([0-9]+)");
            var match = regex.Match(node.InnerText);
            // A missing field gives 0, which passes the filter only when locationId is 0.
            return match.Success ? int.Parse(match.Groups[1].Value) : 0;
        }

        /// <summary>
        /// Milliseconds, passed straight to the timer.
        /// </summary>
        public int Interval
        {
            get
            {
                return timer.Interval;
            }
            set
            {
                timer.Interval = value;
            }
        }

        private async Task<bool> GetOlderOrders(int id)
        {
            if (olderOrdersPending)
            {
                // Returning false makes OnTick leave olderOrdersRequested false and try again
                // later.
                return false;
            }

            try
            {
                olderOrdersPending = true;

                HttpResponseMessage response = await MakeOrdersRequest(id);
                if (response.IsSuccessStatusCode)
                {
                    await ProcessOlderOrders(response);
                    return true;
                }

                return false;
            }
            catch
            {
                return false;
            }
            finally
            {
                olderOrdersPending = false;
            }
        }

        private async Task<HttpResponseMessage> MakeOrdersRequest(int lastOrder)
        {
            var message = new HttpRequestMessage(HttpMethod.Post, baseUrl + "index.php?controller=pjFrontPublic&action=pjActionNewOrders")
            {
                Content = new FormUrlEncodedContent(new[] {
                new KeyValuePair<string, string>("order", lastOrder.ToString())
            })
            };
            // One HttpClient serves every call; each call builds a new request message.
            return await client.SendAsync(message);
        }

        private async Task<HttpResponseMessage> MakeRequest()
        {
            var message = new HttpRequestMessage(HttpMethod.Post, orderUrl)
            {
                Content = new FormUrlEncodedContent(new[] {
                    new KeyValuePair<string, string>(
                        "channel[order]",
                        channels["order"].ToString()
                    ),
                    new KeyValuePair<string, string>(
                        "channel[confirmed]",
                        channels["confirmed"].ToString()
                    ),
                })
            };
            return await client.SendAsync(message);
        }

        public void Start()
        {
            // The first tick comes one interval after enabling, not at once.
            timer.Enabled = true;
        }

        public void Stop()
        {
            timer.Enabled = false;
        }
    }
}
