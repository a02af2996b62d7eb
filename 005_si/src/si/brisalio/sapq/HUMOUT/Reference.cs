namespace si.brisalio.sapq.HUMOUT {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "8.0.11.1")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="urn:sap-com:document:sap:soap:functions:mc-style")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="_-prcss_-sf05", WrapperNamespace="urn:sap-com:document:sap:soap:functions:mc-style", IsWrapped=true)]
    public partial class _prcss_sf05Request {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=0)]
        public string ILgpla;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=1)]
        public string IMaterial;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=2)]
        public decimal IQty;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=3)]
        public string IRoofid;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=4)]
        public string IWerks;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=5)]
        [System.Xml.Serialization.XmlArrayItemAttribute(typeof(PRCSS_SF_05_SOLPSExMesssageLin2), Namespace="urn:sap-com:document:sap:rfc:functions", IsNullable=false)]
        public PRCSS_SF_05_SOLPSExMesssageLin2[] SOLPSEXMESSSAGELIN;
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "8.0.11.1")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="urn:sap-com:document:sap:soap:functions:mc-style")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class _prcss_sf05Response {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:sap-com:document:sap:soap:functions:mc-style", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Namespace="urn:sap-com:document:sap:rfc:functions", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public System.Xml.XmlElement MTOMRESPONSE;
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "8.0.11.1")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:sap-com:document:sap:rfc:functions")]
    public partial class PRCSS_SF_05_SOLPSExMesssageLin2 {
        
        private string lINEField;
        
        public string LINE {
            get {
                return this.lINEField;
            }
            set {
                this.lINEField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Name="_-PRCSS_-SF_05", Namespace="urn:sap-com:document:sap:soap:functions:mc-style", ConfigurationName="si.brisalio.sapq.HUMOUT._PRCSS_SF_05")]
    public interface _PRCSS_SF_05 {
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:sap-com:document:sap:soap:functions:mc-style:_-PRCSS_-SF_05:_-prcss_-sf05Reque" +
            "st", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        System.Threading.Tasks.Task<si.brisalio.sapq.HUMOUT._prcss_sf05Response1> _prcss_sf05Async(si.brisalio.sapq.HUMOUT._prcss_sf05Request request);
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "8.0.11.1")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="_-prcss_-sf05Response", WrapperNamespace="urn:sap-com:document:sap:soap:functions:mc-style", IsWrapped=true)]
    public partial class _prcss_sf05Response1 {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:sap-com:document:sap:rfc:functions")]
        public System.Xml.XmlElement MTOMRESPONSE;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=0)]
        public int EResultNum;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=1)]
        public string EResultStr;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=2)]
        [System.Xml.Serialization.XmlArrayItemAttribute(typeof(PRCSS_SF_05_SOLPSExMesssageLin2), Namespace="urn:sap-com:document:sap:rfc:functions", IsNullable=false)]
        public PRCSS_SF_05_SOLPSExMesssageLin2[] SOLPSEXMESSSAGELIN;
        
        public _prcss_sf05Response1() {
        }
        
        public _prcss_sf05Response1(System.Xml.XmlElement MTOMRESPONSE, PRCSS_SF_05_SOLPSExMesssageLin2[] SOLPSEXMESSSAGELIN) {
            this.MTOMRESPONSE = MTOMRESPONSE;
            this.SOLPSEXMESSSAGELIN = SOLPSEXMESSSAGELIN;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "8.0.11.1")]
    public interface _PRCSS_SF_05Channel : si.brisalio.sapq.HUMOUT._PRCSS_SF_05, System.ServiceModel.IClientChannel {
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "8.0.11.1")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class _PRCSS_SF_05Client : System.ServiceModel.ClientBase<si.brisalio.sapq.HUMOUT._PRCSS_SF_05>, si.brisalio.sapq.HUMOUT._PRCSS_SF_05 {
        
        public _PRCSS_SF_05Client() {
        }
        
        public _PRCSS_SF_05Client(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        System.Threading.Tasks.Task<si.brisalio.sapq.HUMOUT._prcss_sf05Response1> si.brisalio.sapq.HUMOUT._PRCSS_SF_05._prcss_sf05Async(si.brisalio.sapq.HUMOUT._prcss_sf05Request request) {
            return base.Channel._prcss_sf05Async(request);
        }
        
        public System.Threading.Tasks.Task<si.brisalio.sapq.HUMOUT._prcss_sf05Response1> _prcss_sf05Async(System.Xml.XmlElement MTOMRESPONSE, PRCSS_SF_05_SOLPSExMesssageLin2[] SOLPSEXMESSSAGELIN) {
            si.brisalio.sapq.HUMOUT._prcss_sf05Request inValue = new si.brisalio.sapq.HUMOUT._prcss_sf05Request();
            inValue.SOLPSEXMESSSAGELIN = SOLPSEXMESSSAGELIN;
            return ((si.brisalio.sapq.HUMOUT._PRCSS_SF_05)(this))._prcss_sf05Async(inValue);
        }
    }
}
