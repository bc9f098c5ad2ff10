/*
 * One topic name constant, inlined into callers like any const.
 */
namespace SharedMessages.Actors.Consts;

public class TopicConst
{
    public const string PushTopic = "PushTopic";
}
