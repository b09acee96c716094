using System;
using System.Collections.Generic;
using TalviDor.Models;

namespace ClsDatabase
{
    /// <summary>
    /// 一页MG游戏（同 PTSettingPage：page 页码, total 总页数, records 总行数, rows 本页数据）
    /// </summary>
    public class MGSettingPage
    {
        public int page { get; set; }
        public int total { get; set; }
        public int records { get; set; }
        public List<Mg_setting_model> rows { get; set; }
    }
}
