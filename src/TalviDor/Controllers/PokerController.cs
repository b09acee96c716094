/*
 * Logs the current user into the poker service and returns that service's Key_Json as JSON.
 * LoginPoker takes the token from the session, while RedirectKYUrl takes it from the token request
 * value. Both resolve the user through serverUser_sub and create a poker user id when the user has
 * none. They then pass that id, the game type and the client address to PokerClient.
 */
using paul.user;
using SSCMobile.Controllers;
using System.Web.Mvc;
using Utity.Models;

namespace TalviDor.Controllers
{
    public class PokerController : CaiController
    {
        //登录
        public ActionResult LoginPoker(string typeId)
        {
            Key_Json key_json = new Key_Json();
            string token = CSession.GetToken(this);
            // A missing token returns Key login before any user lookup.
            if (string.IsNullOrEmpty(token))
            {
                key_json.Key = "login";
                key_json.Value = "请重新登录.";
                return Json(key_json);
            }
            paul.services.servermain service = new paul.services.serverUser_sub();
            // Whether the user is known is decided by service.isExist, checked after GetUser,
            // rather than by the success value from Login.
            service.Login(token, out bool success);
            var userClass = service.GetUser();
            if (!service.isExist)
            {
                key_json.Key = "login";
                key_json.Value = "请重新登录.";
                return Json(key_json);
            }
            // When poker_user_id is empty, CreatePokerUserId is called and its return value is
            // used for this login.
            var pokerUserId = string.IsNullOrEmpty(userClass.poker_user_id) ? userClass.CreatePokerUserId() : userClass.poker_user_id;

            paul.PokerApi.PokerClient _client = new paul.PokerApi.PokerClient();
            // The Key_Json returned by PokerClient replaces the local one and is sent back
            // unchanged; the request's UserHostAddress serves as the client address.
            key_json = _client.LoginPoker(pokerUserId, typeId, this.Request.UserHostAddress);
            return Json(key_json);
        }
        //手机跳转开游戏
        public ActionResult RedirectKYUrl()
        {
            Key_Json key_json = new Key_Json();
            string token = this.Request["token"];
            if (string.IsNullOrEmpty(token))
            {
                key_json.Key = "login";
                key_json.Value = "请重新登录.";
                return Json(key_json);
            }
            paul.services.servermain service = new paul.services.serverUser_sub();
            service.Login(token, out bool success);
            var userClass = service.GetUser();
            if (!service.isExist)
            {
                key_json.Key = "login";
                key_json.Value = "请重新登录.";
                return Json(key_json);
            }

            string gameType = this.Request["typeId"];
            // A missing typeId request value defaults to "0".
            if (string.IsNullOrEmpty(gameType)) gameType = "0";
            var pokerUserId = string.IsNullOrEmpty(userClass.poker_user_id) ? userClass.CreatePokerUserId() : userClass.poker_user_id;

            paul.PokerApi.PokerClient _client = new paul.PokerApi.PokerClient();
            key_json = _client.LoginPoker(pokerUserId, gameType, this.Request.UserHostAddress);
            return Json(key_json);
        }
    }
}
