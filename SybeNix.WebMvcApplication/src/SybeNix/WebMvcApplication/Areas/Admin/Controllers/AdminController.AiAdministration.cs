/*
 * These actions serve the AI pages of the admin area: governance limits, configuration health,
 * knowledge guidelines, provider connections and their secrets, guided provider setup, model
 * discovery, profile secrets and probes, and setup templates. Every action except
 * DiscoverAiProviderModels runs its body through DoCallExceptionWrapped, hands the real work to
 * _aiAdminService, _aiConfigurationHealthService or _aiKnowledgeGuidelineAdminService, and passes
 * User.Identity?.Name as the acting user on writes. Expected exception types are logged through
 * LogHandledAiException with abus and turned into a toast or a model error. Form posts need an
 * anti-forgery token and end in a redirect, so a browser reload does not resend them.
 */
using SybeNix.WebMvcApplication.Code.Http;
using SybeNix.WebMvcApplication.Code.AI.Administration;
using SybeNix.WebMvcApplication.Areas.Admin.Code.Http;
using SybeNix.WebMvcApplication.Areas.Admin.ViewModels.Home;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;
using SybeNix.WebMvcApplication.Code.AI.Providers.Discovery;
using SybeNix.WebMvcApplication.Code.AI.Providers.OpenRouter;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Admin.Controllers
{

  /// <summary>
  /// Stellt zentrale Administrationsfunktionen bereit.
  /// </summary>
  public sealed partial class AdminController : AdminMvcBaseController
  {

    #region Methode

    /// <summary>
    /// Speichert das zentrale KI-Governance-Limit für den Zielumfang.
    /// </summary>
    [HttpPost("ai/governance/save")]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> SaveAiGovernance(
      AdminAiGovernancePolicyEditViewModel model,
      CancellationToken cancellationToken)
    {
      // The body runs inside the shared wrapper. Only ArgumentException is handled here; any other
      // failure from the service is left to DoCallExceptionWrapped.
      return await DoCallExceptionWrapped(async () =>
      {
        if (!ModelState.IsValid)
        {
          // Invalid input re-renders the governance view with the posted model, so the user keeps
          // their entries and sees the validation messages.
          return View("~/Areas/Admin/Views/Home/AiGovernance.cshtml", model);
        }

        try
        {
          await _aiAdminService.SaveGovernanceAsync(
            model,
            User.Identity?.Name,
            cancellationToken);
          ToastNotification.Erfolg("KI-Governance-Limit wurde gespeichert.");

          return RedirectToAction(nameof(Ai));
        }
        catch (ArgumentException exception)
        {
          // The exception is logged before the page is rebuilt, so the diagnostic entry exists
          // even though the user sees only a form error.
          AdminControllerExceptionDiagnostics.LogHandledAiException(
            abus,
            exception,
            nameof(AdminController),
            nameof(SaveAiGovernance));
          // The empty key adds a model-level error rather than a field error, so the service's
          // message appears in the validation summary.
          ModelState.AddModelError(string.Empty, exception.Message);
          return View("~/Areas/Admin/Views/Home/AiGovernance.cshtml", model);
        }
      });
    }

    /// <summary>
    /// Löscht ein zentrales KI-Governance-Limit.
    /// </summary>
    [HttpPost("ai/governance/delete")]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> DeleteAiGovernance(
      Guid policyId,
      CancellationToken cancellationToken)
    {
      // Nothing is caught here, so a failed delete never reaches the success toast and is left
      // entirely to the wrapper.
      return await DoCallExceptionWrapped(async () =>
      {
        await _aiAdminService.DeleteGovernanceAsync(
          policyId,
          User.Identity?.Name,
          cancellationToken);
        ToastNotification.Erfolg("KI-Governance-Limit wurde gelöscht.");

        return RedirectToAction(nameof(Ai));
      });
    }

    /// <summary>
    /// Zeigt die schreibgeschützte KI-Konfigurationsdiagnose.
    /// </summary>
    [HttpGet("ai/health")]
    public async Task<IActionResult> AiHealth(
      string? returnUrl,
      CancellationToken cancellationToken)
    {
      return await DoCallExceptionWrapped(async () =>
      {
        // Passes null for onlyConnectionId, and the resulting report is rendered unchanged.
        var report = await _aiConfigurationHealthService.InspectAsync(
          onlyConnectionId: null,
          cancellationToken);
        return View(
          "~/Areas/Admin/Views/Home/AiHealth.cshtml",
          new AdminAiHealthViewModel
          {
            Report = report,
            ReturnUrl = Url.IsLocalUrl(returnUrl) ? returnUrl : null
          });
      });
    }

    /// <summary>
    /// Übernimmt nur die benannte diagnostizierte sichere Reparaturstufe.
    /// </summary>
    [HttpPost("ai/health/repair")]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> RepairAiHealth(
      string? fingerprint,
      string? returnUrl,
      CancellationToken cancellationToken)
    {
      return await DoCallExceptionWrapped(async () =>
      {
        try
        {
          // The posted fingerprint is passed through unchanged; the service decides which repairs
          // apply and returns the report whose State is used in the success message.
          var report = await _aiConfigurationHealthService.ApplySafeRepairsAsync(
            fingerprint,
            User.Identity?.Name,
            cancellationToken);
          ToastNotification.Erfolg(
            AiProviderSetupLocalization.HealthRepairSucceeded(report.State));
        }
        catch (AiConfigurationHealthChangedException exception)
        {
          // When the service reports that the configuration changed, no success toast is shown;
          // the warning below replaces it, and the redirect reloads the health page with a fresh
          // inspection.
          AdminControllerExceptionDiagnostics.LogHandledAiException(
            abus,
            exception,
            nameof(AdminController),
            nameof(RepairAiHealth));
          ToastNotification.Warn(AiProviderSetupLocalization.HealthConfigurationChanged);
        }

        // The redirect happens on both success and handled failure, and the return URL is filtered
        // again because it came from the form.
        return RedirectToAction(
          nameof(AiHealth),
          new { returnUrl = Url.IsLocalUrl(returnUrl) ? returnUrl : null });
      });
    }

    /// <summary>
    /// A null edit together with createNew false lets the service choose the default model; an
    /// editor requested through edit that the service cannot find gives a 404 instead of an empty
    /// page.
    /// </summary>
    [HttpGet("ai/knowledge-guidelines")]
    public async Task<IActionResult> AiKnowledgeGuidelines(
      Guid? edit,
      bool createNew,
      CancellationToken cancellationToken)
    {
      return await DoCallExceptionWrapped(async () =>
      {
        var model = await _aiKnowledgeGuidelineAdminService.CreateModelAsync(edit, createNew, cancellationToken);
        if (model.RequestedEditorNotFound)
        {
          return NotFound();
        }

        return View("~/Areas/Admin/Views/Home/AiKnowledgeGuidelines.cshtml", model);
      });
    }

    [HttpPost("ai/knowledge-guidelines/save")]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> SaveAiKnowledgeGuideline(
      AdminAiKnowledgeGuidelineSaveRequest request,
      CancellationToken cancellationToken)
    {
      return await DoCallExceptionWrapped(async () =>
      {
        // Invalid input produces a toast and a redirect, not a re-rendered form; only the id is
        // carried in the redirect, so the posted field values are not kept.
        if (!ModelState.IsValid)
        {
          ToastNotification.Error(ProjectAiKnowledgeGuidelineLocalization.Invalid);
          return RedirectToKnowledgeGuidelines(request.Id);
        }

        // The service reports failures through result.Code instead of exceptions;
        // KnowledgeGuidelineError turns that code into the text shown to the user.
        var result = await _aiKnowledgeGuidelineAdminService.SaveAsync(request, User.Identity?.Name, cancellationToken);
        if (!result.IsSuccess)
        {
          ToastNotification.Error(KnowledgeGuidelineError(result.Code));
          return RedirectToKnowledgeGuidelines(request.Id);
        }

        ToastNotification.Erfolg(ProjectAiKnowledgeGuidelineLocalization.Saved);
        // The redirect uses result.Id rather than request.Id, so a guideline posted without an id
        // still opens in its editor after it is created.
        return RedirectToAction(nameof(AiKnowledgeGuidelines), new { edit = result.Id });
      });
    }

    [HttpPost("ai/knowledge-guidelines/delete")]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> DeleteAiKnowledgeGuideline(Guid id, long revision, CancellationToken cancellationToken)
    {
      return await DoCallExceptionWrapped(async () =>
      {
        // The revision is sent along with the id so the service can report a conflict when the
        // stored guideline has changed since the page was loaded.
        var result = await _aiKnowledgeGuidelineAdminService.DeleteAsync(id, revision, User.Identity?.Name, cancellationToken);
        if (!result.IsSuccess)
        {
          ToastNotification.Error(KnowledgeGuidelineError(result.Code));
          // Only on a "conflict" code is the editor for that guideline reopened; for "not_found"
          // or any other code the plain list is shown, because null route values add nothing to
          // the URL.
          return RedirectToAction(nameof(AiKnowledgeGuidelines), result.Code == "conflict" ? new { edit = id } : null);
        }

        ToastNotification.Erfolg(ProjectAiKnowledgeGuidelineLocalization.Deleted);
        return RedirectToAction(nameof(AiKnowledgeGuidelines));
      });
    }

    /// <summary>
    /// Guid.Empty marks a guideline that has not been saved yet. Example: Guid.Empty redirects with
    /// createNew=true, while any other id redirects with edit set to that id, reopening the same
    /// editor.
    /// </summary>
    private IActionResult RedirectToKnowledgeGuidelines(Guid id)
    {
      return id == Guid.Empty
        ? RedirectToAction(nameof(AiKnowledgeGuidelines), new { createNew = true })
        : RedirectToAction(nameof(AiKnowledgeGuidelines), new { edit = id });
    }

    /// <summary>
    /// Maps service result codes to localized texts. "conflict" gives RevisionConflict, "not_found"
    /// gives NotFound, and any other value, null included, falls through to Invalid.
    /// </summary>
    private static string KnowledgeGuidelineError(string code) => code switch
    {
      "conflict" => ProjectAiKnowledgeGuidelineLocalization.RevisionConflict,
      "not_found" => ProjectAiKnowledgeGuidelineLocalization.NotFound,
      _ => ProjectAiKnowledgeGuidelineLocalization.Invalid
    };

    /// <summary>
    /// Zeigt einen Provider als geschützte Verbindungseinheit.
    /// </summary>
    [HttpGet("ai/connection")]
    public async Task<IActionResult> AiProviderConnection(
      string? connectionId,
      CancellationToken cancellationToken)
    {
      return await DoCallExceptionWrapped(async () =>
      {
        // A missing or blank id goes back to the overview without calling the service.
        if (string.IsNullOrWhiteSpace(connectionId))
        {
          return RedirectToAction(nameof(Ai));
        }

        try
        {
          // An unknown id raises KeyNotFoundException; its message is shown as a warning and the
          // user is sent back to the overview.
          var model = await _aiAdminService.GetProviderConnectionEditModelAsync(
            connectionId,
            cancellationToken);
          return View("~/Areas/Admin/Views/Home/AiProviderConnection.cshtml", model);
        }
        catch (KeyNotFoundException exception)
        {
          AdminControllerExceptionDiagnostics.LogHandledAiException(
            abus,
            exception,
            nameof(AdminController),
            nameof(AiProviderConnection));
          ToastNotification.Warn(exception.Message);
          return RedirectToAction(nameof(Ai));
        }
      });
    }

    /// <summary>
    /// Speichert eine Provider-Verbindungseinheit ohne Secret-Wertrückgabe.
    /// </summary>
    [HttpPost("ai/connection")]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> SaveAiProviderConnection(
      AdminAiProviderConnectionEditViewModel model,
      CancellationToken cancellationToken)
    {
      return await DoCallExceptionWrapped(async () =>
      {
        // Invalid input re-renders the connection view with the posted model. After the service
        // rejects the input, the same view is shown again with the exception message added as a
        // model-level error.
        if (!ModelState.IsValid)
        {
          return View("~/Areas/Admin/Views/Home/AiProviderConnection.cshtml", model);
        }

        try
        {
          await _aiAdminService.SaveProviderConnectionAsync(
            model,
            User.Identity?.Name,
            cancellationToken);
          ToastNotification.Erfolg(AiProviderSetupLocalization.ConnectionSaved);
          return RedirectToAction(nameof(Ai));
        }
        catch (Exception exception) when (exception is ArgumentException or KeyNotFoundException)
        {
          AdminControllerExceptionDiagnostics.LogHandledAiException(
            abus,
            exception,
            nameof(AdminController),
            nameof(SaveAiProviderConnection));
          ModelState.AddModelError(string.Empty, exception.Message);
          return View("~/Areas/Admin/Views/Home/AiProviderConnection.cshtml", model);
        }
      });
    }

    /// <summary>
    /// Ersetzt das Connection-Secret ohne Rückgabe des Secret-Werts.
    /// </summary>
    [HttpPost("ai/connection/secret")]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> ReplaceAiProviderConnectionSecret(
      string connectionId,
      string? secretValue,
      bool externalEgressConsent,
      CancellationToken cancellationToken)
    {
      return await DoCallExceptionWrapped(async () =>
      {
        try
        {
          // Failures of the three listed types become a warning toast; in every case, success or
          // handled failure, the user returns to the same connection page.
          await _aiAdminService.ReplaceProviderConnectionSecretAsync(
            connectionId,
            secretValue,
            externalEgressConsent,
            User.Identity?.Name,
            cancellationToken);
          ToastNotification.Erfolg(AiProviderSetupLocalization.SecretReplaced);
        }
        catch (Exception exception) when (exception is ArgumentException or KeyNotFoundException or OpenRouterDiscoveryException)
        {
          AdminControllerExceptionDiagnostics.LogHandledAiException(
            abus,
            exception,
            nameof(AdminController),
            nameof(ReplaceAiProviderConnectionSecret));
          ToastNotification.Warn(exception.Message);
        }

        // An anonymous object with connectionId carries the id as a query value back to
        // AiProviderConnection.
        return RedirectToAction(nameof(AiProviderConnection), new { connectionId });
      });
    }

    /// <summary>
    /// Prüft ein validiertes Modellprofil ohne Secret-Wertrückgabe.
    /// </summary>
    [HttpPost("ai/connection/probe")]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> ProbeAiProviderConnection(
      string connectionId,
      CancellationToken cancellationToken)
    {
      return await DoCallExceptionWrapped(async () =>
      {
        // The AI section of the business-logic settings is passed to the probe. The outcome
        // decides only the kind of toast, and no exception is caught here, so failures are left to
        // the wrapper.
        var outcome = await _aiAdminService.ProbeProviderConnectionAsync(
          connectionId,
          AppSettings.BusinessLogic.AI,
          User.Identity?.Name,
          cancellationToken);
        if (outcome.IsSuccess)
        {
          ToastNotification.Erfolg(outcome.Message);
        }
        else
        {
          ToastNotification.Warn(outcome.Message);
        }

        return RedirectToAction(nameof(AiProviderConnection), new { connectionId });
      });
    }

    /// <summary>
    /// Löscht den lokalen Provider-Verbindungsdatensatz; Secret-Werte bleiben verborgen.
    /// </summary>
    [HttpPost("ai/connection/delete")]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> DeleteAiProviderConnection(
      string connectionId,
      CancellationToken cancellationToken)
    {
      return await DoCallExceptionWrapped(async () =>
      {
        // Any failure of the delete is left to the wrapper; after success the connection page no
        // longer applies, so the redirect goes to the AI overview.
        await _aiAdminService.DeleteProviderConnectionAsync(
          connectionId,
          User.Identity?.Name,
          cancellationToken);
        ToastNotification.Erfolg(AiProviderSetupLocalization.ConnectionDeleted);
        return RedirectToAction(nameof(Ai));
      });
    }

    /// <summary>
    /// Zeigt die geführte Provider- und Profil-Einrichtungsstrecke.
    /// </summary>
    [HttpGet("ai/setup")]
    public async Task<IActionResult> AiProviderSetup(
      AiProviderKind? providerKind,
      CancellationToken cancellationToken)
    {
      return await DoCallExceptionWrapped(async () =>
      {
        // A null providerKind is passed through, leaving the choice of the initial setup state to
        // the service.
        var model = await _aiAdminService.GetProviderSetupModelAsync(
          providerKind,
          cancellationToken);
        return View("~/Areas/Admin/Views/Home/AiProviderSetup.cshtml", model);
      });
    }

    /// <summary>
    /// Ruft die echten provider-eigenen Modellmetadaten ab.
    /// </summary>
    [HttpPost("ai/setup/discover")]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> DiscoverAiProviderModels(
      AdminAiProviderDiscoverRequest model,
      CancellationToken cancellationToken)
    {
      // This action returns JSON for a script caller and is not run through
      // DoCallExceptionWrapped. Invalid input becomes a 400 with a localized message, and
      // exceptions outside the three caught types propagate unchanged.
      if (!ModelState.IsValid)
      {
        return BadRequest(new { message = AiProviderSetupLocalization.IncompleteDiscoveryRequest });
      }

      try
      {
        var result = await _aiAdminService.DiscoverProviderModelsAsync(model, cancellationToken);
        // Only the listed fields of each model are projected into the response, and the two
        // capability flags are flattened to top-level members of each item.
        return Json(new
        {
          result.RecommendedModelId,
          result.RetrievedUtc,
          models = result.Models.Select(item => new
          {
            item.ModelId,
            item.DisplayName,
            item.Description,
            item.ContextLength,
            item.MaximumOutputTokens,
            item.PromptPricePerMillion,
            item.CompletionPricePerMillion,
            item.InputModalities,
            item.Capabilities.SupportsToolCalling,
            item.Capabilities.SupportsReasoningEffort
          })
        });
      }
      catch (AiProviderDiscoveryException exception)
      {
        AdminControllerExceptionDiagnostics.LogHandledAiException(
          abus,
          exception,
          nameof(AdminController),
          nameof(DiscoverAiProviderModels));
        // The caller receives the exception's Error value as a string in reason next to the
        // message, which lets a script tell kinds of discovery failure apart.
        return BadRequest(new { reason = exception.Error.ToString(), message = exception.Message });
      }
      catch (OpenRouterDiscoveryException exception)
      {
        AdminControllerExceptionDiagnostics.LogHandledAiException(
          abus,
          exception,
          nameof(AdminController),
          nameof(DiscoverAiProviderModels));
        return BadRequest(new { reason = exception.Error.ToString(), message = exception.Message });
      }
      catch (ArgumentException exception)
      {
        AdminControllerExceptionDiagnostics.LogHandledAiException(
          abus,
          exception,
          nameof(AdminController),
          nameof(DiscoverAiProviderModels));
        // Argument errors carry no Error value, so only message is returned.
        return BadRequest(new { message = exception.Message });
      }
    }

    /// <summary>
    /// Speichert die Provider-Setup-Koordinate.
    /// </summary>
    [HttpPost("ai/setup")]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> SaveAiProviderSetup(
      AdminAiProviderSetupViewModel model,
      CancellationToken cancellationToken)
    {
      return await DoCallExceptionWrapped(async () =>
      {
        // The setup view is always rebuilt from the service for the posted ProviderKind instead of
        // reusing the posted model; the lambda runs only on the two error paths, so a successful
        // save never loads it.
        var redisplay = async () => View(
          "~/Areas/Admin/Views/Home/AiProviderSetup.cshtml",
          await _aiAdminService.GetProviderSetupModelAsync(model.ProviderKind, cancellationToken));

        if (!ModelState.IsValid)
        {
          return await redisplay();
        }

        try
        {
          await _aiAdminService.SetupProviderAsync(
            model,
            AppSettings.BusinessLogic.AI,
            User.Identity?.Name,
            cancellationToken);
          ToastNotification.Erfolg(AiProviderSetupLocalization.Saved);

          // After saving, OpenRouter returns to the AI overview, while every other provider kind
          // returns to setup for the same kind.
          return model.ProviderKind == AiProviderKind.OpenRouter
            ? RedirectToAction(nameof(Ai))
            : RedirectToAction(nameof(AiProviderSetup), new { providerKind = model.ProviderKind });
        }
        catch (Exception exception) when (exception is ArgumentException or KeyNotFoundException)
        {
          AdminControllerExceptionDiagnostics.LogHandledAiException(
            abus,
            exception,
            nameof(AdminController),
            nameof(SaveAiProviderSetup));
          // The service's message becomes a model-level error that the rebuilt setup view shows.
          ModelState.AddModelError(string.Empty, exception.Message);
          return await redisplay();
        }
      });
    }

    /// <summary>
    /// Setzt ein geschütztes Profil-Secret, ohne einen Secret-Wert ins Frontend zu geben.
    /// </summary>
    [HttpPost("ai/profile/secret/set")]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> SetAiProfileSecret(
      AdminAiSecretEditViewModel model,
      CancellationToken cancellationToken)
    {
      return await DoCallExceptionWrapped(async () =>
      {
        try
        {
          // Three exception types are turned into a warning toast here, among them
          // InvalidOperationException; the secret value itself is not placed in any toast or
          // redirect.
          await _aiAdminService.SetProtectedSecretAsync(
            model,
            User.Identity?.Name,
            cancellationToken);
          ToastNotification.Erfolg("Provider-Secret wurde gesetzt.");
        }
        catch (Exception exception) when (exception is ArgumentException or InvalidOperationException or KeyNotFoundException)
        {
          AdminControllerExceptionDiagnostics.LogHandledAiException(
            abus,
            exception,
            nameof(AdminController),
            nameof(SetAiProfileSecret));
          ToastNotification.Warn(exception.Message);
        }

        // Both outcomes redirect to AiProfile for the posted ProfileId, so the user stays on that
        // profile.
        return RedirectToAction(nameof(AiProfile), new { profileId = model.ProfileId });
      });
    }

    /// <summary>
    /// Löscht ein geschütztes Profil-Secret, ohne dessen Wert anzuzeigen.
    /// </summary>
    [HttpPost("ai/profile/secret/delete")]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> DeleteAiProfileSecret(
      string profileId,
      CancellationToken cancellationToken)
    {
      return await DoCallExceptionWrapped(async () =>
      {
        try
        {
          // Unlike setting a secret, ArgumentException is not handled here and would reach the
          // wrapper.
          await _aiAdminService.DeleteProtectedSecretAsync(
            profileId,
            User.Identity?.Name,
            cancellationToken);
          ToastNotification.Erfolg("Provider-Secret wurde gelöscht.");
        }
        catch (Exception exception) when (exception is InvalidOperationException or KeyNotFoundException)
        {
          AdminControllerExceptionDiagnostics.LogHandledAiException(
            abus,
            exception,
            nameof(AdminController),
            nameof(DeleteAiProfileSecret));
          ToastNotification.Warn(exception.Message);
        }

        return RedirectToAction(nameof(AiProfile), new { profileId });
      });
    }

    /// <summary>
    /// Führt eine Admin-gesteuerte Memory- und Zertifizierungsprüfung aus.
    /// </summary>
    [HttpPost("ai/profile/probe")]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> ProbeAiProfile(
      string profileId,
      CancellationToken cancellationToken)
    {
      return await DoCallExceptionWrapped(async () =>
      {
        try
        {
          // A successful or unsuccessful outcome only changes the toast type; an unknown profile
          // raises KeyNotFoundException, which becomes a warning.
          var outcome = await _aiAdminService.ProbeProfileAsync(
            profileId,
            AppSettings.BusinessLogic.AI,
            User.Identity?.Name,
            cancellationToken);
          if (outcome.IsSuccess)
          {
            ToastNotification.Erfolg(outcome.Message);
          }
          else
          {
            ToastNotification.Warn(outcome.Message);
          }
        }
        catch (KeyNotFoundException exception)
        {
          AdminControllerExceptionDiagnostics.LogHandledAiException(
            abus,
            exception,
            nameof(AdminController),
            nameof(ProbeAiProfile));
          ToastNotification.Warn(exception.Message);
        }

        // Unlike the secret actions, the probe returns to the AI overview, not to the profile
        // page.
        return RedirectToAction(nameof(Ai));
      });
    }

    /// <summary>
    /// Zeigt die aktiven und gesperrten Setup-Vorlagen für Produktreitern.
    /// </summary>
    [HttpGet("ai/templates")]
    public async Task<IActionResult> AiSetupTemplates(CancellationToken cancellationToken)
    {
      return await DoCallExceptionWrapped(async () =>
      {
        var model = await _aiAdminService.GetSetupTemplatesAsync(cancellationToken);
        return View("~/Areas/Admin/Views/Home/AiSetupTemplates.cshtml", model);
      });
    }

    /// <summary>
    /// Zeigt eine Setup-Vorlage zur Bearbeitung.
    /// </summary>
    [HttpGet("ai/template")]
    public async Task<IActionResult> AiSetupTemplate(
      Guid? templateId,
      string? sourceTemplateKey,
      CancellationToken cancellationToken)
    {
      return await DoCallExceptionWrapped(async () =>
      {
        try
        {
          // Both parameters may be null and are passed through as received; an unknown template
          // raises KeyNotFoundException, which sends the user back to the template list.
          var model = await _aiAdminService.GetSetupTemplateEditModelAsync(
            templateId,
            sourceTemplateKey,
            cancellationToken);
          return View("~/Areas/Admin/Views/Home/AiSetupTemplate.cshtml", model);
        }
        catch (KeyNotFoundException exception)
        {
          AdminControllerExceptionDiagnostics.LogHandledAiException(
            abus,
            exception,
            nameof(AdminController),
            nameof(AiSetupTemplate));
          ToastNotification.Warn(exception.Message);
          return RedirectToAction(nameof(AiSetupTemplates));
        }
      });
    }

    #endregion

  }

}
