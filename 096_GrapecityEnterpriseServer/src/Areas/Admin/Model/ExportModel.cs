namespace Grapecity.Enterprise.Server.Areas.Admin.Model
{
    public class ExportModel
    {
        /// <summary>
        /// 导出指定信息内容
        /// </summary>
        public Grapecity.Enterprise.Server.Services.ImportExportService.ExportItemModel[] Include { get; set; }
    }
}
