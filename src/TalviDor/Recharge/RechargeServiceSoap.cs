#pragma warning disable 1591

namespace TalviDor.Recharge {
    using System;
    using System.Xml.Serialization;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="Recharge.RechargeServiceSoap")]
    public interface RechargeServiceSoap {
        
        // CODEGEN: 命名空间 http://tempuri.org/ 的元素名称 prePayForScanPayByWechatRequest 将生成消息协定，因为它具有非包装的属性或多个参数。
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/prePayForScanPayByWechat", ReplyAction="*")]
        prePayForScanPayByWechatResponse prePayForScanPayByWechat(prePayForScanPayByWechatRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/queryByPaymentSerialNumber", ReplyAction="*")]
        queryByPaymentSerialNumberResponse queryByPaymentSerialNumber(queryByPaymentSerialNumberRequest request);
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/refundByPaymentSerialNumber", ReplyAction="*")]
        refundByPaymentSerialNumberResponse refundByPaymentSerialNumber(refundByPaymentSerialNumberRequest request);
    }
}

#pragma warning restore 1591
