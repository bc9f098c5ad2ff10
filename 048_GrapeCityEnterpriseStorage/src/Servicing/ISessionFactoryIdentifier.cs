/*
 * Declares one read-only string property, Identifier, for implementers to return.
 */
namespace GrapeCity.Enterprise.Storage.Servicing;

/// <summary>
/// 表示能够为SessionFactory实例提供唯一标识符。
/// </summary>
internal interface ISessionFactoryIdentifier
{
	string Identifier { get; }
}
