// Message and data types plus the client for the _PRCSS_SF_05_01 contract (_PRCSS_SF_05_01.cs,
// stacker input and consumption bookings). SAP rfc style like the contract: the request body is
// <_-PRCSS_-SF_05_01>, the answer <_-PRCSS_-SF_05_01.Response>, both in
// urn:sap-com:document:sap:rfc:functions with unqualified children. The inputs name what the
// callers pass (roof, ME, ident, amount, workcenter, process type); the answer is the RESPONSE
// structure with RESULT_NUM (0 = booked) and RESULT_STR.
// The production system (RunInProduction) uses the same contract with its own endpoint.
namespace si.brisalio.saqp.SF_05_01_SVC {
    using System.ServiceModel;


    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="urn:sap-com:document:sap:rfc:functions")]
    public partial class _PRCSS_SF_05_011 {

        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string I_HUMNUMBEREX { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string I_HUMNUMBERIN { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string I_MATNR { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public decimal I_QTY { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string I_WORKCENTER { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string I_PROCESSTYPE { get; set; }
    }

    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="urn:sap-com:document:sap:rfc:functions")]
    public partial class _PRCSS_SF_05_01Response {

        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public _PRCSS_SF_05_01_RESPONSE RESPONSE { get; set; }
    }

    [System.Xml.Serialization.XmlTypeAttribute(TypeName="_-PRCSS_-SF_05_01_RESPONSE", Namespace="urn:sap-com:document:sap:rfc:functions")]
    public partial class _PRCSS_SF_05_01_RESPONSE {

        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public int RESULT_NUM { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string RESULT_STR { get; set; }
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class _PRCSS_SF_05_01Request {

        [System.ServiceModel.MessageBodyMemberAttribute(Name="_-PRCSS_-SF_05_01", Namespace="urn:sap-com:document:sap:rfc:functions")]
        public _PRCSS_SF_05_011 _PRCSS_SF_05_01;
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class _PRCSS_SF_05_01Response1 {

        [System.ServiceModel.MessageBodyMemberAttribute(Name="_-PRCSS_-SF_05_01.Response", Namespace="urn:sap-com:document:sap:rfc:functions")]
        public _PRCSS_SF_05_01Response _PRCSS_SF_05_01Response;
    }

    public partial class _PRCSS_SF_05_01Client : System.ServiceModel.ClientBase<si.brisalio.saqp.SF_05_01_SVC._PRCSS_SF_05_01>, si.brisalio.saqp.SF_05_01_SVC._PRCSS_SF_05_01 {

        public _PRCSS_SF_05_01Client(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) :
                base(binding, remoteAddress) {
        }

        public System.Threading.Tasks.Task<si.brisalio.saqp.SF_05_01_SVC._PRCSS_SF_05_01Response1> _PRCSS_SF_05_01Async(si.brisalio.saqp.SF_05_01_SVC._PRCSS_SF_05_01Request request) {
            return base.Channel._PRCSS_SF_05_01Async(request);
        }
    }
}
