/*
 * Keeps a hub context and sends fixed, empty client calls: updateStockPrice and
 * addContosoChatMessageToPage to all clients, then addContosoChatMessageToPage to the connection
 * whose id is "3". UpdateStockPrices has the TimerCallback signature (object state).
 */
using Microsoft.AspNet.SignalR;
using System;
using System.Collections.Concurrent;
using System.Web;

namespace SSCMobile
{
    public class StockTicker
    {
        IHubContext _context;

        private StockTicker(IHubContext context) 
        {
            _context = context;
        }

        private void UpdateStockPrices(Object state)
        {
            _context.Clients.All.updateStockPrice("");

            _context.Clients.All.addContosoChatMessageToPage("", "");

            _context.Clients.Client("3").addContosoChatMessageToPage("", "");
        }
    }
}
