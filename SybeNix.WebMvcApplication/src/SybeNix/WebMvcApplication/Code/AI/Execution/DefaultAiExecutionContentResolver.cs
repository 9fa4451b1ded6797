/*
 * Turns an AI execution request into provider messages, keeping message and part order, and loads
 * attachment parts through the attachment store. The id-based ResolveAsync fetches the stored
 * request and passes it to the request-based overload, which resolves parts one at a time. Text
 * and reference parts are copied unchanged, attachment parts are filled with the stored file data,
 * and any other part kind is rejected.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using RuntimeWebMain.AI;
using SybeNix.WebMvcApplication.Code.AI.Persistence;
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;

namespace SybeNix.WebMvcApplication.Code.AI.Execution
{
  /// <summary>
  /// Löst ausstehende Anhänge über den vom Fachmodul bereitgestellten sichereren Materialisierer auf.
  /// </summary>
  public sealed class DefaultAiExecutionContentResolver : IAiExecutionContentResolver
  {
    private IAiExecutionAttachmentStore attachmentStore;
    private System.TimeProvider timeProvider;

    /// <inheritdoc/>
    public DefaultAiExecutionContentResolver(IAiExecutionAttachmentStore attachmentStore, System.TimeProvider timeProvider)
    {
      this.attachmentStore = attachmentStore;
      this.timeProvider = timeProvider;
    }

    /// <summary>
    /// With the execution store, a stored execution's request can be resolved by its id.
    /// </summary>
    public DefaultAiExecutionContentResolver(IAiExecutionAttachmentStore attachmentStore, System.TimeProvider timeProvider, IAiExecutionStore executionStore)
      : this(attachmentStore, timeProvider)
    {
      this.executionStore = executionStore;
    }

    /// <summary>
    /// Stays null when the two-argument constructor is used; then the id-based ResolveAsync finds
    /// no request and always throws.
    /// </summary>
    private readonly IAiExecutionStore? executionStore;

    /// <inheritdoc/>
    public async System.Threading.Tasks.Task<AiResolvedExecutionMessages> ResolveAsync(AiStoredExecution execution, System.Threading.CancellationToken cancellationToken)
    {
      ArgumentNullException.ThrowIfNull(execution, nameof(execution));
      // A missing store and a missing stored request lead to the same InvalidOperationException.
      var request = (executionStore is null ? null : await executionStore.GetRequestAsync(execution.ExecutionId, cancellationToken))
        ?? throw new InvalidOperationException("Der geschützte KI-Request fehlt.");
      return new AiResolvedExecutionMessages(request,
        await ResolveAsync(request, AiExecutionProcessor.CreateContext(execution), execution.ExecutionId, cancellationToken));
    }
    /// <inheritdoc/>
    public async System.Threading.Tasks.Task<System.Collections.Generic.IReadOnlyList<AiProviderMessage>> ResolveAsync(AiExecutionRequestModel request, RuntimeWebMain.AI.AiRequestContext context, System.Guid executionId, System.Threading.CancellationToken cancellationToken)
    {
      // Cancellation is checked before the argument checks, so a cancelled token wins over a null
      // request.
      cancellationToken.ThrowIfCancellationRequested();

      ArgumentNullException.ThrowIfNull(request, nameof(request));

      ArgumentNullException.ThrowIfNull(context, nameof(context));

      // Capacity matches the message count; the output has one provider message per request
      // message, with the role unchanged.
      var result = new System.Collections.Generic.List<AiProviderMessage>(request.Messages.Count);

      foreach (var message in request.Messages)
      {
        var parts = new System.Collections.Generic.List<AiProviderContentPart>(message.ContentParts.Count);

        // Parts are awaited one after another, so attachments load sequentially and the first
        // failing part stops the whole resolve.
        foreach (var part in message.ContentParts)
            parts.Add(await ToProviderPartAsync(part, context, executionId, cancellationToken));


        result.Add(new AiProviderMessage()
        {
          Role = message.Role,
          ContentParts = parts
        });
      }

      return result;
    }

    private async System.Threading.Tasks.Task<AiProviderContentPart> ToProviderPartAsync(AiContentPartModel part, RuntimeWebMain.AI.AiRequestContext context, System.Guid executionId, System.Threading.CancellationToken cancellationToken)
    {
      AiResolvedExecutionAttachment attachment;

      if (part.Kind == AiContentPartKind.Attachment)
      {
        // A missing ReferenceId is passed as an empty string; the store also receives the
        // execution id, the request context and the current UTC time taken from the injected time
        // provider.
        attachment = await this.attachmentStore.ResolveAsync(part.ReferenceId ?? string.Empty, executionId, context, this.timeProvider.GetUtcNow().UtcDateTime, cancellationToken);

        // File name and MIME type come from the resolved attachment rather than the request part,
        // and the part's text is not carried over.
        return new AiProviderContentPart()
        {
          Kind = part.Kind,
          ReferenceId = part.ReferenceId,
          FileName = attachment.FileName,
          MimeType = attachment.MimeType,
          Data = attachment.Content
        };
      }


      // Any kind other than attachment, text or reference fails with FeatureUnavailable.
      if (part.Kind != AiContentPartKind.Text && part.Kind != AiContentPartKind.Reference)
        throw new AiProviderException(AiErrorCode.FeatureUnavailable, "Der Anhang wurde nicht durch einen fachlichen, berechtigungsprüfenden Resolver aufgelöst.");

      // Text and reference parts are copied as given, without binary data.
      return new AiProviderContentPart()
      {
        Kind = part.Kind,
        Text = part.Text,
        ReferenceId = part.ReferenceId,
        FileName = part.FileName,
        MimeType = part.MimeType
      };
    }
    }
}
