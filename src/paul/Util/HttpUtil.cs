/*
 * Blocking HTTP helpers built on HttpWebRequest: a form POST, a GET that returns error bodies too,
 * and a query-string builder. Both requests read the whole response as UTF-8 text and dispose of
 * the response before returning.
 */
using System;
using System.IO;
using System.Net;
using System.Text;

namespace paul.Util
{
    public static class HttpUtil
    {
        /// <summary>
        /// 以 application/x-www-form-urlencoded POST 数据（UTF-8），返回响应内容
        /// </summary>
        public static string Post(string url, string data)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(data ?? "");
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded; charset=utf-8";
            request.ContentLength = bytes.Length;
            using (Stream stream = request.GetRequestStream())
            {
                stream.Write(bytes, 0, bytes.Length);
            }
            // Post sets no timeout, so HttpWebRequest's default applies, and a non-2xx status
            // throws WebException here.
            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// GET 请求，返回响应内容（UTF-8）；非 2xx 的响应也返回其内容
        /// </summary>
        public static string Get(string url)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "GET";
            // Thirty seconds, in milliseconds.
            request.Timeout = 30000;
            HttpWebResponse response;
            try
            {
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException ex)
            {
                // Only errors with no response, such as timeouts or name resolution failures, are
                // rethrown; a 500 response's body is returned like a normal one.
                if (ex.Response == null) throw;
                response = (HttpWebResponse)ex.Response;
            }
            using (response)
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// 地址加参数：url 后接 name1=value1&amp;name2=value2...（值已编码）
        /// </summary>
        public static string Url(string url, params string[] nameValues)
        {
            StringBuilder sb = new StringBuilder(url);
            // The first separator is '&' when the url already has a query, so calls can be chained
            // as PokerClient.Call does.
            char sep = url.IndexOf('?') < 0 ? '?' : '&';
            // A trailing name with no value is ignored and null values are sent empty; example:
            // Url("a/b", "x", "1 2") gives "a/b?x=1%202".
            for (int i = 0; i + 1 < nameValues.Length; i += 2)
            {
                sb.Append(sep).Append(Uri.EscapeDataString(nameValues[i])).Append('=').Append(Uri.EscapeDataString(nameValues[i + 1] ?? ""));
                sep = '&';
            }
            return sb.ToString();
        }
    }
}
