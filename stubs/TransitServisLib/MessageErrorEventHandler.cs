// Stand-in for the outside library TransitServisLib (not available): only the members the project calls.
namespace TransitServisLib
{
    /// <summary>
    /// Reports a transport-level (socket) error.
    /// </summary>
    public delegate void MessageErrorEventHandler(object sender, MessageErrorEventArgs e);
}
