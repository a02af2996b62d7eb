/*
 * Carries an id, a machine id, a program number and a package scan value, all settable after
 * construction.
 */
namespace TrackIS.Service.Net.Domain
{
    internal class RentatoWashingWmsData
    {
        public int Id { get; set; }

        public int Id_machine { get; set; }

        public int Program_number { get; set; }

        public string Package_scan { get; set;}

        public RentatoWashingWmsData()
        {
           
        }
    }
}
