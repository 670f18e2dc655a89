using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BellNotifier
{
    public class MainFormTests : IDisposable
    {
        private readonly List<MainForm> forms = new List<MainForm>();

        [Fact]
        public void Backlog_LogsEachOrderOfItsLocationNewerThanLastOrder()
        {
            using (var service = new OrderService())
            {
                service.Place(2);
                string before = DateTime.Now.ToString("HH:mm:ss");
                service.Place(2);
                service.Place(3);
                service.Place(2);
                string after = DateTime.Now.ToString("HH:mm:ss");
                MainForm form = CreateForm(service.Url, 2, 1);
                Assert.True(PumpUntil(() => Settings.GetValue("LastOrder") == "4"));
                string[] lines = Log(form);
                Assert.Equal(2, lines.Length);
                // The time logged is the order's created time, not the arrival a tick later.
                Assert.All(lines, line => Assert.Contains(line, new[] { before + ": New order arrived!", after + ": New order arrived!" }));
                Assert.True(StopPanel(form).Visible);
            }
        }

        [Fact]
        public void LiveOrder_RingsForItsLocationAndNeverLowersLastOrder()
        {
            using (var service = new OrderService())
            {
                // Not newer than LastOrder, so not in the backlog; the first poll's answer holds it.
                service.Place(2);
                MainForm form = CreateForm(service.Url, 2, 3);
                WaitForPoll(service);
                Assert.False(StopPanel(form).Visible);
                Assert.Empty(Log(form));

                service.Place(2);
                Assert.True(PumpUntil(() => StopPanel(form).Visible));
                Assert.Matches(@"^\d\d:\d\d:\d\d: New order arrived!$", Assert.Single(Log(form)));
                Assert.Equal("3", Settings.GetValue("LastOrder"));

                service.Place(3);
                service.Place(2);
                Assert.True(PumpUntil(() => Settings.GetValue("LastOrder") == "4"));
                Assert.Equal(2, Log(form).Length);
            }
        }

        [Fact]
        public void ConfirmationOfTheRingingOrderAndStopEndTheBell()
        {
            using (var service = new OrderService())
            {
                MainForm form = CreateForm(service.Url, 2, 0);
                WaitForPoll(service);

                int earlier = service.Place(2);
                service.Place(2);
                service.Confirm(earlier);
                Assert.True(PumpUntil(() => Log(form).Length == 2));
                Assert.True(StopPanel(form).Visible);

                ClickStop(form);
                Assert.False(StopPanel(form).Visible);

                service.Confirm(service.Place(2));
                Assert.True(PumpUntil(() => Log(form).Length == 3));
                Assert.False(StopPanel(form).Visible);
            }
        }

        [Fact]
        public void Window_ClosingOnlyHidesIt()
        {
            using (var service = new OrderService(start: false))
            {
                MainForm form = CreateForm(service.Url, 2, 0);
                form.Close();
                Assert.False(form.Visible);
                Assert.False(form.IsDisposed);
            }
        }

        [Fact]
        public void LocationZero_TakesEveryLocationInBacklogAndLiveOrders()
        {
            using (var service = new OrderService())
            {
                service.Place(3);
                service.Place(2);
                MainForm form = CreateForm(service.Url, 0, 0);
                Assert.True(PumpUntil(() => Log(form).Length == 2));

                service.Place(5);
                Assert.True(PumpUntil(() => Log(form).Length == 3));
                Assert.Equal("3", Settings.GetValue("LastOrder"));
            }
        }

        [Fact]
        public void ServiceDownAtStart_BacklogAndPollingGoOnOnceItAnswers()
        {
            using (var service = new OrderService(start: false))
            {
                MainForm form = CreateForm(service.Url, 2, 0);
                PumpUntil(() => false, 5);
                Assert.False(StopPanel(form).Visible);
                Assert.Empty(Log(form));

                service.Start();
                service.Place(2);
                Assert.True(PumpUntil(() => Log(form).Length == 1));

                service.Place(2);
                Assert.True(PumpUntil(() => Log(form).Length == 2));
            }
        }

        public void Dispose()
        {
            foreach (MainForm form in forms)
            {
                // Mono's looping sound thread would keep the runner from exiting.
                ClickStop(form);
                // Mono's NotifyIcon ignores the container it is given, so the form leaves it to a
                // finalizer that fails once the X connection is gone.
                ((IDisposable)typeof(MainForm).GetField("notifyIcon", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form)).Dispose();
                form.Dispose();
            }
        }

        private MainForm CreateForm(string url, int locationId, int lastOrder)
        {
            // The runner's config holds no settings of the program's, and MainForm reads them at once.
            Properties.Settings.Default["ServiceUrl"] = url;
            Properties.Settings.Default["LocationId"] = locationId.ToString();
            Settings.SetValue("LastOrder", lastOrder.ToString());
            // As under Application.Run, the notifier's awaits come back to this thread as it pumps.
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            var form = new MainForm();
            // The Stop panel only reports itself visible inside a shown window.
            form.Show();
            forms.Add(form);
            return form;
        }

        private static void ClickStop(MainForm form)
        {
            ((Button)form.Controls.Find("btnStop", true)[0]).PerformClick();
        }

        private static Control StopPanel(MainForm form)
        {
            return form.Controls.Find("panelStop", true)[0];
        }

        private static string[] Log(MainForm form)
        {
            return form.Controls.Find("txtOrders", true)[0].Text
                .Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
        }

        private static void WaitForPoll(OrderService service)
        {
            int polls = service.Polls;
            PumpUntil(() => service.Polls > polls);
            // The stand-in logs a request before its answer reaches the notifier.
            PumpUntil(() => false, 0.5);
        }

        private static bool PumpUntil(Func<bool> done, double seconds = 10)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!done() && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            return done();
        }
    }
}
