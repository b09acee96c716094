using System;

namespace Utity.Common
{
    public static class Function
    {
        /// <summary>
        /// 用户类型名称：1 总代理，2 代理，3 会员
        /// </summary>
        public static string GetUserTypeString(string userType)
        {
            return SSCMobile.Controllers.CMobileUtil.GetUserTypeString(userType);
        }
    }
}
