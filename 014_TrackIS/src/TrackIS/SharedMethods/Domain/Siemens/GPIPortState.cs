/*
 * Mutable pair of a GPI port number and its Symbol.RFID3 port state.
 */
using static Symbol.RFID3.GPIs;

namespace TrackIS.SharedMethods.Domain.Siemens
{
    public class GPIPortState
    {
        int portId;
        GPI_PORT_STATE portState;

        public int PortId { get => portId; set => portId = value; }
        public GPI_PORT_STATE PortState { get => portState; set => portState = value; }
    }
}
