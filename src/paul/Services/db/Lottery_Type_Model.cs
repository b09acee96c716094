namespace paul.Services.db
{
    /// <summary>
    /// 彩种（lottery_type 一行）
    /// </summary>
    public class Lottery_Type_Model
    {
        public int lottery_id { get; set; }

        /// <summary>彩种代码，如 CQSSC、5FHK6</summary>
        public string lottery_code { get; set; }

        public string lottery_name { get; set; }

        /// <summary>模板：SSC、11X5、3D、HK6、K3、KL8、PCEGG、PK10</summary>
        public string template { get; set; }

        public int SortId { get; set; }

        /// <summary>is_open='是'</summary>
        public bool isOpen { get; set; }

        /// <summary>IS_StopBet='是'（大厅只列出 isOpen 且 IS_StopBet 的彩种）</summary>
        public bool IS_StopBet { get; set; }
    }
}
