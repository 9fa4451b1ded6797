/*
 * Immutable list row for one glossary entry, with its alias mapping, kind, locale, version and
 * status flags.
 */
using System;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Glossary;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;

public sealed record ProjectGlossaryListItemViewModel(
	Guid Id,
	string Alias,
	string CanonicalTerm,
	ProjectGlossaryTermKind Kind,
	string Locale,
	int ContentVersion,
	bool IsActive,
	bool HasConflict);
