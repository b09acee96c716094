/*
 * Describes one bet type for XmlSerializer, with each property read from and written to the XML
 * attribute named in its attribute, so names must match exactly, case included. Both lotteryid and
 * LotteryId are mapped, and they are separate attributes differing only in case.
 */
using System.Xml;
using System.Xml.Serialization;
namespace SSCMobile.Models
{
    public class BetTypePanel
    {
        #region Properties

        [XmlAttribute("BetName")]
        public string BetName { get; set; }

        [XmlAttribute("BetId")]
        public int BetId { get; set; }

        [XmlAttribute("lotteryid")]
        public int lotteryid { get; set; }

        [XmlAttribute("BetTypeId")]
        public int BetTypeId { get; set; }

        /// <summary>
        /// XmlIgnore keeps this out of the XML, so after deserializing it stays false unless code
        /// sets it.
        /// </summary>
        [XmlIgnore]
        public bool IsReturnPointLocked { get; set; }

        [XmlAttribute("LockedReturnPoint")]
        public decimal LockedReturnPoint { get; set; }

        [XmlAttribute("LotteryId")]
        public int LotteryId { get; set; }

        [XmlAttribute("MinUnitPaymentPrice")]
        public decimal MinUnitPaymentPrice { get; set; }

        [XmlAttribute("OffsetPaymentPrice")]
        public decimal OffsetPaymentPrice { get; set; }

        /// <summary>
        /// The XML attribute "Rules" fills RulesString.
        /// </summary>
        [XmlAttribute("Rules")]
        public string RulesString { get; set; }

        [XmlAttribute("SortOrder")]
        public int SortOrder { get; set; }

        [XmlAttribute("TypeLevel")]
        public int TypeLevel { get; set; }

        [XmlAttribute("UnitPaymentPrice")]
        public decimal UnitPaymentPrice { get; set; }

        [XmlAttribute("DataPanel")]
        public string DataPanel { get; set; }

        [XmlAttribute("PreDataPanel")]
        public string PreDataPanel { get; set; }

        [XmlAttribute("DataValue")]
        public string DataValue { get; set; }

        #endregion
                
        /// <summary>
        /// Returning BetName lets lists and string formatting show the bet's name.
        /// </summary>
        public override string ToString()
        {
            return this.BetName;
        }
    }
}
