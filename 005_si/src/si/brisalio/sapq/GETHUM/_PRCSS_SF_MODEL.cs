#pragma warning disable 1591

namespace si.brisalio.sapq.GETHUM {
    using System;
    using System.Xml.Serialization;
    using System.Xml.Schema;
    using System.ServiceModel;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.ServiceModel.ServiceContractAttribute(Name="_-PRCSS_-SF_MODEL", Namespace="urn:sap-com:document:sap:rfc:functions", ConfigurationName="si.brisalio.sapq.GETHUM._PRCSS_SF_MODEL")]
    public interface _PRCSS_SF_MODEL {
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:sap-com:document:sap:rfc:functions:_-PRCSS_-SF_MODEL:_-PRCSS_-SF_GETHUMCONTAINERRequest", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.FaultContractAttribute(typeof(si.brisalio.sapq.GETHUM._PRCSS_SF_GETHUMCONTAINERRfcException), Action="urn:sap-com:document:sap:rfc:functions:_-PRCSS_-SF_MODEL:_-PRCSS_-SF_GETHUMCONTAINERRequest", Name="_-PRCSS_-SF_GETHUMCONTAINER.Exception")]
        System.Threading.Tasks.Task<si.brisalio.sapq.GETHUM._PRCSS_SF_GETHUMCONTAINERResponse1> _PRCSS_SF_GETHUMCONTAINERAsync(si.brisalio.sapq.GETHUM._PRCSS_SF_GETHUMCONTAINERRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:sap-com:document:sap:rfc:functions:_-PRCSS_-SF_MODEL:_-PRCSS_-SF_HUMWMMOVERequest", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.FaultContractAttribute(typeof(si.brisalio.sapq.GETHUM._PRCSS_SF_HUMWMMOVERfcException), Action="urn:sap-com:document:sap:rfc:functions:_-PRCSS_-SF_MODEL:_-PRCSS_-SF_HUMWMMOVERequest", Name="_-PRCSS_-SF_HUMWMMOVE.Exception")]
        System.Threading.Tasks.Task<si.brisalio.sapq.GETHUM._PRCSS_SF_HUMWMMOVEResponse1> _PRCSS_SF_HUMWMMOVEAsync(si.brisalio.sapq.GETHUM._PRCSS_SF_HUMWMMOVERequest request);
    }
}

#pragma warning restore 1591
