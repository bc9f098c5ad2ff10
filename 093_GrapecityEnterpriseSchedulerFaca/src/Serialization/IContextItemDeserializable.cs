/*
 * Rebuilds a value from a service provider; the generic interface hides the object-returning
 * method with a typed one.
 */
namespace Grapecity.Enterprise.Scheduler.Facade.Serialization
{
    public interface IContextItemDeserializable<out TDeserializable> : IContextItemDeserializable
    {
        new TDeserializable Deserializable(IServiceProvider serviceProvider);
    }

    public interface IContextItemDeserializable
    {
        object Deserializable(IServiceProvider serviceProvider);
    }
}
