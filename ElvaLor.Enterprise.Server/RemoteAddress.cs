namespace ElvaLor.Enterprise.Server
{
    /// <summary>
    /// Information about client ip.
    /// </summary>
    public struct RemoteAddress
    {
        public string Ip;
        /// <summary>
        /// Port is nullable, so callers must handle an address without a port.
        /// </summary>
        public int? Port;
    }
}
