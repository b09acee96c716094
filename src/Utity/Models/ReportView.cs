namespace Utity.Models
{
    /// <summary>
    /// 报表的一行：一个用户（或团队）在时间范围内的金额合计，或合计行
    /// </summary>
    public class ReportView
    {
        /// <summary>用户名（合计行为“合计”）</summary>
        public string user_id { get; set; }

        /// <summary>总代理、代理、会员</summary>
        public string user_type { get; set; }

        /// <summary>是否有下级（可以往下查看）</summary>
        public bool has_children { get; set; }

        /// <summary>投注</summary>
        public decimal bet { get; set; }

        /// <summary>充值</summary>
        public decimal chongzhi { get; set; }

        /// <summary>提现</summary>
        public decimal tixian { get; set; }

        /// <summary>彩金（佣金）</summary>
        public decimal caijin { get; set; }

        /// <summary>盈亏</summary>
        public decimal acount { get; set; }

        /// <summary>返点</summary>
        public decimal return_point { get; set; }

        /// <summary>下级返点</summary>
        public decimal return_point_other { get; set; }

        /// <summary>分红</summary>
        public decimal fenhong { get; set; }

        /// <summary>
        /// 把另一行的金额加到本行
        /// </summary>
        public void add(ReportView other)
        {
            bet += other.bet;
            chongzhi += other.chongzhi;
            tixian += other.tixian;
            caijin += other.caijin;
            acount += other.acount;
            return_point += other.return_point;
            return_point_other += other.return_point_other;
            fenhong += other.fenhong;
        }
    }
}
