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
            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
