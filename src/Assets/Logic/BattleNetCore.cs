namespace Battle.NetCore
{
    /// <summary>
    /// Holds the Battle.NetCore namespace that BGUtilities and PregeneratedLevelIds import;
    /// nothing in the game's code uses a type from it.
    /// </summary>
    internal static class NetCoreNamespace
    {
    }
}
