/*
 * Immutable value record of one event; the last four members are optional and default to null or
 * zero.
 */
using System;
using TrackIS.DataModel;

namespace TrackIS.Service.Net;

public record WebEventEntry(DateTime Timestamp, string ReadPointName, string EventName, string Payload, string? TriggerSource = null, int ReadPointId = 0, string? ReaderHostName = null, TrackIS.Service.Domain.TriggerDiagnosticsReport? DiagnosticsReport = null);
