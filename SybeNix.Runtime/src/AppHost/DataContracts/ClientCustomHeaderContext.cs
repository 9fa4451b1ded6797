/*
 * Keeps a single CustomHeader for the whole process and makes it reachable from anywhere through a
 * static property. The instance is created once in the static constructor and the property has no
 * setter, so the reference never changes. Every caller reads and writes the same object's
 * properties. MyAltSessionStorage, for example, reads its ClientGuid to pick a host.
 */
using System;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.Windows.Forms;
using SybeNix.Runtime.Code.AppHost.NamedPipeCommunication;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.AppHost.DataContracts
{
    public static class ClientCustomHeaderContext
    {
        static ClientCustomHeaderContext()
        {
            HeaderInformation = new CustomHeader();
        }

        public static CustomHeader HeaderInformation { get; }
    }

    /// <summary>
    /// Only the members marked DataMember take part in serialization, so a new property needs that
    /// attribute to travel with the header.
    /// </summary>
    [DataContract]
    public class CustomHeader
    {
        [DataMember]
        public Guid ClientGuid { get; set; }
        [DataMember]
        public int ServiceProcessId { get; set; }
        [DataMember]
        public int ClientProcessId { get; set; }
        [DataMember]
        public string ServiceLastError { get; set; }
        [DataMember]
        public DateTime ServiceStartedAt { get; set; }
        [DataMember]
        public string ClientServerUnique { get; set; }
        [DataMember]
        public string CurrentProjectPath { get; set; }
        [DataMember]
        public string CurrentProjectUserSamName { get; set; }
    }

}
