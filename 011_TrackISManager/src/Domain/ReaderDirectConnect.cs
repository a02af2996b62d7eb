using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Symbol.RFID3;

namespace TrackIS.Manager.Domain
{
    /// <summary>
    /// A reader connected directly from the manager, with its antennas (from the reader's
    /// configuration) for the detail rows.
    /// </summary>
    public class ReaderDirectConnect
    {
        public ReaderDirectConnect(RFIDReader reader)
        {
            RFIDReader = reader;
            Hostname = reader.HostName;
            AntennaList = reader.Config.Antennas.AvailableAntennas.Select(id => new Antenna
            {
                Id = id,
                IsConnected = reader.Config.Antennas[id].GetPhysicalProperties().IsConnected,
            }).ToList();
        }

        public bool Enabled { get; set; } = true;
        public string Hostname { get; set; }
        public RFIDReader RFIDReader { get; set; }
        public IList<Antenna> AntennaList { get; set; }
    }

    /// <summary>
    /// One antenna of a directly connected reader.
    /// </summary>
    public class Antenna
    {
        public int Id { get; set; }
        public bool IsConnected { get; set; }
        public bool Discriminate { get; set; }
        public int Powerlevel { get; set; }
    }

    /// <summary>
    /// Read counts of a directly connected reader per antenna, with the reads per second since the
    /// first read.
    /// </summary>
    public class ReaderDirectConnectStats : INotifyPropertyChanged
    {
        private readonly Dictionary<ushort, int> reads = new Dictionary<ushort, int>();
        private double seconds;

        public ReaderDirectConnectStats(string hostname)
        {
            Hostname = hostname;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public string Hostname { get; }
        public int Reads => reads.Values.Sum();
        public double ReadsPerSecond => seconds > 0 ? Reads / seconds : 0;
        public string Antennas => string.Join(", ", reads.OrderBy(r => r.Key).Select(r => $"{r.Key}: {r.Value}"));

        public void ReadEventUpdate(ushort antenna, double secondsSinceStart)
        {
            reads.TryGetValue(antenna, out int count);
            reads[antenna] = count + 1;
            seconds = secondsSinceStart;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(null));
        }

        public void Clear()
        {
            reads.Clear();
            seconds = 0;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(null));
        }
    }
}
