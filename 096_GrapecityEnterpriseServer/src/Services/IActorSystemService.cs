/*
 * Contract to obtain the Akka ActorSystem and to restart or stop it.
 */
using Akka.Actor;

namespace Grapecity.Enterprise.Server.Services
{
    public interface IActorSystemService
    {
        ActorSystem GetActorSystem();
        void Restart();
        void Stop();
    }
    
    
}
