using System.Collections.Generic;
using Grapecity.Enterprise.Server.Storage;

namespace Grapecity.Enterprise.Server.Plugins
{
    /// <summary>
    /// 設定グループ定義
    /// </summary>
    public class SettingsGroup
    {
        /// <summary>
        /// 設定グループのキー(プラグイン内での一位)
        /// </summary>
        public string Key { get; set; }
        /// <summary>
        /// 設定グループの名前
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 設定グループの説明文
        /// </summary>
        public string Description { get; set; }
        /// <summary>
        /// 設定画面で表示する際に利用するアイコンのCSSクラス
        /// </summary>
        public string IconCssClass { get; set; }
        /// <summary>
        /// 設定グループのプロパティリスト
        /// </summary>
        public IReadOnlyList<PropertyDescriptor> Properties { get; set; }
        /// <summary>
        /// デフォルト値(スキーマのデフォルトではない)
        /// </summary>
        public object DefaultValue { get; set; }
        /// <summary>
        /// 設定反映にサーバの再起動を要求するかどうか
        /// </summary>
        public bool RequiresRestart { get; set; }
    }
}
