/*
 * Request body that carries a single RFID value as a public field.
 */
namespace TrackIS.Connector.Raltavan.SELVIREN.Domain
{
	public class RfidDataRequest
	{
		public string rfid;		
	}
}
