/*
 * Defines the serializable request and result shapes exchanged with the backend: update checks,
 * update downloads, dynamic module checks, a ping, and generic calls. Most requests carry an
 * ApiKey. Most requests and results carry an InfoValue array of free-form string pairs, so extra
 * data can travel without changing the shape. Each type is marked both Serializable and
 * DataContract, and only members tagged DataMember take part in data-contract serialization. None
 * of the types holds logic.
 */
using System;

namespace SybeNix.Main.WebAccess.BackendContracts
{
    /// <summary>
    /// A string-only key/value pair. Nothing in the type prevents the same Key from appearing twice
    /// in one array, so a receiver decides which entry wins.
    /// </summary>
    [global::System.Serializable]
    [global::System.Runtime.Serialization.DataContract]
    sealed class InfoValue
    {
        [global::System.Runtime.Serialization.DataMember]
        public string Key { get; set; }

        [global::System.Runtime.Serialization.DataMember]
        public string Value { get; set; }
    }

    /// <summary>
    /// Like InfoValue, but Value is typed object. Under data-contract serialization, the runtime
    /// type of each value must be one the serializer knows, such as a primitive or a declared known
    /// type, or serialization fails.
    /// </summary>
    [global::System.Serializable()]
    [global::System.Runtime.Serialization.DataContract]
    sealed class ObjectValue
    {
        [global::System.Runtime.Serialization.DataMember]
        public string Key { get; set; }

        [global::System.Runtime.Serialization.DataMember]
        public object Value { get; set; }
    }

    /// <summary>
    /// Request for an update check. The caller sends the version string it currently has for
    /// comparison, together with details about its environment.
    /// </summary>
    [global::System.Serializable]
    [global::System.Runtime.Serialization.DataContract]
    sealed class UpdatePresentCheckInformation
    {
        [global::System.Runtime.Serialization.DataMember]
        public string ApiKey { get; set; }
        [global::System.Runtime.Serialization.DataMember]
        public string CurrentVersionStringToCheckAgainst { get; set; }
        [global::System.Runtime.Serialization.DataMember]
        public SybeNix.BackendRuntime.SafeApplicationEnvironmentInformation EnvironmentInfo { get; set; }
        [global::System.Runtime.Serialization.DataMember]
        public InfoValue[] CustomValues { get; set; }
    }

    /// <summary>
    /// Answer to UpdatePresentCheckInformation. IsPresent says whether an update exists, and the
    /// three URL members offer separate ways to reach it: a download page, the file itself, and
    /// information about it.
    /// </summary>
    [global::System.Serializable]
    [global::System.Runtime.Serialization.DataContract]
    sealed class UpdatePresentCheckResult
    {
        [global::System.Runtime.Serialization.DataMember]
        public string ApiKey { get; set; }
        [global::System.Runtime.Serialization.DataMember]
        public bool IsPresent { get; set; }
        [global::System.Runtime.Serialization.DataMember]
        public string NewVersionNumber { get; set; }
        [global::System.Runtime.Serialization.DataMember]
        public string DownloadWebsiteUrl { get; set; }
        [global::System.Runtime.Serialization.DataMember]
        public string DirectDownloadUrl { get; set; }
        [global::System.Runtime.Serialization.DataMember]
        public string UpdateInformationUrl { get; set; }
        [global::System.Runtime.Serialization.DataMember]
        public InfoValue[] CustomValues { get; set; }
    }

    /// <summary>
    /// Download result that carries the whole file in FileContent. The full file is therefore held
    /// in memory on both sides. AlternativeFallbackDownloadUrl names another source.
    /// </summary>
    [global::System.Serializable]
    [global::System.Runtime.Serialization.DataContract]
    sealed class UpdatePresentDownloadResult
    {
        [global::System.Runtime.Serialization.DataMember]
        public string ApiKey { get; set; }
        [global::System.Runtime.Serialization.DataMember]
        public bool IsPresent { get; set; }
        [global::System.Runtime.Serialization.DataMember]
        public string FileName { get; set; }
        [global::System.Runtime.Serialization.DataMember]
        public byte[] FileContent { get; set; }
        [global::System.Runtime.Serialization.DataMember]
        public string AlternativeFallbackDownloadUrl { get; set; }
        [global::System.Runtime.Serialization.DataMember]
        public InfoValue[] CustomValues { get; set; }
    }

    /// <summary>
    /// Variant of the download result that replaces the inline bytes with DirectDownloadFromUrl
    /// plus FileSize. The file is fetched separately, and its length is known before the transfer
    /// starts.
    /// </summary>
    [global::System.Serializable]
    [global::System.Runtime.Serialization.DataContract]
    sealed class UpdatePresentDownloadResult2
    {
        [global::System.Runtime.Serialization.DataMember]
        public string ApiKey { get; set; }
        [global::System.Runtime.Serialization.DataMember]
        public bool IsPresent { get; set; }
        [global::System.Runtime.Serialization.DataMember]
        public string FileName { get; set; }
        [global::System.Runtime.Serialization.DataMember]
        public string DirectDownloadFromUrl { get; set; }
        [global::System.Runtime.Serialization.DataMember]
        public long FileSize { get; set; }
        [global::System.Runtime.Serialization.DataMember]
        public string AlternativeFallbackDownloadUrl { get; set; }
        [global::System.Runtime.Serialization.DataMember]
        public InfoValue[] CustomValues { get; set; }
    }

    /// <summary>
    /// Request about a named module, in which the caller reports the version number and the date of
    /// the copy it already has.
    /// </summary>
    [global::System.Serializable]
    [global::System.Runtime.Serialization.DataContract]
    sealed class DynamicCodeLoaderInformation
    {
        [global::System.Runtime.Serialization.DataMember]
        public string ApiKey { get; set; }

        [global::System.Runtime.Serialization.DataMember]
        public string ModuleName { get; set; }

        [global::System.Runtime.Serialization.DataMember]
        public string HaveVersionNumber { get; set; }

        /// <summary>
        /// An unset DateTime is sent as DateTime.MinValue, because DateTime is a value type and
        /// cannot be null.
        /// </summary>
        [global::System.Runtime.Serialization.DataMember]
        public DateTime HaveVersionDate { get; set; }

        [global::System.Runtime.Serialization.DataMember]
        public SybeNix.BackendRuntime.SafeApplicationEnvironmentInformation EnvironmentInfo { get; set; }

        [global::System.Runtime.Serialization.DataMember]
        public InfoValue[] AdditionalInfos { get; set; }
    }

    /// <summary>
    /// Answer to DynamicCodeLoaderInformation. YourVersionIsUpToDate tells the caller whether its
    /// copy is current, and the version, file name, URL and size members describe the module
    /// content the backend holds.
    /// </summary>
    [global::System.Serializable]
    [global::System.Runtime.Serialization.DataContract]
    sealed class DynamicCodeLoaderResult
    {
        [global::System.Runtime.Serialization.DataMember]
        public string ApiKey { get; set; }

        [global::System.Runtime.Serialization.DataMember]
        public bool YourVersionIsUpToDate { get; set; }

        [global::System.Runtime.Serialization.DataMember]
        public string ModuleName { get; set; }

        [global::System.Runtime.Serialization.DataMember]
        public string IsVersionNumber { get; set; }

        [global::System.Runtime.Serialization.DataMember]
        public DateTime IsVersionDate { get; set; }

        [global::System.Runtime.Serialization.DataMember]
        public string ContentFileName { get; set; }

        [global::System.Runtime.Serialization.DataMember]
        public string DirectDownloadFromUrl { get; set; }

        [global::System.Runtime.Serialization.DataMember]
        public long ContentFileSize { get; set; }

        [global::System.Runtime.Serialization.DataMember]
        public InfoValue[] AdditionalInfos { get; set; }
    }

    /// <summary>
    /// Ping request. It is answered by MiscPingResult, which returns a Pong string, and both sides
    /// may add extra pairs.
    /// </summary>
    [global::System.Serializable]
    [global::System.Runtime.Serialization.DataContract]
    sealed class MiscPingInformation
    {
        [global::System.Runtime.Serialization.DataMember]
        public string ApiKey { get; set; }

        [global::System.Runtime.Serialization.DataMember]
        public string Ping { get; set; }

        [global::System.Runtime.Serialization.DataMember]
        public InfoValue[] AdditionalInfos { get; set; }
    }

    [global::System.Serializable]
    [global::System.Runtime.Serialization.DataContract]
    sealed class MiscPingResult
    {
        [global::System.Runtime.Serialization.DataMember]
        public string Pong { get; set; }

        [global::System.Runtime.Serialization.DataMember]
        public InfoValue[] AdditionalInfos { get; set; }
    }

    /// <summary>
    /// Generic call envelope. Values is declared as an interface, so the concrete collection that
    /// arrives after deserialization is chosen by the serializer, not by the sender.
    /// </summary>
    [global::System.Serializable]
    [global::System.Runtime.Serialization.DataContract]
    sealed class CallInformation
    {
        [global::System.Runtime.Serialization.DataMember]
        public global::System.Collections.Generic.ICollection<ObjectValue> Values { get; set; }
    }

    [global::System.Serializable]
    [global::System.Runtime.Serialization.DataContract]
    sealed class CallResult
    {
        [global::System.Runtime.Serialization.DataMember]
        public global::System.Collections.Generic.ICollection<ObjectValue> Values { get; set; }
    }
}
