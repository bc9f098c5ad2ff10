namespace GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference {
    using System.Xml.Serialization;
    [System.CodeDom.Compiler.GeneratedCodeAttribute("dotnet-svcutil", "0.5.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:enterprise.soap.sforce.com")]
    public class DescribeLayout {
        
        private DescribeLayoutButton[] buttonLayoutSectionField;
        
        private DescribeLayoutSection[] detailLayoutSectionsField;
        
        private DescribeLayoutSection[] editLayoutSectionsField;
        
        private DescribeLayoutFeedFilter[] feedViewField;
        
        private DescribeLayoutSection highlightsPanelLayoutSectionField;
        
        private string idField;
        
        private DescribeQuickActionListItemResult[] quickActionListField;
        
        private DescribeRelatedContentItem[] relatedContentField;
        
        private RelatedList[] relatedListsField;
        
        private DescribeLayoutSaveOption[] saveOptionsField;
        
        [System.Xml.Serialization.XmlArrayAttribute(Order=0)]
        [System.Xml.Serialization.XmlArrayItemAttribute("detailButtons", IsNullable=false)]
        public DescribeLayoutButton[] buttonLayoutSection {
            get {
                return this.buttonLayoutSectionField;
            }
            set {
                this.buttonLayoutSectionField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("detailLayoutSections", Order=1)]
        public DescribeLayoutSection[] detailLayoutSections {
            get {
                return this.detailLayoutSectionsField;
            }
            set {
                this.detailLayoutSectionsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("editLayoutSections", Order=2)]
        public DescribeLayoutSection[] editLayoutSections {
            get {
                return this.editLayoutSectionsField;
            }
            set {
                this.editLayoutSectionsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayAttribute(Order=3)]
        [System.Xml.Serialization.XmlArrayItemAttribute("feedFilters", IsNullable=false)]
        public DescribeLayoutFeedFilter[] feedView {
            get {
                return this.feedViewField;
            }
            set {
                this.feedViewField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public DescribeLayoutSection highlightsPanelLayoutSection {
            get {
                return this.highlightsPanelLayoutSectionField;
            }
            set {
                this.highlightsPanelLayoutSectionField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=5)]
        public string id {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayAttribute(Order=6)]
        [System.Xml.Serialization.XmlArrayItemAttribute("quickActionListItems", IsNullable=false)]
        public DescribeQuickActionListItemResult[] quickActionList {
            get {
                return this.quickActionListField;
            }
            set {
                this.quickActionListField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayAttribute(Order=7)]
        [System.Xml.Serialization.XmlArrayItemAttribute("relatedContentItems", IsNullable=false)]
        public DescribeRelatedContentItem[] relatedContent {
            get {
                return this.relatedContentField;
            }
            set {
                this.relatedContentField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("relatedLists", Order=8)]
        public RelatedList[] relatedLists {
            get {
                return this.relatedListsField;
            }
            set {
                this.relatedListsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("saveOptions", Order=9)]
        public DescribeLayoutSaveOption[] saveOptions {
            get {
                return this.saveOptionsField;
            }
            set {
                this.saveOptionsField = value;
            }
        }
    }
}
