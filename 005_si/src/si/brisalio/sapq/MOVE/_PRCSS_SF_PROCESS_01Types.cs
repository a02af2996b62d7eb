#pragma warning disable 1591

// Message and data types plus the client for the _PRCSS_SF_PROCESS_01 contract
// (_PRCSS_SF_PROCESS_01.cs). SAP rfc style: the request body is <_-PRCSS_-SF_PROCESS_01>, the
// answer <_-PRCSS_-SF_PROCESS_01.Response>, both in urn:sap-com:document:sap:rfc:functions with
// unqualified children (same fields as the older web reference in 009 BRISALIOReference.cs).
// The production system (RunInProduction) uses the same contract with its own endpoint.
namespace si.brisalio.sapq.MOVE {
    using System;
    using System.Xml.Serialization;
    using System.Xml.Schema;
    using System.ServiceModel;


    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="urn:sap-com:document:sap:rfc:functions")]
    public partial class _PRCSS_SF_PROCESS_011 {

        /// <summary>
        /// Null string inputs are left out of the request by XmlSerializer rather than sent empty.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string I_HUMNUMBEREX { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string I_HUMNUMBERIN { get; set; }

        /// <summary>
        /// Always written, as 0 when not set, in invariant decimal form.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public decimal I_HUMQTY { get; set; }

        /// <summary>
        /// Three location inputs are sent as given; nothing here relates I_LOC to I_LOCFROM or
        /// I_LOCTO.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string I_LOC { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string I_LOCFROM { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string I_LOCTO { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string I_ORDERNUM { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string I_PROCESSTYPE { get; set; }
    }

    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="urn:sap-com:document:sap:rfc:functions")]
    public partial class _PRCSS_SF_PROCESS_01Response {

        /// <summary>
        /// Keeps 0 when the answer omits the element.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public int E_RESULT_NUM { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string E_RESULT_STR { get; set; }
    }

    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="urn:sap-com:document:sap:rfc:functions")]
    public partial class _PRCSS_SF_PROCESS_01RfcException {

        /// <summary>
        /// Fault name typed as _PRCSS_SF_PROCESS_01RfcExceptions rather than the plain string used
        /// by the GETHUM contract.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public _PRCSS_SF_PROCESS_01RfcExceptions Name { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Text { get; set; }
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class _PRCSS_SF_PROCESS_01Request {

        /// <summary>
        /// Order=0 pins the only body member to the first position; with IsWrapped=false it is also
        /// the body root.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Name="_-PRCSS_-SF_PROCESS_01", Namespace="urn:sap-com:document:sap:rfc:functions", Order=0)]
        public _PRCSS_SF_PROCESS_011 _PRCSS_SF_PROCESS_01;
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class _PRCSS_SF_PROCESS_01Response1 {

        /// <summary>
        /// Answer body root; callers read E_RESULT_NUM through the object in this field.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Name="_-PRCSS_-SF_PROCESS_01.Response", Namespace="urn:sap-com:document:sap:rfc:functions", Order=0)]
        public _PRCSS_SF_PROCESS_01Response _PRCSS_SF_PROCESS_01Response;
    }

    /// <summary>
    /// Contract plus IClientChannel, so one reference can call and also open, close or abort.
    /// </summary>
    public interface _PRCSS_SF_PROCESS_01Channel : si.brisalio.sapq.MOVE._PRCSS_SF_PROCESS_01, System.ServiceModel.IClientChannel {
    }

    public partial class _PRCSS_SF_PROCESS_01Client : System.ServiceModel.ClientBase<si.brisalio.sapq.MOVE._PRCSS_SF_PROCESS_01>, si.brisalio.sapq.MOVE._PRCSS_SF_PROCESS_01 {

        /// <summary>
        /// Binding and endpoint come only from the caller.
        /// </summary>
        public _PRCSS_SF_PROCESS_01Client(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) :
                base(binding, remoteAddress) {
        }

        /// <summary>
        /// Explicit implementation: forwards the built message to the channel unchanged.
        /// </summary>
        System.Threading.Tasks.Task<si.brisalio.sapq.MOVE._PRCSS_SF_PROCESS_01Response1> si.brisalio.sapq.MOVE._PRCSS_SF_PROCESS_01._PRCSS_SF_PROCESS_01Async(si.brisalio.sapq.MOVE._PRCSS_SF_PROCESS_01Request request) {
            return base.Channel._PRCSS_SF_PROCESS_01Async(request);
        }

        /// <summary>
        /// Overload for callers holding only the data class; the data type is
        /// _PRCSS_SF_PROCESS_011, while _PRCSS_SF_PROCESS_01 is the contract.
        /// </summary>
        public System.Threading.Tasks.Task<si.brisalio.sapq.MOVE._PRCSS_SF_PROCESS_01Response1> _PRCSS_SF_PROCESS_01Async(si.brisalio.sapq.MOVE._PRCSS_SF_PROCESS_011 _PRCSS_SF_PROCESS_01) {
            si.brisalio.sapq.MOVE._PRCSS_SF_PROCESS_01Request inValue = new si.brisalio.sapq.MOVE._PRCSS_SF_PROCESS_01Request();
            inValue._PRCSS_SF_PROCESS_01 = _PRCSS_SF_PROCESS_01;
            // The cast reaches the explicit implementation, since this overload does not accept
            // the request message.
            return ((si.brisalio.sapq.MOVE._PRCSS_SF_PROCESS_01)(this))._PRCSS_SF_PROCESS_01Async(inValue);
        }
    }
}

#pragma warning restore 1591
