using System.Collections.Generic;
using Grapecity.Enterprise.Reporting.Plugin.Collections;

namespace Grapecity.Enterprise.Reporting.Plugin.Services
{
	/// <summary>
	/// Contract for custom user functions; Add returns the string id that Remove takes.
	/// </summary>
	public interface IUserFunctionService
	{
		/// <summary>
		/// 添加自定义用户函数的内容
		/// </summary>
		string Add(UserFunction userFunction);

		/// <summary>
		/// 获取自定义函数列表
		/// </summary>
		IEnumerable<UserFunction> Get();

		/// <summary>
		/// 更新自定义函数数据
		/// </summary>
		UserFunction Update(UserFunction userFunction);

		/// <summary>
		/// 删除自定义函数
		/// </summary>
		bool Remove(string id);
	}
}
