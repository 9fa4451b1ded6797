/*
 * Rejects an AI governance policy by throwing ArgumentException before it is stored or used to
 * compute consumption. The scope must be a defined kind with a non-blank reference of at most 300
 * characters. Every numeric limit that is set must be above zero, a warning threshold may not
 * exceed its hard limit, and a cost limit needs a currency. Unset (null) limits are skipped by
 * every check, so a policy with no limits passes. The generic helpers accept any nullable
 * comparable struct, so int, long and decimal limits share one rule.
 */
using System;

namespace SybeNix.WebMvcApplication.Code.AI.Governance
{
	/// <summary>
	/// Prüft konservatives Policy-Dokument und Grenzen.
	/// </summary>
	public static class AiGovernancePolicyValidator
	{
		/// <summary>
		/// Method Validate.
		/// </summary>
		public static void Validate(AiGovernancePolicy policy)
		{
			ArgumentNullException.ThrowIfNull(policy);
			if (!Enum.IsDefined(policy.ScopeKind) || string.IsNullOrWhiteSpace(policy.ScopeReference) || policy.ScopeReference.Length > 300) throw new ArgumentException("Der Gültigkeitsbereich des KI-Limits ist ungültig.", nameof(policy));
			// The installation scope accepts only the exact, case-sensitive reference
			// "installation", the same literal GetApplicableAsync looks for.
			if (policy.ScopeKind == AiGovernanceScopeKind.Installation && !string.Equals(policy.ScopeReference, "installation", StringComparison.Ordinal)) throw new ArgumentException("Das installationsweite KI-Limit besitzt eine ungültige Referenz.", nameof(policy));
			EnsurePositive(policy.MaximumRequestsPerMinute, nameof(policy.MaximumRequestsPerMinute));
			EnsurePositive(policy.MaximumConcurrentExecutions, nameof(policy.MaximumConcurrentExecutions));
			EnsurePositive(policy.MaximumInputCharacters, nameof(policy.MaximumInputCharacters));
			EnsurePositive(policy.MaximumRequestBytes, nameof(policy.MaximumRequestBytes));
			EnsurePositive(policy.MaximumOutputTokens, nameof(policy.MaximumOutputTokens));
			EnsurePositive(policy.MonthlyTokenWarningLimit, nameof(policy.MonthlyTokenWarningLimit));
			EnsurePositive(policy.MonthlyTokenHardLimit, nameof(policy.MonthlyTokenHardLimit));
			EnsurePositive(policy.MonthlyCostWarningLimit, nameof(policy.MonthlyCostWarningLimit));
			EnsurePositive(policy.MonthlyCostHardLimit, nameof(policy.MonthlyCostHardLimit));
			// Order is checked only when both values are set, and equal values pass: warning 1000
			// with hard 800 throws, while 1000 with 1000 does not.
			EnsureOrder(policy.MonthlyTokenWarningLimit, policy.MonthlyTokenHardLimit, "Token");
			EnsureOrder(policy.MonthlyCostWarningLimit, policy.MonthlyCostHardLimit, "Kosten");
			// One cost limit on either side is enough to require a currency of 1 to 20 characters,
			// even if the other cost limit is null.
			var hasCostLimit = policy.MonthlyCostWarningLimit is not null || policy.MonthlyCostHardLimit is not null;
			if (hasCostLimit && (string.IsNullOrWhiteSpace(policy.CostCurrency) || policy.CostCurrency.Length > 20)) throw new ArgumentException("Für ein Kostenlimit muss eine Währung angegeben werden.", nameof(policy));
		}

		private static void EnsurePositive<T>(T? value, string name) where T : struct, IComparable<T>
		{
			// CompareTo(default) compares against the zero of T (0, 0L or 0m), so 0 and -5 throw
			// while null passes. The limit name goes into the message, not into ParamName.
			if (value is { } actual && actual.CompareTo(default) <= 0) throw new ArgumentException($"Das KI-Limit {name} muss positiv sein.");
		}

		private static void EnsureOrder<T>(T? warning, T? hard, string name) where T : struct, IComparable<T>
		{
			if (warning is { } warningValue && hard is { } hardValue && warningValue.CompareTo(hardValue) > 0) throw new ArgumentException($"Die Warnschwelle für {name} darf das Hard-Limit nicht überschreiten.");
		}
	}
}
