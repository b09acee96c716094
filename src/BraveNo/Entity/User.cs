/*
 * Carries one user's profile and balances for member management and the personal data pages, both
 * as JSON and on pages. It holds data only and keeps no rule linking the money fields to one
 * another.
 */
using System;
using System.Collections.Generic;

namespace BraveNo.Entity
{
    /// <summary>
    /// 用户资料（会员管理、个人资料的JSON与页面）
    /// </summary>
    public class User
    {
        public int Id { get; set; }
        public int Pid { get; set; }
        public string Username { get; set; }
        public string NickName { get; set; }
        public string UserType { get; set; }
        public string Email { get; set; }
        public string Address { get; set; }
        public string Online { get; set; }
        public int Activated { get; set; }
        public decimal UserMoney { get; set; }
        public decimal AllMoney { get; set; }
        public decimal GamePoint { get; set; }
        public decimal AvailablePoint { get; set; }
        public decimal FreezePoint { get; set; }
        public decimal ReturnPoint { get; set; }
        public decimal LevelReturnPoint { get; set; }
        public DateTime LastLogonTime { get; set; }
        /// <summary>
        /// Preformatted copy of LastLogonTime for display. Nothing here keeps the two in step.
        /// </summary>
        public string LastLogonTimeStr { get; set; }
        public DateTime LastOnlineTime { get; set; }
        public string dateTime { get; set; }
        public bool HasUnderuser { get; set; }
        public int ChildCount { get; set; }
        public int SortOrder { get; set; }
        public string SocketIP { get; set; }
        public int SocketPort { get; set; }
        /// <summary>
        /// Null by default as a reference-type property. It is set only when the code filling this
        /// object loads the bound card.
        /// </summary>
        public UserBankInfo BankInfo { get; set; }
        /// <summary>
        /// Also null by default. It holds the user_settings rows when they are loaded.
        /// </summary>
        public List<UserSetting> UserSettings { get; set; }
    }
}
