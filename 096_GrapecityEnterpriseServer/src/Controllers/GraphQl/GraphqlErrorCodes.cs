namespace Grapecity.Enterprise.Server.Controllers.GraphQl
{
    /// <summary>
    /// Codes of the document mutations' errors; each is the ServerPluginErrorConsts code whose
    /// message the mutation sends with it.
    /// </summary>
    public enum GraphqlErrorCode
    {
        GeneralEmptyParameter = ServerPluginErrorConsts.RequiredParameterMissingErrorCode,
        DocumentNotFoundException = ServerPluginErrorConsts.DocumentNotFoundErrorCode,
        DocumentTypeNotFound = ServerPluginErrorConsts.UnknwonDocumentTypeErrorCode,
        DocumentDeletingTitleHasReference = ServerPluginErrorConsts.DocumentUsedByOtherDocumentsErrorCode,
        DeleteDefaultDocumentTheme = ServerPluginErrorConsts.RemoveDefaultThemeErrorCode,
        NoPermissionForDeleting = ServerPluginErrorConsts.NoPermissionErrorCode,
        DeleteBuiltInDocument = ServerPluginErrorConsts.RemoveBuiltInDocumentErrorCode,
        GeneralInternalError = ServerPluginErrorConsts.UnknownDeleteErrorCode,
    }

    /// <summary>
    /// Codes of the document tag mutations' errors, the tag codes of ServerPluginErrorConsts (the
    /// 20_0xx range); each matches the message the mutation sends.
    /// </summary>
    public enum ErrorCode20002
    {
        Parameter_Not_Set = ServerPluginErrorConsts.RequiredParameterMissingErrorCode,
        Tag_Format_Error = ServerPluginErrorConsts.InvalidTagNameErrorCode,
        NotFound_Tag = ServerPluginErrorConsts.TagNotFoundErrorCode,
        Duplicated_Tag_Name = ServerPluginErrorConsts.TagNameExistsErrorCode,
        Duplicated_Tag_Url = ServerPluginErrorConsts.TagUrlNameExistsErrorCode,
        Duplicated_Tag_Order = ServerPluginErrorConsts.TagOrderExistsErrorCode,
        Tag_Both_From_MoveFrom_Same = ServerPluginErrorConsts.TagIdSameErrorCode,
        Tag_No_Parent_And_Not_Update_Parent = ServerPluginErrorConsts.ToTagIdIsNullErrorCode,
        Not_Exist_Document = ServerPluginErrorConsts.AddTagDocNotFoundErrorCode,
        Not_Exist_Document_By_Id = ServerPluginErrorConsts.AddTagDocNotFoundErrorCode,
        Not_Exist_Document_By_Property = ServerPluginErrorConsts.AddTagDocNotFoundErrorCode,
        Tag_Is_Reserved = ServerPluginErrorConsts.SystemReservedTagErrorCode,
        Organization_Not_Eexist = ServerPluginErrorConsts.TagOrganizationIdInvalidErrorCode,
    }
}
