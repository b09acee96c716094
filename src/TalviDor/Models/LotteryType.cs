namespace TalviDor.Models
{
    /// <summary>
    /// 彩票大厅中的一个彩种
    /// </summary>
    public class LotteryType
    {
        /// <summary>彩种ID</summary>
        public string Id { get; set; }

        /// <summary>彩种代码</summary>
        public string Code { get; set; }

        public string Name { get; set; }

        /// <summary>模板（GameSSC、Game11X5 … 页面）</summary>
        public string Template { get; set; }

        public int SortId { get; set; }

        /// <summary>彩种类别（settingClass.toLotteryClass）</summary>
        public int ClassId { get; set; }
    }
}
