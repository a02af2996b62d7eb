/*
 * Reads and writes Siemens S7 PLC values through S7.Net, using the shared SiemensConnections cache
 * of one Plc object per address string. WriteToPLC and ReadFromPLC each hold the lock for their
 * address, call SafeOpen, then walk their request list in order, converting between text and the
 * S7 type each request names. Strings go byte by byte: the address helpers step past the given
 * byte to the length byte and then to the characters. ShowAllPLCsStatus reports the cached
 * connections.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using S7.Net;

namespace TrackIS.SharedMethods.Domain.Siemens
{
    public class SiemensFunctions
    {
		/// <summary>
		/// Adds one to the trailing digits: "DB1.DBB12" becomes "DB1.DBB13" and "DB1.DBB09" becomes
		/// "DB1.DBB10". Leading zeros are not kept ("X007" gives "X8"). A string of digits alone is
		/// also incremented, and a string with no trailing digits comes back unchanged.
		/// </summary>
		public static string IncrementAddressForStringValue(string inputString)
		{
			// Regex to match a number at the end of the string
			Match match = Regex.Match(inputString, @"\d+$");

			if (match.Success)
			{
				// Parse the number and increment it
				int number = int.Parse(match.Value);
				int incrementedNumber = number + 1;

				// Reconstruct the string with the new number
				string result = inputString.Substring(0, match.Index) + incrementedNumber;

				return result;
			}
			else
			{
				// No number found at the end, return the original string
				return inputString;
			}
		}

		/// <summary>
		/// Unlike IncrementAddressForStringValue, this needs a non-digit before the trailing
		/// digits, so "15" comes back unchanged. The greedy prefix ends at the last non-digit, so
		/// "DB1.DBX0.3" gives "DB1.DBX0.4".
		/// </summary>
		private static string IncreaseAddressByOneByte(string input)
		{
			// Regex to match both variable names (including dots) and numbers in the format like xx100.x5, D201002, DB1002
			var match = Regex.Match(input, @"^(.*\D)(\d+)$");
			if (match.Success)
			{
				// Extract the number part and increase it
				int.TryParse(match.Groups[2].Value, out int num);
				string baseString = match.Groups[1].Value;

				num++;  // Increase number part
				return baseString + num;
			}

			// If no match, return the original string
			return input;
		}


		/// <summary>
		/// Returns an empty string when every write succeeds and a failure text when the connection
		/// cannot be opened. On the first failing write it returns an error text naming that
		/// request: earlier writes stay applied and later ones are not tried. Unknown types and
		/// parse errors land in the same catch, so this method reports errors instead of throwing
		/// them.
		/// </summary>
		public static string WriteToPLC(CpuType cpuType, string siemensIP, short siemensRack, short siemensSlot, LinkedList<SiemensWriteRequestStructure> writeRequest )
		{
			// The lock for this address is held across the open and the whole batch, so another
			// call taking the same lock cannot interleave with it.
			lock (SiemensConnections.GetLock(siemensIP))
			{
				if (SafeOpen(cpuType, siemensIP, siemensRack, siemensSlot))
				{


					SiemensWriteRequestStructure current = new SiemensWriteRequestStructure();
					try
					{
						foreach (var newWrite in writeRequest)
						{
							current = newWrite;
							switch (newWrite.varType)
							{
								case VarType.Bit:
									SiemensConnections.Instance[siemensIP].Write(newWrite.address, bool.Parse(newWrite.value));
									break;
								case VarType.Byte:
									SiemensConnections.Instance[siemensIP].Write(newWrite.address, byte.Parse(newWrite.value));
									break;
								case VarType.Int:
									SiemensConnections.Instance[siemensIP].Write(newWrite.address, Int16.Parse(newWrite.value));
									break;
								case VarType.Word:
									SiemensConnections.Instance[siemensIP].Write(newWrite.address, UInt16.Parse(newWrite.value));
									break;
								case VarType.DInt:
									SiemensConnections.Instance[siemensIP].Write(newWrite.address, Int32.Parse(newWrite.value));
									break;
								case VarType.DWord:
									SiemensConnections.Instance[siemensIP].Write(newWrite.address, UInt32.Parse(newWrite.value));
									break;
								case VarType.Real:
									// Dots become commas and the text is parsed with sl-SI, whose
									// decimal separator is a comma. The float's raw bits are then
									// written as an Int32. Example: "1.5" gives 1.5f, bits
									// 0x3FC00000, written as 1069547520.
									var culture = new System.Globalization.CultureInfo("sl-SI");
									byte[] bytesFloat = BitConverter.GetBytes(Single.Parse(newWrite.value.Replace('.', ','), culture));
									int valueFloat = BitConverter.ToInt32(bytesFloat, 0);

									SiemensConnections.Instance[siemensIP].Write(newWrite.address, valueFloat);
									break;
								case VarType.String:
									// first byte on array is length in PLC string
									newWrite.address = IncreaseAddressByOneByte(newWrite.address);
									// For "DB1.DBB10" the length goes to DBB11 and the characters
									// start at DBB12. The shifted address is stored back into the
									// caller's request object. A value longer than 255 characters
									// fails byte.Parse and ends the batch with an error text.
									SiemensConnections.Instance[siemensIP].Write(newWrite.address, byte.Parse(newWrite.value.Length.ToString()));
									newWrite.address = IncreaseAddressByOneByte(newWrite.address);
									SiemensConnections.Instance[siemensIP].Write(newWrite.address, newWrite.value);
									break;
								default:
									throw new NotImplementedException($"RenvoMex web api does not support this variable type. Type: {newWrite.varType}");
							}
						}
					}
					catch (Exception error)
					{
						string jsonRequest = $"CPU:{cpuType} IP:{siemensIP} Rack:{siemensRack} Slot:{siemensSlot} Write parameters: Address:{current.address} Value:{current.value} VarType:{current.varType}";

						return $"Error writing value to PLC with parameters {jsonRequest}. Message:{error.Message} Stack:{error.StackTrace} ";
					}

				}
				else
				{
					return "PLC " + siemensIP + " failed to open - see log";
				}
				return "";
			}
		}

		/// <summary>
		/// Returns results keyed by address. A failed open throws here, unlike in WriteToPLC. Any
		/// failure while reading stops the loop and adds a "-1" entry holding the error text, and
		/// results already read are kept. A null read adds nothing. A repeated address fails
		/// Dictionary.Add and also ends as that "-1" entry.
		/// </summary>
		public static Dictionary<string, string> ReadFromPLC(CpuType cpuType, string siemensIP, short siemensRack, short siemensSlot, LinkedList<SiemensReadRequestStructure> readRequest)
		{
			lock (SiemensConnections.GetLock(siemensIP))
			{
				Dictionary<string , string > response = new Dictionary<string, string>(); 

				if (SafeOpen(cpuType, siemensIP, siemensRack, siemensSlot))
				{

					SiemensReadRequestStructure current = new SiemensReadRequestStructure();
					try
					{
						foreach (var newRead in readRequest)
						{
							current = newRead;

							object read = null;
							// The string branch shifts newRead.address, so the original address is
							// saved here to key the string result.
							string key = newRead.address;
							if (newRead.varType == VarType.String)
							{
								string value = "";
								// first byte on array is length in PLC string
								newRead.address = IncreaseAddressByOneByte(newRead.address);
								var length = SiemensConnections.Instance[siemensIP].Read(newRead.address);

								if (!(length is byte))
								{
									throw new Exception($"Error reading PLC String length from address {newRead.address}. Expected type of byte, but got {length.GetType()}");
								}

								newRead.address = IncreaseAddressByOneByte(newRead.address);
								string incrementedAddress = newRead.address;

								object charRead = null;
								// Reads one byte per character and advances the address each time.
								// For example, a length of 3 read at DBB11 reads DBB12, DBB13 and
								// DBB14. A length of 0 gives an empty string.
								for (int index = 0; index < (byte)length; index++)
								{
									try
									{
										charRead = SiemensConnections.Instance[siemensIP].Read(incrementedAddress);
										value += Convert.ToChar(charRead).ToString();
									}
									catch (Exception e)
									{
										System.Diagnostics.Debug.WriteLine(e);
										throw new Exception($"Error parsing value {charRead?.ToString()} from address {incrementedAddress}. Successfully read bytes to string: {value}");
                                    }
									
									incrementedAddress = SiemensFunctions.IncrementAddressForStringValue(incrementedAddress);
								}

								read = value;
							} else
							{


								read = SiemensConnections.Instance[siemensIP].Read(newRead.address);

							}



                            if (read != null)
							{
								switch (newRead.varType)
								{
									case VarType.Bit:
										response.Add(newRead.address,bool.Parse(read.ToString()).ToString());
										break;
									case VarType.Byte:
										response.Add(newRead.address, byte.Parse(read.ToString()).ToString());
										break;
									case VarType.Int:
										// The PLC hands words back unsigned; an Int is the same 16 bits read as signed.
										response.Add(newRead.address, unchecked((short)UInt16.Parse(read.ToString())).ToString());
										break;
									case VarType.Word:
										response.Add(newRead.address, UInt16.Parse(read.ToString()).ToString());
										break;
									case VarType.DInt:
										// Double words come back unsigned; a DInt is the same 32 bits read as signed.
										response.Add(newRead.address, unchecked((int)UInt32.Parse(read.ToString())).ToString());
										break;
									case VarType.DWord:
										// A DWord is formatted through Double.
										response.Add(newRead.address, Double.Parse(read.ToString()).ToString());
										break;
									case VarType.Real:
										// The reading is parsed as a long and cut to 32 bits, and
										// those bits are read as a float: 1069547520 gives 1.5.
										// The resulting text uses the current culture's decimal
										// separator.
										byte[] bytes = BitConverter.GetBytes(unchecked((int)long.Parse(read.ToString())));
										response.Add(newRead.address, BitConverter.ToSingle(bytes, 0).ToString());
										break;
									case VarType.String:
										response.Add(key, read.ToString());
										break;
									default:
										throw new NotImplementedException($"RenvoMex web api does not support this variable type. Type: {newRead.varType}");
								}
							}
						}
					}
					catch (Exception error)
					{
						string jsonRequest = $"CPU:{cpuType} IP:{siemensIP} Rack:{siemensRack} Slot:{siemensSlot} Write parameters: Address:{current.address} VarType:{current.varType}";

						response.Add("-1", $"Error reading value from PLC with parameters {jsonRequest}. Message:{error.Message} Stack:{error.StackTrace} ");
                    }
				}
				else
				{
					throw new Exception("PLC " + siemensIP + " failed to open - see log");
				}

				return response;
			}
		}



        /// <summary>
        /// Reports each cached connection's IsConnected flag as it stands now. It neither opens
        /// connections nor takes the locks.
        /// </summary>
        public static List<string> ShowAllPLCsStatus()
		{
			var result = new List<string>();
            foreach (var key in SiemensConnections.Instance.Keys)
            {
                result.Add($"PLC: {key} : {(SiemensConnections.Instance[key].IsConnected ? "Connected" : "Disconnected")}");
			}
			return result;
        }
		/// <summary>
		/// Creates the connection on first use and opens it if it is not connected. Logs and
		/// returns false on any failure. The address may carry a port as "ip:port" or "ip,port";
		/// the default is 102. The cache is keyed by the address as given, as the reads and writes look it up.
		/// </summary>
		public static bool SafeOpen(CpuType cpuType, string siemensIP, short siemensRack, short siemensSlot)
		{
			try
			{
				// "plc1:1102" or "plc1,1102" gives host plc1 and port 1102. A port that is not a
				// number fails int.Parse and counts as a failure.
				int tcpPort = 102;
				string host = siemensIP;
				var splitted = siemensIP.Split(":,".ToCharArray());
				if (splitted.Length > 1)
				{
					host = splitted[0];
					tcpPort = int.Parse(splitted[1]);
				}

				// CPU type, host, port, rack, slot and the 500 ms timeouts are set only when the
				// entry is first created. Later calls with other values reuse the cached Plc
				// unchanged.
				if (!SiemensConnections.Instance.ContainsKey(siemensIP))
				{
					SiemensConnections.Instance.Add(siemensIP, new S7.Net.Plc(cpuType, host, tcpPort, siemensRack, siemensSlot));
					SiemensConnections.Instance[siemensIP].ReadTimeout = 500;
					SiemensConnections.Instance[siemensIP].WriteTimeout = 500;
				}

				// An Open failure is wrapped with its message and stack trace and rethrown, so the
				// outer catch logs that text.
				if (!SiemensConnections.Instance[siemensIP].IsConnected)
				{
					try
					{

						SiemensConnections.Instance[siemensIP].Open();

					}
					catch (Exception error)
					{
						throw new Exception($"ERROR Opening PLC Connection: ERROR:{error.Message} STACK TRACE:{error.StackTrace}");
					}
				}

			}
			catch (Exception error)
			{
				SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"ERROR:{error.Message} STACK TRACE:{error.StackTrace}", CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Error);
				return false;
			}
			return true;
		}

	}
}
