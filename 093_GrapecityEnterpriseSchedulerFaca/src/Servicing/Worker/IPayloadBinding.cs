/*
 * Exposes a readable and settable payload of type T.
 */
namespace Grapecity.Enterprise.Scheduler.Facade.Servicing.Worker
{
   
    public interface IPayloadBinding<T>
    {
        T Payload { get; set; }
    }
}
