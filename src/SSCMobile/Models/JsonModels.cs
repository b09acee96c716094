/*
 * Field-only data classes for site news, lotteries with their latest draw, money orders, betting
 * records and details, news and messages, and paged bet records. They hold data only, with no
 * behaviour; list fields are created empty so callers can add to them without a null check.
 */
using System;
using System.Collections.Generic;
using BraveNo.Entity;

namespace SSCMobile.Models
{
    public class siteNews
    {
        public int Id;
        public string Content;
        public int Priority;
        public int SortOrder;
        public int LastModifiedID;
        public DateTime DateInserted;
        public DateTime DateModified;
        public bool Enabled;
        public string Title;
        public string CreatedUser;
        public string UpdatedUser;
    }

    public class lottery_type
    {
        public int lottery_id;
        public string lottery_name;
        public string template;
        public string ExpectNumber;
        public string OpenNumber;
        /// <summary>
        /// Holds the split form of OpenNumber next to the raw string.
        /// </summary>
        public string[] Arr_OpenNumber; 
        public string Total;
        /// <summary>
        /// Both status fields use BaseInfo from BraveNo.Entity.
        /// </summary>
        public BaseInfo BigorSmallStatus ;
        public BaseInfo OddorEvenStatus;
    }

    public class money_order
    {
        /// <summary>
        /// Every field here is a string, amounts and date included, unlike Money_order_model, which
        /// uses decimals for money.
        /// </summary>
        public string user_id;
        public string order_money;
        public string user_money;
        public string money_from;
        public string date_time;
    }

    public class bettingRecord
    {
        public string order_id;
        public string lottery_type;
        public string expect_number;
        /// <summary>
        /// bet_money is decimal here but a string in bettingDetail.
        /// </summary>
        public decimal bet_money;
        public string reward;
        public int status;
        public string account;
        public string bet_name;
    }

    public class bettingDetail
    {
        public string order_id;
        public string lottery_id;
        public string lottery_type;
        public string expect_number;
        public string user_id;
        public string bet_record;
        public string bet_money;
        public string reward;
        public string return_point;
        public string account;
        public string open_number;
        public string status;
        public string date_time;
        public string bet_peilv;
        public string bet_name;
        public int bet_id;
    }

    public class news_detail
    {
        public string id;
        public string news_title;
        public string news_content;
        public string status;
        public string date_time;
    }

    public class message_detail
    {
        public string id;
        public string user_id;
        public string message_type;
        public string message_title;
        public string message_content;
        public string date_time;
    }
    public class records_detail
    {
        /// <summary>
        /// newLastSeen travels with the page of records it belongs to.
        /// </summary>
        public int newLastSeen;
        /// <summary>
        /// Created empty, so it is never null unless reassigned.
        /// </summary>
        public List<record_detail> records = new List<record_detail>();
    }
    public class record_detail
    {
        public string Id;
        public string LotteryId;
        /// <summary>
        /// The list fields start empty, so a record can take several names, rule names, ids and
        /// bonus entries without setup.
        /// </summary>
        public List<string> LotteryName = new List<string>();
        public string IssueNumber;
        public decimal TotalBet;
        public decimal BetUnitPrice;
        public List<string> BetRuleName = new List<string>();
        public decimal ReturnPoint;
        public int BonusTotalNumber;
        public string BetRuleId;
        public decimal UnitPaymentPrice;
        public List<string> EncodeId = new List<string>();
        public List<string> BonusMoneyInfo = new List<string>();
        public decimal BonusAmount;
    }
}
