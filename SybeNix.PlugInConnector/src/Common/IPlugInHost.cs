/*
 * Services a host offers to plugins: logging at three levels, stop checks, and lookups of host
 * objects by type name, Type or object name. ExecuteMethod invokes host methods by name with
 * loosely typed arguments, and every lookup or call may return null.
 */
using System;

namespace SybeNix.PlugInConnector.Common;
public interface IPlugInHost
{
	void RegisterStateChangedEventHandler(EventHandler<EventArgs> handler);
	void UnregisterStateChangedEventHandler(EventHandler<EventArgs> handler);
	void Log(string text);
	void LogWarning(string text);
	void LogError(string text);
	void CheckAsynchronousStopProcessing();
	object? GetObjectByType(string typeName);
	object? GetObjectByType(Type type);
	object? GetObjectByName(string name);
	object? ExecuteMethod(string methodName, params object?[] arguments);
}
