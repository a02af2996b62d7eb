using System;
using TrackIS.Manager.CustomEventArgs;

// Event declaration for AggregatorReaderStateList
internal static class MainFormHelpers
{
    /// <summary>
    /// Event handler to be triggered when a list of AggregatorReaderState need to be sent to the Manager app.
    /// </summary>
    public static EventHandler<AggregatorReaderStateEventArgs> AggregatorReaderStateListReceived;
}
