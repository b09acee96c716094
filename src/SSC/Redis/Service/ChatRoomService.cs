/*
 * Keeps the chat room history as JSON entries in one Redis list: inserts append to it, and loads
 * read the whole list. One lazily created ConnectionMultiplexer is shared by all instances, so the
 * first call connects and later calls reuse that connection. Each insert trims the list so only
 * the newest MaxCount entries remain.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using Newtonsoft.Json;
using StackExchange.Redis;

namespace SSC.Redis.Service
{
    /// <summary>
    /// 聊天室内容：保存在 Redis 列表中，只保留最近的 MaxCount 条
    /// Redis 地址为 Web.config appSettings 的 REDIS_SERVER（默认 127.0.0.1:6379）
    /// </summary>
    public class ChatRoomService
    {
        private const string ChatKey = "chatroom:content";
        private const int MaxCount = 100;
        /// <summary>
        /// Lazy delays the connection until redis.Value is first read. Its default mode is
        /// thread-safe, so concurrent first calls create only one multiplexer.
        /// </summary>
        private static readonly Lazy<ConnectionMultiplexer> redis = new Lazy<ConnectionMultiplexer>(() =>
            ConnectionMultiplexer.Connect(ConfigurationManager.AppSettings["REDIS_SERVER"] ?? "127.0.0.1:6379"));

        /// <summary>
        /// 一条聊天内容；ContentType 0 为文字，1 为图片（base64）
        /// </summary>
        public class ChatContent
        {
            public string Id { get; set; }
            public int ContentType { get; set; }
            public string UserId { get; set; }
            public string Content { get; set; }
            public string AddTime { get; set; }
        }

        /// <summary>
        /// 保存一条聊天内容并返回它
        /// </summary>
        public ChatContent InserChatContent(int contentType, string userId, string content)
        {
            ChatContent chat = new ChatContent
            {
                Id = Guid.NewGuid().ToString("N"),
                ContentType = contentType,
                UserId = userId,
                Content = content,
                AddTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")
            };
            IDatabase db = redis.Value.GetDatabase();
            db.ListRightPush(ChatKey, JsonConvert.SerializeObject(chat));
            // After the push on the right, the range -100..-1 keeps the last 100 entries. For
            // example, with 101 entries the oldest one, at the left end, is dropped.
            db.ListTrim(ChatKey, -MaxCount, -1);
            return chat;
        }

        /// <summary>
        /// 最近的聊天内容，按时间先后
        /// </summary>
        public List<ChatContent> LoadChatContent()
        {
            List<ChatContent> list = new List<ChatContent>();
            foreach (RedisValue value in redis.Value.GetDatabase().ListRange(ChatKey, 0, -1))
            {
                // Entries come back from left to right, oldest first, because new ones are pushed
                // on the right.
                list.Add(JsonConvert.DeserializeObject<ChatContent>(value));
            }
            return list;
        }
    }
}
