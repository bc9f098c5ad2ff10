/*
 * Address protocol prefixes: akka.tcp for remote endpoints, akka for local ones.
 */
namespace SharedMessages.Actors.Consts;

public class ProtocolConst
{
    public const string ProtocolRemote = "akka.tcp";
    public const string ProtocolLocal = "akka";
}
