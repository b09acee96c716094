/*
 * Exposes site-wide settings as static properties, each read from CDBSystem_config.GetInfo by key
 * except IS_SYRABEX, which reads the application's config file. The properties use three read
 * patterns. Some string properties cache the first non-empty value in a public static backing
 * field. Others query the store on every read and keep the raw text only so they can parse it.
 * Cached values are refreshed only when SYSTEM_NAME is read more than 60 seconds after
 * last_updatetime, which nulls a fixed set of backing fields so their next read queries again. All
 * state is static and shared by every request in the process, with no locking, so concurrent first
 * reads may each query the store and the last write wins.
 */
using ClsDatabase;
using ssc.system;
using System;
using System.Web;

namespace SSCMobile
{
    public static class ClsAppSetting
    {
        /// <summary>
        /// Backing cache for SYSTEM_NAME. A null or empty value means the next read queries the
        /// store again.
        /// </summary>
        public static string _SYSTEM_NAME;
        /// <summary>
        /// 主网站域名
        /// </summary>
        public static string _SYSTEM_MAINWEBSITE;
        /// <summary>
        /// 移动网站域名
        /// </summary>
        public static string _SYSTEM_MOBILEWEBSITE;
        /// <summary>
        /// 客服QQ
        /// </summary>
        public static string _SYSTEM_CUSTOMERQQ;
        /// <summary>
        /// 客服电话
        /// </summary>
        public static string _SYSTEM_CUSTOMERTEL;
        /// <summary>
        /// 客服Mail
        /// </summary>
        public static string _SYSTEM_CUSTOMERMAIL;
        /// <summary>
        /// Cached by SignalrServerUrl and nulled by the 60-second reset inside SYSTEM_NAME.
        /// </summary>
        public static string _SignalrServerUrl;
        /// <summary>
        /// 是否支持网银转账
        /// </summary>
        public static bool _SUPPORTGONGSHANG;
        /// <summary>
        /// 是否支持支付宝
        /// </summary>
        public static bool _SUPPORTALIPAY;
        /// <summary>
        /// 是否支持财富通
        /// </summary>
        public static bool _SUPPORTTENPAY;
        /// <summary>
        /// 是否支持微信
        /// </summary>
        public static bool _SUPPORTWEIXIN;
        /// <summary>
        /// Written by SUPPORTWEIXINMIANDUIMIAN on every read, so it holds the last parsed result
        /// rather than a cache.
        /// </summary>
        public static bool _SUPPORTWEIXINMIANDUIMIAN;
        /// <summary>
        /// 是否允许在首页进行注册
        /// </summary>
        public static bool _REGISTERATLOGINPAGE;

        /// <summary>
        /// Holds the raw text last read by SHOW_TOPIC_RANK. It is also nulled by the 60-second
        /// reset, although that getter queries the store on every read anyway.
        /// </summary>
        public static string _SHOW_TOPIC_RANK;
        /// <summary>
        /// 彩票全站关闭
        /// </summary>
        public static string _LOTTERYOFF;
        /// <summary>
        /// 时时彩排行榜显示
        /// </summary>
        public static string _SHOW_TOP_SHOW_BBINIC_RANK;
        /// <summary>
        /// 显示那家视讯接口
        /// </summary>
        public static string _SHOW_LIVING;


        /// <summary>
        /// 显示PT游戏接口
        /// </summary>
        public static string _SHOW_PT;
        /// <summary>
        /// 显示MG游戏接口
        /// </summary>
        public static string _SHOW_MG;
        /// <summary>
        /// 显示AG玩家追号开关
        /// </summary>
        public static string _SHOW_AG;

        /// <summary>
        /// 开启追号
        /// </summary>
        public static string _OPEN_CHASE;
        /// <summary>
        /// Cached by SHOW_RUKUANFORM on its first non-empty read and left out of the 60-second
        /// reset. A change in the store is not seen until this public field is cleared or the
        /// process restarts.
        /// </summary>
        public static string _SHOW_RUKUANFORM;
        /// <summary>
        /// 静态文件服务器
        /// </summary>
        public static string _STATIC_FILES_URL;
        /// <summary>
        /// 是否为指定站点
        /// </summary>
        public static string _IS_SYRABEX;
        /// <summary>
        /// 是否为指定站点
        /// </summary>
        public static bool IS_SYRABEX
        {
            get
            {
                // The config file is read only while the field is empty. If the key is absent the
                // field stays null, so the lookup repeats on each read and the result is false.
                if (string.IsNullOrEmpty(_IS_SYRABEX))
                {
                    if (System.Configuration.ConfigurationManager.AppSettings["IS_SYRABEX"] != null)
                    {
                        _IS_SYRABEX = System.Configuration.ConfigurationManager.AppSettings["IS_SYRABEX"].ToString();
                    }
                }
                bool r = false;
                // TryParse accepts only the text true or false in any letter case and writes false
                // to r for null or any other text.
                bool.TryParse(_IS_SYRABEX, out r);
                return r;
            }
        }

        /// <summary>
        /// Android下载地址
        /// </summary>
        public static string ANDROID_MOBILE_DOWNLOAD_URL
        {
            get
            {
                // Not cached: each read creates a new CDBSystem_config and queries the store, so
                // changes take effect at once. The other download URLs below behave the same way.
                return new CDBSystem_config().GetInfo("ANDROID_MOBILE_DOWNLOAD_URL");
            }
        } /// <summary>
          /// IOS下载地址
          /// </summary>
        public static string IOS_MOBILE_DOWNLOAD_URL
        {
            get
            {
                return new CDBSystem_config().GetInfo("IOS_MOBILE_DOWNLOAD_URL");
            }
        }
        /// <summary>
        /// Android下载地址
        /// </summary>
        public static string ANDROID_MOBILE_H5_DOWNLOAD_URL
        {
            get
            {
                return new CDBSystem_config().GetInfo("ANDROID_MOBILE_H5_DOWNLOAD_URL");
            }
        }
        /// <summary>
        /// IOS下载地址
        /// </summary>
        public static string IOS_MOBILE_H5_DOWNLOAD_URL
        {
            get
            {
                return new CDBSystem_config().GetInfo("IOS_MOBILE_H5_DOWNLOAD_URL");
            }
        }


        public static string SYSTEM_NAME
        {
            get
            {

                // The reset runs only inside this getter, so the listed fields stay cached for as
                // long as SYSTEM_NAME is not read. Example: a read 65 seconds after
                // last_updatetime nulls the seven fields below and restarts the clock at that
                // moment. A read 30 seconds later leaves the cache alone.
                if ((DateTime.Now - last_updatetime).TotalSeconds > 60)
                {
                    //超过60秒,清除缓存,重新获取系统设置
                    _SYSTEM_NAME = null;
                    // Only these seven fields are reset. _SYSTEM_CUSTOMERMAIL, _STATIC_FILES_URL,
                    // _SHOW_RUKUANFORM and _IS_SYRABEX keep their first loaded value.
                    _SYSTEM_MAINWEBSITE = null;
                    _SYSTEM_MOBILEWEBSITE = null;
                    _SYSTEM_CUSTOMERQQ = null;
                    _SignalrServerUrl = null;
                    _SYSTEM_CUSTOMERTEL = null;
                    _SHOW_TOPIC_RANK = null;
                    last_updatetime = System.DateTime.Now;
                }

                // An empty stored value is never cached: the store is queried on every read until
                // it returns non-empty text.
                if (string.IsNullOrEmpty(_SYSTEM_NAME))
                {
                    _SYSTEM_NAME = new CDBSystem_config().GetInfo("SYSTEM_NAME");
                }
                return _SYSTEM_NAME;
            }
        }

        public static string SYSTEM_MAINWEBSITE
        {
            get
            {
                // This getter never expires the value itself. It is re-read only after the reset
                // in SYSTEM_NAME has nulled the field.
                if (string.IsNullOrEmpty(_SYSTEM_MAINWEBSITE))
                {
                    _SYSTEM_MAINWEBSITE = new CDBSystem_config().GetInfo("SYSTEM_MAINWEBSITE");
                }
                return _SYSTEM_MAINWEBSITE;
            }
        }

        public static string SYSTEM_MOBILEWEBSITE
        {
            get
            {
                if (string.IsNullOrEmpty(_SYSTEM_MOBILEWEBSITE))
                {
                    _SYSTEM_MOBILEWEBSITE = new CDBSystem_config().GetInfo("SYSTEM_MOBILEWEBSITE");
                }
                return _SYSTEM_MOBILEWEBSITE;
            }
        }

        public static string SYSTEM_CUSTOMERQQ
        {
            get
            {

                if (string.IsNullOrEmpty(_SYSTEM_CUSTOMERQQ))
                {
                    _SYSTEM_CUSTOMERQQ = new CDBSystem_config().GetInfo("SYSTEM_CUSTOMERQQ");
                }
                return _SYSTEM_CUSTOMERQQ;
            }
        }
        public static string SYSTEM_CUSTOMERTEL
        {
            get
            {
                if (string.IsNullOrEmpty(_SYSTEM_CUSTOMERTEL))
                {
                    _SYSTEM_CUSTOMERTEL = new CDBSystem_config().GetInfo("SYSTEM_CUSTOMERTEL");
                }
                return _SYSTEM_CUSTOMERTEL;
            }
        }
        public static string SYSTEM_CUSTOMERMAIL
        {
            get
            {
                // Not part of the 60-second reset, so once non-empty this value lasts for the
                // process lifetime unless the public field is set.
                if (string.IsNullOrEmpty(_SYSTEM_CUSTOMERMAIL))
                {
                    _SYSTEM_CUSTOMERMAIL = new CDBSystem_config().GetInfo("SYSTEM_CUSTOMERMAIL");
                }
                return _SYSTEM_CUSTOMERMAIL;
            }
        }

        public static string SYSTEM_ZHAOSHANGQQ
        {
            get
            {
                // Queried on every read, like SYSTEM_ZHAOSHANGTEL below.
                return new CDBSystem_config().GetInfo("SYSTEM_ZHAOSHANGQQ");
            }
        }
        public static string SYSTEM_ZHAOSHANGTEL
        {
            get
            {
                return new CDBSystem_config().GetInfo("SYSTEM_ZHAOSHANGTEL");
            }
        }

        public static string SignalrServerUrl
        {
            get
            {
                if (string.IsNullOrEmpty(_SignalrServerUrl))
                {
                    _SignalrServerUrl = new CDBSystem_config().GetInfo("SignalrServerUrl");
                }
                return _SignalrServerUrl;
            }
        }


        public static bool SUPPORTGONGSHANG
        {
            get
            {

                // The backing field is overwritten on every read, so it reflects the latest query.
                // A missing or non-boolean value sets it to false. The other payment flags below
                // work the same way.
                bool.TryParse(new CDBSystem_config().GetInfo("SUPPORTGONGSHANG", false), out _SUPPORTGONGSHANG);
                return _SUPPORTGONGSHANG;
            }
        }


        public static bool SUPPORTALIPAY
        {
            get
            {
                bool.TryParse(new CDBSystem_config().GetInfo("SUPPORTALIPAY", false), out _SUPPORTALIPAY);
                return _SUPPORTALIPAY;
            }
        }

        public static bool SUPPORTTENPAY
        {
            get
            {
                bool.TryParse(new CDBSystem_config().GetInfo("SUPPORTTENPAY", false), out _SUPPORTTENPAY);
                return _SUPPORTTENPAY;
            }
        }
        public static bool SUPPORTWEIXIN
        {
            get
            {
                bool.TryParse(new CDBSystem_config().GetInfo("SUPPORTWEIXIN", false), out _SUPPORTWEIXIN);
                return _SUPPORTWEIXIN;
            }
        }

        public static bool SUPPORTWEIXINMIANDUIMIAN
        {
            get
            {
                bool.TryParse(new CDBSystem_config().GetInfo("SUPPORTWEIXINMIANDUIMIAN", false), out _SUPPORTWEIXINMIANDUIMIAN);
                return _SUPPORTWEIXINMIANDUIMIAN;
            }
        }

        public static bool REGISTERATLOGINPAGE
        {
            get
            {
                // Unlike the payment flags, this calls GetInfo with the key alone.
                bool.TryParse(new CDBSystem_config().GetInfo("REGISTERATLOGINPAGE"), out _REGISTERATLOGINPAGE);
                return _REGISTERATLOGINPAGE;
            }
        }

        public static bool SHOW_TOPIC_RANK
        {
            get
            {
                // Queried on every read. The result is true only when the stored text parses as
                // true; empty or other text gives false because TryParse writes false on failure.
                _SHOW_TOPIC_RANK = new CDBSystem_config().GetInfo("SHOW_TOPIC_RANK");
                bool r = true;
                bool.TryParse(_SHOW_TOPIC_RANK, out r);
                return r;
            }
        }

        public static bool LOTTERYOFF
        {
            get
            {
                _LOTTERYOFF = new CDBSystem_config().GetInfo("LOTTERYOFF");
                bool r = true;
                bool.TryParse(_LOTTERYOFF, out r);
                return r;
            }
        }
        public static bool SHOW_LIVING
        {
            get
            {
                _SHOW_LIVING = new CDBSystem_config().GetInfo("SHOW_LIVING");
                bool r = true;
                bool.TryParse(_SHOW_LIVING, out r);
                return r;
            }
        }
        public static bool IS_OPEN_CHASE
        {
            get
            {
                _OPEN_CHASE = new CDBSystem_config().GetInfo("SYSTEM_OPEN_CHASE", false);
                bool r = true;
                bool.TryParse(_OPEN_CHASE, out r);
                return r;
            }
        }
        public static bool SHOW_PT
        {
            get
            {
                _SHOW_PT = new CDBSystem_config().GetInfo("SHOW_PT");
                // Empty or missing text returns false before parsing. The same check guards
                // SHOW_MG and SHOW_AG.
                if (string.IsNullOrEmpty(_SHOW_PT)) return false;
                bool r = true;
                bool.TryParse(_SHOW_PT, out r);
                return r;
            }
        }
        public static bool SHOW_MG
        {
            get
            {
                _SHOW_MG = new CDBSystem_config().GetInfo("SHOW_MG");
                if (string.IsNullOrEmpty(_SHOW_MG)) return false;
                bool r = true;
                bool.TryParse(_SHOW_MG, out r);
                return r;
            }
        }
        public static bool SHOW_AG
        {
            get
            {
                _SHOW_AG = new CDBSystem_config().GetInfo("SHOW_AG");
                if (string.IsNullOrEmpty(_SHOW_AG)) return false;
                bool r = true;
                bool.TryParse(_SHOW_AG, out r);
                return r;
            }
        }

        public static bool SHOW_RUKUANFORM
        {
            get
            {
                // This is the only boolean flag that caches its raw text. Once non-empty, that
                // text is parsed on every read without querying the store again.
                if (string.IsNullOrEmpty(_SHOW_RUKUANFORM))
                {
                    _SHOW_RUKUANFORM = new CDBSystem_config().GetInfo("SHOW_RUKUANFORM");
                }
                bool r = true;
                bool.TryParse(_SHOW_RUKUANFORM, out r);
                return r;
            }
        }

        /// <summary>
        /// AG电子游戏平台ID
        /// </summary>
        public static string AGPID
        {
            get
            {
                // The AG settings are read uncached on every access, so a change in the store
                // applies to the next caller.
                return new CDBSystem_config().GetInfo("AGPID");
            }
        }
        /// <summary>
        /// AG电子游戏登录账号
        /// </summary>
        public static string USER
        {
            get
            {
                return new CDBSystem_config().GetInfo("USER");
            }
        }
        /// <summary>
        /// AG电子游戏登录密钥
        /// </summary>
        public static string AGSETTING
        {
            get
            {
                return new CDBSystem_config().GetInfo("AGSETTING");
            }
        }

        public static string SHORT_URL_SERVER
        {
            get
            {
                // Queried on every read, with no backing field.
                return new CDBSystem_config().GetInfo("SHORT_URL_SERVER");
            }
        }
        public static string STATIC_FILES_URL
        {
            get
            {
                // Cached after the first non-empty read and not cleared by the SYSTEM_NAME reset.
                if (string.IsNullOrEmpty(_STATIC_FILES_URL))
                {
                    _STATIC_FILES_URL = new CDBSystem_config().GetInfo("STATIC_FILES_URL");
                }
                return _STATIC_FILES_URL;
            }
        }
        /// <summary>
        /// Set when the type is first initialized. The first reset therefore happens on the first
        /// SYSTEM_NAME read that comes more than 60 seconds after that.
        /// </summary>
        public static DateTime last_updatetime = DateTime.Now;
    }
}
