/*
 * Keeps one RuntimeAppBaseHost per client, keyed by the ClientGuid of the process-wide
 * CustomHeader. Both methods read that Guid at the moment they are called, so the header must
 * already hold the right client before the call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using SybeNix.Runtime.Code.AppHost.DataContracts;

namespace SybeNix.Runtime.Code.AppHost
{
    public class MyAltSessionStorage : IAlternativeSessionStorage
    {
        private readonly Dictionary<Guid, RuntimeAppBaseHost> _instances = new Dictionary<Guid, RuntimeAppBaseHost>();

        /// <summary>
        /// This reads the shared static header on every access, so it never holds a copy of its
        /// own.
        /// </summary>
        private CustomHeader CustomHeader
        {
            get
            {
                return ClientCustomHeaderContext.HeaderInformation;
            }
        }

        public RuntimeAppBaseHost GetHostInstance()
        {
            // Without a host for the current client, it returns null.
            RuntimeAppBaseHost host = _instances.FirstOrDefault(x => x.Key == CustomHeader.ClientGuid).Value;
            if (host != null)
                return host;
            return null;
        }

        public void SetHostInstance(RuntimeAppBaseHost host)
        {
            // Dictionary.Add throws ArgumentException when this ClientGuid already has a host, so
            // each client can register only once.
            _instances.Add(CustomHeader.ClientGuid, host);
        }
    }
}
