/*
 * Picks the driver that matches the run-time type of device. Only a PelmelioIIDevice is supported,
 * and any other object, including null, ends in NotSupportedException.
 */
using System;
using Telves.Comms.Core.Communication;
using Telves.Comms.Core.DataFabric;
using Telves.Comms.Core.Devices;
using Telves.Comms.Core.Drivers.PelmelioII;
using Telves.Comms.Core.Logs;

namespace Telves.Comms.Core.Drivers
{
    public class DeviceDriverFactory
    {
        public IDeviceDriver Create(object device, ICommunicationChannel channel, ILogger log, PARAM.UserRequest userRequest)
        {
            if (device is PelmelioIIDevice) return new PelmelioIIDriver((PelmelioIIDevice)device, channel, log, userRequest);
            throw new NotSupportedException("Ovladač pro " + device);
        }
    }
}
