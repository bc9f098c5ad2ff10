namespace GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference {
    using System.Xml.Serialization;
    [System.CodeDom.Compiler.GeneratedCodeAttribute("dotnet-svcutil", "0.5.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:enterprise.soap.sforce.com")]
    public class DescribeLayoutSection {
        
        private bool collapsedField;
        
        private int columnsField;
        
        private string headingField;
        
        private DescribeLayoutRow[] layoutRowsField;
        
        private string layoutSectionIdField;
        
        private string parentLayoutIdField;
        
        private int rowsField;
        
        private TabOrderType tabOrderField;
        
        private bool useCollapsibleSectionField;
        
        private bool useHeadingField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public bool collapsed {
            get {
                return this.collapsedField;
            }
            set {
                this.collapsedField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public int columns {
            get {
                return this.columnsField;
            }
            set {
                this.columnsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=2)]
        public string heading {
            get {
                return this.headingField;
            }
            set {
                this.headingField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("layoutRows", Order=3)]
        public DescribeLayoutRow[] layoutRows {
            get {
                return this.layoutRowsField;
            }
            set {
                this.layoutRowsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=4)]
        public string layoutSectionId {
            get {
                return this.layoutSectionIdField;
            }
            set {
                this.layoutSectionIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public string parentLayoutId {
            get {
                return this.parentLayoutIdField;
            }
            set {
                this.parentLayoutIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=6)]
        public int rows {
            get {
                return this.rowsField;
            }
            set {
                this.rowsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=7)]
        public TabOrderType tabOrder {
            get {
                return this.tabOrderField;
            }
            set {
                this.tabOrderField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=8)]
        public bool useCollapsibleSection {
            get {
                return this.useCollapsibleSectionField;
            }
            set {
                this.useCollapsibleSectionField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=9)]
        public bool useHeading {
            get {
                return this.useHeadingField;
            }
            set {
                this.useHeadingField = value;
            }
        }
    }
}
