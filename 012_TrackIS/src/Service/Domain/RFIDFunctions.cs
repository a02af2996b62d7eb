/*
 * Wraps a Symbol RFID3 reader with static helpers for connecting once or retrying until cancelled,
 * disconnecting, reading and changing per-antenna power and dwell time, and starting or stopping a
 * TID read sequence. Every method takes the caller's RFIDReader, so the caller owns the reader and
 * its connection. The only shared state here is the port, timeout and cancellation token read by
 * the connect methods. Callers are expected to connect before using the config setters or
 * startReadOperation. stopReadOperation clears the sequence that startReadOperation installs.
 */
using Symbol.RFID3;
using Symbol.RFID3.Antennas;
using Symbol.RFID3.TagAccess;
using Symbol.RFID3.TagAccess.Sequence;

using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

using TrackIS.SharedProperties;

using Serilog;
using Serilog.Events;

namespace TrackIS.Service.Domain
{
  internal class RFIDFunctions
  {


    ///TCP Port
    private static uint motorolaTimeout = 0;
    /// <summary>
    /// Applied to the reader before each Connect call. 5084 is the registered LLRP port.
    /// </summary>
    public static uint motorolaPort = 5084;

    
    #region connectReader

    /// <summary>
    /// Only connectReaderAsync reads this token. It is not tied to connectCancelationTokenSource
    /// here, so it must be assigned from a source before cancelling can stop the retry loop. Left
    /// at its default value, it never signals.
    /// </summary>
    public static CancellationToken cancelationToken;

    public static CancellationTokenSource connectCancelationTokenSource = new CancellationTokenSource();

    /// <summary>
    /// Returns false only when rfidReader is null. Any failure is rethrown as a new Exception whose
    /// message text carries the original type, message, status and stack trace.
    /// </summary>
    public static bool connectReader(Symbol.RFID3.RFIDReader rfidReader, string rfidReaderIP)
    {
      try
      {
        Cursor.Current = Cursors.WaitCursor;
       
        //Disconnect the reader if connected.
        if (null != rfidReader && rfidReader.IsConnected)
        {
          // Dropping an existing connection first makes the new host, port and timeout take effect
          // on a fresh Connect.
          rfidReader.Disconnect();
        }

        if (null != rfidReader && !rfidReader.IsConnected)
        {
          // Set TCP Port
          rfidReader.Port = motorolaPort;

          rfidReader.TimeoutMilliseconds = motorolaTimeout;

          rfidReader.HostName = rfidReaderIP;

          rfidReader.Connect();
          return true;
          
        }

        return false;
      }
      catch (OperationFailureException ex1)
      {
        Cursor.Current = Cursors.Default;
        throw new Exception("Napaka pri povezovanju (OperationFailureException): INFO: $" + ex1.Message + " STATUS: " + ex1.StatusDescription + "  StackTrace:" + ex1.StackTrace);
      }
      catch (System.EntryPointNotFoundException ex2)
      {
        Cursor.Current = Cursors.Default;
        throw new Exception("Napaka pri povezovanju (EntryPointNotFoundException): INFO: $" + ex2.Message + " StackTrace:" + ex2.StackTrace);
      }
      catch (Exception ex3)
      {
        Cursor.Current = Cursors.Default;
        throw new Exception("Napaka pri povezovanju (System.Exception): INFO: $" + ex3.Message + " StackTrace:" + ex3.StackTrace);
      }
      finally
      {
        Cursor.Current = Cursors.Default;
      }
    }

    /// <summary>
    /// Retries until Connect succeeds, waiting two seconds between attempts and logging each
    /// failure as Fatal instead of throwing. With a null reader, neither branch runs, so it keeps
    /// waiting and looping until cancelled.
    /// </summary>
    public static async Task<bool> connectReaderAsync(Symbol.RFID3.RFIDReader rfidReader, string rfidReaderIP)
    {
      while (true)
      {
        try
        {
          Cursor.Current = Cursors.WaitCursor;

          //Disconnect the reader if connected.
          if (null != rfidReader && rfidReader.IsConnected)
          {
            rfidReader.Disconnect();
          }

          if (null != rfidReader && !rfidReader.IsConnected)
          {
            // Set TCP Port
            rfidReader.Port = motorolaPort;

            rfidReader.TimeoutMilliseconds = motorolaTimeout;

            rfidReader.HostName = rfidReaderIP;

            rfidReader.Connect();

            Cursor.Current = Cursors.Default;
            return true;
          }
        }
        catch (OperationFailureException exFailure)
        {
          SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), exFailure, CommonVariables.ProgramVersion, LogEventLevel.Fatal);
        }
        catch (Exception exNapaka)
        {
          SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), exNapaka, CommonVariables.ProgramVersion, LogEventLevel.Fatal);
        }

        // If the token is cancelled before or during the wait, Task.Delay throws
        // TaskCanceledException to the caller. The check below returns false only when
        // cancellation arrives after the delay has finished.
        await Task.Delay(2000, cancelationToken);

        if (cancelationToken.IsCancellationRequested)
        {
          Cursor.Current = Cursors.Default;
          return false;
        }
      }

    }

    #endregion

    /// <summary>
    /// Returns true only when a connected reader was actually disconnected.
    /// </summary>
    public static bool disconnectReader(Symbol.RFID3.RFIDReader rfidReader)
    {
      if (null != rfidReader && rfidReader.IsConnected)
      {
        rfidReader.Disconnect();
        return true;
      }
      else
        return false;
    }

    #region Setters and Getters

    internal static int[] requestTransmitPowerValues(Symbol.RFID3.RFIDReader rfidReader)
    {

      // Makes no null or connection check, so it relies on the caller having a valid reader.
      return rfidReader.ReaderCapabilities.TransmitPowerLevelValues;
    }

    /// <summary>
    /// Keyed by antenna ID. Returns an empty dictionary when the reader is not connected.
    /// </summary>
    internal static Dictionary<ushort, Config> requestAntennasConfig(Symbol.RFID3.RFIDReader rfidReader)
    {
      Dictionary<ushort, Config> dictCAllConfig = new Dictionary<ushort, Config>();

      if (rfidReader.IsConnected)
      {
        ushort[] s = rfidReader.Config.Antennas.AvailableAntennas;

        foreach (ushort ant in s)
        {
          dictCAllConfig.Add(ant, rfidReader.Config.Antennas[ant].GetConfig());
        }
      }

      return dictCAllConfig;
    }

    /// <summary>
    /// An antenaID of -1 does nothing and returns an empty string. A disconnected reader or an
    /// unplugged antenna is only logged as a warning and also returns an empty string. An empty
    /// result therefore does not prove the power was changed.
    /// </summary>
    internal static string setAntenaPowerLevel(Symbol.RFID3.RFIDReader rfidReader, int antenaID, ushort powerIndex)
    {
      string status = "";
      try
      {
        if (antenaID != -1)
        {
          if (rfidReader.IsConnected)
          {
            if (rfidReader.Config.Antennas[antenaID].GetPhysicalProperties().IsConnected)
            {
              // Reads the full antenna config and changes only TransmitPowerIndex, so every other
              // antenna setting is written back unchanged.
              Symbol.RFID3.Antennas.Config antennaConfig = rfidReader.Config.Antennas[antenaID].GetConfig();

              antennaConfig.TransmitPowerIndex = powerIndex;

              rfidReader.Config.Antennas[antenaID].SetConfig(antennaConfig);

              // Persists the changed configuration on the reader.
              rfidReader.Config.SaveLlrpConfig();
            }
            else
            {
              SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(),
              String.Format("Na čitalcu {0} nastavljena antena na priklopu {1} ni povezana!", rfidReader.HostName, antenaID),
              CommonVariables.ProgramVersion, LogEventLevel.Warning);
            }
          }
          else
          {
            SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(),
            "Moči antene ni mogoče nastaviti, ker čitalec ni priklopljen",
            CommonVariables.ProgramVersion, LogEventLevel.Warning);
          }
        }

      }
      catch (Symbol.RFID3.InvalidUsageException ex1)
      {
        status += $"Napaka setAntenaPowerLevel setAntenaPowerLevel tipa InvalidUsageException: {ex1.Message} " +
          $"Vendor message:{ex1.VendorMessage} {Environment.NewLine}";
      }
      catch (Symbol.RFID3.OperationFailureException ex2)
      {
        status += $"Napaka setAntenaPowerLevel setAntenaPowerLevel tipa OperationFailureException: {ex2.Message} " + $"Status description:{ex2.StatusDescription} {Environment.NewLine}";
      }
      catch (Exception ex1)
      {
        status += $"Napaka setAntenaPowerLevel setAntenaPowerLevel: {ex1.Message}  {Environment.NewLine}";
      }

      // Status can be non-empty only when one of the catch blocks ran.
      if (!string.IsNullOrEmpty(status))
      {
        SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), new Exception(status), CommonVariables.ProgramVersion, LogEventLevel.Warning);
      }

      return status;
    }

    /// <summary>
    /// Builds a one-step sequence that reads the TID memory bank. It then sets session S0 and an
    /// expected population of 50 tags on each physically connected antenna before starting the
    /// sequence.
    /// </summary>
    internal static void startReadOperation(Symbol.RFID3.RFIDReader rfidReader)
    {
      MEMORY_BANK[] s = { MEMORY_BANK.MEMORY_BANK_TID };

      foreach (MEMORY_BANK A in s)
      {
        Operation op = new Operation();

        op.AccessOperationCode = ACCESS_OPERATION_CODE.ACCESS_OPERATION_READ;

        op.ReadAccessParams.MemoryBank = A;

        // DeleteAll runs on each loop pass, so if more banks were listed, only the last one's read
        // would remain in the sequence.
        rfidReader.Actions.TagAccess.OperationSequence.DeleteAll();//Brišemo zaporedje

        rfidReader.Actions.TagAccess.OperationSequence.Add(op);//Dodamo ukaz v zaporedje
      }

      SingulationControl singulationControl = new SingulationControl();

      singulationControl.Session = SESSION.SESSION_S0;

      singulationControl.TagPopulation = 50;

      foreach (ushort ANT in rfidReader.Config.Antennas.AvailableAntennas)
      {
        if (rfidReader.Config.Antennas[ANT].GetPhysicalProperties().IsConnected)
        {

          rfidReader.Config.Antennas[ANT].SetSingulationControl(singulationControl);
        }
      }

      // Starts the reader running the sequence. Tag data is not returned by this method.
      rfidReader.Actions.TagAccess.OperationSequence.PerformSequence();
    }


    /// <summary>
    /// Does nothing when no sequence is installed. Errors from stopping or clearing are logged as
    /// warnings and never reach the caller.
    /// </summary>
    internal static void stopReadOperation(Symbol.RFID3.RFIDReader rfidReader)
    {
      if (rfidReader.Actions.TagAccess.OperationSequence.Length > 0)
      {
        try
        {
          rfidReader.Actions.TagAccess.OperationSequence.StopSequence();

          rfidReader.Actions.TagAccess.OperationSequence.DeleteAll();
        }
        catch (Exception ex)
        {
          SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), ex.Message, CommonVariables.ProgramVersion, LogEventLevel.Warning);
        }
      }
    }

    /// <summary>
    /// Sets a dwell-time stop trigger on every available antenna, whether or not it is connected.
    /// An exception stops the loop, so antennas handled before the failure keep the new value and
    /// the rest keep the old one.
    /// </summary>
    internal static string setAntennaDwellTime(Symbol.RFID3.RFIDReader rfidReader,
            ushort antennaDwellTime)
    {
      string status = "";
      try
      {
        foreach (ushort A in rfidReader.Config.Antennas.AvailableAntennas)
        {
          AntennaRfConfig antennaRfConfig = rfidReader.Config.Antennas[A].GetRfConfig();
          antennaRfConfig.AntennaStopTriggerConfig.StopTriggerType = ANTENNA_STOP_TRIGGER_TYPE.ANTENNA_STOP_ON_DWELL_TIME;
          antennaRfConfig.AntennaStopTriggerConfig.AntennaStopConditionValue = antennaDwellTime; // nastavi maksimalen čas, ko antenna išče tag
          rfidReader.Config.Antennas[A].SetRfConfig(antennaRfConfig);
        }
      }
      catch (Exception ex1)
      {
        status += $"Napaka v nastavljanju dwell time-a na čitalcu z IP {rfidReader.HostName}. Napaka {ex1.Message} {Environment.NewLine}";

        if (!string.IsNullOrEmpty(status))
        {
          SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), new Exception(status), CommonVariables.ProgramVersion, LogEventLevel.Warning);
        }
      }

      return status;
    }
    #endregion


     /// <summary>
     /// A plain holder for an access operation's result. A new instance starts as "no access in
     /// progress" with the read op code.
     /// </summary>
     public class AccessOperationResult
    {

      public RFIDResults m_Result;

      public string m_VendorMessage;

      public string m_StatusDescription;
      public ACCESS_OPERATION_CODE m_OpCode;

      public AccessOperationResult()
      {
        m_Result = RFIDResults.RFID_NO_ACCESS_IN_PROGRESS;
        m_OpCode = ACCESS_OPERATION_CODE.ACCESS_OPERATION_READ;
      }
    }


  }
}
