using System;
using System.Data.Common;

namespace Grapecity.Enterprise.Server.Storage
{
	/// <summary>
	/// モデルの JSON 文字列を移行するための情報
	/// </summary>
	public sealed class ModelMigrator
	{
		/// <summary>
		/// 移行元のバージョンを取得します
		/// </summary>
		public int FromVersion { get; }

		/// <summary>
		/// 移行先のバージョンを取得します
		/// </summary>
		public int ToVersion { get; }

		/// <summary>
		/// モデルの移行を実行するアクションを取得します
		/// </summary>
		public Action<DbConnection, string> Action { get; }

		/// <summary>
		/// The action is called with an open connection and a string; FromVersion and ToVersion are
		/// stored as given, with no check on their order.
		/// </summary>
		public ModelMigrator(int fromVersion, int toVersion, Action<DbConnection, string> action)
		{
			this.FromVersion = fromVersion;
			this.ToVersion = toVersion;
			this.Action = action;
		}
	}
}
