using System.IO;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
namespace BraveNo.Common
{
    /// <summary>
    /// 对象与指定格式对象转化
    /// </summary>
    public class ConvertObject
    {
        /// <summary>
        /// DataContract XML 反序列化
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="xml"></param>
        /// <returns></returns>
        public static T DeserializeObject<T>(string xml)
        {
            //强制XML转换输出T类型
            using (MemoryStream mStream = new MemoryStream(System.Text.Encoding.Unicode.GetBytes(xml)))
            {
                // The string is encoded as UTF-16 before reading, so the XML must be readable as
                // UTF-16 text; the cast throws if the root is not a T.
                return (T)new DataContractSerializer(typeof(T)).ReadObject(mStream);
            }
        }

        /// <summary>
        /// XML反序列化字符串
        /// </summary>
        /// <param name="xml"></param>
        /// <returns></returns>
        public static T DeserializerXMLObject<T>(string xml)
        {
            using (StringReader sr = new StringReader(xml))
            {
                // XmlReader.Create is used with default settings, so the input must be a single
                // well-formed XML document.
                using (XmlReader xr = XmlReader.Create(sr))
                {
                    //XmlSerializer的构造方法,它需要一个type参数
                    XmlSerializer xmlformat = new XmlSerializer(typeof(T));
                    //把XML字符串反序列化为T类型对象
                    return (T)xmlformat.Deserialize(xr);
                }
            }
        }

        /// <summary>
        /// 对象序列化字符串
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="data"></param>
        /// <returns></returns>
        public static string SerializerObject<T>(T data)
        {
            // WriteObject writes UTF-8 by default, which matches the StreamReader default used to
            // read the bytes back.
            using (MemoryStream mStream = new MemoryStream())
            {
                new DataContractSerializer(typeof(T)).WriteObject(mStream, data);
                // The stream is rewound after writing; without this, ReadToEnd starts at the end
                // and returns an empty string.
                mStream.Seek(0, SeekOrigin.Begin);
                return new StreamReader(mStream).ReadToEnd();
            }
        }

        /// <summary>
        /// 对象序列化字符串
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static string SerializerXMLObject<T>(T data)
        {
            //定义一个XmlSerializer对象，传入对象的type
            XmlSerializer xmlformat = new XmlSerializer(data.GetType());
            // The serializer uses the runtime type of data, not T, so data must not be null or
            // GetType throws.
            StringBuilder stringBuilder = new StringBuilder(); // 构造一个StringBuilder对象，用来存储Xml信息；
            StringWriter writer = new StringWriter(stringBuilder);
            xmlformat.Serialize(writer, data);
            // The writer is never flushed, so the result relies on StringWriter writing straight
            // into the builder.
            return stringBuilder.ToString();
        }
    }
}
