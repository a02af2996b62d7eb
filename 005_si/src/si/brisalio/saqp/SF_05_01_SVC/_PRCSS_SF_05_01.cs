namespace si.brisalio.saqp.SF_05_01_SVC {
    using System.Net.Security;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using System;
    using System.Threading.Tasks;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Name="_-PRCSS_-SF_05_01", Namespace="urn:sap-com:document:sap:rfc:functions", ConfigurationName="si.brisalio.saqp.SF_05_01_SVC._PRCSS_SF_05_01")]
    public interface _PRCSS_SF_05_01 {
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:sap-com:document:sap:rfc:functions:_-PRCSS_-SF_05_01:_-PRCSS_-SF_05_01Request" +
            "", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        System.Threading.Tasks.Task<si.brisalio.saqp.SF_05_01_SVC._PRCSS_SF_05_01Response1> _PRCSS_SF_05_01Async(si.brisalio.saqp.SF_05_01_SVC._PRCSS_SF_05_01Request request);
    }
}
