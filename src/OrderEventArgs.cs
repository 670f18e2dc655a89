/*
 * Immutable payload Notifier passes to its handlers: channel name, order id and time of one
 * notification.
 */
using System;

namespace BellNotifier
{
    public class OrderEventArgs : EventArgs
    {
        public string Channel { get; }

        public int OrderId { get; }

        public DateTime Date { get; }

        public OrderEventArgs(string channel, int orderId, DateTime date)
        {
            Channel = channel;
            OrderId = orderId;
            Date = date;
        }
    }
}
