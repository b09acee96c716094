namespace TalviDor.Recharge {
    using System.Diagnostics;
    using System.ServiceModel;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.ippay.cn/")]
    public partial class prePayForScanPayByWechatRequest {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public TalviDor.Recharge.prePayForScanPayByWechatRequestBody Body;
        
        public prePayForScanPayByWechatRequest() {
        }
        
        public prePayForScanPayByWechatRequest(TalviDor.Recharge.prePayForScanPayByWechatRequestBody Body) {
            this.Body = Body;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.ippay.cn/")]
    public partial class prePayForScanPayByWechatRequestBody {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=0)]
        public string key;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=1)]
        public string yollyId;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=2)]
        public string yollyKey;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=3)]
        public string yollyFlow;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=4)]
        public double money;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=5)]
        public string payProductTypeCode;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=6)]
        public string paymentName;
        
        public prePayForScanPayByWechatRequestBody() {
        }
        
        public prePayForScanPayByWechatRequestBody(string key, string yollyId, string yollyKey, string yollyFlow, double money, string payProductTypeCode, string paymentName) {
            this.key = key;
            this.yollyId = yollyId;
            this.yollyKey = yollyKey;
            this.yollyFlow = yollyFlow;
            this.money = money;
            this.payProductTypeCode = payProductTypeCode;
            this.paymentName = paymentName;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.ippay.cn/")]
    public partial class prePayForScanPayByWechatResponse {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public TalviDor.Recharge.prePayForScanPayByWechatResponseBody Body;
        
        public prePayForScanPayByWechatResponse() {
        }
        
        public prePayForScanPayByWechatResponse(TalviDor.Recharge.prePayForScanPayByWechatResponseBody Body) {
            this.Body = Body;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.ippay.cn/")]
    public partial class prePayForScanPayByWechatResponseBody {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=0)]
        public string prePayForScanPayByWechatResult;
        
        public prePayForScanPayByWechatResponseBody() {
        }
        
        public prePayForScanPayByWechatResponseBody(string prePayForScanPayByWechatResult) {
            this.prePayForScanPayByWechatResult = prePayForScanPayByWechatResult;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.ippay.cn/")]
    public partial class queryByPaymentSerialNumberRequest {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public TalviDor.Recharge.queryByPaymentSerialNumberRequestBody Body;
        
        public queryByPaymentSerialNumberRequest() {
        }
        
        public queryByPaymentSerialNumberRequest(TalviDor.Recharge.queryByPaymentSerialNumberRequestBody Body) {
            this.Body = Body;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.ippay.cn/")]
    public partial class queryByPaymentSerialNumberRequestBody {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=0)]
        public string key;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=1)]
        public string yollyId;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=2)]
        public string yollyKey;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=3)]
        public string flowNumber;
        
        public queryByPaymentSerialNumberRequestBody() {
        }
        
        public queryByPaymentSerialNumberRequestBody(string key, string yollyId, string yollyKey, string flowNumber) {
            this.key = key;
            this.yollyId = yollyId;
            this.yollyKey = yollyKey;
            this.flowNumber = flowNumber;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.ippay.cn/")]
    public partial class queryByPaymentSerialNumberResponse {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public TalviDor.Recharge.queryByPaymentSerialNumberResponseBody Body;
        
        public queryByPaymentSerialNumberResponse() {
        }
        
        public queryByPaymentSerialNumberResponse(TalviDor.Recharge.queryByPaymentSerialNumberResponseBody Body) {
            this.Body = Body;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.ippay.cn/")]
    public partial class queryByPaymentSerialNumberResponseBody {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=0)]
        public string queryByPaymentSerialNumberResult;
        
        public queryByPaymentSerialNumberResponseBody() {
        }
        
        public queryByPaymentSerialNumberResponseBody(string queryByPaymentSerialNumberResult) {
            this.queryByPaymentSerialNumberResult = queryByPaymentSerialNumberResult;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.ippay.cn/")]
    public partial class refundByPaymentSerialNumberRequest {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public TalviDor.Recharge.refundByPaymentSerialNumberRequestBody Body;
        
        public refundByPaymentSerialNumberRequest() {
        }
        
        public refundByPaymentSerialNumberRequest(TalviDor.Recharge.refundByPaymentSerialNumberRequestBody Body) {
            this.Body = Body;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.ippay.cn/")]
    public partial class refundByPaymentSerialNumberRequestBody {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=0)]
        public string key;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=1)]
        public string yollyId;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=2)]
        public string yollyKey;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=3)]
        public string flowNumber;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=4)]
        public double money;
        
        public refundByPaymentSerialNumberRequestBody() {
        }
        
        public refundByPaymentSerialNumberRequestBody(string key, string yollyId, string yollyKey, string flowNumber, double money) {
            this.key = key;
            this.yollyId = yollyId;
            this.yollyKey = yollyKey;
            this.flowNumber = flowNumber;
            this.money = money;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.ippay.cn/")]
    public partial class refundByPaymentSerialNumberResponse {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public TalviDor.Recharge.refundByPaymentSerialNumberResponseBody Body;
        
        public refundByPaymentSerialNumberResponse() {
        }
        
        public refundByPaymentSerialNumberResponse(TalviDor.Recharge.refundByPaymentSerialNumberResponseBody Body) {
            this.Body = Body;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.ippay.cn/")]
    public partial class refundByPaymentSerialNumberResponseBody {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=0)]
        public string refundByPaymentSerialNumberResult;
        
        public refundByPaymentSerialNumberResponseBody() {
        }
        
        public refundByPaymentSerialNumberResponseBody(string refundByPaymentSerialNumberResult) {
            this.refundByPaymentSerialNumberResult = refundByPaymentSerialNumberResult;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "4.0.0.0")]
    [ServiceContractAttribute(ConfigurationName="Recharge.RechargeServiceSoap")]
    public interface RechargeServiceSoap {
        
        /// <remarks/>
        [OperationContractAttribute(Action="http://www.ippay.cn/prePayForScanPayByWechat", ReplyAction="*")]
        [XmlSerializerFormatAttribute(SupportFaults=true)]
        TalviDor.Recharge.prePayForScanPayByWechatResponse prePayForScanPayByWechat(TalviDor.Recharge.prePayForScanPayByWechatRequest request);
        
        /// <remarks/>
        [OperationContractAttribute(Action="http://www.ippay.cn/queryByPaymentSerialNumber", ReplyAction="*")]
        [XmlSerializerFormatAttribute(SupportFaults=true)]
        TalviDor.Recharge.queryByPaymentSerialNumberResponse queryByPaymentSerialNumber(TalviDor.Recharge.queryByPaymentSerialNumberRequest request);
        
        /// <remarks/>
        [OperationContractAttribute(Action="http://www.ippay.cn/refundByPaymentSerialNumber", ReplyAction="*")]
        [XmlSerializerFormatAttribute(SupportFaults=true)]
        TalviDor.Recharge.refundByPaymentSerialNumberResponse refundByPaymentSerialNumber(TalviDor.Recharge.refundByPaymentSerialNumberRequest request);
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "4.0.0.0")]
    public interface RechargeServiceSoapChannel : TalviDor.Recharge.RechargeServiceSoap, System.ServiceModel.IClientChannel {
    }
    
    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class RechargeServiceSoapClient : System.ServiceModel.ClientBase<TalviDor.Recharge.RechargeServiceSoap>, TalviDor.Recharge.RechargeServiceSoap {
        
        public RechargeServiceSoapClient() {
        }
        
        public RechargeServiceSoapClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public RechargeServiceSoapClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public RechargeServiceSoapClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public RechargeServiceSoapClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalviDor.Recharge.prePayForScanPayByWechatResponse TalviDor.Recharge.RechargeServiceSoap.prePayForScanPayByWechat(TalviDor.Recharge.prePayForScanPayByWechatRequest request) {
            return base.Channel.prePayForScanPayByWechat(request);
        }
        
        public string prePayForScanPayByWechat(string key, string yollyId, string yollyKey, string yollyFlow, double money, string payProductTypeCode, string paymentName) {
            TalviDor.Recharge.prePayForScanPayByWechatRequest inValue = new TalviDor.Recharge.prePayForScanPayByWechatRequest();
            inValue.Body = new TalviDor.Recharge.prePayForScanPayByWechatRequestBody();
            inValue.Body.key = key;
            inValue.Body.yollyId = yollyId;
            inValue.Body.yollyKey = yollyKey;
            inValue.Body.yollyFlow = yollyFlow;
            inValue.Body.money = money;
            inValue.Body.payProductTypeCode = payProductTypeCode;
            inValue.Body.paymentName = paymentName;
            TalviDor.Recharge.prePayForScanPayByWechatResponse retVal = ((TalviDor.Recharge.RechargeServiceSoap)(this)).prePayForScanPayByWechat(inValue);
            return retVal.Body.prePayForScanPayByWechatResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalviDor.Recharge.queryByPaymentSerialNumberResponse TalviDor.Recharge.RechargeServiceSoap.queryByPaymentSerialNumber(TalviDor.Recharge.queryByPaymentSerialNumberRequest request) {
            return base.Channel.queryByPaymentSerialNumber(request);
        }
        
        public string queryByPaymentSerialNumber(string key, string yollyId, string yollyKey, string flowNumber) {
            TalviDor.Recharge.queryByPaymentSerialNumberRequest inValue = new TalviDor.Recharge.queryByPaymentSerialNumberRequest();
            inValue.Body = new TalviDor.Recharge.queryByPaymentSerialNumberRequestBody();
            inValue.Body.key = key;
            inValue.Body.yollyId = yollyId;
            inValue.Body.yollyKey = yollyKey;
            inValue.Body.flowNumber = flowNumber;
            TalviDor.Recharge.queryByPaymentSerialNumberResponse retVal = ((TalviDor.Recharge.RechargeServiceSoap)(this)).queryByPaymentSerialNumber(inValue);
            return retVal.Body.queryByPaymentSerialNumberResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TalviDor.Recharge.refundByPaymentSerialNumberResponse TalviDor.Recharge.RechargeServiceSoap.refundByPaymentSerialNumber(TalviDor.Recharge.refundByPaymentSerialNumberRequest request) {
            return base.Channel.refundByPaymentSerialNumber(request);
        }
        
        public string refundByPaymentSerialNumber(string key, string yollyId, string yollyKey, string flowNumber, double money) {
            TalviDor.Recharge.refundByPaymentSerialNumberRequest inValue = new TalviDor.Recharge.refundByPaymentSerialNumberRequest();
            inValue.Body = new TalviDor.Recharge.refundByPaymentSerialNumberRequestBody();
            inValue.Body.key = key;
            inValue.Body.yollyId = yollyId;
            inValue.Body.yollyKey = yollyKey;
            inValue.Body.flowNumber = flowNumber;
            inValue.Body.money = money;
            TalviDor.Recharge.refundByPaymentSerialNumberResponse retVal = ((TalviDor.Recharge.RechargeServiceSoap)(this)).refundByPaymentSerialNumber(inValue);
            return retVal.Body.refundByPaymentSerialNumberResult;
        }
    }
}
