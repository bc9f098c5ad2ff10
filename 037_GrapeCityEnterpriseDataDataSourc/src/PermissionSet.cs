namespace GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference {
    using System.Xml.Serialization;
    using System;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("dotnet-svcutil", "0.5.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:sobject.enterprise.soap.sforce.com")]
    public class PermissionSet : sObject {
        
        private QueryResult assignmentsField;
        
        private User createdByField;
        
        private string createdByIdField;
        
        private System.Nullable<System.DateTime> createdDateField;

        private bool createdDateFieldSpecified;
        
        private string descriptionField;
        
        private QueryResult fieldPermsField;
        
        private System.Nullable<bool> hasActivationRequiredField;

        private bool hasActivationRequiredFieldSpecified;
        
        private System.Nullable<bool> isCustomField;

        private bool isCustomFieldSpecified;
        
        private System.Nullable<bool> isOwnedByProfileField;

        private bool isOwnedByProfileFieldSpecified;
        
        private string labelField;
        
        private User lastModifiedByField;
        
        private string lastModifiedByIdField;
        
        private System.Nullable<System.DateTime> lastModifiedDateField;

        private bool lastModifiedDateFieldSpecified;
        
        private sObject licenseField;
        
        private string licenseIdField;
        
        private string nameField;
        
        private string namespacePrefixField;
        
        private QueryResult objectPermsField;
        
        private System.Nullable<bool> permissionsAccessCMCField;

        private bool permissionsAccessCMCFieldSpecified;
        
        private System.Nullable<bool> permissionsActivateContractField;

        private bool permissionsActivateContractFieldSpecified;
        
        private System.Nullable<bool> permissionsActivateOrderField;

        private bool permissionsActivateOrderFieldSpecified;
        
        private System.Nullable<bool> permissionsAddDirectMessageMembersField;

        private bool permissionsAddDirectMessageMembersFieldSpecified;
        
        private System.Nullable<bool> permissionsAllowEmailICField;

        private bool permissionsAllowEmailICFieldSpecified;
        
        private System.Nullable<bool> permissionsAllowUniversalSearchField;

        private bool permissionsAllowUniversalSearchFieldSpecified;
        
        private System.Nullable<bool> permissionsAllowViewEditConvertedLeadsField;

        private bool permissionsAllowViewEditConvertedLeadsFieldSpecified;
        
        private System.Nullable<bool> permissionsAllowViewKnowledgeField;

        private bool permissionsAllowViewKnowledgeFieldSpecified;
        
        private System.Nullable<bool> permissionsApiEnabledField;

        private bool permissionsApiEnabledFieldSpecified;
        
        private System.Nullable<bool> permissionsAssignPermissionSetsField;

        private bool permissionsAssignPermissionSetsFieldSpecified;
        
        private System.Nullable<bool> permissionsAssignTopicsField;

        private bool permissionsAssignTopicsFieldSpecified;
        
        private System.Nullable<bool> permissionsAuthorApexField;

        private bool permissionsAuthorApexFieldSpecified;
        
        private System.Nullable<bool> permissionsBulkApiHardDeleteField;

        private bool permissionsBulkApiHardDeleteFieldSpecified;
        
        private System.Nullable<bool> permissionsBulkMacrosAllowedField;

        private bool permissionsBulkMacrosAllowedFieldSpecified;
        
        private System.Nullable<bool> permissionsCampaignInfluence2Field;

        private bool permissionsCampaignInfluence2FieldSpecified;
        
        private System.Nullable<bool> permissionsCanApproveFeedPostField;

        private bool permissionsCanApproveFeedPostFieldSpecified;
        
        private System.Nullable<bool> permissionsCanInsertFeedSystemFieldsField;

        private bool permissionsCanInsertFeedSystemFieldsFieldSpecified;
        
        private System.Nullable<bool> permissionsCanUseNewDashboardBuilderField;

        private bool permissionsCanUseNewDashboardBuilderFieldSpecified;
        
        private System.Nullable<bool> permissionsChatterComposeUiCodesnippetField;

        private bool permissionsChatterComposeUiCodesnippetFieldSpecified;
        
        private System.Nullable<bool> permissionsChatterEditOwnPostField;

        private bool permissionsChatterEditOwnPostFieldSpecified;
        
        private System.Nullable<bool> permissionsChatterEditOwnRecordPostField;

        private bool permissionsChatterEditOwnRecordPostFieldSpecified;
        
        private System.Nullable<bool> permissionsChatterFileLinkField;

        private bool permissionsChatterFileLinkFieldSpecified;
        
        private System.Nullable<bool> permissionsChatterForSharePointField;

        private bool permissionsChatterForSharePointFieldSpecified;
        
        private System.Nullable<bool> permissionsChatterInternalUserField;

        private bool permissionsChatterInternalUserFieldSpecified;
        
        private System.Nullable<bool> permissionsChatterInviteExternalUsersField;

        private bool permissionsChatterInviteExternalUsersFieldSpecified;
        
        private System.Nullable<bool> permissionsChatterOwnGroupsField;

        private bool permissionsChatterOwnGroupsFieldSpecified;
        
        private System.Nullable<bool> permissionsConfigCustomRecsField;

        private bool permissionsConfigCustomRecsFieldSpecified;
        
        private System.Nullable<bool> permissionsConnectOrgToEnvironmentHubField;

        private bool permissionsConnectOrgToEnvironmentHubFieldSpecified;
        
        private System.Nullable<bool> permissionsContentAdministratorField;

        private bool permissionsContentAdministratorFieldSpecified;
        
        private System.Nullable<bool> permissionsContentWorkspacesField;

        private bool permissionsContentWorkspacesFieldSpecified;
        
        private System.Nullable<bool> permissionsConvertLeadsField;

        private bool permissionsConvertLeadsFieldSpecified;
        
        private System.Nullable<bool> permissionsCreateCustomizeDashboardsField;

        private bool permissionsCreateCustomizeDashboardsFieldSpecified;
        
        private System.Nullable<bool> permissionsCreateCustomizeFiltersField;

        private bool permissionsCreateCustomizeFiltersFieldSpecified;
        
        private System.Nullable<bool> permissionsCreateCustomizeReportsField;

        private bool permissionsCreateCustomizeReportsFieldSpecified;
        
        private System.Nullable<bool> permissionsCreateDashboardFoldersField;

        private bool permissionsCreateDashboardFoldersFieldSpecified;
        
        private System.Nullable<bool> permissionsCreatePackagingField;

        private bool permissionsCreatePackagingFieldSpecified;
        
        private System.Nullable<bool> permissionsCreateReportFoldersField;

        private bool permissionsCreateReportFoldersFieldSpecified;
        
        private System.Nullable<bool> permissionsCreateTopicsField;

        private bool permissionsCreateTopicsFieldSpecified;
        
        private System.Nullable<bool> permissionsCreateWorkspacesField;

        private bool permissionsCreateWorkspacesFieldSpecified;
        
        private System.Nullable<bool> permissionsCustomMobileAppsAccessField;

        private bool permissionsCustomMobileAppsAccessFieldSpecified;
        
        private System.Nullable<bool> permissionsCustomSidebarOnAllPagesField;

        private bool permissionsCustomSidebarOnAllPagesFieldSpecified;
        
        private System.Nullable<bool> permissionsCustomizeApplicationField;

        private bool permissionsCustomizeApplicationFieldSpecified;
        
        private System.Nullable<bool> permissionsDelegatedTwoFactorField;

        private bool permissionsDelegatedTwoFactorFieldSpecified;
        
        private System.Nullable<bool> permissionsDeleteActivatedContractField;

        private bool permissionsDeleteActivatedContractFieldSpecified;
        
        private System.Nullable<bool> permissionsDeleteTopicsField;

        private bool permissionsDeleteTopicsFieldSpecified;
        
        private System.Nullable<bool> permissionsDistributeFromPersWkspField;

        private bool permissionsDistributeFromPersWkspFieldSpecified;
        
        private System.Nullable<bool> permissionsEditActivatedOrdersField;

        private bool permissionsEditActivatedOrdersFieldSpecified;
        
        private System.Nullable<bool> permissionsEditBrandTemplatesField;

        private bool permissionsEditBrandTemplatesFieldSpecified;
        
        private System.Nullable<bool> permissionsEditCaseCommentsField;

        private bool permissionsEditCaseCommentsFieldSpecified;
        
        private System.Nullable<bool> permissionsEditEventField;

        private bool permissionsEditEventFieldSpecified;
        
        private System.Nullable<bool> permissionsEditHtmlTemplatesField;

        private bool permissionsEditHtmlTemplatesFieldSpecified;
        
        private System.Nullable<bool> permissionsEditKnowledgeField;

        private bool permissionsEditKnowledgeFieldSpecified;
        
        private System.Nullable<bool> permissionsEditMyDashboardsField;

        private bool permissionsEditMyDashboardsFieldSpecified;
        
        private System.Nullable<bool> permissionsEditMyReportsField;

        private bool permissionsEditMyReportsFieldSpecified;
        
        private System.Nullable<bool> permissionsEditOppLineItemUnitPriceField;

        private bool permissionsEditOppLineItemUnitPriceFieldSpecified;
        
        private System.Nullable<bool> permissionsEditPublicDocumentsField;

        private bool permissionsEditPublicDocumentsFieldSpecified;
        
        private System.Nullable<bool> permissionsEditPublicTemplatesField;

        private bool permissionsEditPublicTemplatesFieldSpecified;
        
        private System.Nullable<bool> permissionsEditReadonlyFieldsField;

        private bool permissionsEditReadonlyFieldsFieldSpecified;
        
        private System.Nullable<bool> permissionsEditTaskField;

        private bool permissionsEditTaskFieldSpecified;
        
        private System.Nullable<bool> permissionsEditTopicsField;

        private bool permissionsEditTopicsFieldSpecified;
        
        private System.Nullable<bool> permissionsEmailAdministrationField;

        private bool permissionsEmailAdministrationFieldSpecified;
        
        private System.Nullable<bool> permissionsEmailMassField;

        private bool permissionsEmailMassFieldSpecified;
        
        private System.Nullable<bool> permissionsEmailSingleField;

        private bool permissionsEmailSingleFieldSpecified;
        
        private System.Nullable<bool> permissionsEmailTemplateManagementField;

        private bool permissionsEmailTemplateManagementFieldSpecified;
        
        private System.Nullable<bool> permissionsEnableCommunityAppLauncherField;

        private bool permissionsEnableCommunityAppLauncherFieldSpecified;
        
        private System.Nullable<bool> permissionsEnableNotificationsField;

        private bool permissionsEnableNotificationsFieldSpecified;
        
        private System.Nullable<bool> permissionsExportReportField;

        private bool permissionsExportReportFieldSpecified;
        
        private System.Nullable<bool> permissionsFlowUFLRequiredField;

        private bool permissionsFlowUFLRequiredFieldSpecified;
        
        private System.Nullable<bool> permissionsForceTwoFactorField;

        private bool permissionsForceTwoFactorFieldSpecified;
        
        private System.Nullable<bool> permissionsGovernNetworksField;

        private bool permissionsGovernNetworksFieldSpecified;
        
        private System.Nullable<bool> permissionsHideReadByListField;

        private bool permissionsHideReadByListFieldSpecified;
        
        private System.Nullable<bool> permissionsIdentityConnectField;

        private bool permissionsIdentityConnectFieldSpecified;
        
        private System.Nullable<bool> permissionsIdentityEnabledField;

        private bool permissionsIdentityEnabledFieldSpecified;
        
        private System.Nullable<bool> permissionsImportCustomObjectsField;

        private bool permissionsImportCustomObjectsFieldSpecified;
        
        private System.Nullable<bool> permissionsImportLeadsField;

        private bool permissionsImportLeadsFieldSpecified;
        
        private System.Nullable<bool> permissionsImportPersonalField;

        private bool permissionsImportPersonalFieldSpecified;
        
        private System.Nullable<bool> permissionsInstallPackagingField;

        private bool permissionsInstallPackagingFieldSpecified;
        
        private System.Nullable<bool> permissionsLightningConsoleAllowedForUserField;

        private bool permissionsLightningConsoleAllowedForUserFieldSpecified;
        
        private System.Nullable<bool> permissionsLightningExperienceUserField;

        private bool permissionsLightningExperienceUserFieldSpecified;
        
        private System.Nullable<bool> permissionsManageAnalyticSnapshotsField;

        private bool permissionsManageAnalyticSnapshotsFieldSpecified;
        
        private System.Nullable<bool> permissionsManageAuthProvidersField;

        private bool permissionsManageAuthProvidersFieldSpecified;
        
        private System.Nullable<bool> permissionsManageBusinessHourHolidaysField;

        private bool permissionsManageBusinessHourHolidaysFieldSpecified;
        
        private System.Nullable<bool> permissionsManageCallCentersField;

        private bool permissionsManageCallCentersFieldSpecified;
        
        private System.Nullable<bool> permissionsManageCasesField;

        private bool permissionsManageCasesFieldSpecified;
        
        private System.Nullable<bool> permissionsManageCategoriesField;

        private bool permissionsManageCategoriesFieldSpecified;
        
        private System.Nullable<bool> permissionsManageCertificatesField;

        private bool permissionsManageCertificatesFieldSpecified;
        
        private System.Nullable<bool> permissionsManageChatterMessagesField;

        private bool permissionsManageChatterMessagesFieldSpecified;
        
        private System.Nullable<bool> permissionsManageContentPermissionsField;

        private bool permissionsManageContentPermissionsFieldSpecified;
        
        private System.Nullable<bool> permissionsManageContentPropertiesField;

        private bool permissionsManageContentPropertiesFieldSpecified;
        
        private System.Nullable<bool> permissionsManageContentTypesField;

        private bool permissionsManageContentTypesFieldSpecified;
        
        private System.Nullable<bool> permissionsManageCustomPermissionsField;

        private bool permissionsManageCustomPermissionsFieldSpecified;
        
        private System.Nullable<bool> permissionsManageCustomReportTypesField;

        private bool permissionsManageCustomReportTypesFieldSpecified;
        
        private System.Nullable<bool> permissionsManageDashbdsInPubFoldersField;

        private bool permissionsManageDashbdsInPubFoldersFieldSpecified;
        
        private System.Nullable<bool> permissionsManageDataCategoriesField;

        private bool permissionsManageDataCategoriesFieldSpecified;
        
        private System.Nullable<bool> permissionsManageDataIntegrationsField;

        private bool permissionsManageDataIntegrationsFieldSpecified;
        
        private System.Nullable<bool> permissionsManageDynamicDashboardsField;

        private bool permissionsManageDynamicDashboardsFieldSpecified;
        
        private System.Nullable<bool> permissionsManageEmailClientConfigField;

        private bool permissionsManageEmailClientConfigFieldSpecified;
        
        private System.Nullable<bool> permissionsManageEncryptionKeysField;

        private bool permissionsManageEncryptionKeysFieldSpecified;
        
        private System.Nullable<bool> permissionsManageExchangeConfigField;

        private bool permissionsManageExchangeConfigFieldSpecified;
        
        private System.Nullable<bool> permissionsManageHealthCheckField;

        private bool permissionsManageHealthCheckFieldSpecified;
        
        private System.Nullable<bool> permissionsManageInteractionField;

        private bool permissionsManageInteractionFieldSpecified;
        
        private System.Nullable<bool> permissionsManageInternalUsersField;

        private bool permissionsManageInternalUsersFieldSpecified;
        
        private System.Nullable<bool> permissionsManageIpAddressesField;

        private bool permissionsManageIpAddressesFieldSpecified;
        
        private System.Nullable<bool> permissionsManageKnowledgeField;

        private bool permissionsManageKnowledgeFieldSpecified;
        
        private System.Nullable<bool> permissionsManageKnowledgeImportExportField;

        private bool permissionsManageKnowledgeImportExportFieldSpecified;
        
        private System.Nullable<bool> permissionsManageLeadsField;

        private bool permissionsManageLeadsFieldSpecified;
        
        private System.Nullable<bool> permissionsManageLoginAccessPoliciesField;

        private bool permissionsManageLoginAccessPoliciesFieldSpecified;
        
        private System.Nullable<bool> permissionsManageMobileField;

        private bool permissionsManageMobileFieldSpecified;
        
        private System.Nullable<bool> permissionsManageNetworksField;

        private bool permissionsManageNetworksFieldSpecified;
        
        private System.Nullable<bool> permissionsManagePasswordPoliciesField;

        private bool permissionsManagePasswordPoliciesFieldSpecified;
        
        private System.Nullable<bool> permissionsManageProfilesPermissionsetsField;

        private bool permissionsManageProfilesPermissionsetsFieldSpecified;
        
        private System.Nullable<bool> permissionsManagePvtRptsAndDashbdsField;

        private bool permissionsManagePvtRptsAndDashbdsFieldSpecified;
        
        private System.Nullable<bool> permissionsManageRemoteAccessField;

        private bool permissionsManageRemoteAccessFieldSpecified;
        
        private System.Nullable<bool> permissionsManageReportsInPubFoldersField;

        private bool permissionsManageReportsInPubFoldersFieldSpecified;
        
        private System.Nullable<bool> permissionsManageRolesField;

        private bool permissionsManageRolesFieldSpecified;
        
        private System.Nullable<bool> permissionsManageSearchPromotionRulesField;

        private bool permissionsManageSearchPromotionRulesFieldSpecified;
        
        private System.Nullable<bool> permissionsManageSessionPermissionSetsField;

        private bool permissionsManageSessionPermissionSetsFieldSpecified;
        
        private System.Nullable<bool> permissionsManageSharingField;

        private bool permissionsManageSharingFieldSpecified;
        
        private System.Nullable<bool> permissionsManageSolutionsField;

        private bool permissionsManageSolutionsFieldSpecified;
        
        private System.Nullable<bool> permissionsManageSynonymsField;

        private bool permissionsManageSynonymsFieldSpecified;
        
        private System.Nullable<bool> permissionsManageTranslationField;

        private bool permissionsManageTranslationFieldSpecified;
        
        private System.Nullable<bool> permissionsManageTwoFactorField;

        private bool permissionsManageTwoFactorFieldSpecified;
        
        private System.Nullable<bool> permissionsManageUnlistedGroupsField;

        private bool permissionsManageUnlistedGroupsFieldSpecified;
        
        private System.Nullable<bool> permissionsManageUsersField;

        private bool permissionsManageUsersFieldSpecified;
        
        private System.Nullable<bool> permissionsMassInlineEditField;

        private bool permissionsMassInlineEditFieldSpecified;
        
        private System.Nullable<bool> permissionsMergeTopicsField;

        private bool permissionsMergeTopicsFieldSpecified;
        
        private System.Nullable<bool> permissionsModerateChatterField;

        private bool permissionsModerateChatterFieldSpecified;
        
        private System.Nullable<bool> permissionsModerateNetworkUsersField;

        private bool permissionsModerateNetworkUsersFieldSpecified;
        
        private System.Nullable<bool> permissionsModifyAllDataField;

        private bool permissionsModifyAllDataFieldSpecified;
        
        private System.Nullable<bool> permissionsModifySecureAgentsField;

        private bool permissionsModifySecureAgentsFieldSpecified;
        
        private System.Nullable<bool> permissionsNewReportBuilderField;

        private bool permissionsNewReportBuilderFieldSpecified;
        
        private System.Nullable<bool> permissionsPasswordNeverExpiresField;

        private bool permissionsPasswordNeverExpiresFieldSpecified;
        
        private System.Nullable<bool> permissionsPreventClassicExperienceField;

        private bool permissionsPreventClassicExperienceFieldSpecified;
        
        private System.Nullable<bool> permissionsPublishPackagingField;

        private bool permissionsPublishPackagingFieldSpecified;
        
        private System.Nullable<bool> permissionsRemoveDirectMessageMembersField;

        private bool permissionsRemoveDirectMessageMembersFieldSpecified;
        
        private System.Nullable<bool> permissionsResetPasswordsField;

        private bool permissionsResetPasswordsFieldSpecified;
        
        private System.Nullable<bool> permissionsRunFlowField;

        private bool permissionsRunFlowFieldSpecified;
        
        private System.Nullable<bool> permissionsRunReportsField;

        private bool permissionsRunReportsFieldSpecified;
        
        private System.Nullable<bool> permissionsSalesConsoleField;

        private bool permissionsSalesConsoleFieldSpecified;
        
        private System.Nullable<bool> permissionsScheduleReportsField;

        private bool permissionsScheduleReportsFieldSpecified;
        
        private System.Nullable<bool> permissionsSelectFilesFromSalesforceField;

        private bool permissionsSelectFilesFromSalesforceFieldSpecified;
        
        private System.Nullable<bool> permissionsSendAnnouncementEmailsField;

        private bool permissionsSendAnnouncementEmailsFieldSpecified;
        
        private System.Nullable<bool> permissionsSendSitRequestsField;

        private bool permissionsSendSitRequestsFieldSpecified;
        
        private System.Nullable<bool> permissionsShareInternalArticlesField;

        private bool permissionsShareInternalArticlesFieldSpecified;
        
        private System.Nullable<bool> permissionsShowCompanyNameAsUserBadgeField;

        private bool permissionsShowCompanyNameAsUserBadgeFieldSpecified;
        
        private System.Nullable<bool> permissionsSolutionImportField;

        private bool permissionsSolutionImportFieldSpecified;
        
        private System.Nullable<bool> permissionsSubmitMacrosAllowedField;

        private bool permissionsSubmitMacrosAllowedFieldSpecified;
        
        private System.Nullable<bool> permissionsSubscribeReportToOtherUsersField;

        private bool permissionsSubscribeReportToOtherUsersFieldSpecified;
        
        private System.Nullable<bool> permissionsSubscribeReportsRunAsUserField;

        private bool permissionsSubscribeReportsRunAsUserFieldSpecified;
        
        private System.Nullable<bool> permissionsSubscribeToLightningReportsField;

        private bool permissionsSubscribeToLightningReportsFieldSpecified;
        
        private System.Nullable<bool> permissionsTransferAnyCaseField;

        private bool permissionsTransferAnyCaseFieldSpecified;
        
        private System.Nullable<bool> permissionsTransferAnyEntityField;

        private bool permissionsTransferAnyEntityFieldSpecified;
        
        private System.Nullable<bool> permissionsTransferAnyLeadField;

        private bool permissionsTransferAnyLeadFieldSpecified;
        
        private System.Nullable<bool> permissionsTwoFactorApiField;

        private bool permissionsTwoFactorApiFieldSpecified;
        
        private System.Nullable<bool> permissionsUseTeamReassignWizardsField;

        private bool permissionsUseTeamReassignWizardsFieldSpecified;
        
        private System.Nullable<bool> permissionsViewAllActivitiesField;

        private bool permissionsViewAllActivitiesFieldSpecified;
        
        private System.Nullable<bool> permissionsViewAllDataField;

        private bool permissionsViewAllDataFieldSpecified;
        
        private System.Nullable<bool> permissionsViewAllUsersField;

        private bool permissionsViewAllUsersFieldSpecified;
        
        private System.Nullable<bool> permissionsViewContentField;

        private bool permissionsViewContentFieldSpecified;
        
        private System.Nullable<bool> permissionsViewDataCategoriesField;

        private bool permissionsViewDataCategoriesFieldSpecified;
        
        private System.Nullable<bool> permissionsViewEncryptedDataField;

        private bool permissionsViewEncryptedDataFieldSpecified;
        
        private System.Nullable<bool> permissionsViewEventLogFilesField;

        private bool permissionsViewEventLogFilesFieldSpecified;
        
        private System.Nullable<bool> permissionsViewHealthCheckField;

        private bool permissionsViewHealthCheckFieldSpecified;
        
        private System.Nullable<bool> permissionsViewHelpLinkField;

        private bool permissionsViewHelpLinkFieldSpecified;
        
        private System.Nullable<bool> permissionsViewMyTeamsDashboardsField;

        private bool permissionsViewMyTeamsDashboardsFieldSpecified;
        
        private System.Nullable<bool> permissionsViewPublicDashboardsField;

        private bool permissionsViewPublicDashboardsFieldSpecified;
        
        private System.Nullable<bool> permissionsViewPublicReportsField;

        private bool permissionsViewPublicReportsFieldSpecified;
        
        private System.Nullable<bool> permissionsViewSetupField;

        private bool permissionsViewSetupFieldSpecified;
        
        private System.Nullable<bool> permissionsWorkCalibrationUserField;

        private bool permissionsWorkCalibrationUserFieldSpecified;
        
        private System.Nullable<bool> permissionsWorkDotComUserPermField;

        private bool permissionsWorkDotComUserPermFieldSpecified;
        
        private Profile profileField;
        
        private string profileIdField;
        
        private QueryResult sessionActivationsField;
        
        private QueryResult setupEntityAccessItemsField;
        
        private System.Nullable<System.DateTime> systemModstampField;

        private bool systemModstampFieldSpecified;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=0)]
        public QueryResult Assignments {
            get {
                return this.assignmentsField;
            }
            set {
                this.assignmentsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=1)]
        public User CreatedBy {
            get {
                return this.createdByField;
            }
            set {
                this.createdByField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=2)]
        public string CreatedById {
            get {
                return this.createdByIdField;
            }
            set {
                this.createdByIdField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=3)]
        public System.Nullable<System.DateTime> CreatedDate {
            get {
                return this.createdDateField;
            }
            set {
                this.createdDateField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CreatedDateSpecified {
            get {
                return this.createdDateFieldSpecified;
            }
            set {
                this.createdDateFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=4)]
        public string Description {
            get {
                return this.descriptionField;
            }
            set {
                this.descriptionField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=5)]
        public QueryResult FieldPerms {
            get {
                return this.fieldPermsField;
            }
            set {
                this.fieldPermsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=6)]
        public System.Nullable<bool> HasActivationRequired {
            get {
                return this.hasActivationRequiredField;
            }
            set {
                this.hasActivationRequiredField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool HasActivationRequiredSpecified {
            get {
                return this.hasActivationRequiredFieldSpecified;
            }
            set {
                this.hasActivationRequiredFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=7)]
        public System.Nullable<bool> IsCustom {
            get {
                return this.isCustomField;
            }
            set {
                this.isCustomField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsCustomSpecified {
            get {
                return this.isCustomFieldSpecified;
            }
            set {
                this.isCustomFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=8)]
        public System.Nullable<bool> IsOwnedByProfile {
            get {
                return this.isOwnedByProfileField;
            }
            set {
                this.isOwnedByProfileField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsOwnedByProfileSpecified {
            get {
                return this.isOwnedByProfileFieldSpecified;
            }
            set {
                this.isOwnedByProfileFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=9)]
        public string Label {
            get {
                return this.labelField;
            }
            set {
                this.labelField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=10)]
        public User LastModifiedBy {
            get {
                return this.lastModifiedByField;
            }
            set {
                this.lastModifiedByField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=11)]
        public string LastModifiedById {
            get {
                return this.lastModifiedByIdField;
            }
            set {
                this.lastModifiedByIdField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=12)]
        public System.Nullable<System.DateTime> LastModifiedDate {
            get {
                return this.lastModifiedDateField;
            }
            set {
                this.lastModifiedDateField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool LastModifiedDateSpecified {
            get {
                return this.lastModifiedDateFieldSpecified;
            }
            set {
                this.lastModifiedDateFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=13)]
        public sObject License {
            get {
                return this.licenseField;
            }
            set {
                this.licenseField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=14)]
        public string LicenseId {
            get {
                return this.licenseIdField;
            }
            set {
                this.licenseIdField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=15)]
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=16)]
        public string NamespacePrefix {
            get {
                return this.namespacePrefixField;
            }
            set {
                this.namespacePrefixField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=17)]
        public QueryResult ObjectPerms {
            get {
                return this.objectPermsField;
            }
            set {
                this.objectPermsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=18)]
        public System.Nullable<bool> PermissionsAccessCMC {
            get {
                return this.permissionsAccessCMCField;
            }
            set {
                this.permissionsAccessCMCField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsAccessCMCSpecified {
            get {
                return this.permissionsAccessCMCFieldSpecified;
            }
            set {
                this.permissionsAccessCMCFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=19)]
        public System.Nullable<bool> PermissionsActivateContract {
            get {
                return this.permissionsActivateContractField;
            }
            set {
                this.permissionsActivateContractField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsActivateContractSpecified {
            get {
                return this.permissionsActivateContractFieldSpecified;
            }
            set {
                this.permissionsActivateContractFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=20)]
        public System.Nullable<bool> PermissionsActivateOrder {
            get {
                return this.permissionsActivateOrderField;
            }
            set {
                this.permissionsActivateOrderField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsActivateOrderSpecified {
            get {
                return this.permissionsActivateOrderFieldSpecified;
            }
            set {
                this.permissionsActivateOrderFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=21)]
        public System.Nullable<bool> PermissionsAddDirectMessageMembers {
            get {
                return this.permissionsAddDirectMessageMembersField;
            }
            set {
                this.permissionsAddDirectMessageMembersField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsAddDirectMessageMembersSpecified {
            get {
                return this.permissionsAddDirectMessageMembersFieldSpecified;
            }
            set {
                this.permissionsAddDirectMessageMembersFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=22)]
        public System.Nullable<bool> PermissionsAllowEmailIC {
            get {
                return this.permissionsAllowEmailICField;
            }
            set {
                this.permissionsAllowEmailICField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsAllowEmailICSpecified {
            get {
                return this.permissionsAllowEmailICFieldSpecified;
            }
            set {
                this.permissionsAllowEmailICFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=23)]
        public System.Nullable<bool> PermissionsAllowUniversalSearch {
            get {
                return this.permissionsAllowUniversalSearchField;
            }
            set {
                this.permissionsAllowUniversalSearchField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsAllowUniversalSearchSpecified {
            get {
                return this.permissionsAllowUniversalSearchFieldSpecified;
            }
            set {
                this.permissionsAllowUniversalSearchFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=24)]
        public System.Nullable<bool> PermissionsAllowViewEditConvertedLeads {
            get {
                return this.permissionsAllowViewEditConvertedLeadsField;
            }
            set {
                this.permissionsAllowViewEditConvertedLeadsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsAllowViewEditConvertedLeadsSpecified {
            get {
                return this.permissionsAllowViewEditConvertedLeadsFieldSpecified;
            }
            set {
                this.permissionsAllowViewEditConvertedLeadsFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=25)]
        public System.Nullable<bool> PermissionsAllowViewKnowledge {
            get {
                return this.permissionsAllowViewKnowledgeField;
            }
            set {
                this.permissionsAllowViewKnowledgeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsAllowViewKnowledgeSpecified {
            get {
                return this.permissionsAllowViewKnowledgeFieldSpecified;
            }
            set {
                this.permissionsAllowViewKnowledgeFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=26)]
        public System.Nullable<bool> PermissionsApiEnabled {
            get {
                return this.permissionsApiEnabledField;
            }
            set {
                this.permissionsApiEnabledField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsApiEnabledSpecified {
            get {
                return this.permissionsApiEnabledFieldSpecified;
            }
            set {
                this.permissionsApiEnabledFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=27)]
        public System.Nullable<bool> PermissionsAssignPermissionSets {
            get {
                return this.permissionsAssignPermissionSetsField;
            }
            set {
                this.permissionsAssignPermissionSetsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsAssignPermissionSetsSpecified {
            get {
                return this.permissionsAssignPermissionSetsFieldSpecified;
            }
            set {
                this.permissionsAssignPermissionSetsFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=28)]
        public System.Nullable<bool> PermissionsAssignTopics {
            get {
                return this.permissionsAssignTopicsField;
            }
            set {
                this.permissionsAssignTopicsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsAssignTopicsSpecified {
            get {
                return this.permissionsAssignTopicsFieldSpecified;
            }
            set {
                this.permissionsAssignTopicsFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=29)]
        public System.Nullable<bool> PermissionsAuthorApex {
            get {
                return this.permissionsAuthorApexField;
            }
            set {
                this.permissionsAuthorApexField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsAuthorApexSpecified {
            get {
                return this.permissionsAuthorApexFieldSpecified;
            }
            set {
                this.permissionsAuthorApexFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=30)]
        public System.Nullable<bool> PermissionsBulkApiHardDelete {
            get {
                return this.permissionsBulkApiHardDeleteField;
            }
            set {
                this.permissionsBulkApiHardDeleteField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsBulkApiHardDeleteSpecified {
            get {
                return this.permissionsBulkApiHardDeleteFieldSpecified;
            }
            set {
                this.permissionsBulkApiHardDeleteFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=31)]
        public System.Nullable<bool> PermissionsBulkMacrosAllowed {
            get {
                return this.permissionsBulkMacrosAllowedField;
            }
            set {
                this.permissionsBulkMacrosAllowedField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsBulkMacrosAllowedSpecified {
            get {
                return this.permissionsBulkMacrosAllowedFieldSpecified;
            }
            set {
                this.permissionsBulkMacrosAllowedFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=32)]
        public System.Nullable<bool> PermissionsCampaignInfluence2 {
            get {
                return this.permissionsCampaignInfluence2Field;
            }
            set {
                this.permissionsCampaignInfluence2Field = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsCampaignInfluence2Specified {
            get {
                return this.permissionsCampaignInfluence2FieldSpecified;
            }
            set {
                this.permissionsCampaignInfluence2FieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=33)]
        public System.Nullable<bool> PermissionsCanApproveFeedPost {
            get {
                return this.permissionsCanApproveFeedPostField;
            }
            set {
                this.permissionsCanApproveFeedPostField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsCanApproveFeedPostSpecified {
            get {
                return this.permissionsCanApproveFeedPostFieldSpecified;
            }
            set {
                this.permissionsCanApproveFeedPostFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=34)]
        public System.Nullable<bool> PermissionsCanInsertFeedSystemFields {
            get {
                return this.permissionsCanInsertFeedSystemFieldsField;
            }
            set {
                this.permissionsCanInsertFeedSystemFieldsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsCanInsertFeedSystemFieldsSpecified {
            get {
                return this.permissionsCanInsertFeedSystemFieldsFieldSpecified;
            }
            set {
                this.permissionsCanInsertFeedSystemFieldsFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=35)]
        public System.Nullable<bool> PermissionsCanUseNewDashboardBuilder {
            get {
                return this.permissionsCanUseNewDashboardBuilderField;
            }
            set {
                this.permissionsCanUseNewDashboardBuilderField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsCanUseNewDashboardBuilderSpecified {
            get {
                return this.permissionsCanUseNewDashboardBuilderFieldSpecified;
            }
            set {
                this.permissionsCanUseNewDashboardBuilderFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=36)]
        public System.Nullable<bool> PermissionsChatterComposeUiCodesnippet {
            get {
                return this.permissionsChatterComposeUiCodesnippetField;
            }
            set {
                this.permissionsChatterComposeUiCodesnippetField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsChatterComposeUiCodesnippetSpecified {
            get {
                return this.permissionsChatterComposeUiCodesnippetFieldSpecified;
            }
            set {
                this.permissionsChatterComposeUiCodesnippetFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=37)]
        public System.Nullable<bool> PermissionsChatterEditOwnPost {
            get {
                return this.permissionsChatterEditOwnPostField;
            }
            set {
                this.permissionsChatterEditOwnPostField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsChatterEditOwnPostSpecified {
            get {
                return this.permissionsChatterEditOwnPostFieldSpecified;
            }
            set {
                this.permissionsChatterEditOwnPostFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=38)]
        public System.Nullable<bool> PermissionsChatterEditOwnRecordPost {
            get {
                return this.permissionsChatterEditOwnRecordPostField;
            }
            set {
                this.permissionsChatterEditOwnRecordPostField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsChatterEditOwnRecordPostSpecified {
            get {
                return this.permissionsChatterEditOwnRecordPostFieldSpecified;
            }
            set {
                this.permissionsChatterEditOwnRecordPostFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=39)]
        public System.Nullable<bool> PermissionsChatterFileLink {
            get {
                return this.permissionsChatterFileLinkField;
            }
            set {
                this.permissionsChatterFileLinkField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsChatterFileLinkSpecified {
            get {
                return this.permissionsChatterFileLinkFieldSpecified;
            }
            set {
                this.permissionsChatterFileLinkFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=40)]
        public System.Nullable<bool> PermissionsChatterForSharePoint {
            get {
                return this.permissionsChatterForSharePointField;
            }
            set {
                this.permissionsChatterForSharePointField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsChatterForSharePointSpecified {
            get {
                return this.permissionsChatterForSharePointFieldSpecified;
            }
            set {
                this.permissionsChatterForSharePointFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=41)]
        public System.Nullable<bool> PermissionsChatterInternalUser {
            get {
                return this.permissionsChatterInternalUserField;
            }
            set {
                this.permissionsChatterInternalUserField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsChatterInternalUserSpecified {
            get {
                return this.permissionsChatterInternalUserFieldSpecified;
            }
            set {
                this.permissionsChatterInternalUserFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=42)]
        public System.Nullable<bool> PermissionsChatterInviteExternalUsers {
            get {
                return this.permissionsChatterInviteExternalUsersField;
            }
            set {
                this.permissionsChatterInviteExternalUsersField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsChatterInviteExternalUsersSpecified {
            get {
                return this.permissionsChatterInviteExternalUsersFieldSpecified;
            }
            set {
                this.permissionsChatterInviteExternalUsersFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=43)]
        public System.Nullable<bool> PermissionsChatterOwnGroups {
            get {
                return this.permissionsChatterOwnGroupsField;
            }
            set {
                this.permissionsChatterOwnGroupsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsChatterOwnGroupsSpecified {
            get {
                return this.permissionsChatterOwnGroupsFieldSpecified;
            }
            set {
                this.permissionsChatterOwnGroupsFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=44)]
        public System.Nullable<bool> PermissionsConfigCustomRecs {
            get {
                return this.permissionsConfigCustomRecsField;
            }
            set {
                this.permissionsConfigCustomRecsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsConfigCustomRecsSpecified {
            get {
                return this.permissionsConfigCustomRecsFieldSpecified;
            }
            set {
                this.permissionsConfigCustomRecsFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=45)]
        public System.Nullable<bool> PermissionsConnectOrgToEnvironmentHub {
            get {
                return this.permissionsConnectOrgToEnvironmentHubField;
            }
            set {
                this.permissionsConnectOrgToEnvironmentHubField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsConnectOrgToEnvironmentHubSpecified {
            get {
                return this.permissionsConnectOrgToEnvironmentHubFieldSpecified;
            }
            set {
                this.permissionsConnectOrgToEnvironmentHubFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=46)]
        public System.Nullable<bool> PermissionsContentAdministrator {
            get {
                return this.permissionsContentAdministratorField;
            }
            set {
                this.permissionsContentAdministratorField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsContentAdministratorSpecified {
            get {
                return this.permissionsContentAdministratorFieldSpecified;
            }
            set {
                this.permissionsContentAdministratorFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=47)]
        public System.Nullable<bool> PermissionsContentWorkspaces {
            get {
                return this.permissionsContentWorkspacesField;
            }
            set {
                this.permissionsContentWorkspacesField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsContentWorkspacesSpecified {
            get {
                return this.permissionsContentWorkspacesFieldSpecified;
            }
            set {
                this.permissionsContentWorkspacesFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=48)]
        public System.Nullable<bool> PermissionsConvertLeads {
            get {
                return this.permissionsConvertLeadsField;
            }
            set {
                this.permissionsConvertLeadsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsConvertLeadsSpecified {
            get {
                return this.permissionsConvertLeadsFieldSpecified;
            }
            set {
                this.permissionsConvertLeadsFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=49)]
        public System.Nullable<bool> PermissionsCreateCustomizeDashboards {
            get {
                return this.permissionsCreateCustomizeDashboardsField;
            }
            set {
                this.permissionsCreateCustomizeDashboardsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsCreateCustomizeDashboardsSpecified {
            get {
                return this.permissionsCreateCustomizeDashboardsFieldSpecified;
            }
            set {
                this.permissionsCreateCustomizeDashboardsFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=50)]
        public System.Nullable<bool> PermissionsCreateCustomizeFilters {
            get {
                return this.permissionsCreateCustomizeFiltersField;
            }
            set {
                this.permissionsCreateCustomizeFiltersField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsCreateCustomizeFiltersSpecified {
            get {
                return this.permissionsCreateCustomizeFiltersFieldSpecified;
            }
            set {
                this.permissionsCreateCustomizeFiltersFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=51)]
        public System.Nullable<bool> PermissionsCreateCustomizeReports {
            get {
                return this.permissionsCreateCustomizeReportsField;
            }
            set {
                this.permissionsCreateCustomizeReportsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsCreateCustomizeReportsSpecified {
            get {
                return this.permissionsCreateCustomizeReportsFieldSpecified;
            }
            set {
                this.permissionsCreateCustomizeReportsFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=52)]
        public System.Nullable<bool> PermissionsCreateDashboardFolders {
            get {
                return this.permissionsCreateDashboardFoldersField;
            }
            set {
                this.permissionsCreateDashboardFoldersField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsCreateDashboardFoldersSpecified {
            get {
                return this.permissionsCreateDashboardFoldersFieldSpecified;
            }
            set {
                this.permissionsCreateDashboardFoldersFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=53)]
        public System.Nullable<bool> PermissionsCreatePackaging {
            get {
                return this.permissionsCreatePackagingField;
            }
            set {
                this.permissionsCreatePackagingField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsCreatePackagingSpecified {
            get {
                return this.permissionsCreatePackagingFieldSpecified;
            }
            set {
                this.permissionsCreatePackagingFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=54)]
        public System.Nullable<bool> PermissionsCreateReportFolders {
            get {
                return this.permissionsCreateReportFoldersField;
            }
            set {
                this.permissionsCreateReportFoldersField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsCreateReportFoldersSpecified {
            get {
                return this.permissionsCreateReportFoldersFieldSpecified;
            }
            set {
                this.permissionsCreateReportFoldersFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=55)]
        public System.Nullable<bool> PermissionsCreateTopics {
            get {
                return this.permissionsCreateTopicsField;
            }
            set {
                this.permissionsCreateTopicsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsCreateTopicsSpecified {
            get {
                return this.permissionsCreateTopicsFieldSpecified;
            }
            set {
                this.permissionsCreateTopicsFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=56)]
        public System.Nullable<bool> PermissionsCreateWorkspaces {
            get {
                return this.permissionsCreateWorkspacesField;
            }
            set {
                this.permissionsCreateWorkspacesField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsCreateWorkspacesSpecified {
            get {
                return this.permissionsCreateWorkspacesFieldSpecified;
            }
            set {
                this.permissionsCreateWorkspacesFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=57)]
        public System.Nullable<bool> PermissionsCustomMobileAppsAccess {
            get {
                return this.permissionsCustomMobileAppsAccessField;
            }
            set {
                this.permissionsCustomMobileAppsAccessField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsCustomMobileAppsAccessSpecified {
            get {
                return this.permissionsCustomMobileAppsAccessFieldSpecified;
            }
            set {
                this.permissionsCustomMobileAppsAccessFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=58)]
        public System.Nullable<bool> PermissionsCustomSidebarOnAllPages {
            get {
                return this.permissionsCustomSidebarOnAllPagesField;
            }
            set {
                this.permissionsCustomSidebarOnAllPagesField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsCustomSidebarOnAllPagesSpecified {
            get {
                return this.permissionsCustomSidebarOnAllPagesFieldSpecified;
            }
            set {
                this.permissionsCustomSidebarOnAllPagesFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=59)]
        public System.Nullable<bool> PermissionsCustomizeApplication {
            get {
                return this.permissionsCustomizeApplicationField;
            }
            set {
                this.permissionsCustomizeApplicationField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsCustomizeApplicationSpecified {
            get {
                return this.permissionsCustomizeApplicationFieldSpecified;
            }
            set {
                this.permissionsCustomizeApplicationFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=60)]
        public System.Nullable<bool> PermissionsDelegatedTwoFactor {
            get {
                return this.permissionsDelegatedTwoFactorField;
            }
            set {
                this.permissionsDelegatedTwoFactorField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsDelegatedTwoFactorSpecified {
            get {
                return this.permissionsDelegatedTwoFactorFieldSpecified;
            }
            set {
                this.permissionsDelegatedTwoFactorFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=61)]
        public System.Nullable<bool> PermissionsDeleteActivatedContract {
            get {
                return this.permissionsDeleteActivatedContractField;
            }
            set {
                this.permissionsDeleteActivatedContractField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsDeleteActivatedContractSpecified {
            get {
                return this.permissionsDeleteActivatedContractFieldSpecified;
            }
            set {
                this.permissionsDeleteActivatedContractFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=62)]
        public System.Nullable<bool> PermissionsDeleteTopics {
            get {
                return this.permissionsDeleteTopicsField;
            }
            set {
                this.permissionsDeleteTopicsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsDeleteTopicsSpecified {
            get {
                return this.permissionsDeleteTopicsFieldSpecified;
            }
            set {
                this.permissionsDeleteTopicsFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=63)]
        public System.Nullable<bool> PermissionsDistributeFromPersWksp {
            get {
                return this.permissionsDistributeFromPersWkspField;
            }
            set {
                this.permissionsDistributeFromPersWkspField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsDistributeFromPersWkspSpecified {
            get {
                return this.permissionsDistributeFromPersWkspFieldSpecified;
            }
            set {
                this.permissionsDistributeFromPersWkspFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=64)]
        public System.Nullable<bool> PermissionsEditActivatedOrders {
            get {
                return this.permissionsEditActivatedOrdersField;
            }
            set {
                this.permissionsEditActivatedOrdersField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsEditActivatedOrdersSpecified {
            get {
                return this.permissionsEditActivatedOrdersFieldSpecified;
            }
            set {
                this.permissionsEditActivatedOrdersFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=65)]
        public System.Nullable<bool> PermissionsEditBrandTemplates {
            get {
                return this.permissionsEditBrandTemplatesField;
            }
            set {
                this.permissionsEditBrandTemplatesField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsEditBrandTemplatesSpecified {
            get {
                return this.permissionsEditBrandTemplatesFieldSpecified;
            }
            set {
                this.permissionsEditBrandTemplatesFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=66)]
        public System.Nullable<bool> PermissionsEditCaseComments {
            get {
                return this.permissionsEditCaseCommentsField;
            }
            set {
                this.permissionsEditCaseCommentsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsEditCaseCommentsSpecified {
            get {
                return this.permissionsEditCaseCommentsFieldSpecified;
            }
            set {
                this.permissionsEditCaseCommentsFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=67)]
        public System.Nullable<bool> PermissionsEditEvent {
            get {
                return this.permissionsEditEventField;
            }
            set {
                this.permissionsEditEventField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsEditEventSpecified {
            get {
                return this.permissionsEditEventFieldSpecified;
            }
            set {
                this.permissionsEditEventFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=68)]
        public System.Nullable<bool> PermissionsEditHtmlTemplates {
            get {
                return this.permissionsEditHtmlTemplatesField;
            }
            set {
                this.permissionsEditHtmlTemplatesField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsEditHtmlTemplatesSpecified {
            get {
                return this.permissionsEditHtmlTemplatesFieldSpecified;
            }
            set {
                this.permissionsEditHtmlTemplatesFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=69)]
        public System.Nullable<bool> PermissionsEditKnowledge {
            get {
                return this.permissionsEditKnowledgeField;
            }
            set {
                this.permissionsEditKnowledgeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsEditKnowledgeSpecified {
            get {
                return this.permissionsEditKnowledgeFieldSpecified;
            }
            set {
                this.permissionsEditKnowledgeFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=70)]
        public System.Nullable<bool> PermissionsEditMyDashboards {
            get {
                return this.permissionsEditMyDashboardsField;
            }
            set {
                this.permissionsEditMyDashboardsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsEditMyDashboardsSpecified {
            get {
                return this.permissionsEditMyDashboardsFieldSpecified;
            }
            set {
                this.permissionsEditMyDashboardsFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=71)]
        public System.Nullable<bool> PermissionsEditMyReports {
            get {
                return this.permissionsEditMyReportsField;
            }
            set {
                this.permissionsEditMyReportsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsEditMyReportsSpecified {
            get {
                return this.permissionsEditMyReportsFieldSpecified;
            }
            set {
                this.permissionsEditMyReportsFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=72)]
        public System.Nullable<bool> PermissionsEditOppLineItemUnitPrice {
            get {
                return this.permissionsEditOppLineItemUnitPriceField;
            }
            set {
                this.permissionsEditOppLineItemUnitPriceField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsEditOppLineItemUnitPriceSpecified {
            get {
                return this.permissionsEditOppLineItemUnitPriceFieldSpecified;
            }
            set {
                this.permissionsEditOppLineItemUnitPriceFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=73)]
        public System.Nullable<bool> PermissionsEditPublicDocuments {
            get {
                return this.permissionsEditPublicDocumentsField;
            }
            set {
                this.permissionsEditPublicDocumentsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsEditPublicDocumentsSpecified {
            get {
                return this.permissionsEditPublicDocumentsFieldSpecified;
            }
            set {
                this.permissionsEditPublicDocumentsFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=74)]
        public System.Nullable<bool> PermissionsEditPublicTemplates {
            get {
                return this.permissionsEditPublicTemplatesField;
            }
            set {
                this.permissionsEditPublicTemplatesField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsEditPublicTemplatesSpecified {
            get {
                return this.permissionsEditPublicTemplatesFieldSpecified;
            }
            set {
                this.permissionsEditPublicTemplatesFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=75)]
        public System.Nullable<bool> PermissionsEditReadonlyFields {
            get {
                return this.permissionsEditReadonlyFieldsField;
            }
            set {
                this.permissionsEditReadonlyFieldsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsEditReadonlyFieldsSpecified {
            get {
                return this.permissionsEditReadonlyFieldsFieldSpecified;
            }
            set {
                this.permissionsEditReadonlyFieldsFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=76)]
        public System.Nullable<bool> PermissionsEditTask {
            get {
                return this.permissionsEditTaskField;
            }
            set {
                this.permissionsEditTaskField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsEditTaskSpecified {
            get {
                return this.permissionsEditTaskFieldSpecified;
            }
            set {
                this.permissionsEditTaskFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=77)]
        public System.Nullable<bool> PermissionsEditTopics {
            get {
                return this.permissionsEditTopicsField;
            }
            set {
                this.permissionsEditTopicsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsEditTopicsSpecified {
            get {
                return this.permissionsEditTopicsFieldSpecified;
            }
            set {
                this.permissionsEditTopicsFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=78)]
        public System.Nullable<bool> PermissionsEmailAdministration {
            get {
                return this.permissionsEmailAdministrationField;
            }
            set {
                this.permissionsEmailAdministrationField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsEmailAdministrationSpecified {
            get {
                return this.permissionsEmailAdministrationFieldSpecified;
            }
            set {
                this.permissionsEmailAdministrationFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=79)]
        public System.Nullable<bool> PermissionsEmailMass {
            get {
                return this.permissionsEmailMassField;
            }
            set {
                this.permissionsEmailMassField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsEmailMassSpecified {
            get {
                return this.permissionsEmailMassFieldSpecified;
            }
            set {
                this.permissionsEmailMassFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=80)]
        public System.Nullable<bool> PermissionsEmailSingle {
            get {
                return this.permissionsEmailSingleField;
            }
            set {
                this.permissionsEmailSingleField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsEmailSingleSpecified {
            get {
                return this.permissionsEmailSingleFieldSpecified;
            }
            set {
                this.permissionsEmailSingleFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=81)]
        public System.Nullable<bool> PermissionsEmailTemplateManagement {
            get {
                return this.permissionsEmailTemplateManagementField;
            }
            set {
                this.permissionsEmailTemplateManagementField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsEmailTemplateManagementSpecified {
            get {
                return this.permissionsEmailTemplateManagementFieldSpecified;
            }
            set {
                this.permissionsEmailTemplateManagementFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=82)]
        public System.Nullable<bool> PermissionsEnableCommunityAppLauncher {
            get {
                return this.permissionsEnableCommunityAppLauncherField;
            }
            set {
                this.permissionsEnableCommunityAppLauncherField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsEnableCommunityAppLauncherSpecified {
            get {
                return this.permissionsEnableCommunityAppLauncherFieldSpecified;
            }
            set {
                this.permissionsEnableCommunityAppLauncherFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=83)]
        public System.Nullable<bool> PermissionsEnableNotifications {
            get {
                return this.permissionsEnableNotificationsField;
            }
            set {
                this.permissionsEnableNotificationsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsEnableNotificationsSpecified {
            get {
                return this.permissionsEnableNotificationsFieldSpecified;
            }
            set {
                this.permissionsEnableNotificationsFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=84)]
        public System.Nullable<bool> PermissionsExportReport {
            get {
                return this.permissionsExportReportField;
            }
            set {
                this.permissionsExportReportField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsExportReportSpecified {
            get {
                return this.permissionsExportReportFieldSpecified;
            }
            set {
                this.permissionsExportReportFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=85)]
        public System.Nullable<bool> PermissionsFlowUFLRequired {
            get {
                return this.permissionsFlowUFLRequiredField;
            }
            set {
                this.permissionsFlowUFLRequiredField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsFlowUFLRequiredSpecified {
            get {
                return this.permissionsFlowUFLRequiredFieldSpecified;
            }
            set {
                this.permissionsFlowUFLRequiredFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=86)]
        public System.Nullable<bool> PermissionsForceTwoFactor {
            get {
                return this.permissionsForceTwoFactorField;
            }
            set {
                this.permissionsForceTwoFactorField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsForceTwoFactorSpecified {
            get {
                return this.permissionsForceTwoFactorFieldSpecified;
            }
            set {
                this.permissionsForceTwoFactorFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=87)]
        public System.Nullable<bool> PermissionsGovernNetworks {
            get {
                return this.permissionsGovernNetworksField;
            }
            set {
                this.permissionsGovernNetworksField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsGovernNetworksSpecified {
            get {
                return this.permissionsGovernNetworksFieldSpecified;
            }
            set {
                this.permissionsGovernNetworksFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=88)]
        public System.Nullable<bool> PermissionsHideReadByList {
            get {
                return this.permissionsHideReadByListField;
            }
            set {
                this.permissionsHideReadByListField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsHideReadByListSpecified {
            get {
                return this.permissionsHideReadByListFieldSpecified;
            }
            set {
                this.permissionsHideReadByListFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=89)]
        public System.Nullable<bool> PermissionsIdentityConnect {
            get {
                return this.permissionsIdentityConnectField;
            }
            set {
                this.permissionsIdentityConnectField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsIdentityConnectSpecified {
            get {
                return this.permissionsIdentityConnectFieldSpecified;
            }
            set {
                this.permissionsIdentityConnectFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=90)]
        public System.Nullable<bool> PermissionsIdentityEnabled {
            get {
                return this.permissionsIdentityEnabledField;
            }
            set {
                this.permissionsIdentityEnabledField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsIdentityEnabledSpecified {
            get {
                return this.permissionsIdentityEnabledFieldSpecified;
            }
            set {
                this.permissionsIdentityEnabledFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=91)]
        public System.Nullable<bool> PermissionsImportCustomObjects {
            get {
                return this.permissionsImportCustomObjectsField;
            }
            set {
                this.permissionsImportCustomObjectsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsImportCustomObjectsSpecified {
            get {
                return this.permissionsImportCustomObjectsFieldSpecified;
            }
            set {
                this.permissionsImportCustomObjectsFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=92)]
        public System.Nullable<bool> PermissionsImportLeads {
            get {
                return this.permissionsImportLeadsField;
            }
            set {
                this.permissionsImportLeadsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsImportLeadsSpecified {
            get {
                return this.permissionsImportLeadsFieldSpecified;
            }
            set {
                this.permissionsImportLeadsFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=93)]
        public System.Nullable<bool> PermissionsImportPersonal {
            get {
                return this.permissionsImportPersonalField;
            }
            set {
                this.permissionsImportPersonalField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsImportPersonalSpecified {
            get {
                return this.permissionsImportPersonalFieldSpecified;
            }
            set {
                this.permissionsImportPersonalFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=94)]
        public System.Nullable<bool> PermissionsInstallPackaging {
            get {
                return this.permissionsInstallPackagingField;
            }
            set {
                this.permissionsInstallPackagingField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsInstallPackagingSpecified {
            get {
                return this.permissionsInstallPackagingFieldSpecified;
            }
            set {
                this.permissionsInstallPackagingFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=95)]
        public System.Nullable<bool> PermissionsLightningConsoleAllowedForUser {
            get {
                return this.permissionsLightningConsoleAllowedForUserField;
            }
            set {
                this.permissionsLightningConsoleAllowedForUserField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsLightningConsoleAllowedForUserSpecified {
            get {
                return this.permissionsLightningConsoleAllowedForUserFieldSpecified;
            }
            set {
                this.permissionsLightningConsoleAllowedForUserFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=96)]
        public System.Nullable<bool> PermissionsLightningExperienceUser {
            get {
                return this.permissionsLightningExperienceUserField;
            }
            set {
                this.permissionsLightningExperienceUserField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsLightningExperienceUserSpecified {
            get {
                return this.permissionsLightningExperienceUserFieldSpecified;
            }
            set {
                this.permissionsLightningExperienceUserFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=97)]
        public System.Nullable<bool> PermissionsManageAnalyticSnapshots {
            get {
                return this.permissionsManageAnalyticSnapshotsField;
            }
            set {
                this.permissionsManageAnalyticSnapshotsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsManageAnalyticSnapshotsSpecified {
            get {
                return this.permissionsManageAnalyticSnapshotsFieldSpecified;
            }
            set {
                this.permissionsManageAnalyticSnapshotsFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=98)]
        public System.Nullable<bool> PermissionsManageAuthProviders {
            get {
                return this.permissionsManageAuthProvidersField;
            }
            set {
                this.permissionsManageAuthProvidersField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsManageAuthProvidersSpecified {
            get {
                return this.permissionsManageAuthProvidersFieldSpecified;
            }
            set {
                this.permissionsManageAuthProvidersFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=99)]
        public System.Nullable<bool> PermissionsManageBusinessHourHolidays {
            get {
                return this.permissionsManageBusinessHourHolidaysField;
            }
            set {
                this.permissionsManageBusinessHourHolidaysField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsManageBusinessHourHolidaysSpecified {
            get {
                return this.permissionsManageBusinessHourHolidaysFieldSpecified;
            }
            set {
                this.permissionsManageBusinessHourHolidaysFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=100)]
        public System.Nullable<bool> PermissionsManageCallCenters {
            get {
                return this.permissionsManageCallCentersField;
            }
            set {
                this.permissionsManageCallCentersField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsManageCallCentersSpecified {
            get {
                return this.permissionsManageCallCentersFieldSpecified;
            }
            set {
                this.permissionsManageCallCentersFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=101)]
        public System.Nullable<bool> PermissionsManageCases {
            get {
                return this.permissionsManageCasesField;
            }
            set {
                this.permissionsManageCasesField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsManageCasesSpecified {
            get {
                return this.permissionsManageCasesFieldSpecified;
            }
            set {
                this.permissionsManageCasesFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=102)]
        public System.Nullable<bool> PermissionsManageCategories {
            get {
                return this.permissionsManageCategoriesField;
            }
            set {
                this.permissionsManageCategoriesField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsManageCategoriesSpecified {
            get {
                return this.permissionsManageCategoriesFieldSpecified;
            }
            set {
                this.permissionsManageCategoriesFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=103)]
        public System.Nullable<bool> PermissionsManageCertificates {
            get {
                return this.permissionsManageCertificatesField;
            }
            set {
                this.permissionsManageCertificatesField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsManageCertificatesSpecified {
            get {
                return this.permissionsManageCertificatesFieldSpecified;
            }
            set {
                this.permissionsManageCertificatesFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=104)]
        public System.Nullable<bool> PermissionsManageChatterMessages {
            get {
                return this.permissionsManageChatterMessagesField;
            }
            set {
                this.permissionsManageChatterMessagesField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsManageChatterMessagesSpecified {
            get {
                return this.permissionsManageChatterMessagesFieldSpecified;
            }
            set {
                this.permissionsManageChatterMessagesFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=105)]
        public System.Nullable<bool> PermissionsManageContentPermissions {
            get {
                return this.permissionsManageContentPermissionsField;
            }
            set {
                this.permissionsManageContentPermissionsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsManageContentPermissionsSpecified {
            get {
                return this.permissionsManageContentPermissionsFieldSpecified;
            }
            set {
                this.permissionsManageContentPermissionsFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=106)]
        public System.Nullable<bool> PermissionsManageContentProperties {
            get {
                return this.permissionsManageContentPropertiesField;
            }
            set {
                this.permissionsManageContentPropertiesField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsManageContentPropertiesSpecified {
            get {
                return this.permissionsManageContentPropertiesFieldSpecified;
            }
            set {
                this.permissionsManageContentPropertiesFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=107)]
        public System.Nullable<bool> PermissionsManageContentTypes {
            get {
                return this.permissionsManageContentTypesField;
            }
            set {
                this.permissionsManageContentTypesField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsManageContentTypesSpecified {
            get {
                return this.permissionsManageContentTypesFieldSpecified;
            }
            set {
                this.permissionsManageContentTypesFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=108)]
        public System.Nullable<bool> PermissionsManageCustomPermissions {
            get {
                return this.permissionsManageCustomPermissionsField;
            }
            set {
                this.permissionsManageCustomPermissionsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsManageCustomPermissionsSpecified {
            get {
                return this.permissionsManageCustomPermissionsFieldSpecified;
            }
            set {
                this.permissionsManageCustomPermissionsFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=109)]
        public System.Nullable<bool> PermissionsManageCustomReportTypes {
            get {
                return this.permissionsManageCustomReportTypesField;
            }
            set {
                this.permissionsManageCustomReportTypesField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsManageCustomReportTypesSpecified {
            get {
                return this.permissionsManageCustomReportTypesFieldSpecified;
            }
            set {
                this.permissionsManageCustomReportTypesFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=110)]
        public System.Nullable<bool> PermissionsManageDashbdsInPubFolders {
            get {
                return this.permissionsManageDashbdsInPubFoldersField;
            }
            set {
                this.permissionsManageDashbdsInPubFoldersField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsManageDashbdsInPubFoldersSpecified {
            get {
                return this.permissionsManageDashbdsInPubFoldersFieldSpecified;
            }
            set {
                this.permissionsManageDashbdsInPubFoldersFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=111)]
        public System.Nullable<bool> PermissionsManageDataCategories {
            get {
                return this.permissionsManageDataCategoriesField;
            }
            set {
                this.permissionsManageDataCategoriesField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsManageDataCategoriesSpecified {
            get {
                return this.permissionsManageDataCategoriesFieldSpecified;
            }
            set {
                this.permissionsManageDataCategoriesFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=112)]
        public System.Nullable<bool> PermissionsManageDataIntegrations {
            get {
                return this.permissionsManageDataIntegrationsField;
            }
            set {
                this.permissionsManageDataIntegrationsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsManageDataIntegrationsSpecified {
            get {
                return this.permissionsManageDataIntegrationsFieldSpecified;
            }
            set {
                this.permissionsManageDataIntegrationsFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=113)]
        public System.Nullable<bool> PermissionsManageDynamicDashboards {
            get {
                return this.permissionsManageDynamicDashboardsField;
            }
            set {
                this.permissionsManageDynamicDashboardsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsManageDynamicDashboardsSpecified {
            get {
                return this.permissionsManageDynamicDashboardsFieldSpecified;
            }
            set {
                this.permissionsManageDynamicDashboardsFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=114)]
        public System.Nullable<bool> PermissionsManageEmailClientConfig {
            get {
                return this.permissionsManageEmailClientConfigField;
            }
            set {
                this.permissionsManageEmailClientConfigField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsManageEmailClientConfigSpecified {
            get {
                return this.permissionsManageEmailClientConfigFieldSpecified;
            }
            set {
                this.permissionsManageEmailClientConfigFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=115)]
        public System.Nullable<bool> PermissionsManageEncryptionKeys {
            get {
                return this.permissionsManageEncryptionKeysField;
            }
            set {
                this.permissionsManageEncryptionKeysField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsManageEncryptionKeysSpecified {
            get {
                return this.permissionsManageEncryptionKeysFieldSpecified;
            }
            set {
                this.permissionsManageEncryptionKeysFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=116)]
        public System.Nullable<bool> PermissionsManageExchangeConfig {
            get {
                return this.permissionsManageExchangeConfigField;
            }
            set {
                this.permissionsManageExchangeConfigField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsManageExchangeConfigSpecified {
            get {
                return this.permissionsManageExchangeConfigFieldSpecified;
            }
            set {
                this.permissionsManageExchangeConfigFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=117)]
        public System.Nullable<bool> PermissionsManageHealthCheck {
            get {
                return this.permissionsManageHealthCheckField;
            }
            set {
                this.permissionsManageHealthCheckField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsManageHealthCheckSpecified {
            get {
                return this.permissionsManageHealthCheckFieldSpecified;
            }
            set {
                this.permissionsManageHealthCheckFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=118)]
        public System.Nullable<bool> PermissionsManageInteraction {
            get {
                return this.permissionsManageInteractionField;
            }
            set {
                this.permissionsManageInteractionField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsManageInteractionSpecified {
            get {
                return this.permissionsManageInteractionFieldSpecified;
            }
            set {
                this.permissionsManageInteractionFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=119)]
        public System.Nullable<bool> PermissionsManageInternalUsers {
            get {
                return this.permissionsManageInternalUsersField;
            }
            set {
                this.permissionsManageInternalUsersField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsManageInternalUsersSpecified {
            get {
                return this.permissionsManageInternalUsersFieldSpecified;
            }
            set {
                this.permissionsManageInternalUsersFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=120)]
        public System.Nullable<bool> PermissionsManageIpAddresses {
            get {
                return this.permissionsManageIpAddressesField;
            }
            set {
                this.permissionsManageIpAddressesField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsManageIpAddressesSpecified {
            get {
                return this.permissionsManageIpAddressesFieldSpecified;
            }
            set {
                this.permissionsManageIpAddressesFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=121)]
        public System.Nullable<bool> PermissionsManageKnowledge {
            get {
                return this.permissionsManageKnowledgeField;
            }
            set {
                this.permissionsManageKnowledgeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsManageKnowledgeSpecified {
            get {
                return this.permissionsManageKnowledgeFieldSpecified;
            }
            set {
                this.permissionsManageKnowledgeFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=122)]
        public System.Nullable<bool> PermissionsManageKnowledgeImportExport {
            get {
                return this.permissionsManageKnowledgeImportExportField;
            }
            set {
                this.permissionsManageKnowledgeImportExportField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsManageKnowledgeImportExportSpecified {
            get {
                return this.permissionsManageKnowledgeImportExportFieldSpecified;
            }
            set {
                this.permissionsManageKnowledgeImportExportFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=123)]
        public System.Nullable<bool> PermissionsManageLeads {
            get {
                return this.permissionsManageLeadsField;
            }
            set {
                this.permissionsManageLeadsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsManageLeadsSpecified {
            get {
                return this.permissionsManageLeadsFieldSpecified;
            }
            set {
                this.permissionsManageLeadsFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=124)]
        public System.Nullable<bool> PermissionsManageLoginAccessPolicies {
            get {
                return this.permissionsManageLoginAccessPoliciesField;
            }
            set {
                this.permissionsManageLoginAccessPoliciesField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsManageLoginAccessPoliciesSpecified {
            get {
                return this.permissionsManageLoginAccessPoliciesFieldSpecified;
            }
            set {
                this.permissionsManageLoginAccessPoliciesFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=125)]
        public System.Nullable<bool> PermissionsManageMobile {
            get {
                return this.permissionsManageMobileField;
            }
            set {
                this.permissionsManageMobileField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsManageMobileSpecified {
            get {
                return this.permissionsManageMobileFieldSpecified;
            }
            set {
                this.permissionsManageMobileFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=126)]
        public System.Nullable<bool> PermissionsManageNetworks {
            get {
                return this.permissionsManageNetworksField;
            }
            set {
                this.permissionsManageNetworksField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsManageNetworksSpecified {
            get {
                return this.permissionsManageNetworksFieldSpecified;
            }
            set {
                this.permissionsManageNetworksFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=127)]
        public System.Nullable<bool> PermissionsManagePasswordPolicies {
            get {
                return this.permissionsManagePasswordPoliciesField;
            }
            set {
                this.permissionsManagePasswordPoliciesField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsManagePasswordPoliciesSpecified {
            get {
                return this.permissionsManagePasswordPoliciesFieldSpecified;
            }
            set {
                this.permissionsManagePasswordPoliciesFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=128)]
        public System.Nullable<bool> PermissionsManageProfilesPermissionsets {
            get {
                return this.permissionsManageProfilesPermissionsetsField;
            }
            set {
                this.permissionsManageProfilesPermissionsetsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsManageProfilesPermissionsetsSpecified {
            get {
                return this.permissionsManageProfilesPermissionsetsFieldSpecified;
            }
            set {
                this.permissionsManageProfilesPermissionsetsFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=129)]
        public System.Nullable<bool> PermissionsManagePvtRptsAndDashbds {
            get {
                return this.permissionsManagePvtRptsAndDashbdsField;
            }
            set {
                this.permissionsManagePvtRptsAndDashbdsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsManagePvtRptsAndDashbdsSpecified {
            get {
                return this.permissionsManagePvtRptsAndDashbdsFieldSpecified;
            }
            set {
                this.permissionsManagePvtRptsAndDashbdsFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=130)]
        public System.Nullable<bool> PermissionsManageRemoteAccess {
            get {
                return this.permissionsManageRemoteAccessField;
            }
            set {
                this.permissionsManageRemoteAccessField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsManageRemoteAccessSpecified {
            get {
                return this.permissionsManageRemoteAccessFieldSpecified;
            }
            set {
                this.permissionsManageRemoteAccessFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=131)]
        public System.Nullable<bool> PermissionsManageReportsInPubFolders {
            get {
                return this.permissionsManageReportsInPubFoldersField;
            }
            set {
                this.permissionsManageReportsInPubFoldersField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsManageReportsInPubFoldersSpecified {
            get {
                return this.permissionsManageReportsInPubFoldersFieldSpecified;
            }
            set {
                this.permissionsManageReportsInPubFoldersFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=132)]
        public System.Nullable<bool> PermissionsManageRoles {
            get {
                return this.permissionsManageRolesField;
            }
            set {
                this.permissionsManageRolesField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsManageRolesSpecified {
            get {
                return this.permissionsManageRolesFieldSpecified;
            }
            set {
                this.permissionsManageRolesFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=133)]
        public System.Nullable<bool> PermissionsManageSearchPromotionRules {
            get {
                return this.permissionsManageSearchPromotionRulesField;
            }
            set {
                this.permissionsManageSearchPromotionRulesField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsManageSearchPromotionRulesSpecified {
            get {
                return this.permissionsManageSearchPromotionRulesFieldSpecified;
            }
            set {
                this.permissionsManageSearchPromotionRulesFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=134)]
        public System.Nullable<bool> PermissionsManageSessionPermissionSets {
            get {
                return this.permissionsManageSessionPermissionSetsField;
            }
            set {
                this.permissionsManageSessionPermissionSetsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsManageSessionPermissionSetsSpecified {
            get {
                return this.permissionsManageSessionPermissionSetsFieldSpecified;
            }
            set {
                this.permissionsManageSessionPermissionSetsFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=135)]
        public System.Nullable<bool> PermissionsManageSharing {
            get {
                return this.permissionsManageSharingField;
            }
            set {
                this.permissionsManageSharingField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsManageSharingSpecified {
            get {
                return this.permissionsManageSharingFieldSpecified;
            }
            set {
                this.permissionsManageSharingFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=136)]
        public System.Nullable<bool> PermissionsManageSolutions {
            get {
                return this.permissionsManageSolutionsField;
            }
            set {
                this.permissionsManageSolutionsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsManageSolutionsSpecified {
            get {
                return this.permissionsManageSolutionsFieldSpecified;
            }
            set {
                this.permissionsManageSolutionsFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=137)]
        public System.Nullable<bool> PermissionsManageSynonyms {
            get {
                return this.permissionsManageSynonymsField;
            }
            set {
                this.permissionsManageSynonymsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsManageSynonymsSpecified {
            get {
                return this.permissionsManageSynonymsFieldSpecified;
            }
            set {
                this.permissionsManageSynonymsFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=138)]
        public System.Nullable<bool> PermissionsManageTranslation {
            get {
                return this.permissionsManageTranslationField;
            }
            set {
                this.permissionsManageTranslationField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsManageTranslationSpecified {
            get {
                return this.permissionsManageTranslationFieldSpecified;
            }
            set {
                this.permissionsManageTranslationFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=139)]
        public System.Nullable<bool> PermissionsManageTwoFactor {
            get {
                return this.permissionsManageTwoFactorField;
            }
            set {
                this.permissionsManageTwoFactorField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsManageTwoFactorSpecified {
            get {
                return this.permissionsManageTwoFactorFieldSpecified;
            }
            set {
                this.permissionsManageTwoFactorFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=140)]
        public System.Nullable<bool> PermissionsManageUnlistedGroups {
            get {
                return this.permissionsManageUnlistedGroupsField;
            }
            set {
                this.permissionsManageUnlistedGroupsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsManageUnlistedGroupsSpecified {
            get {
                return this.permissionsManageUnlistedGroupsFieldSpecified;
            }
            set {
                this.permissionsManageUnlistedGroupsFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=141)]
        public System.Nullable<bool> PermissionsManageUsers {
            get {
                return this.permissionsManageUsersField;
            }
            set {
                this.permissionsManageUsersField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsManageUsersSpecified {
            get {
                return this.permissionsManageUsersFieldSpecified;
            }
            set {
                this.permissionsManageUsersFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=142)]
        public System.Nullable<bool> PermissionsMassInlineEdit {
            get {
                return this.permissionsMassInlineEditField;
            }
            set {
                this.permissionsMassInlineEditField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsMassInlineEditSpecified {
            get {
                return this.permissionsMassInlineEditFieldSpecified;
            }
            set {
                this.permissionsMassInlineEditFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=143)]
        public System.Nullable<bool> PermissionsMergeTopics {
            get {
                return this.permissionsMergeTopicsField;
            }
            set {
                this.permissionsMergeTopicsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsMergeTopicsSpecified {
            get {
                return this.permissionsMergeTopicsFieldSpecified;
            }
            set {
                this.permissionsMergeTopicsFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=144)]
        public System.Nullable<bool> PermissionsModerateChatter {
            get {
                return this.permissionsModerateChatterField;
            }
            set {
                this.permissionsModerateChatterField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsModerateChatterSpecified {
            get {
                return this.permissionsModerateChatterFieldSpecified;
            }
            set {
                this.permissionsModerateChatterFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=145)]
        public System.Nullable<bool> PermissionsModerateNetworkUsers {
            get {
                return this.permissionsModerateNetworkUsersField;
            }
            set {
                this.permissionsModerateNetworkUsersField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsModerateNetworkUsersSpecified {
            get {
                return this.permissionsModerateNetworkUsersFieldSpecified;
            }
            set {
                this.permissionsModerateNetworkUsersFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=146)]
        public System.Nullable<bool> PermissionsModifyAllData {
            get {
                return this.permissionsModifyAllDataField;
            }
            set {
                this.permissionsModifyAllDataField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsModifyAllDataSpecified {
            get {
                return this.permissionsModifyAllDataFieldSpecified;
            }
            set {
                this.permissionsModifyAllDataFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=147)]
        public System.Nullable<bool> PermissionsModifySecureAgents {
            get {
                return this.permissionsModifySecureAgentsField;
            }
            set {
                this.permissionsModifySecureAgentsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsModifySecureAgentsSpecified {
            get {
                return this.permissionsModifySecureAgentsFieldSpecified;
            }
            set {
                this.permissionsModifySecureAgentsFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=148)]
        public System.Nullable<bool> PermissionsNewReportBuilder {
            get {
                return this.permissionsNewReportBuilderField;
            }
            set {
                this.permissionsNewReportBuilderField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsNewReportBuilderSpecified {
            get {
                return this.permissionsNewReportBuilderFieldSpecified;
            }
            set {
                this.permissionsNewReportBuilderFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=149)]
        public System.Nullable<bool> PermissionsPasswordNeverExpires {
            get {
                return this.permissionsPasswordNeverExpiresField;
            }
            set {
                this.permissionsPasswordNeverExpiresField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsPasswordNeverExpiresSpecified {
            get {
                return this.permissionsPasswordNeverExpiresFieldSpecified;
            }
            set {
                this.permissionsPasswordNeverExpiresFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=150)]
        public System.Nullable<bool> PermissionsPreventClassicExperience {
            get {
                return this.permissionsPreventClassicExperienceField;
            }
            set {
                this.permissionsPreventClassicExperienceField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsPreventClassicExperienceSpecified {
            get {
                return this.permissionsPreventClassicExperienceFieldSpecified;
            }
            set {
                this.permissionsPreventClassicExperienceFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=151)]
        public System.Nullable<bool> PermissionsPublishPackaging {
            get {
                return this.permissionsPublishPackagingField;
            }
            set {
                this.permissionsPublishPackagingField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsPublishPackagingSpecified {
            get {
                return this.permissionsPublishPackagingFieldSpecified;
            }
            set {
                this.permissionsPublishPackagingFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=152)]
        public System.Nullable<bool> PermissionsRemoveDirectMessageMembers {
            get {
                return this.permissionsRemoveDirectMessageMembersField;
            }
            set {
                this.permissionsRemoveDirectMessageMembersField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsRemoveDirectMessageMembersSpecified {
            get {
                return this.permissionsRemoveDirectMessageMembersFieldSpecified;
            }
            set {
                this.permissionsRemoveDirectMessageMembersFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=153)]
        public System.Nullable<bool> PermissionsResetPasswords {
            get {
                return this.permissionsResetPasswordsField;
            }
            set {
                this.permissionsResetPasswordsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsResetPasswordsSpecified {
            get {
                return this.permissionsResetPasswordsFieldSpecified;
            }
            set {
                this.permissionsResetPasswordsFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=154)]
        public System.Nullable<bool> PermissionsRunFlow {
            get {
                return this.permissionsRunFlowField;
            }
            set {
                this.permissionsRunFlowField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsRunFlowSpecified {
            get {
                return this.permissionsRunFlowFieldSpecified;
            }
            set {
                this.permissionsRunFlowFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=155)]
        public System.Nullable<bool> PermissionsRunReports {
            get {
                return this.permissionsRunReportsField;
            }
            set {
                this.permissionsRunReportsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsRunReportsSpecified {
            get {
                return this.permissionsRunReportsFieldSpecified;
            }
            set {
                this.permissionsRunReportsFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=156)]
        public System.Nullable<bool> PermissionsSalesConsole {
            get {
                return this.permissionsSalesConsoleField;
            }
            set {
                this.permissionsSalesConsoleField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsSalesConsoleSpecified {
            get {
                return this.permissionsSalesConsoleFieldSpecified;
            }
            set {
                this.permissionsSalesConsoleFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=157)]
        public System.Nullable<bool> PermissionsScheduleReports {
            get {
                return this.permissionsScheduleReportsField;
            }
            set {
                this.permissionsScheduleReportsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsScheduleReportsSpecified {
            get {
                return this.permissionsScheduleReportsFieldSpecified;
            }
            set {
                this.permissionsScheduleReportsFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=158)]
        public System.Nullable<bool> PermissionsSelectFilesFromSalesforce {
            get {
                return this.permissionsSelectFilesFromSalesforceField;
            }
            set {
                this.permissionsSelectFilesFromSalesforceField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsSelectFilesFromSalesforceSpecified {
            get {
                return this.permissionsSelectFilesFromSalesforceFieldSpecified;
            }
            set {
                this.permissionsSelectFilesFromSalesforceFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=159)]
        public System.Nullable<bool> PermissionsSendAnnouncementEmails {
            get {
                return this.permissionsSendAnnouncementEmailsField;
            }
            set {
                this.permissionsSendAnnouncementEmailsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsSendAnnouncementEmailsSpecified {
            get {
                return this.permissionsSendAnnouncementEmailsFieldSpecified;
            }
            set {
                this.permissionsSendAnnouncementEmailsFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=160)]
        public System.Nullable<bool> PermissionsSendSitRequests {
            get {
                return this.permissionsSendSitRequestsField;
            }
            set {
                this.permissionsSendSitRequestsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsSendSitRequestsSpecified {
            get {
                return this.permissionsSendSitRequestsFieldSpecified;
            }
            set {
                this.permissionsSendSitRequestsFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=161)]
        public System.Nullable<bool> PermissionsShareInternalArticles {
            get {
                return this.permissionsShareInternalArticlesField;
            }
            set {
                this.permissionsShareInternalArticlesField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsShareInternalArticlesSpecified {
            get {
                return this.permissionsShareInternalArticlesFieldSpecified;
            }
            set {
                this.permissionsShareInternalArticlesFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=162)]
        public System.Nullable<bool> PermissionsShowCompanyNameAsUserBadge {
            get {
                return this.permissionsShowCompanyNameAsUserBadgeField;
            }
            set {
                this.permissionsShowCompanyNameAsUserBadgeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsShowCompanyNameAsUserBadgeSpecified {
            get {
                return this.permissionsShowCompanyNameAsUserBadgeFieldSpecified;
            }
            set {
                this.permissionsShowCompanyNameAsUserBadgeFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=163)]
        public System.Nullable<bool> PermissionsSolutionImport {
            get {
                return this.permissionsSolutionImportField;
            }
            set {
                this.permissionsSolutionImportField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsSolutionImportSpecified {
            get {
                return this.permissionsSolutionImportFieldSpecified;
            }
            set {
                this.permissionsSolutionImportFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=164)]
        public System.Nullable<bool> PermissionsSubmitMacrosAllowed {
            get {
                return this.permissionsSubmitMacrosAllowedField;
            }
            set {
                this.permissionsSubmitMacrosAllowedField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsSubmitMacrosAllowedSpecified {
            get {
                return this.permissionsSubmitMacrosAllowedFieldSpecified;
            }
            set {
                this.permissionsSubmitMacrosAllowedFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=165)]
        public System.Nullable<bool> PermissionsSubscribeReportToOtherUsers {
            get {
                return this.permissionsSubscribeReportToOtherUsersField;
            }
            set {
                this.permissionsSubscribeReportToOtherUsersField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsSubscribeReportToOtherUsersSpecified {
            get {
                return this.permissionsSubscribeReportToOtherUsersFieldSpecified;
            }
            set {
                this.permissionsSubscribeReportToOtherUsersFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=166)]
        public System.Nullable<bool> PermissionsSubscribeReportsRunAsUser {
            get {
                return this.permissionsSubscribeReportsRunAsUserField;
            }
            set {
                this.permissionsSubscribeReportsRunAsUserField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsSubscribeReportsRunAsUserSpecified {
            get {
                return this.permissionsSubscribeReportsRunAsUserFieldSpecified;
            }
            set {
                this.permissionsSubscribeReportsRunAsUserFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=167)]
        public System.Nullable<bool> PermissionsSubscribeToLightningReports {
            get {
                return this.permissionsSubscribeToLightningReportsField;
            }
            set {
                this.permissionsSubscribeToLightningReportsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsSubscribeToLightningReportsSpecified {
            get {
                return this.permissionsSubscribeToLightningReportsFieldSpecified;
            }
            set {
                this.permissionsSubscribeToLightningReportsFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=168)]
        public System.Nullable<bool> PermissionsTransferAnyCase {
            get {
                return this.permissionsTransferAnyCaseField;
            }
            set {
                this.permissionsTransferAnyCaseField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsTransferAnyCaseSpecified {
            get {
                return this.permissionsTransferAnyCaseFieldSpecified;
            }
            set {
                this.permissionsTransferAnyCaseFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=169)]
        public System.Nullable<bool> PermissionsTransferAnyEntity {
            get {
                return this.permissionsTransferAnyEntityField;
            }
            set {
                this.permissionsTransferAnyEntityField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsTransferAnyEntitySpecified {
            get {
                return this.permissionsTransferAnyEntityFieldSpecified;
            }
            set {
                this.permissionsTransferAnyEntityFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=170)]
        public System.Nullable<bool> PermissionsTransferAnyLead {
            get {
                return this.permissionsTransferAnyLeadField;
            }
            set {
                this.permissionsTransferAnyLeadField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsTransferAnyLeadSpecified {
            get {
                return this.permissionsTransferAnyLeadFieldSpecified;
            }
            set {
                this.permissionsTransferAnyLeadFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=171)]
        public System.Nullable<bool> PermissionsTwoFactorApi {
            get {
                return this.permissionsTwoFactorApiField;
            }
            set {
                this.permissionsTwoFactorApiField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsTwoFactorApiSpecified {
            get {
                return this.permissionsTwoFactorApiFieldSpecified;
            }
            set {
                this.permissionsTwoFactorApiFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=172)]
        public System.Nullable<bool> PermissionsUseTeamReassignWizards {
            get {
                return this.permissionsUseTeamReassignWizardsField;
            }
            set {
                this.permissionsUseTeamReassignWizardsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsUseTeamReassignWizardsSpecified {
            get {
                return this.permissionsUseTeamReassignWizardsFieldSpecified;
            }
            set {
                this.permissionsUseTeamReassignWizardsFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=173)]
        public System.Nullable<bool> PermissionsViewAllActivities {
            get {
                return this.permissionsViewAllActivitiesField;
            }
            set {
                this.permissionsViewAllActivitiesField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsViewAllActivitiesSpecified {
            get {
                return this.permissionsViewAllActivitiesFieldSpecified;
            }
            set {
                this.permissionsViewAllActivitiesFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=174)]
        public System.Nullable<bool> PermissionsViewAllData {
            get {
                return this.permissionsViewAllDataField;
            }
            set {
                this.permissionsViewAllDataField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsViewAllDataSpecified {
            get {
                return this.permissionsViewAllDataFieldSpecified;
            }
            set {
                this.permissionsViewAllDataFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=175)]
        public System.Nullable<bool> PermissionsViewAllUsers {
            get {
                return this.permissionsViewAllUsersField;
            }
            set {
                this.permissionsViewAllUsersField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsViewAllUsersSpecified {
            get {
                return this.permissionsViewAllUsersFieldSpecified;
            }
            set {
                this.permissionsViewAllUsersFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=176)]
        public System.Nullable<bool> PermissionsViewContent {
            get {
                return this.permissionsViewContentField;
            }
            set {
                this.permissionsViewContentField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsViewContentSpecified {
            get {
                return this.permissionsViewContentFieldSpecified;
            }
            set {
                this.permissionsViewContentFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=177)]
        public System.Nullable<bool> PermissionsViewDataCategories {
            get {
                return this.permissionsViewDataCategoriesField;
            }
            set {
                this.permissionsViewDataCategoriesField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsViewDataCategoriesSpecified {
            get {
                return this.permissionsViewDataCategoriesFieldSpecified;
            }
            set {
                this.permissionsViewDataCategoriesFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=178)]
        public System.Nullable<bool> PermissionsViewEncryptedData {
            get {
                return this.permissionsViewEncryptedDataField;
            }
            set {
                this.permissionsViewEncryptedDataField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsViewEncryptedDataSpecified {
            get {
                return this.permissionsViewEncryptedDataFieldSpecified;
            }
            set {
                this.permissionsViewEncryptedDataFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=179)]
        public System.Nullable<bool> PermissionsViewEventLogFiles {
            get {
                return this.permissionsViewEventLogFilesField;
            }
            set {
                this.permissionsViewEventLogFilesField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsViewEventLogFilesSpecified {
            get {
                return this.permissionsViewEventLogFilesFieldSpecified;
            }
            set {
                this.permissionsViewEventLogFilesFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=180)]
        public System.Nullable<bool> PermissionsViewHealthCheck {
            get {
                return this.permissionsViewHealthCheckField;
            }
            set {
                this.permissionsViewHealthCheckField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsViewHealthCheckSpecified {
            get {
                return this.permissionsViewHealthCheckFieldSpecified;
            }
            set {
                this.permissionsViewHealthCheckFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=181)]
        public System.Nullable<bool> PermissionsViewHelpLink {
            get {
                return this.permissionsViewHelpLinkField;
            }
            set {
                this.permissionsViewHelpLinkField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsViewHelpLinkSpecified {
            get {
                return this.permissionsViewHelpLinkFieldSpecified;
            }
            set {
                this.permissionsViewHelpLinkFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=182)]
        public System.Nullable<bool> PermissionsViewMyTeamsDashboards {
            get {
                return this.permissionsViewMyTeamsDashboardsField;
            }
            set {
                this.permissionsViewMyTeamsDashboardsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsViewMyTeamsDashboardsSpecified {
            get {
                return this.permissionsViewMyTeamsDashboardsFieldSpecified;
            }
            set {
                this.permissionsViewMyTeamsDashboardsFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=183)]
        public System.Nullable<bool> PermissionsViewPublicDashboards {
            get {
                return this.permissionsViewPublicDashboardsField;
            }
            set {
                this.permissionsViewPublicDashboardsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsViewPublicDashboardsSpecified {
            get {
                return this.permissionsViewPublicDashboardsFieldSpecified;
            }
            set {
                this.permissionsViewPublicDashboardsFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=184)]
        public System.Nullable<bool> PermissionsViewPublicReports {
            get {
                return this.permissionsViewPublicReportsField;
            }
            set {
                this.permissionsViewPublicReportsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsViewPublicReportsSpecified {
            get {
                return this.permissionsViewPublicReportsFieldSpecified;
            }
            set {
                this.permissionsViewPublicReportsFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=185)]
        public System.Nullable<bool> PermissionsViewSetup {
            get {
                return this.permissionsViewSetupField;
            }
            set {
                this.permissionsViewSetupField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsViewSetupSpecified {
            get {
                return this.permissionsViewSetupFieldSpecified;
            }
            set {
                this.permissionsViewSetupFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=186)]
        public System.Nullable<bool> PermissionsWorkCalibrationUser {
            get {
                return this.permissionsWorkCalibrationUserField;
            }
            set {
                this.permissionsWorkCalibrationUserField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsWorkCalibrationUserSpecified {
            get {
                return this.permissionsWorkCalibrationUserFieldSpecified;
            }
            set {
                this.permissionsWorkCalibrationUserFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=187)]
        public System.Nullable<bool> PermissionsWorkDotComUserPerm {
            get {
                return this.permissionsWorkDotComUserPermField;
            }
            set {
                this.permissionsWorkDotComUserPermField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PermissionsWorkDotComUserPermSpecified {
            get {
                return this.permissionsWorkDotComUserPermFieldSpecified;
            }
            set {
                this.permissionsWorkDotComUserPermFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=188)]
        public Profile Profile {
            get {
                return this.profileField;
            }
            set {
                this.profileField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=189)]
        public string ProfileId {
            get {
                return this.profileIdField;
            }
            set {
                this.profileIdField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=190)]
        public QueryResult SessionActivations {
            get {
                return this.sessionActivationsField;
            }
            set {
                this.sessionActivationsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=191)]
        public QueryResult SetupEntityAccessItems {
            get {
                return this.setupEntityAccessItemsField;
            }
            set {
                this.setupEntityAccessItemsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=192)]
        public System.Nullable<System.DateTime> SystemModstamp {
            get {
                return this.systemModstampField;
            }
            set {
                this.systemModstampField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SystemModstampSpecified {
            get {
                return this.systemModstampFieldSpecified;
            }
            set {
                this.systemModstampFieldSpecified = value;
            }
        }
    }
}
