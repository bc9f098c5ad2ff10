/*
 * Produces a serialized form from a service provider; in the generic form that result must
 * deserialize to TDeserializable, and the typed Serialize hides the object one.
 */
namespace Grapecity.Enterprise.Scheduler.Facade.Serialization
{
    public interface IContextItemSerializable<out TSerializable, out TDeserializable> : IContextItemSerializable
        where TSerializable : IContextItemDeserializable<TDeserializable>
    {
        new TSerializable Serialize(IServiceProvider serviceProvider);
    }

    public interface IContextItemSerializable
    {
        object Serialize(IServiceProvider serviceProvider);
    }
}
