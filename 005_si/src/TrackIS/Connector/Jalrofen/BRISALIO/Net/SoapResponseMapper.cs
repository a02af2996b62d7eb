/*
 * Turns a generated SOAP response for handling-unit containers into the plain response model by
 * copying fields level by level. The result fields are copied directly, then each HU detail maps
 * its materials, each material maps its class entries, and each class entry maps its
 * characteristics. No values are converted or checked along the way.
 */
using System.Linq;
using si.brisalio.sapq.GETHUM_MultiHU;

namespace TrackIS.Connector.Jalrofen.BRISALIO.Net
{
    public static class SoapResponseMapper
    {
        public static MultiHUMReponsePOCO MapFromService(_prcss_sfGethumcontainer01Response serviceResponse)
        {
            // At every level, a null source list stays null through the ?. operator rather than
            // becoming an empty list, so consumers must null-check EHuDetails, Material, Class001
            // and Charact.
            return new MultiHUMReponsePOCO
            {
                eOut = new EOut
                {
                    EResultNum = serviceResponse.EOut.EResultNum,
                    EResultStr = serviceResponse.EOut.EResultStr,
                    Reqdatetime1 = serviceResponse.EOut.Reqdatetime1,
                    Reqdatetime2 = serviceResponse.EOut.Reqdatetime2,
                    EHuDetails = serviceResponse.EOut.EHuDetails?
                        .Select(MapHuDetail)
                        .ToList()
                }
            };
        }

        /// <summary>
        /// The two date and time pairs are copied as separate fields from the prefixed source
        /// members and are not combined into one value.
        /// </summary>
        private static HuDetail MapHuDetail(_prcss_sfHuDetail src) => new HuDetail
        {
            Humnumberex = src.Humnumberex,
            Humnumberin = src.Humnumberin,
            Roofnumber = src.Roofnumber,
            Quantity = src.Quantity,
            Uom = src.Uom,
            Weightuom = src.Weightuom,
            Weightbr = src.Weightbr,
            Weightnt = src.Weightnt,
            Date1 = src._prcss_date1,
            Time1 = src._prcss_time1,
            Date2 = src._prcss_date2,
            Time2 = src._prcss_time2,
            Material = src.Material?
                .Select(MapMaterial)
                .ToList()
        };

        private static Material MapMaterial(_prcss_sfMaterial src) => new Material
        {
            Matnr = src.Matnr,
            Maktx = src.Maktx,
            Class001 = src.Class001?
                .Select(MapClass001)
                .ToList()
        };

        private static MatClass001 MapClass001(_prcss_sfMatClass001 src) => new MatClass001
        {
            Name    = src.Name,
            Charact = src.Charact?
                .Select(MapCharact)
                .ToList()
        };

        /// <summary>
        /// Characteristics are the deepest level and hold no further lists.
        /// </summary>
        private static Charact MapCharact(_prcss_sfCharact src) => new Charact
        {
            Name        = src.Name,
            Description = src.Description,
            Value       = src.Value,
            Uom         = src.Uom,
            Type        = src.Type
        };
    }
}
