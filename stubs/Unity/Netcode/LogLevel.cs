// Stand-in for Unity.Netcode's LogLevel: how much the network manager logs.
namespace Unity.Netcode
{
    public enum LogLevel { Developer, Normal, Error, Nothing }
}
