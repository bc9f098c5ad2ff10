namespace GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference {
    using System.Xml.Serialization;
    [System.CodeDom.Compiler.GeneratedCodeAttribute("dotnet-svcutil", "0.5.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:enterprise.soap.sforce.com")]
    public class DescribeAppMenuItem {
        
        private DescribeColor[] colorsField;
        
        private string contentField;
        
        private DescribeIcon[] iconsField;
        
        private string labelField;
        
        private string nameField;
        
        private string typeField;
        
        private string urlField;
        
        [System.Xml.Serialization.XmlElementAttribute("colors", Order=0)]
        public DescribeColor[] colors {
            get {
                return this.colorsField;
            }
            set {
                this.colorsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string content {
            get {
                return this.contentField;
            }
            set {
                this.contentField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("icons", Order=2)]
        public DescribeIcon[] icons {
            get {
                return this.iconsField;
            }
            set {
                this.iconsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string label {
            get {
                return this.labelField;
            }
            set {
                this.labelField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public string name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public string type {
            get {
                return this.typeField;
            }
            set {
                this.typeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=6)]
        public string url {
            get {
                return this.urlField;
            }
            set {
                this.urlField = value;
            }
        }
    }
}
