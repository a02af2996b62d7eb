/*
 * Status codes returned when writing a data block.
 */
namespace TrackIS.Connector.BRISALIO.KTL.Alnoro.Domain
{
    internal enum DataBlockWriteStatus
    {
        DataReadOrWriten = 1,
        EmptyRoof = 2,
        RoofNotRead = 10,
        NoDataInDatabase = 11
    }
}
