// Stand-in for the MsgPack.Cli package's namespace MsgPack.Serialization (package not served): ActionCode.cs imports it and uses nothing from it.
namespace MsgPack.Serialization
{
    // Only makes the namespace exist.
    internal static class NamespaceMarker { }
}
