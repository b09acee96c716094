/*
 * WCF contract and proxy for the AG SOAP service. The agSoap interface declares each operation
 * with its tempuri SOAP action and XmlSerializer formatting. agSoapClient implements every
 * operation by forwarding the same arguments to the channel that ClientBase creates. The
 * parameterless constructor reads the endpoint URL from the AG_SOAP_URL system setting on each
 * construction and pairs it with a basic HTTP binding sized for large paged replies. The other
 * constructor takes both binding and address from the caller. Each proxy is a ClientBase instance
 * that callers close or abort when finished.
 */
namespace paul.ag
{
    using System.ServiceModel;

    /// <summary>
    /// AG 接口服务（SOAP 1.1，document/literal）。地址为系统参数 AG_SOAP_URL。
    /// 每个操作的第一个参数是请求密钥（AGClient.AG_REQUEST_KEY），返回值都是字符串：
    /// 余额，AG 的 XML 结果（&lt;result info="0" msg=""/&gt;，info 为 0 表示成功），或分页 JSON（total, rows, footer）。
    /// </summary>
    [ServiceContractAttribute(Namespace = "http://tempuri.org/", ConfigurationName = "ag.agSoap")]
    public interface agSoap
    {
        /// <summary>AG 钱包余额，没有账号时为空</summary>
        [OperationContractAttribute(Action = "http://tempuri.org/getBalance", ReplyAction = "*")]
        [XmlSerializerFormatAttribute(SupportFaults = true)]
        string getBalance(string key, string userId, string agCode);

        /// <summary>建立（或更新）会员的 AG 账号及其上级代理关系</summary>
        [OperationContractAttribute(Action = "http://tempuri.org/initProxyUser", ReplyAction = "*")]
        [XmlSerializerFormatAttribute(SupportFaults = true)]
        string initProxyUser(string key, string agCode, string userId, string userType, string userUp, string bbinUserId, string ptUserId);

        /// <summary>检查或创建游戏账号；acType 1 真钱账号，0 试玩账号</summary>
        [OperationContractAttribute(Action = "http://tempuri.org/checkOrCreateGameAccout", ReplyAction = "*")]
        [XmlSerializerFormatAttribute(SupportFaults = true)]
        string checkOrCreateGameAccout(string key, string acType, string password, string oddType, string userId, string userType, string userUp, string agCode);

        /// <summary>上分（IN，转入 AG）/下分（OUT，转出 AG），billNo 为转账单号</summary>
        [OperationContractAttribute(Action = "http://tempuri.org/transfer", ReplyAction = "*")]
        [XmlSerializerFormatAttribute(SupportFaults = true)]
        string transfer(string key, string agCode, string userId, string billNo, string type, double amount);

        /// <summary>投注记录（分页 JSON）</summary>
        [OperationContractAttribute(Action = "http://tempuri.org/loadAGBetRecords", ReplyAction = "*")]
        [XmlSerializerFormatAttribute(SupportFaults = true)]
        string loadAGBetRecords(string key, string userId, string billNo, string agCode, string gameType, string platformType, string round, string dataType, string startDate, string endDate, int page, int rows);

        /// <summary>上分/下分记录（分页 JSON）</summary>
        [OperationContractAttribute(Action = "http://tempuri.org/loadAGFundsRecords", ReplyAction = "*")]
        [XmlSerializerFormatAttribute(SupportFaults = true)]
        string loadAGFundsRecords(string key, string userId, string billNo, string agCode, string transferType, string startTime, string endTime, int page, int rows);

        /// <summary>代理报表：下级的投注、派彩、输赢（分页 JSON）</summary>
        [OperationContractAttribute(Action = "http://tempuri.org/loadProxyReport", ReplyAction = "*")]
        [XmlSerializerFormatAttribute(SupportFaults = true)]
        string loadProxyReport(string key, string agCode, string userId, string memberType, string startTime, string endTime, string isShowDetail, int page, int rows);
    }

    /// <summary>
    /// Joins the service contract with IClientChannel, so a channel factory can produce channels
    /// that expose both the operations and the channel lifecycle members.
    /// </summary>
    public interface agSoapChannel : paul.ag.agSoap, System.ServiceModel.IClientChannel
    {
    }

    public partial class agSoapClient : System.ServiceModel.ClientBase<paul.ag.agSoap>, paul.ag.agSoap
    {
        /// <summary>
        /// 按系统参数 AG_SOAP_URL 连接
        /// </summary>
        public agSoapClient() :
                base(DefaultBinding(), new EndpointAddress(new ClsDatabase.CDBSystem_config().GetInfo("AG_SOAP_URL")))
        {
        }

        /// <summary>
        /// Skips the AG_SOAP_URL lookup; the caller supplies both the binding and the endpoint.
        /// </summary>
        public agSoapClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) :
                base(binding, remoteAddress)
        {
        }

        /// <summary>
        /// Each proxy built by the parameterless constructor gets its own new binding instance.
        /// </summary>
        private static BasicHttpBinding DefaultBinding()
        {
            BasicHttpBinding binding = new BasicHttpBinding();
            // 16 × 1024 × 1024 = 16,777,216 bytes, far above BasicHttpBinding's default of 65,536,
            // so large paged JSON replies are accepted; a reply larger than this still faults.
            binding.MaxReceivedMessageSize = 16 * 1024 * 1024;
            // A request not sent within 60 seconds fails with a timeout exception instead of a
            // return string.
            binding.SendTimeout = System.TimeSpan.FromSeconds(60);
            return binding;
        }

        public string getBalance(string key, string userId, string agCode)
        {
            // These calls are synchronous; SOAP faults and transport errors surface as exceptions,
            // and only service-level outcomes arrive in the returned string.
            return base.Channel.getBalance(key, userId, agCode);
        }

        public string initProxyUser(string key, string agCode, string userId, string userType, string userUp, string bbinUserId, string ptUserId)
        {
            return base.Channel.initProxyUser(key, agCode, userId, userType, userUp, bbinUserId, ptUserId);
        }

        public string checkOrCreateGameAccout(string key, string acType, string password, string oddType, string userId, string userType, string userUp, string agCode)
        {
            return base.Channel.checkOrCreateGameAccout(key, acType, password, oddType, userId, userType, userUp, agCode);
        }

        public string transfer(string key, string agCode, string userId, string billNo, string type, double amount)
        {
            // The amount is sent as a double, and the direction is whatever string the caller
            // passes in type.
            return base.Channel.transfer(key, agCode, userId, billNo, type, amount);
        }

        public string loadAGBetRecords(string key, string userId, string billNo, string agCode, string gameType, string platformType, string round, string dataType, string startDate, string endDate, int page, int rows)
        {
            return base.Channel.loadAGBetRecords(key, userId, billNo, agCode, gameType, platformType, round, dataType, startDate, endDate, page, rows);
        }

        public string loadAGFundsRecords(string key, string userId, string billNo, string agCode, string transferType, string startTime, string endTime, int page, int rows)
        {
            return base.Channel.loadAGFundsRecords(key, userId, billNo, agCode, transferType, startTime, endTime, page, rows);
        }

        public string loadProxyReport(string key, string agCode, string userId, string memberType, string startTime, string endTime, string isShowDetail, int page, int rows)
        {
            return base.Channel.loadProxyReport(key, agCode, userId, memberType, startTime, endTime, isShowDetail, page, rows);
        }
    }
}
