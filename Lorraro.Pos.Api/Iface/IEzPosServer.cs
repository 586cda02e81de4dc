using System.ServiceModel;

using Lorraro.Pos.Model.Access;

namespace Lorraro.Pos.Api.Iface
{
    /// <summary>
    /// The WCF service contract: Read and Write are its operations; Start and Stop stay off the wire.
    /// </summary>
    [ServiceContract]
    public interface IEzPosServer
    {
        void Start();

        void Stop();

        [OperationContract]
        EzAccessResponse Read(EzAccess Access);

        [OperationContract]
        EzAccessResponse Write(EzAccess Access);
    }
}
