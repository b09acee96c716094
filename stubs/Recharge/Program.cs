// Stand-in for the ippay recharge service (SOAP, namespace http://www.ippay.cn/), the payment service that the
// WeChat scan-pay channel (智付微信速充) calls through TalviDor.Recharge.RechargeServiceSoapClient. It answers
// the client's three operations on http://127.0.0.1:PORT/ (any path):
//   prePayForScanPayByWechat  a new order: a new flow number, the QR content (PRETRADECODE), status 1 (unpaid)
//   queryByPaymentSerialNumber  the order's status: 1 until it is paid, then 2
//   refundByPaymentSerialNumber  marks a paid order refunded (status 3)
// Orders are kept in memory. Nothing here pays an order by itself: only a call to the extra URL
//   POST or GET /pay?flowNumber=FLOW   (answers "ok", or 404 for an unknown flow)
// marks one paid, as a customer's payment would.
//
// Usage: dotnet Recharge.dll [--port 8091] (environment: RECHARGE_PORT)
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace RechargeStub
{
    sealed class Order
    {
        public string YollyId, YollyKey, YollyFlow, PayProductTypeCode, PaymentName, Flow, Time, PaidTime = "";
        public decimal Money;
        public int Status = 1; // 1 待支付, 2 已支付, 3 已退款
    }

    static class Program
    {
        const string Ns = "http://www.ippay.cn/";
        static readonly ConcurrentDictionary<string, Order> orders = new ConcurrentDictionary<string, Order>();
        static int sequence;

        static int Main(string[] args)
        {
            int port = int.Parse(Environment.GetEnvironmentVariable("RECHARGE_PORT") ?? "8091");
            for (int i = 0; i + 1 < args.Length; i++)
                if (args[i] == "--port") port = int.Parse(args[i + 1]);
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Console.WriteLine("recharge service stand-in on http://127.0.0.1:" + port + "/");
            while (true)
            {
                HttpListenerContext ctx = listener.GetContext();
                ThreadPool.QueueUserWorkItem(_ => Handle(ctx));
            }
        }

        static void Handle(HttpListenerContext ctx)
        {
            try
            {
                string path = ctx.Request.Url.AbsolutePath.TrimEnd('/').ToLowerInvariant();
                string body = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
                if (Environment.GetEnvironmentVariable("RECHARGE_TRACE") == "1") Console.WriteLine(ctx.Request.HttpMethod + " " + ctx.Request.Url + "\n" + body);
                if (path.EndsWith("/pay"))
                {
                    string flow = ctx.Request.QueryString["flowNumber"];
                    if (string.IsNullOrEmpty(flow) && body.Length > 0)
                        flow = System.Web.HttpUtility.ParseQueryString(body)["flowNumber"];
                    Order o;
                    if (flow != null && orders.TryGetValue(flow, out o) && o.Status == 1)
                    {
                        o.Status = 2;
                        o.PaidTime = DateTime.Now.ToString("yyyyMMddHHmmss");
                        Console.WriteLine("paid " + flow);
                        Reply(ctx, 200, "text/plain", "ok");
                    }
                    else Reply(ctx, 404, "text/plain", "unknown or not payable flow");
                    return;
                }
                if (ctx.Request.HttpMethod != "POST")
                {
                    Reply(ctx, 200, "text/plain", "ippay recharge service stand-in");
                    return;
                }
                XElement request = XDocument.Parse(body).Root.Descendants().First(e => e.Name.LocalName == "Body").Elements().First();
                string op = request.Name.LocalName;
                string result;
                switch (op)
                {
                    case "prePayForScanPayByWechat": result = PrePay(request); break;
                    case "queryByPaymentSerialNumber": result = Query(request); break;
                    case "refundByPaymentSerialNumber": result = Refund(request); break;
                    default:
                        Reply(ctx, 500, "text/xml; charset=utf-8", Fault("unknown operation " + op));
                        return;
                }
                Console.WriteLine(op + ": " + result);
                Reply(ctx, 200, "text/xml; charset=utf-8", Envelope(op, request.Name.NamespaceName, result));
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                try { Reply(ctx, 500, "text/xml; charset=utf-8", Fault(ex.Message)); } catch { }
            }
        }

        // a value of the request by its element name, wherever the client's serializer put it
        static string Value(XElement request, string name)
        {
            XElement e = request.Descendants().FirstOrDefault(x => x.Name.LocalName == name);
            return e == null ? "" : e.Value.Trim();
        }

        static string PrePay(XElement request)
        {
            Order o = new Order
            {
                YollyId = Value(request, "yollyId"),
                YollyKey = Value(request, "yollyKey"),
                YollyFlow = Value(request, "yollyFlow"),
                PayProductTypeCode = Value(request, "payProductTypeCode"),
                PaymentName = Value(request, "paymentName"),
                Time = DateTime.Now.ToString("yyyyMMddHHmmss"),
            };
            decimal.TryParse(Value(request, "money"), NumberStyles.Number, CultureInfo.InvariantCulture, out o.Money);
            if (o.YollyId == "" || o.YollyKey == "" || o.Money <= 0)
                return Response(o, "1001", "参数错误");
            o.Flow = "W" + o.Time + Interlocked.Increment(ref sequence).ToString("000000");
            orders[o.Flow] = o;
            return Response(o, "0000", "下单成功");
        }

        static string Query(XElement request)
        {
            Order o;
            if (!orders.TryGetValue(Value(request, "flowNumber"), out o) || o.YollyId != Value(request, "yollyId") || o.YollyKey != Value(request, "yollyKey"))
                return Response(new Order { Flow = Value(request, "flowNumber"), YollyId = Value(request, "yollyId") }, "2001", "流水号不存在");
            return Response(o, "0000", o.Status == 2 ? "已支付" : o.Status == 3 ? "已退款" : "待支付");
        }

        static string Refund(XElement request)
        {
            Order o;
            if (!orders.TryGetValue(Value(request, "flowNumber"), out o) || o.YollyId != Value(request, "yollyId") || o.YollyKey != Value(request, "yollyKey"))
                return Response(new Order { Flow = Value(request, "flowNumber"), YollyId = Value(request, "yollyId") }, "2001", "流水号不存在");
            if (o.Status != 2)
                return Response(o, "3001", "订单未支付");
            o.Status = 3;
            return Response(o, "0000", "退款成功");
        }

        // the answer string: the root's children are addressed as /YOLLYID and /RESPONSE/RSPCODE by the caller
        static string Response(Order o, string code, string desc)
        {
            XElement r = new XElement("RESULT",
                new XElement("YOLLYID", o.YollyId ?? ""),
                new XElement("YOLLYCODE", o.YollyKey ?? ""),
                new XElement("YOLLYFLOW", o.YollyFlow ?? ""),
                new XElement("YOLLYTIME", o.Time ?? ""),
                new XElement("RESPONSE",
                    new XElement("RSPCODE", code),
                    new XElement("RSPDESC", desc),
                    new XElement("RSPFLOWNUMBER", o.Flow ?? ""),
                    new XElement("PRETRADECODE", o.Flow == null || code != "0000" ? "" : "weixin://wxpay/bizpayurl?pr=" + o.Flow),
                    new XElement("PAYMENTNAME", o.PaymentName ?? ""),
                    new XElement("PAYMENTAMOUNT", o.Money.ToString("0.00", CultureInfo.InvariantCulture)),
                    new XElement("PAYPRODUCTTYPECODE", o.PayProductTypeCode ?? ""),
                    new XElement("RSPSTATUS", code == "0000" ? o.Status.ToString() : ""),
                    new XElement("REMARK", ""),
                    new XElement("PEYMENTDATETIME", o.PaidTime ?? ""),
                    new XElement("REFUNDAMOUNT", o.Status == 3 ? o.Money.ToString("0.00", CultureInfo.InvariantCulture) : ""),
                    new XElement("REFUNDDATETIME", "")));
            return r.ToString(SaveOptions.DisableFormatting);
        }

        // SOAP 1.1 answer in the shape the client's XmlSerializer reads, the mirror of its request
        // (<op xmlns=WRAPPER><request><Body xmlns=ippay><key xmlns="">..): the wrapper element in the request's namespace,
        // the return value as a message object whose Body holds the result string.
        static string Envelope(string op, string wrapperNs, string result)
        {
            return "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>"
                + "<" + op + "Response xmlns=\"" + wrapperNs + "\"><" + op + "Result><Body xmlns=\"" + Ns + "\"><" + op + "Result xmlns=\"\">"
                + SecurityElement.Escape(result) + "</" + op + "Result></Body></" + op + "Result></" + op + "Response>"
                + "</soap:Body></soap:Envelope>";
        }

        static string Fault(string message)
        {
            return "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body><soap:Fault>"
                + "<faultcode>soap:Server</faultcode><faultstring>" + SecurityElement.Escape(message) + "</faultstring></soap:Fault></soap:Body></soap:Envelope>";
        }

        static void Reply(HttpListenerContext ctx, int status, string type, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = type;
            ctx.Response.ContentLength64 = bytes.Length;
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            ctx.Response.Close();
        }
    }
}
