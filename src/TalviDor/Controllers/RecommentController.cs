/*
 * Builds the referral page for a logged-in member. It checks the session token, logs in through
 * serverUser_sub and makes the SYSTEM_MAINWEBSITE URL end in a slash. For normal members it
 * fetches this month's recharge count and bet amount, and offers the link
 * register.aspx?reid=<user_number> only when both thresholds are met. The message, main URL and
 * referral URL go to the view through ViewData.
 */
using ClsDatabase;
using paul.services;
using ssc.system;
using SSCMobile;
using System;
using System.Web;
using System.Web.Mvc;
using TalviDor.Attribute;
using config;
using SSCMobile.Controllers;

namespace TalviDor.Controllers
{
    /// <summary>
    /// 推荐业务
    /// </summary>
    public class RecommentController : CaiController
    {
        static string MAIN_URL_NAME = "SYSTEM_MAINWEBSITE";
        public ActionResult Index()
        {

            string vUserToken = CSession.GetToken(this);
            // With no token, the top window is sent to the site root and Response.End stops the
            // request.
            if (string.IsNullOrEmpty(CSession.GetToken(this)))
            {
                Response.Write("<script type=\"text/javascript\">window.top.location=\"/\";</script>");
                Response.End();
                return null;
            }
            paul.services.serverUser_sub userService = new paul.services.serverUser_sub();
           

            bool vIsLogined = false;
             // A token that fails Login gets the login view instead of the referral page.
             userService.Login(vUserToken, out vIsLogined);
            if (!vIsLogined)
            {
                return View("login");
            }
            
            string vMainSite = new CDBSystem_config().GetInfo(MAIN_URL_NAME);
            // A value already ending in "/" is kept as is; any other value gets "/" appended
            // before "register.aspx" is added.
            if (vMainSite.LastIndexOf("/")!=(vMainSite.Length-1))
            {
                vMainSite += "/";
            }


            // Only normal members can qualify; every other user type gets the agent message.
            int userType= userService.GetUser().user_type;
            string vMessage = "";
            string vReUrl = "";

            //代理不允许推荐
             if (paul.user.userClass.UserType.NormalMember == userType)
                {

                    // data[0] is read as this month's recharge count and data[1] as the bet
                    // amount. Null data means no record this month.
                    string[] data = userService.getCountAndMoneyByMonth(userService.GetUser().user_number);
                    if (null != data)
                    {
                        int rechargeCount = int.Parse(data[0]);
                        double playCount = double.Parse(data[1]);
                        // Both checks run in order, so when both fail the bet-amount message
                        // overwrites the recharge one. Example: 2 recharges and 1500 bet show only
                        // the 3000 message, while 3 recharges and exactly 3000 qualify.
                        if (rechargeCount < 3 || playCount < 3000)
                        {
                            if (rechargeCount < 3)
                            {
                                vMessage = "提醒: 您当月的充值次数为:" + rechargeCount + "次,小于3次,不能参与该活动.";
                                vReUrl = "";
                            }

                            if (playCount < 3000)
                            {
                                vMessage = "提醒: 您当月的投注金额为:" + playCount + "元,小于3000.00元,不能参与该活动.";
                                vReUrl = "";
                            }
                        }
                        else
                        {
                            string vGuiShuUser_number = userService.GetUser().user_number;
                            vMessage = "";

                          

                            vReUrl = vMainSite+"register.aspx?reid=" + vGuiShuUser_number;
                        }

                    }
                    else
                    {
                        vMessage = "提醒: 您当月没有充值记录.不能参与该活动.";
                        vReUrl = "";
                    }
                
           
            }
            else
            {
                vMessage = "提醒: 您是代理账号,不能参与该活动.";
                vReUrl = "";
            }

            // Only the qualifying branch leaves the message empty, so the link reaches the view
            // only for members who met both thresholds.
            if (string.IsNullOrEmpty(vMessage))
                vReUrl = vMainSite + "register.aspx?reid=" + userService.GetUser().user_number;
            ViewData["message"] = vMessage;
            ViewData["mainUrl"] = vMainSite;
            ViewData["reUrl"] = vReUrl;


            return View();
        }
    }
}
