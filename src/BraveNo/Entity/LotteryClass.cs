namespace BraveNo.Entity
{
    /// <summary>
    /// 彩种类别。数值与 settingClass.toLotteryClass 的类别号相同（lottery_setting.lottery_type、
    /// betting{class} 页面）：1 时时彩, 2 11选5, 3 3D, 4 六合彩, 5 快3, 6 快乐8/幸运28, 10 PK拾。
    /// 代码把 toLotteryClass 的结果直接转换成本枚举；3D 与 PK10 的数值同时是 NumberMethod 的号码个数。
    /// </summary>
    public enum LotteryClass
    {
        /// <summary>时时彩</summary>
        SSC = 1,
        /// <summary>11选5</summary>
        NewSSCSelectFive = 2,
        /// <summary>3D（三个号码）</summary>
        SSC3D = 3,
        /// <summary>六合彩</summary>
        SSCHK6 = 4,
        /// <summary>快3</summary>
        NewSSCQuickThree = 5,
        /// <summary>快乐8（类别6）</summary>
        KLSF28 = 6,
        /// <summary>快乐8 开奖记录使用的名称（同类别6）</summary>
        KLSF = 6,
        /// <summary>PC蛋蛋/幸运28：与快乐8同为类别6，页面按彩种ID 19 区分</summary>
        PCEGG = 6,
        /// <summary>PK拾（十个号码）</summary>
        PK10 = 10
    }
}
