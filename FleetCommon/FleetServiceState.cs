namespace FleetCommon
{
    /// <summary>
    /// The local FendeTra service's state: the manager sets Start, the service answers with the rest.
    /// </summary>
    public enum FleetServiceState
    {
        Start,
        Started,
        DatabaseError,
        LoginError
    }
}
