using System;
using System.Collections.Generic;
using TalviDor.Models;

namespace ClsDatabase
{
    /// <summary>
    /// 一页PT游戏（与其他分页JSON相同的字段：page 页码, total 总页数, records 总行数, rows 本页数据）
    /// </summary>
    public class PTSettingPage
    {
        public int page { get; set; }
        public int total { get; set; }
        public int records { get; set; }
        public List<Pt_setting_model> rows { get; set; }
    }
}
