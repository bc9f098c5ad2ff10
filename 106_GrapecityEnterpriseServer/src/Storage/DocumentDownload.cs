using GrapeCity.Enterprise.Storage.Facade;
using Newtonsoft.Json;

namespace Grapecity.Enterprise.Server.Storage
{
	public class DocumentExportResult
	{
		/// <summary>
		/// 成功フラグ
		/// </summary>
		public bool Success { get; set; }

		/// <summary>
		/// エラー情報保持
		/// </summary>
		public ImportError Error { get; set; }
	}

	public class ImportError
	{
		/// <summary>
		/// エラー番号
		/// </summary>
		public int ErrorCode { get; set; }

		/// <summary>
		/// エラーメッセージ
		/// </summary>
		public string ErrorText { get; set; }

		public object Context { get; set; }
	}

	public class DocumentImportResult
	{
		/// <summary>
		/// 成功フラグ
		/// </summary>
		public bool Success { get; set; }

		/// <summary>
		/// エラー情報保持
		/// </summary>
		public ImportError Error { get; set; }

		/// <summary>
		/// 行われた操作情報
		/// </summary>
		public DocumentOperation Operation { get; set; }

		/// <summary>
		/// インポートされた文書
		/// </summary>
		[JsonIgnore]
		public Envelope<Document> Document { get; set; }
	}

	/// <summary>
	/// ドキュメントエクスポート情報（GcefからSPに渡す用のExportDocumentを定義）
	/// </summary>
	public class ExportDocument
	{
		/// <summary>
		/// 文書ID
		/// </summary>
		public string Id { get; set; }

		/// <summary>
		/// タイトル
		/// </summary>
		public string Title { get; set; }

		/// <summary>
		/// ドキュメントタイプ
		/// </summary>
		public string DocumentType { get; set; }

		/// <summary>
		/// ファイル拡張子
		/// </summary>
		public string FileExt { get; set; }

		/// <summary>
		/// MIMEタイプ
		/// </summary>
		public string ContentType { get; set; }

		/// <summary>
		/// ドキュメント記述情報
		/// </summary>
		public string Description { get; set; }

		/// <summary>
		/// 文書リソースフラグ
		/// </summary>
		public bool IsResource { get; set; }

		/// <summary>
		/// システム予約フラグ (文書の内容に依存)
		/// </summary>
		/// <remarks>
		/// Null と false (未設定とシステム非予約) は等価成果を返します。
		/// </remarks>
		public bool? IsSystemReserved { get; set; }

		/// <summary>
		/// A null envelope converts to null instead of throwing. A non-null envelope with a null
		/// Value throws when its fields are read.
		/// </summary>
		public static implicit operator ExportDocument(Envelope<Document> document)
		{
			if (document == null) return null;
			return new ExportDocument()
			{
				Id = document.Id,
				Title = document.Value.Title,
				DocumentType = document.Value.DocumentType,
				FileExt = document.Value.FileExt,
				ContentType = document.Value.ContentType,
				Description = document.Value.Description,
				IsResource = document.Value.IsResource,
				IsSystemReserved = document.Value.IsSystemReserved,
			};
		}


	}

	public class ImportMigrationInfo
	{
		public string TargetId { get; set; }
		public System.Collections.Generic.Dictionary<string, string> VersionMapping { get; set; }
	}
}
