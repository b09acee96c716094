/*
 * Session and page data for a logged-in user. It holds identity and token fields, point balances,
 * bank and payment details, display flags, VIP info, withdrawal limits, and lists of lotteries,
 * promotions, winners and news.
 */
using System.Collections.Generic;
using BraveNo.Entity;
namespace SSCMobile.Models
{
    public class usermodel
    {
        public string user_id;
        public string user_number;
        public string user_name;
        public string Usertoken;
        public string SignalrServerUrl;
        public int user_type;
        public double GamePoint;
        public double AvailablePoint;
        public double FreezePoint;
        public string bank_name;
        public string bank_user;
        public string bank_number;
        public string userPaymentType;
        public string userPaymentTypeName;
        public string is_bet_alert;
        public string is_show_betconfirm;
        /// <summary>
        /// The encryt_ fields sit next to the plain user_id, user_type and user_number fields.
        /// </summary>
        public string encryt_user_id;
        public string encryt_user_type;
        public string encryt_user_number;
        /// <summary>
        /// Same role as SignalRUser.ConnectionId: the target for sends to this user.
        /// </summary>
        public string ConnectionId;
        public string vipName;
        public string vipCode;
        public string vipCode_img;	//	VIP等级图标
        public string vipKefu;	//	随机一名VIP对应的客服编码
        public string Msg_count;	//	未读总数量
        /// <summary>
        /// The withdrawal fields start at 3 uses, 100 minimum, 20000 maximum and 3 remaining, and
        /// keep those values unless the code filling the model changes them.
        /// </summary>
        public int withdraw_MaxWithdrawCount = 3;//	最高提款次数
        public double withdraw_MinWithdrawAmount = 100;//	最小提款金额
        public double withdraw_MaxWithdrawAmount = 20000;//	最大提款金额
        public int withdraw_RemainWithdrawCount = 3;//	剩余提款次数
        public List<lottery_type> SSC_lottery;
        public List<lottery_type> ELEVENTX5_lottery;//x5
        public List<lottery_type> F3D_lottery;//3d
        public List<Utity.Entity.Promotion> Promotion;//最新优惠
        public List<SSCMobile.Controllers.BetWinnerData_Json> BetWinner;//中奖排行
        public List<lottery_type> PopularLottery;//	热门玩法
        public List<BraveNo.Entity.News> News;//最新公告
    }
}
