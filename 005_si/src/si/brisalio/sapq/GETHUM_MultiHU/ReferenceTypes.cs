// Message and data types plus the client for the _PRCSS_SF_GETHUMCONTAINER_01 contract
// (Reference.cs). SAP mc style: the request body is <_-prcss_-sfGethumcontainer01>, the answer
// <_-prcss_-sfGethumcontainer01Response>, both in urn:sap-com:document:sap:soap:functions:mc-style
// with unqualified children; tables carry their rows as <item> elements. The request inputs are
// those of _-PRCSS_-SF_GETHUMCONTAINER in mc-style spelling.
// The production system (RunInProduction) uses the same contract with its own endpoint.
namespace si.brisalio.sapq.GETHUM_MultiHU {
    using System.ServiceModel;


    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="urn:sap-com:document:sap:soap:functions:mc-style")]
    public partial class _prcss_sfGethumcontainer01 {

        /// <summary>
        /// Input names follow the mc-style spelling of the rfc inputs; as with any XmlSerializer
        /// string, a null value drops the element from the request.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string IHumnumberex { get; set; }

        /// <summary>
        /// Nothing here checks that either handling unit number is set; if both are null, neither
        /// element is sent.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string IHumnumberin { get; set; }

        /// <summary>
        /// ILanguage is passed as given; no default is applied.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string ILanguage { get; set; }

        /// <summary>
        /// The only value-type input, so it is always serialized, as 0 when the caller leaves it
        /// unset.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public decimal IProcesstimestamp1 { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string IProcesstype { get; set; }
    }

    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="urn:sap-com:document:sap:soap:functions:mc-style")]
    public partial class _prcss_sfGethumcontainer01Response {

        /// <summary>
        /// Null when the answer lacks EOut; every later read of the result has to go through this
        /// check.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public _prcss_sfOut01 EOut { get; set; }
    }

    [System.Xml.Serialization.XmlTypeAttribute(TypeName="_-prcss_-sfOut01", Namespace="urn:sap-com:document:sap:soap:functions:mc-style")]
    public partial class _prcss_sfOut01 {

        /// <summary>
        /// EResultNum, EResultStr and the two request timestamps carry the same names as EOut in
        /// MultiHUMReponsePOCO; a missing EResultNum element leaves the int default 0.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public int EResultNum { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string EResultStr { get; set; }

        /// <summary>
        /// The request timestamps come back as text; nothing here parses them.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Reqdatetime1 { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Reqdatetime2 { get; set; }

        /// <summary>
        /// One &lt;item&gt; per handling unit; this wrapper missing from the answer leaves the
        /// array null, not empty.
        /// </summary>
        [System.Xml.Serialization.XmlArrayAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.Xml.Serialization.XmlArrayItemAttribute("item", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=false)]
        public _prcss_sfHuDetail[] EHuDetails { get; set; }
    }

    [System.Xml.Serialization.XmlTypeAttribute(TypeName="_-prcss_-sfHuDetail", Namespace="urn:sap-com:document:sap:soap:functions:mc-style")]
    public partial class _prcss_sfHuDetail {

        /// <summary>
        /// External and internal handling unit numbers, the same pair the request sends as
        /// IHumnumberex and IHumnumberin.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Humnumberex { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Humnumberin { get; set; }

        /// <summary>
        /// Kept as text exactly as received.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Roofnumber { get; set; }

        /// <summary>
        /// Quantity and the two weights are decimals read with invariant formatting, so a dot
        /// separator is expected whatever the machine culture.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public decimal Quantity { get; set; }

        /// <summary>
        /// Uom goes with Quantity, Weightuom with Weightbr and Weightnt; all are passed through as
        /// text.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Uom { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Weightuom { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public decimal Weightbr { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public decimal Weightnt { get; set; }

        /// <summary>
        /// SAP's element name begins with "_-prcss_-", which is no valid C# identifier, so the name
        /// is given explicitly; MultiHUMReponsePOCO calls this field Date1.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("_-prcss_-date1", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string _prcss_date1 { get; set; }

        /// <summary>
        /// Time1 in the POCO; date and time travel as separate strings.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("_-prcss_-time1", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string _prcss_time1 { get; set; }

        /// <summary>
        /// Second date and time pair, Date2 and Time2 in the POCO, named the same way.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("_-prcss_-date2", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string _prcss_date2 { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("_-prcss_-time2", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string _prcss_time2 { get; set; }

        /// <summary>
        /// Materials of this handling unit, again as &lt;item&gt; rows under a Material wrapper.
        /// </summary>
        [System.Xml.Serialization.XmlArrayAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.Xml.Serialization.XmlArrayItemAttribute("item", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=false)]
        public _prcss_sfMaterial[] Material { get; set; }
    }

    [System.Xml.Serialization.XmlTypeAttribute(TypeName="_-prcss_-sfMaterial", Namespace="urn:sap-com:document:sap:soap:functions:mc-style")]
    public partial class _prcss_sfMaterial {

        /// <summary>
        /// Matnr and Maktx map to the POCO Material fields of the same names.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Matnr { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Maktx { get; set; }

        /// <summary>
        /// Class groups of the material; mirrors Material.Class001 in the POCO.
        /// </summary>
        [System.Xml.Serialization.XmlArrayAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.Xml.Serialization.XmlArrayItemAttribute("item", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=false)]
        public _prcss_sfMatClass001[] Class001 { get; set; }
    }

    [System.Xml.Serialization.XmlTypeAttribute(TypeName="_-prcss_-sfMatClass001", Namespace="urn:sap-com:document:sap:soap:functions:mc-style")]
    public partial class _prcss_sfMatClass001 {

        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Name { get; set; }

        /// <summary>
        /// Characteristics of a class group, mirrored by Charact in the POCO.
        /// </summary>
        [System.Xml.Serialization.XmlArrayAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.Xml.Serialization.XmlArrayItemAttribute("item", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=false)]
        public _prcss_sfCharact[] Charact { get; set; }
    }

    [System.Xml.Serialization.XmlTypeAttribute(TypeName="_-prcss_-sfCharact", Namespace="urn:sap-com:document:sap:soap:functions:mc-style")]
    public partial class _prcss_sfCharact {

        /// <summary>
        /// Unlike the rfc GETHUM contract, each characteristic here carries Description, Uom and
        /// Type besides Name and Value.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Name { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Description { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Value { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Uom { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Type { get; set; }
    }

    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="urn:sap-com:document:sap:soap:functions:mc-style")]
    public partial class _prcss_sfGethumcontainer01RfcException {

        /// <summary>
        /// Typed as _prcss_sfGethumcontainer01RfcExceptions instead of string, so the fault name
        /// must be one that type can take.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public _prcss_sfGethumcontainer01RfcExceptions Name { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Text { get; set; }
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class _prcss_sfGethumcontainer01Request {

        /// <summary>
        /// Sole body member of an unwrapped message, so this element is the body root with SAP's
        /// mc-style name.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Name="_-prcss_-sfGethumcontainer01", Namespace="urn:sap-com:document:sap:soap:functions:mc-style")]
        public _prcss_sfGethumcontainer01 _prcss_sfGethumcontainer01;
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class _prcss_sfGethumcontainer01Response1 {

        /// <summary>
        /// Answer body root; callers reach EOut through this field.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Name="_-prcss_-sfGethumcontainer01Response", Namespace="urn:sap-com:document:sap:soap:functions:mc-style")]
        public _prcss_sfGethumcontainer01Response _prcss_sfGethumcontainer01Response;
    }

    public partial class _PRCSS_SF_GETHUMCONTAINER_01Client : System.ServiceModel.ClientBase<si.brisalio.sapq.GETHUM_MultiHU._PRCSS_SF_GETHUMCONTAINER_01>, si.brisalio.sapq.GETHUM_MultiHU._PRCSS_SF_GETHUMCONTAINER_01 {

        /// <summary>
        /// Binding and endpoint come from the caller; no configuration is read.
        /// </summary>
        public _PRCSS_SF_GETHUMCONTAINER_01Client(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) :
                base(binding, remoteAddress) {
        }

        /// <summary>
        /// The only operation, without a convenience overload: callers build the request message
        /// and set its _prcss_sfGethumcontainer01 field themselves, and the call forwards it
        /// unchanged to the ClientBase channel.
        /// </summary>
        public System.Threading.Tasks.Task<si.brisalio.sapq.GETHUM_MultiHU._prcss_sfGethumcontainer01Response1> _prcss_sfGethumcontainer01Async(si.brisalio.sapq.GETHUM_MultiHU._prcss_sfGethumcontainer01Request request) {
            return base.Channel._prcss_sfGethumcontainer01Async(request);
        }
    }
}
