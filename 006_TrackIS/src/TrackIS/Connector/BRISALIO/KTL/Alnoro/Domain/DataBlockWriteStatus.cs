/*
 * Data block write outcomes: 1 marks data read or written, 10 to 14 name the failure cases.
 */
namespace TrackIS.Connector.BRISALIO.KTL.Alnoro.Domain {
    enum DataBlockWriteStatus {
        DataReadOrWriten = 1,
        RoofNotRead = 10,
        NoDataInSAP = 11,
        RoofNotPaired = 12,
        SAPOffline = 13,
        SAPRoofInInvalidState = 14,
    }
}
