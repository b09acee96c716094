/*
 * Maps one XML element whose five attributes fill these string properties when XmlSerializer reads
 * or writes it.
 */
using System.Web;
using System.Xml.Serialization;

namespace TalviDor.Models
{
    public class BetSettingSub
    {
        /// <summary>
        /// Each XmlAttribute name is set explicitly, so renaming a property does not change the
        /// attribute name in the XML.
        /// </summary>
        [XmlAttribute("lotteryType")]
        public string lotteryType { get; set; }
        [XmlAttribute("bet_id")]
        public string bet_id { get; set; }
        [XmlAttribute("bet_name_parent")]
        public string bet_name_parent { get; set; }
        [XmlAttribute("bet_name")]
        public string bet_name { get; set; }
        [XmlAttribute("bet_peilv")]
        public string bet_peilv { get; set; }
    }
}
