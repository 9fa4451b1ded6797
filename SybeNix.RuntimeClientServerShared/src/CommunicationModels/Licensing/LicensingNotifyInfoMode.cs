/*
 * Two notification modes with implicit values: AddClient 0, RemoveClient 1.
 */
using System.Text.Json.Serialization;

namespace SybeNix.RuntimeClientServerShared.CommunicationModels.Licensing;

public enum LicensingNotifyInfoMode
{
    AddClient,
    RemoveClient
}
