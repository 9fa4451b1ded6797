/*
 * A page record pairs a project name with its channel list. The input class is init-only, and
 * every required member must be set in its object initializer.
 */
using System;
using System.Collections.Generic;
using SybeNix.WebMvcApplication.Code.NotificationChannels;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;

internal sealed record ProjectNotificationChannelsPage(
	string ProjectName,
	IReadOnlyList<NotificationChannelInfo> Channels);

public sealed class ProjectNotificationChannelInput
{
	/// <summary>
	/// Left at Guid.Empty if the client sends none.
	/// </summary>
	public Guid RequestId { get; init; }
	public long Revision { get; init; }
	public required string Name { get; init; }
	public required string Kind { get; init; }
	public required string[] Events { get; init; }
	public required string Address { get; init; }

	// The client-generated id becomes the new channel's id; the address is the secret destination.
	public Guid PublicId => RequestId;
	public string SecretValue => Address;
}
