/*
 * Event data that carries a host's new state as a string plus a caller-supplied object, both fixed
 * at construction.
 */
using System;

namespace SybeNix.PlugInConnector.Common;

public class HostStateChangedEventArgs : EventArgs
{
    public HostStateChangedEventArgs(string newState, object userData)
    {
        NewState = newState;
        UserData = userData;
    }

    public string NewState { get; }
    public object UserData { get; }
}
