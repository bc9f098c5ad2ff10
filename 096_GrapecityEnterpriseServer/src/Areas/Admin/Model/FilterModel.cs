namespace Grapecity.Enterprise.Server.Areas.Admin.Model
{
    public class FilterModel
    {
        /// <summary>
        /// 过滤条件
        /// </summary>
        public string[] Filters { get; set; }
    }
}
