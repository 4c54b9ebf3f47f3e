/*
 * Dictionary of FleetGuiNetwork entries keyed by Guid, built on FleetCommon.ThreadSafeDictionary.
 */
using System;

namespace FleetServerManager
{
    public class FleetGuiNetworks : FleetCommon.ThreadSafeDictionary<Guid, FleetGuiNetwork>
    {
    }
}
