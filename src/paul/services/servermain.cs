using System;
using System.Security;

namespace paul.services
{
    /// <summary>
    /// 服务的基类：按 token 找到已登录的用户（user / isExist），供 serverLottery、serverMoney、
    /// serverUser_sub、dbserverUser 继承。
    /// </summary>
    public class servermain
    {
        /// <summary>
        /// 未登录或登录失效时 Login 返回的提示
        /// </summary>
        public const string NOT_LOGIN = "您未登录或登录已过期，请重新登录！";

        /// <summary>
        /// 当前用户（Login 或构造函数设置）
        /// </summary>
        public paul.user.userClass user;

        /// <summary>
        /// 当前用户是否存在
        /// </summary>
        public bool isExist;

        /// <summary>
        /// 按 token 登录；成功时返回 ""，否则返回提示
        /// </summary>
        public string Login(string token, out bool ok)
        {
            user = new paul.user.userClass(token, true);
            isExist = user.isExist;
            ok = isExist;
            return ok ? "" : NOT_LOGIN;
        }

        /// <summary>
        /// 当前用户
        /// </summary>
        public paul.user.userClass GetUser()
        {
            return user;
        }

        /// <summary>
        /// 写操作的结果：&lt;result&gt;yes|no&lt;/result&gt;&lt;message&gt;..&lt;/message&gt;
        /// </summary>
        public static string Result(bool ok, string message)
        {
            return "<root><result>" + (ok ? "yes" : "no") + "</result><message>" + SecurityElement.Escape(message ?? "") + "</message></root>";
        }
    }
}
