namespace si.brisalio.sapq.GETHUM_MultiHU {
    using System.Net.Security;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using System;
    using System.Runtime.InteropServices;
    using System.Threading.Tasks;
    using System.Diagnostics.CodeAnalysis;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.2.0-preview1.23462.5")]
    [System.ServiceModel.ServiceContractAttribute(Name="_-PRCSS_-SF_GETHUMCONTAINER_01", Namespace="urn:sap-com:document:sap:soap:functions:mc-style", ConfigurationName="si.brisalio.sapq.GETHUM_MultiHU._PRCSS_SF_GETHUMCONTAINER_01")]
    public interface _PRCSS_SF_GETHUMCONTAINER_01 {
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:sap-com:document:sap:soap:functions:mc-style:_-PRCSS_-SF_GETHUMCONTAINER_" +
            "01:_-prcss_-sfGethumcontainer01Request", ReplyAction="*")]
        [System.ServiceModel.FaultContractAttribute(typeof(si.brisalio.sapq.GETHUM_MultiHU._prcss_sfGethumcontainer01RfcException), Action="urn:sap-com:document:sap:soap:functions:mc-style:_-PRCSS_-SF_GETHUMCONTAINER_" +
            "01:_-prcss_-sfGethumcontainer01Request", Name="_-prcss_-sfGethumcontainer01.Exception")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        System.Threading.Tasks.Task<si.brisalio.sapq.GETHUM_MultiHU._prcss_sfGethumcontainer01Response1> _prcss_sfGethumcontainer01Async(si.brisalio.sapq.GETHUM_MultiHU._prcss_sfGethumcontainer01Request request);
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.2.0-preview1.23462.5")]
    [System.Xml.Serialization.XmlTypeAttribute(TypeName="_-prcss_-sfGethumcontainer01.RfcExceptions", Namespace="urn:sap-com:document:sap:soap:functions:mc-style")]
    public enum _prcss_sfGethumcontainer01RfcExceptions {
        
        Generalexc,
        
        Invalidinputexc,
        
        Notfoundexc,
    }
}
