namespace Alrinor.Scanning.ControlScanStoreBinaryRpc
{
    /// <summary>
    /// Method ids of the ControlScanStore service (service id 0) on the binary RPC channel. The
    /// sender's protocol must use the same values.
    /// </summary>
    public enum MethodType : ushort
    {
        WriteBinaryData = 0,
        FinalizeResult = 1
    }
}
