/*
 * Shape of a work place's settings: its own id, description, barcode and optional data, plus lists
 * of its devices and bins, each with its own Id.
 */
using System.Collections.Generic;
using TrackIS.SharedMethods.Domain.Siemens;

namespace TrackIS.SharedMethods.Domain.Communication.Response
{
    public class GetWorkPlaceSettingsResponse
    {
        public int Id { get; set; }
        public string Description { get; set; }
        public string Barcode { get; set; }
        public string OptionalData { get; set; }
        /// <summary>
        /// Neither list has an initializer, so each stays null unless it is assigned or filled by
        /// deserialization.
        /// </summary>
        public List<DeviceDto> Devices { get; set; }
        public List<WorkPlaceBinDto> WorkPlaceBins { get; set; }
   
    }
    public class DeviceDto
    {
        public int Id { get; set; }
        public string DeviceIP { get; set; }
        public string OutputPinsCsv { get; set; }
        public string DeviceType { get; set; }
    }

    public class WorkPlaceBinDto
    {
        public int Id { get; set; }
        public int IdWorkPlace { get; set; }
        public string Barcode { get; set; }
        public int BinNumber { get; set; }
    }



}
