// 实时推送客户端：经 SignalR 端点（config.signalr_url，默认本站 /signalr）长轮询连接 MainHub。
// 页面先载入 /bundles/GetUserConfig（得到 config），再载入本文件；
// hub.on(方法名, 函数) 接收服务器的调用，hub.send(方法名, 参数...) 调用 MainHub 的方法。
var hub = (function () {
    var base = ((window.config && config.signalr_url) || '/signalr').replace(/\/*$/, '/');
    var handlers = {}, id = null, waiting = [];

    function request(path, form, done) {
        var x = new XMLHttpRequest();
        x.open(form ? 'POST' : 'GET', base + path, true);
        if (form) x.setRequestHeader('Content-Type', 'application/x-www-form-urlencoded');
        x.onreadystatechange = function () {
            if (x.readyState == 4) done(x.status, x.status == 200 ? JSON.parse(x.responseText) : null);
        };
        x.send(form || null);
    }

    function poll() {
        if (!id) return;
        request('poll?timeout=20&connectionId=' + encodeURIComponent(id), null, function (status, calls) {
            if (status == 404) { id = null; connect(); return; }   // 服务器已丢弃连接：重新连接
            for (var i = 0; calls && i < calls.length; i++) {
                var f = handlers[calls[i].method];
                if (f) f.apply(null, calls[i].args);
            }
            setTimeout(poll, status == 200 ? 0 : 3000);
        });
    }

    function connect() {
        var user = window.config ? config.encrypt_user_id : '', app = window.config ? config.appid : '';
        request('connect?hub=MainHub&userName=' + encodeURIComponent(user) + '&appId=' + encodeURIComponent(app), null, function (status, r) {
            if (status != 200) { setTimeout(connect, 5000); return; }
            id = r.connectionId;
            while (waiting.length) waiting.shift()();
            poll();
        });
    }

    // 被踢下线或在别处登录：停止接收，回到登录页
    function goOffline(who) {
        if (who && who != id && !(window.config && who == config.user_id)) return;
        var old = id; id = null;
        request('disconnect', 'connectionId=' + encodeURIComponent(old), function () { });
        location.href = '/Login/Index';
    }
    handlers.offline = handlers.offlineInDifferentBrowsers = handlers.closeBrowser = goOffline;
    handlers.KickUser = function () { goOffline(); };
    handlers.getMessage = function (m) { if (m.MessageType == 6 || m.Title == 'GetLotteryBonusNumber') alert(m.Title + '\n' + m.Content); };

    connect();
    return {
        on: function (method, f) { handlers[method] = f; },
        send: function (method) {
            var args = Array.prototype.slice.call(arguments, 1);
            var call = function () {
                request('send', 'connectionId=' + encodeURIComponent(id) + '&method=' + encodeURIComponent(method)
                    + '&args=' + encodeURIComponent(JSON.stringify(args)), function () { });
            };
            if (id) call(); else waiting.push(call);
        }
    };
})();
