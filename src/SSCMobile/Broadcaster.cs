/*
 * Pushes server events to the clients of the SignalR MainHub: a kick call to everyone, per-user
 * messages read from LotteryDB for users in MainHub.OnlineUsers, payout and draw-result notices to
 * all, and chat images and posts. Each instance fetches the hub context in its constructor and
 * sends everything through it. The payout and draw-result senders share static Hashtables keyed by
 * lottery type and issue number, and a key already present makes the call return without sending.
 * RefreshLotteryBonusNumber depends on that check, re-offering each popular lottery's latest draw
 * so that only new issues go out. Message is the payload for getMessage, and its MessageType tells
 * the client which kind it is.
 */
using System;
using System.Collections;
using System.Data;
using System.Web;
using Microsoft.AspNet.SignalR;
using System.Reflection;
using Utity;
using System.Web.Mvc;
using System.Security.Cryptography;
using SSCMobile.Models;
using SSC.Redis.Service;
using Newtonsoft.Json;
using log4net;
using ClsDatabase;

namespace SSCMobile
{
    public class Broadcaster
    {
        public static readonly ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private IHubContext _hubContext;

        public Broadcaster()
        {
            // GetHubContext lets code outside a hub method call client methods on MainHub's
            // connections.
            _hubContext = GlobalHost.ConnectionManager.GetHubContext<MainHub>();            
        }

        public void KickUser()
        {
            _hubContext.Clients.All.KickUser();
        }

        public void RefreshUserMessage()
        {
            try {
                // Copying the keys into an ArrayList makes the loop walk a fixed snapshot, so
                // users joining or leaving during the loop don't alter the enumeration.
                ArrayList onlineUserIds = new ArrayList(MainHub.OnlineUsers.Keys);
                foreach (var userKey in onlineUserIds)
                {
                    // A failure for one user is logged and the loop goes on with the next.
                    try
                    {
                        string userId = Convert.ToString(userKey);

                        // A user in the snapshot may have disconnected since the copy, so the key
                        // is checked again before the lookup.
                        if (MainHub.OnlineUsers.ContainsKey(userId) == true) {
                            SignalRUser onlineUser = MainHub.OnlineUsers[userId] as SignalRUser;

                            // A null tuple means nothing is sent to this user; otherwise Item1
                            // becomes the title and Item2 the content.
                            Tuple<string, string> userMessage = LotteryDB.GetUserMessage(userId);
                            if (userMessage != null)
                            {
                                Message m = new Message();
                                // Type 6 is used only here, for messages sent to a single user;
                                // the broadcast notices below use type 3.
                                m.MessageType = 6;
                                m.Title = userMessage.Item1;
                                m.Content = userMessage.Item2;

                                // Only this user's connection gets the message, not every client.
                                _hubContext.Clients.Client(onlineUser.ConnectionId).getMessage(m);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        log.Error(ex);
                    }
                }
            }
            catch(Exception ex) {
                log.Error(ex);
            }

        }

        /// <summary>
        /// Holds the keys of payout notices already broadcast. It is static, so every Broadcaster
        /// instance shares it.
        /// </summary>
        public static System.Collections.Hashtable ht_PayoutFinish = new System.Collections.Hashtable();
        
        public void PayoutFinish(string lottery_type, string expect_number)
        {
            try {
                // For example, lottery type "5" and issue "001" give the key "5_001".
                string hashKey = lottery_type + "_" + expect_number;
                // The lock makes check-then-add one step, so two concurrent calls for the same
                // issue can't both get past the check.
                lock (ht_PayoutFinish)
                {
                    if (ht_PayoutFinish.ContainsKey(hashKey) == true)
                    {
                        return;
                    }
                    // The key is stored before sending, so if the send throws, the key stays and
                    // later calls for that issue still return early.
                    ht_PayoutFinish.Add(hashKey, hashKey);
                }


                Message m = new Message();
                m.MessageType = 3;

                m.Title = "PayoutFinish";
                // The client gets a pipe-separated string, e.g. "PayoutFinish|5|001", and splits
                // it on '|'.
                m.Content = string.Format("PayoutFinish|{0}|{1}", lottery_type, expect_number);

                _hubContext.Clients.All.getMessage(m);
            }
            catch(Exception ex) {
                log.Error(ex);
            }
        }

        /// <summary>
        /// Static set of draw-result keys already broadcast, shared by all instances and by
        /// RefreshLotteryBonusNumber.
        /// </summary>
        public static System.Collections.Hashtable ht_GetLotteryBonusNumber = new System.Collections.Hashtable();

        public void GetLotteryBonusNumber(string lottery_type, string expect_number, string open_number)
        {
            try
            {
                string hashKey = lottery_type + "_" + expect_number;
                lock (ht_GetLotteryBonusNumber)
                {
                    if (ht_GetLotteryBonusNumber.ContainsKey(hashKey) == true)
                    {
                        return;
                    }
                    ht_GetLotteryBonusNumber.Add(hashKey, hashKey);
                }

                Message m = new Message();
                m.MessageType = 3;

                m.Title = "GetLotteryBonusNumber";
                // Same pipe format as the payout notice, with the open number as a fourth field.
                m.Content = string.Format("GetLotteryBonusNumber|{0}|{1}|{2}", lottery_type, expect_number, open_number);

                _hubContext.Clients.All.getMessage(m);
            }
            catch(Exception ex)
            {
                log.Error(ex);
            }
        }

        /// <summary>
        /// 推送各彩种最新一期开奖（已推送过的期由 GetLotteryBonusNumber 跳过）
        /// </summary>
        public void RefreshLotteryBonusNumber()
        {
            try
            {
                // Each row needs lottery_type, expect_number and open_number columns.
                // Convert.ToString turns a DBNull value into an empty string.
                foreach (DataRow dr in new CDBLottery_info().GetPopularLottery().Rows)
                {
                    GetLotteryBonusNumber(Convert.ToString(dr["lottery_type"]), Convert.ToString(dr["expect_number"]), Convert.ToString(dr["open_number"]));
                }
            }
            catch (Exception ex)
            {
                log.Error(ex);
            }
        }

        public void SendImage(string userId, string nickName, string base64)
        {
            ChatRoomService service = new ChatRoomService();
            // The image is first stored through InserChatContent with 1 as its first argument, and
            // that call's result is sent as JSON. No try/catch here, so failures reach the caller.
            _hubContext.Clients.All.receiveImage(userId, nickName, JsonConvert.SerializeObject(service.InserChatContent(1, userId, base64)));
        }

        public void SendPost(string userId, string content)
        {
            // The content is broadcast as given, with no storage step here.
            _hubContext.Clients.All.ChatBroadcast(userId, content);
        }
    }

    /// <summary>
    /// Payload for the clients' getMessage call. Url is never set by Broadcaster.
    /// </summary>
    [Serializable]
    public class Message
    {
        public int MessageType;
        public string Title;
        public string Content;
        public string Url;
    }
}
