/*
 * Holds report totals as public fields. Most amounts come in pairs, a plain field and a _tuandui
 * field for the same measure.
 */
namespace TalviDor.Models
{
	public class MAgentReport
	{
		/// <summary>
		/// cnt, user_cnt and new_user_count are strings, while every amount is a decimal, so the
		/// counts need parsing before any arithmetic.
		/// </summary>
		public string cnt;

        public decimal bet;
        public decimal bet_tuandui;

        public decimal return_point;    //返点
        public decimal return_point_tuandui;
        public decimal acount;          //盈亏额
        public decimal acount_tuandui;

        public decimal return_point_other;
        public decimal return_point_other_tuandui;

        public decimal chongzhi;
        public decimal chongzhi_tuandui;

        public decimal tixian;
        public decimal tixian_tuandui;


        public string user_cnt;
        public string new_user_count;

        public decimal caijin;
        public decimal caijin_tuandui;

        /// <summary>
        /// fenhong appears only in its _tuandui form and has no plain field.
        /// </summary>
        public decimal fenhong_tuandui;

    }
}
