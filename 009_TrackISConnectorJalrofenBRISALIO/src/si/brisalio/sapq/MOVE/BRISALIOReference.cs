namespace TrackIS.Connector.Jalrofen.BRISALIO.si.brisalio.sapq.MOVE {
    using System.Diagnostics;
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="urn:sap-com:document:sap:rfc:functions")]
    public class _PRCSS_SF_PROCESS_01 {
        private string i_HUMNUMBEREXField;
        
        private string i_HUMNUMBERINField;
        
        private decimal i_HUMQTYField;
        
        private string i_LOCField;
        
        private string i_LOCFROMField;
        
        private string i_LOCTOField;
        
        private string i_ORDERNUMField;
        
        private string i_PROCESSTYPEField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string I_HUMNUMBEREX {
            get {
                return this.i_HUMNUMBEREXField;
            }
            set {
                this.i_HUMNUMBEREXField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string I_HUMNUMBERIN {
            get {
                return this.i_HUMNUMBERINField;
            }
            set {
                this.i_HUMNUMBERINField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public decimal I_HUMQTY {
            get {
                return this.i_HUMQTYField;
            }
            set {
                this.i_HUMQTYField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string I_LOC {
            get {
                return this.i_LOCField;
            }
            set {
                this.i_LOCField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string I_LOCFROM {
            get {
                return this.i_LOCFROMField;
            }
            set {
                this.i_LOCFROMField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string I_LOCTO {
            get {
                return this.i_LOCTOField;
            }
            set {
                this.i_LOCTOField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string I_ORDERNUM {
            get {
                return this.i_ORDERNUMField;
            }
            set {
                this.i_ORDERNUMField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string I_PROCESSTYPE {
            get {
                return this.i_PROCESSTYPEField;
            }
            set {
                this.i_PROCESSTYPEField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="urn:sap-com:document:sap:rfc:functions")]
    public class _PRCSS_SF_PROCESS_01Response {
        private int e_RESULT_NUMField;
        
        private string e_RESULT_STRField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public int E_RESULT_NUM {
            get {
                return this.e_RESULT_NUMField;
            }
            set {
                this.e_RESULT_NUMField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string E_RESULT_STR {
            get {
                return this.e_RESULT_STRField;
            }
            set {
                this.e_RESULT_STRField = value;
            }
        }
    }
}
