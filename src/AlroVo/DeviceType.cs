namespace AlroVo
{
    /// <summary>
    /// Terminal types of the legacy ROUTERVER firmware format.
    /// </summary>
    internal enum DeviceType
    {
        OMB,
        ROUTER,
        OMT
    }
}
