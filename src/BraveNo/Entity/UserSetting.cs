/*
 * One user_settings row, stored as a Category, Name and Value triple of strings with an Enabled
 * flag and its insert time.
 */
using System;

namespace BraveNo.Entity
{
    /// <summary>
    /// 玩家设置（user_settings 的一行）
    /// </summary>
    public class UserSetting
    {
        public int Id { get; set; }
        public string Category { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
        public bool Enabled { get; set; }
        public DateTime DateInserted { get; set; }
    }
}
