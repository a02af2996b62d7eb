namespace TrackIS.Manager
{
    /// <summary>
    /// The manager's names for the input_event_type rows (ids as the service seeds them). API has
    /// no row.
    /// </summary>
    public enum InputEventType
    {
        NONE = -1,
        LOCAL_READER = 0,
        DATABASE = 1,
        SIEMENS = 2,
        WEBSERVICE = 3,
        MULTI_GPIO_EVENT = 4,
        API = -2,
    }

    /// <summary>
    /// The manager's names for the output_event_type rows.
    /// </summary>
    public enum OutputEventType
    {
        ReaderIO = 0,
        Database = 1,
        SiemensPLC = 2,
        WebService = 3,
    }
}
