#pragma warning disable 1591

// Message and data types plus the client for the _PRCSS_SF_MODEL contract (_PRCSS_SF_MODEL.cs).
// SAP rfc style: the request body is <_-PRCSS_-SF_GETHUMCONTAINER>, the answer
// <_-PRCSS_-SF_GETHUMCONTAINER.Response>, both in urn:sap-com:document:sap:rfc:functions with
// unqualified children; tables carry their rows as <item> elements.
// The production system (RunInProduction) uses the same contract with its own endpoint.
namespace si.brisalio.sapq.GETHUM {
    using System;
    using System.Xml.Serialization;
    using System.Xml.Schema;
    using System.ServiceModel;


    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="urn:sap-com:document:sap:rfc:functions")]
    public partial class _PRCSS_SF_GETHUMCONTAINER {

        /// <summary>
        /// XmlSerializer leaves out a null string element entirely, so an unset input is absent
        /// from the request rather than sent empty.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string I_HUMNUMBEREX { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string I_HUMNUMBERIN { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string I_LANGUAGE { get; set; }

        /// <summary>
        /// A decimal is always written, as 0 when unset, and XmlSerializer formats it invariantly
        /// with a dot as separator.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public decimal I_PROCESSTIMESTAMP1 { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string I_PROCESSTYPE { get; set; }
    }

    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="urn:sap-com:document:sap:rfc:functions")]
    public partial class _PRCSS_SF_GETHUMCONTAINERResponse {

        /// <summary>
        /// Stays null when the answer has no E_OUT element, so readers must check it before reading
        /// the result code.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public _PRCSS_SF_OUT E_OUT { get; set; }
    }

    [System.Xml.Serialization.XmlTypeAttribute(TypeName="_-PRCSS_-SF_OUT", Namespace="urn:sap-com:document:sap:rfc:functions")]
    public partial class _PRCSS_SF_OUT {

        /// <summary>
        /// If E_RESULT_NUM is missing from the answer, the property keeps the int default 0.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public int E_RESULT_NUM { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string E_RESULT_STR { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string HUMNUMBERIN { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public decimal WEIGHTBR { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public decimal WEIGHTNT { get; set; }

        /// <summary>
        /// The MATERIAL element wraps one &lt;item&gt; per entry; an absent wrapper leaves the
        /// array null, and IsNullable=false means null entries are written as nothing rather than
        /// as nil elements.
        /// </summary>
        [System.Xml.Serialization.XmlArrayAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.Xml.Serialization.XmlArrayItemAttribute("item", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=false)]
        public _PRCSS_SF_MATERIAL[] MATERIAL { get; set; }
    }

    [System.Xml.Serialization.XmlTypeAttribute(TypeName="_-PRCSS_-SF_MATERIAL", Namespace="urn:sap-com:document:sap:rfc:functions")]
    public partial class _PRCSS_SF_MATERIAL {

        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string MATNR { get; set; }

        /// <summary>
        /// Same item wrapping one level down: each material lists its CLASS001 groups.
        /// </summary>
        [System.Xml.Serialization.XmlArrayAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.Xml.Serialization.XmlArrayItemAttribute("item", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=false)]
        public _PRCSS_SF_MAT_CLASS_001[] CLASS001 { get; set; }
    }

    [System.Xml.Serialization.XmlTypeAttribute(TypeName="_-PRCSS_-SF_MAT_CLASS_001", Namespace="urn:sap-com:document:sap:rfc:functions")]
    public partial class _PRCSS_SF_MAT_CLASS_001 {

        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string NAME { get; set; }

        /// <summary>
        /// Innermost table: each class group lists its characteristics as name and value pairs.
        /// </summary>
        [System.Xml.Serialization.XmlArrayAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.Xml.Serialization.XmlArrayItemAttribute("item", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=false)]
        public _PRCSS_SF_CHARACT[] CHARACT { get; set; }
    }

    [System.Xml.Serialization.XmlTypeAttribute(TypeName="_-PRCSS_-SF_CHARACT", Namespace="urn:sap-com:document:sap:rfc:functions")]
    public partial class _PRCSS_SF_CHARACT {

        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string NAME { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string VALUE { get; set; }
    }

    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="urn:sap-com:document:sap:rfc:functions")]
    public partial class _PRCSS_SF_GETHUMCONTAINERRfcException {

        /// <summary>
        /// Name is a plain string here, so any fault name in the body maps without conversion.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Name { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Text { get; set; }
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class _PRCSS_SF_GETHUMCONTAINERRequest {

        /// <summary>
        /// With IsWrapped=false there is no operation wrapper, so this element is the SOAP body's
        /// root; the Name gives it the SAP spelling that a C# field cannot carry.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Name="_-PRCSS_-SF_GETHUMCONTAINER", Namespace="urn:sap-com:document:sap:rfc:functions")]
        public _PRCSS_SF_GETHUMCONTAINER _PRCSS_SF_GETHUMCONTAINER;
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class _PRCSS_SF_GETHUMCONTAINERResponse1 {

        /// <summary>
        /// The answer's body root; its name includes the .Response suffix, which a C# identifier
        /// cannot contain.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Name="_-PRCSS_-SF_GETHUMCONTAINER.Response", Namespace="urn:sap-com:document:sap:rfc:functions")]
        public _PRCSS_SF_GETHUMCONTAINERResponse _PRCSS_SF_GETHUMCONTAINERResponse;
    }

    // _-PRCSS_-SF_HUMWMMOVE is part of the contract but nothing calls it, so its messages carry
    // no members.
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="urn:sap-com:document:sap:rfc:functions")]
    public partial class _PRCSS_SF_HUMWMMOVERfcException {

        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Name { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Text { get; set; }
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class _PRCSS_SF_HUMWMMOVERequest {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class _PRCSS_SF_HUMWMMOVEResponse1 {
    }

    /// <summary>
    /// Joins the contract with IClientChannel so a single reference can call the operations and
    /// also be opened, closed or aborted.
    /// </summary>
    public interface _PRCSS_SF_MODELChannel : si.brisalio.sapq.GETHUM._PRCSS_SF_MODEL, System.ServiceModel.IClientChannel {
    }

    public partial class _PRCSS_SF_MODELClient : System.ServiceModel.ClientBase<si.brisalio.sapq.GETHUM._PRCSS_SF_MODEL>, si.brisalio.sapq.GETHUM._PRCSS_SF_MODEL {

        /// <summary>
        /// Binding and address come only from the caller; no configuration section is read for the
        /// endpoint.
        /// </summary>
        public _PRCSS_SF_MODELClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) :
                base(binding, remoteAddress) {
        }

        /// <summary>
        /// Explicit implementation: forwards the already built message unchanged to the channel
        /// that ClientBase creates from the binding and address.
        /// </summary>
        System.Threading.Tasks.Task<si.brisalio.sapq.GETHUM._PRCSS_SF_GETHUMCONTAINERResponse1> si.brisalio.sapq.GETHUM._PRCSS_SF_MODEL._PRCSS_SF_GETHUMCONTAINERAsync(si.brisalio.sapq.GETHUM._PRCSS_SF_GETHUMCONTAINERRequest request) {
            return base.Channel._PRCSS_SF_GETHUMCONTAINERAsync(request);
        }

        /// <summary>
        /// Convenience overload for callers holding only the data class: it wraps that object as
        /// the single body member of a new request message.
        /// </summary>
        public System.Threading.Tasks.Task<si.brisalio.sapq.GETHUM._PRCSS_SF_GETHUMCONTAINERResponse1> _PRCSS_SF_GETHUMCONTAINERAsync(si.brisalio.sapq.GETHUM._PRCSS_SF_GETHUMCONTAINER _PRCSS_SF_GETHUMCONTAINER) {
            si.brisalio.sapq.GETHUM._PRCSS_SF_GETHUMCONTAINERRequest inValue = new si.brisalio.sapq.GETHUM._PRCSS_SF_GETHUMCONTAINERRequest();
            inValue._PRCSS_SF_GETHUMCONTAINER = _PRCSS_SF_GETHUMCONTAINER;
            // The cast reaches the explicit implementation; called on this directly, the name
            // resolves only to this overload, which does not take a request message.
            return ((si.brisalio.sapq.GETHUM._PRCSS_SF_MODEL)(this))._PRCSS_SF_GETHUMCONTAINERAsync(inValue);
        }

        /// <summary>
        /// Passes the member-less HUMWMMOVE message straight to the channel; no overload exists for
        /// it.
        /// </summary>
        public System.Threading.Tasks.Task<si.brisalio.sapq.GETHUM._PRCSS_SF_HUMWMMOVEResponse1> _PRCSS_SF_HUMWMMOVEAsync(si.brisalio.sapq.GETHUM._PRCSS_SF_HUMWMMOVERequest request) {
            return base.Channel._PRCSS_SF_HUMWMMOVEAsync(request);
        }
    }
}

#pragma warning restore 1591
