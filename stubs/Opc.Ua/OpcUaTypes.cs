// Stand-in for the OPC UA .NET Standard stack (Opc.Ua.Client.ReverseConnectManager) and the
// Quickstarts reference client (Quickstarts.ReferenceClient.UAClient). TrackIS only declares
// fields of these two types and calls nothing on them, so they have no members.
namespace Opc.Ua.Client
{
    public class ReverseConnectManager
    {
    }
}

namespace Quickstarts.ReferenceClient
{
    public class UAClient
    {
    }
}
