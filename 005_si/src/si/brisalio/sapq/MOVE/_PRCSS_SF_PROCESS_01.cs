#pragma warning disable 1591

namespace si.brisalio.sapq.MOVE {
    using System;
    using System.Xml.Serialization;
    using System.Xml.Schema;
    using System.ServiceModel;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.ServiceModel.ServiceContractAttribute(Name="_-PRCSS_-SF_PROCESS_01", Namespace="urn:sap-com:document:sap:rfc:functions", ConfigurationName="si.brisalio.sapq.MOVE._PRCSS_SF_PROCESS_01")]
    public interface _PRCSS_SF_PROCESS_01 {
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:sap-com:document:sap:rfc:functions:_-PRCSS_-SF_PROCESS_01:_-PRCSS_-SF_PROCESS_01Request", ReplyAction="urn:sap-com:document:sap:rfc:functions:_-PRCSS_-SF_PROCESS_01:_-PRCSS_-SF_PROCESS_01Response")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.FaultContractAttribute(typeof(si.brisalio.sapq.MOVE._PRCSS_SF_PROCESS_01RfcException), Action="http://www.w3.org/2005/08/addressing/soap/fault", Name="_-PRCSS_-SF_PROCESS_01.Exception")]
        System.Threading.Tasks.Task<si.brisalio.sapq.MOVE._PRCSS_SF_PROCESS_01Response1> _PRCSS_SF_PROCESS_01Async(si.brisalio.sapq.MOVE._PRCSS_SF_PROCESS_01Request request);
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:sap-com:document:sap:rfc:functions", TypeName="_-PRCSS_-SF_PROCESS_01.RfcExceptions")]
    public enum _PRCSS_SF_PROCESS_01RfcExceptions {
        
        [System.Xml.Serialization.XmlEnumAttribute("_-PRCSS_-CX_SF_GEN_EXCEPTION")]
        _PRCSS_CX_SF_GEN_EXCEPTION,
    }
}

#pragma warning restore 1591
