/*
 * Tracks one live SignalR connection per user in a static table keyed by the user name decrypted
 * from the query string. On connect, a user who is already registered gets the old and new
 * connection details sent to the new connection. The old connection is then told to close or go
 * offline, depending on whether appId and browser match, and the entry is taken over. Reconnects
 * take over silently. A disconnect removes the entry only if it still points at that connection.
 * The hub also broadcasts offline and kick events and relays chat-room messages.
 */
using log4net;
using Microsoft.AspNet.SignalR;
using Newtonsoft.Json;
using paul.user;
using SSC.Redis.Service;
using SSCMobile.Models;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;

namespace SSCMobile
{
    public class MainHub : Hub
    {
        public static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Maps each decrypted user name to the SignalRUser of its most recent connection. The
        /// synchronized wrapper covers single calls. Check-then-add or check-then-remove sequences
        /// are done under locker.
        /// </summary>
        public static Hashtable OnlineUsers = Hashtable.Synchronized(new Hashtable());
        /// <summary>
        /// Guards the multi-step updates of OnlineUsers across all hub instances, so two
        /// connections of the same user cannot both pass ContainsKey and both call Add.
        /// </summary>
        public static object locker = new object();

        /// <summary>
        /// Registers the connecting user, or takes over an existing registration, then updates the
        /// user's online record. Connections without a user name are not tracked.
        /// </summary>
        public override Task OnConnected()
        {
            string userName = GetUserId();
            if (!string.IsNullOrEmpty(userName))
            {
                try
                {
                    string appId = GetAppId();  //获取客户端Id ,保证不会被其他人使用相同帐号登录
                    string browserType = GetBrowserType();  //获取浏览器类型  ,保证不同浏览器之间的访问
                    lock (locker)
                    {
                        if (!OnlineUsers.ContainsKey(userName))  //不存在用户时
                        {
                            SignalRUser item = new SignalRUser();
                            item.AppId = appId;
                            item.UserId = userName;
                            item.BrowserType = browserType;
                            item.ConnectionId = Context.ConnectionId;
                            OnlineUsers.Add(userName, item);
                        }
                        else
                        {
                            var signalRUser = OnlineUsers[userName] as SignalRUser;
                            // The write message goes only to the new connection, and it is sent
                            // before the stored record is overwritten, so the Old fields still
                            // describe the earlier connection.
                            Clients.Client(Context.ConnectionId)
                             .write(new
                             {
                                 UserId = signalRUser.UserId,
                                 OldBrowserType = signalRUser.BrowserType, //从原始数据中获取浏览器类型
                                 NewBrowserType = browserType,       //传入的浏览器类型
                                 OldConnectionId = signalRUser.ConnectionId, //从原始数据中获取ConnectionId
                                 NewConnectionId = Context.ConnectionId,
                                 OldAppId = signalRUser.AppId,  //从原始数据中获取客户端Id
                                 NewAppId = appId
                             });

                            //如果appId为空则不处理
                            if (!string.IsNullOrWhiteSpace(appId))
                            {
                                //原始Id 和 状态Id相同的情形下,则表明是同一个客户端同一个浏览器的访问，此时就踢掉用户
                                if (signalRUser.AppId == appId && signalRUser.BrowserType == browserType)
                                {
                                    Clients.Client(signalRUser.ConnectionId).closeBrowser(signalRUser.ConnectionId);
                                }
                                //原始Id 与 客户端传入Id相同，但是浏览器不同，则不允许访问.浏览器之间的访问不允许
                                else if (signalRUser.AppId == appId && signalRUser.BrowserType != browserType)
                                {
                                    Clients.Client(signalRUser.ConnectionId).offlineInDifferentBrowsers(signalRUser.ConnectionId);
                                }
                                //原始Id 与 客户端传入Id不同,则是不同客户端之间的访问
                                else if (signalRUser.AppId != appId)
                                {
                                    Clients.Client(signalRUser.ConnectionId).offline(signalRUser.ConnectionId);
                                }
                            }

                            // The record is overwritten even when appId is empty, so the newest
                            // connection always owns the entry. For example, appId x on Chrome
                            // then appId x on Firefox: the Chrome connection receives
                            // offlineInDifferentBrowsers, and its later disconnect leaves the
                            // Firefox entry in place.
                            signalRUser.AppId = appId;
                            signalRUser.BrowserType = browserType;
                            signalRUser.ConnectionId = Context.ConnectionId;
                            OnlineUsers[userName] = signalRUser;
                        }                     
                    }
                    // Runs outside the lock, once the registration is done, on every connect that
                    // carries a user name.
                    new userClass(userName).onlineLast();
                }
                catch (Exception ex)
                {
                    log.Error(ex);
                }
            }
            // The base call runs for anonymous connections and after a logged exception as well.
            return base.OnConnected();
        }
        /// <summary>
        /// Repeats the registration from OnConnected but sends no write, close or offline messages.
        /// The reconnecting connection simply becomes the owner of the entry.
        /// </summary>
        public override Task OnReconnected()
        {
            string userName = GetUserId();
            try
            {
                if (!string.IsNullOrEmpty(userName))
                {
                    lock (locker)
                    {
                        string appId = GetAppId();
                        string browserType = GetBrowserType();
                        if (!OnlineUsers.ContainsKey(userName))
                        {
                            SignalRUser item = new SignalRUser();
                            item.AppId = appId;
                            item.UserId = userName;
                            item.BrowserType = browserType;
                            item.ConnectionId = Context.ConnectionId;
                            OnlineUsers.Add(userName, item);
                        }
                        else
                        {
                            var signalRUser = OnlineUsers[userName] as SignalRUser;
                            signalRUser.AppId = appId;
                            signalRUser.BrowserType = browserType;
                            signalRUser.ConnectionId = Context.ConnectionId;
                            OnlineUsers[userName] = signalRUser;
                        }
                    }
                    new userClass(userName).onlineLast();
                }
            }
            catch (Exception ex)
            {
                log.Error(ex);
            }

            return base.OnReconnected();
        }
        public override Task OnDisconnected(bool stopCalled = true)
        {
            string userName = GetUserId();
            try
            {
                if (!string.IsNullOrEmpty(userName))
                {
                    lock (locker)
                    {
                        //只有登记的仍是本连接时才下线（被新连接取代的旧连接断开时不影响新连接）
                        if (OnlineUsers.ContainsKey(userName) && (OnlineUsers[userName] as SignalRUser).ConnectionId == Context.ConnectionId)
                        {
                            OnlineUsers.Remove(userName);
                            // Disconnect on userClass is called only together with the removal, so
                            // a replaced older connection never marks the user offline.
                            new userClass(userName).Disconnect();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error(ex);
            }
            return base.OnDisconnected(stopCalled);
        }

        /// <summary>
        /// 退出登录
        /// </summary>
        public void OffLine()
        {
            string userName = GetUserId();
            // Broadcasts to every client with the caller's user name; receivers act on the name
            // they get.
            Clients.All.offline(userName);
        }
        public void OffLineAndGHome()
        {
            string userName = GetUserId();
            Clients.All.offlineInDifferentBrowsers(userName);
        }
        public void KickUser()
        {
            //只有管理员可以踢出所有用户
            userClass caller = new userClass(GetUserId());
            // An unknown caller or a non-admin returns silently without sending anything.
            if (!caller.isExist || caller.user_type != userClass.UserType.Admin)
            {
                return;
            }
            Clients.All.KickUser();
        }

        public void GetUsers()
        {
        }

        protected string GetAppId()
        {
            // Returns an empty string when the query string has no appId, and OnConnected skips
            // the kick logic in that case.
            string appId = "";
            if (Context.QueryString["appId"] != null)
            {
                appId = Context.QueryString["appId"].ToString();
            }
            return appId;
        }

        protected string GetUserId()
        {
            // Returns the decrypted userName query value, or "" when it is missing or empty. The
            // result is the key into OnlineUsers and the identity that ChatBroadcast checks.
            string encCode = "";
            if (Context.QueryString["userName"] != null)
            {
                encCode = Context.QueryString["userName"].ToString();
                if (!string.IsNullOrEmpty(encCode))
                {
                    //解密
                    encCode = ssc.system.SafeClass.Decrypt(encCode, ssc.system.SafeClass.default_key);
                }
            }
            return encCode;
        }
        private string GetBrowserType()
        {
            //判断出是否为Edge浏览器，因为msie的值有有问题
            if (Context.Request.GetHttpContext().Request.UserAgent.ToLower().IndexOf("edge/") > -1)
            {
                return "Edge";
            }
            // For other user agents it uses the browser name from ASP.NET's browser capabilities.
            // OnConnected compares this value to decide between closeBrowser and
            // offlineInDifferentBrowsers.
            return Context.Request.GetHttpContext().Request.Browser.Browser;
        }


        /// <summary>
        /// 加载聊天室聊天室
        /// </summary>
        /// <param name="name"></param>
        public void LoadChatContent(string name)
        {
            // Only the calling connection receives the content, serialized to JSON, with the given
            // name echoed back.
            var service = new ChatRoomService();
            //调用当前用户的方法
            Clients.Caller.LoadChatContent(name, JsonConvert.SerializeObject(service.LoadChatContent()));
        }
        /// <summary>
        /// 聊天室发送消息
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="nickName"></param>
        /// <param name="msg"></param>
        public void ChatBroadcast(string userId, string nickName, string msg)
        {
            //只能以本连接的用户发送
            if (userId != GetUserId())
            {
                return;
            }
            // The message is stored through InserChatContent with 0 as the first argument, and the
            // serialized result goes to all clients. nickName is passed on as given and is not
            // stored.
            var service = new ChatRoomService();
            Clients.All.ChatBroadcast(userId, nickName, JsonConvert.SerializeObject(service.InserChatContent(0, userId, msg)));
        }
    }
}
