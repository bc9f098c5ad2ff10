namespace Grapecity.Enterprise.Server.Services
{
	/// <summary>
	/// Error code strings reported when report workers or their requests fail. The fields are
	/// public static and not readonly, so any caller can reassign them; treat the values as fixed
	/// names that clients compare against.
	/// </summary>
	public class ErrorCodeConst
	{
		/// <summary>
		/// RT Job 被取消
		/// </summary>
		public static string RTJobCanceled = "RTJobCanceled";

		/// <summary>
		/// 参数错误
		/// </summary>
		public static string ArgumentError = "ArgumentError";

		/// <summary>
		/// 操作不合法
		/// </summary>
		public static string InvalidOperation = "InvalidOperation";

		/// <summary>
		/// 请求被取消
		/// </summary>
		public static string TaskCanceled = "TaskCanceled";

		/// <summary>
		/// 访问 Worker 失败
		/// </summary>
		public static string HttpRequestError = "HttpRequestError";

		/// <summary>
		/// LRT 发生协议错误, 例如缺少必要字段
		/// </summary>
		public static string LRTProtocol = "LRTProtocol";

		/// <summary>
		/// LRT 相关资源未找到
		/// </summary>
		public static string LRTNotFound = "LRTNotFound";

		/// <summary>
		/// 无法从 RT worker 获取数据
		/// </summary>
		public static string CannotFetchDataFromWorker = "CannotFetchDataFromWorker";

		/// <summary>
		/// RT worker 执行结果验证错误
		/// </summary>
		public static string WorkerResponseValidationError = "WorkerResponseValidationError";

		/// <summary>
		/// RT worker 无法验证执行结果
		/// </summary>
		public static string WorkerVerifyResultFailed = "WorkerVerifyResultFailed";

		/// <summary>
		/// RT worker 报告未授权
		/// </summary>
		public static string WorkerUnauthorized = "WorkerUnauthorized";

		/// <summary>
		/// RT worker 无法读取执行结果
		/// </summary>
		public static string WorkerReadResultFailed = "WorkerReadResultFailed";
	}
}
