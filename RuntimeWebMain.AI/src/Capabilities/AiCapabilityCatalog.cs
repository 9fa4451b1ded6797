
/*
 * Builds one fixed, ordered catalog of AI capability definitions and answers lookups over it.
 * Entries come from the Read, Write and Workbench helpers, from direct constructor calls, and from
 * `with` copies that narrow the surfaces to Mcp or set the administrator flag. Private group
 * methods each return an array of related entries, and these arrays are spread in after the inline
 * entries. Some groups generate entries from id lists held on other capability classes and derive
 * each operation from the id. Everything is built once into a static readonly array. GetAll
 * returns that array, GetAvailable filters it through each entry's IsAvailableOn, and Get finds an
 * entry by id without regard to case.
 */
namespace RuntimeWebMain.AI.Capabilities;

/// <summary>
/// The class has no instance state. Its only data is the Definitions array, and every group method
/// runs while that array is initialized. An exception thrown by any helper or group method during
/// that step reaches the first caller as a TypeInitializationException. After that failure, later
/// calls cannot use the class either. Because the catalog is never rebuilt, adding a capability
/// means adding a call here, either inline or inside a group method that is spread into
/// Definitions.
/// </summary>
public static class AiCapabilityCatalog
{
    /// <summary>
    /// This version is stamped onto every entry built through Read, Write and Workbench, and onto
    /// the entries built with `new` that pass ContractVersion. Because it is a `const`, other
    /// assemblies that read it keep the value they were compiled against until they are rebuilt.
    /// </summary>
    public const int ContractVersion = 1;

    /// <summary>
    /// The catalog order is the public order: GetAll and GetAvailable return entries in this order,
    /// and Get returns the first entry whose id matches. If two entries ever share an id (compared
    /// without regard to case), only the earlier one can be found through Get. The spread groups
    /// below are added in the order listed, after the inline entries.
    /// </summary>
    private static readonly AiCapabilityDefinition[] Definitions =
    [
        Read("project.knowledge.query", "project.knowledge", "query", "project-data", AiCapabilitySurface.WebChat | AiCapabilitySurface.Mcp),
        Read("project.knowledge.content-search", "project.knowledge", "content-search", "attachment", AiCapabilitySurface.WebChat | AiCapabilitySurface.Mcp),
        Read("project.test-library.export", "project.test-library", "export", "test-library", AiCapabilitySurface.Mcp),
        Workbench("project.ai-workbench.requirement-review.prepare", "review", "requirement"),
        Workbench("project.ai-workbench.test-case-review.prepare", "review", "test-case"),
        Workbench("project.ai-workbench.test-generation.prepare", "generate", "test-case"),
        Workbench("project.ai-workbench.test-design.prepare", "design", "test-case"),
        Workbench("project.ai-workbench.test-selection.prepare", "select", "planned-test-case"),
        Workbench("project.ai-workbench.test-planning.prepare", "plan", "test-plan"),
        Read("project.quality-lens.read", "project.quality-lens", "read-refresh", "quality-lens", AiCapabilitySurface.WebChat | AiCapabilitySurface.Mcp),
        Read("project.ai-investigation.run", "project.ai-investigation", "plan-run", "investigation", AiCapabilitySurface.WebChat | AiCapabilitySurface.Mcp),
        Read("project.glossary.read", "project.glossary", "list-resolve", "project-glossary-entry", AiCapabilitySurface.WebChat | AiCapabilitySurface.Mcp),
        Write("project.quality-lens.create", "project.quality-lens", "create", "quality-lens", AiActionRiskClass.NonDestructiveWrite,
            AiCapabilityImplementationStatus.Available),
        Write("project.quality-lens.update", "project.quality-lens", "update", "quality-lens", AiActionRiskClass.NonDestructiveWrite,
            AiCapabilityImplementationStatus.Available),
        Write("project.quality-lens.delete", "project.quality-lens", "delete", "quality-lens", AiActionRiskClass.DestructiveWrite,
            AiCapabilityImplementationStatus.Available),
        Write("project.glossary.create", "project.glossary", "create", "project-glossary-entry", AiActionRiskClass.NonDestructiveWrite,
            AiCapabilityImplementationStatus.Available),
        Write("project.glossary.update", "project.glossary", "update", "project-glossary-entry", AiActionRiskClass.NonDestructiveWrite,
            AiCapabilityImplementationStatus.Available),
        Write("project.glossary.delete", "project.glossary", "delete", "project-glossary-entry", AiActionRiskClass.DestructiveWrite,
            AiCapabilityImplementationStatus.Available),
        Write("project.glossary.import", "project.glossary", "import", "project-glossary", AiActionRiskClass.NonDestructiveWrite,
            AiCapabilityImplementationStatus.Available),
        new("project.test-library.retest", 1, "project.test-library", "retest", "test-run",
            AiCapabilityAccessMode.Write, AiActionRiskClass.StructuralWrite, AiCapabilitySurface.Mcp, AiCapabilitySurface.Mcp,
            AiCapabilityImplementationStatus.Available, true, false),
        new("project.test-library.automation-draft.create", 1, "project.test-library", "automation-draft", "test-case",
            AiCapabilityAccessMode.Draft, AiActionRiskClass.DraftOnly, AiCapabilitySurface.Mcp, AiCapabilitySurface.Mcp,
            AiCapabilityImplementationStatus.Available, true, false),
        Read("project.test-library.similar-cases.read", "project.test-library", "similar-cases", "test-case", AiCapabilitySurface.Mcp),
        new("project.test-library.quick-capture", 1, "project.test-library", "quick-capture", "test-case",
            AiCapabilityAccessMode.Write, AiActionRiskClass.StructuralWrite, AiCapabilitySurface.Mcp, AiCapabilitySurface.Mcp,
            AiCapabilityImplementationStatus.Available, true, false),
        new("project.test-library.merge-cases", 1, "project.test-library", "merge-cases", "test-case",
            AiCapabilityAccessMode.Write, AiActionRiskClass.StructuralWrite, AiCapabilitySurface.Mcp, AiCapabilitySurface.Mcp,
            AiCapabilityImplementationStatus.Available, true, false),
        new("project.test-library.bulk-update", 1, "project.test-library", "bulk-update", "test-case",
            AiCapabilityAccessMode.Write, AiActionRiskClass.StructuralWrite, AiCapabilitySurface.Mcp, AiCapabilitySurface.Mcp,
            AiCapabilityImplementationStatus.Available, true, false),
        Write("project.test-unit.create", "project.test-library", "create", "test-unit", AiActionRiskClass.NonDestructiveWrite,
            AiCapabilityImplementationStatus.Available),
        Write("project.test-unit.update", "project.test-library", "update", "test-unit", AiActionRiskClass.NonDestructiveWrite,
            AiCapabilityImplementationStatus.Available),
        Write("project.test-unit.delete", "project.test-library", "delete", "test-unit", AiActionRiskClass.DestructiveWrite,
            AiCapabilityImplementationStatus.Available),
        Write("project.test-unit.copy", "project.test-library", "copy", "test-unit", AiActionRiskClass.StructuralWrite,
            AiCapabilityImplementationStatus.Available),
        Write("project.test-unit.move", "project.test-library", "move", "test-unit", AiActionRiskClass.StructuralWrite,
            AiCapabilityImplementationStatus.Available),
        Write("project.test-unit.reorder", "project.test-library", "reorder", "test-unit", AiActionRiskClass.StructuralWrite,
            AiCapabilityImplementationStatus.Available),
        Write("project.test-case.create", "project.test-library", "create", "test-case", AiActionRiskClass.NonDestructiveWrite,
            AiCapabilityImplementationStatus.Available),
        Write("project.test-case.update", "project.test-library", "update", "test-case", AiActionRiskClass.NonDestructiveWrite,
            AiCapabilityImplementationStatus.Available),
        Write("project.test-case.delete", "project.test-library", "delete", "test-case", AiActionRiskClass.DestructiveWrite,
            AiCapabilityImplementationStatus.Available),
        Write("project.test-case.copy", "project.test-library", "copy", "test-case", AiActionRiskClass.StructuralWrite,
            AiCapabilityImplementationStatus.Available),
        Write("project.test-case.move", "project.test-library", "move", "test-case", AiActionRiskClass.StructuralWrite,
            AiCapabilityImplementationStatus.Available),
        Write("project.test-case.reorder", "project.test-library", "reorder", "test-case", AiActionRiskClass.StructuralWrite,
            AiCapabilityImplementationStatus.Available),
        Write("project.test-case.variants.replace", "project.test-library", "replace", "test-case-variant",
            AiActionRiskClass.DestructiveWrite, AiCapabilityImplementationStatus.Available),
        Write("project.test-case.variant-texts.update", "project.test-library", "update-texts", "test-case-variant",
            AiActionRiskClass.NonDestructiveWrite, AiCapabilityImplementationStatus.Available),
        Write("project.test-case.quick-rows.replace", "project.test-library", "replace", "quick-row", AiActionRiskClass.DestructiveWrite,
            AiCapabilityImplementationStatus.Available),
        Write("project.test-library.promoted-attributes.update", "project.test-library", "update-promoted-attributes", "custom-attribute",
            AiActionRiskClass.NonDestructiveWrite, AiCapabilityImplementationStatus.Available),
        Write("project.test-library.object-attributes.apply", "project.test-library", "apply-object-attributes", "custom-attribute",
            AiActionRiskClass.DestructiveWrite, AiCapabilityImplementationStatus.Available),
        Write("project.test-library.import-from-project", "project.test-library", "import-from-project", "test-library-import",
            AiActionRiskClass.StructuralWrite, AiCapabilityImplementationStatus.Available),
        Write("project.test-case.requirement-link.create", "project.test-library", "link-requirement", "requirement-link",
            AiActionRiskClass.StructuralWrite, AiCapabilityImplementationStatus.Available),
        Write("project.test-case.requirement-link.delete", "project.test-library", "unlink-requirement", "requirement-link",
            AiActionRiskClass.DestructiveWrite, AiCapabilityImplementationStatus.Available),
        Read("project.my-work.read", "project.my-work", "read", "my-work", AiCapabilitySurface.Mcp),
        Read("project.test-execution.prerequisites.read", "project.test-execution", "read-prerequisites",
            "planned-test-case-variant", AiCapabilitySurface.Mcp),
        Write("project.test-case.dependency.set-rule", "project.test-library", "set-rule", "test-case-dependency",
            AiActionRiskClass.StructuralWrite, AiCapabilityImplementationStatus.Available) with
        {
            Surfaces = AiCapabilitySurface.Mcp,
            AvailableSurfaces = AiCapabilitySurface.Mcp
        },
        Write("project.test-case.dependency.create", "project.test-library", "link-dependency", "test-case-dependency",
            AiActionRiskClass.StructuralWrite, AiCapabilityImplementationStatus.Available),
        Write("project.test-case.dependency.reorder", "project.test-library", "reorder-dependency", "test-case-dependency",
            AiActionRiskClass.StructuralWrite, AiCapabilityImplementationStatus.Available),
        Write("project.test-case.dependency.delete", "project.test-library", "unlink-dependency", "test-case-dependency",
            AiActionRiskClass.DestructiveWrite, AiCapabilityImplementationStatus.Available),
        Write("project.test-case.attachment.upload", "project.test-library", "upload", "attachment",
            AiActionRiskClass.NonDestructiveWrite, AiCapabilityImplementationStatus.Available),
        Write("project.test-case.attachment.update", "project.test-library", "update", "attachment",
            AiActionRiskClass.NonDestructiveWrite, AiCapabilityImplementationStatus.Available),
        Write("project.test-case.attachment.delete", "project.test-library", "delete", "attachment",
            AiActionRiskClass.DestructiveWrite, AiCapabilityImplementationStatus.Available),
        .. RequirementDefinitions(),
        .. TestPlanningStructureDefinitions(),
        .. PlanningTreeDefinitions(),
        .. TestEnvironmentDefinitions(),
        .. PlannedTestContentDefinitions(),
        .. TestRunDefinitions(),
        .. TeamQueryViewDefinitions(),
        .. ReviewDefinitions(),
        .. ReleaseContextDefinitions(),
        .. VendorMigrationDefinitions(),
        .. PortableArchiveDefinitions(),
        .. AutomationImportDefinitions(),
        .. CiIntegrationDefinitions(),
        .. ChangeIntelligenceDefinitions(),
        .. KnowledgeGuidelineDefinitions(),
        .. ReusableTestStepDefinitions(),
        .. TestCaseVersionDefinitions(),
        .. TestDataMatrixDefinitions(),
        .. TestDataSetDefinitions(),
        .. LibraryBaselineDefinitions(),
        .. ChangeImpactDefinitions(),
        .. TestSelectionDefinitions(),
        .. ProjectStandardsDefinitions(),
        .. DefectLinkDefinitions(),
        .. DefectWorkflowDefinitions(),
        .. PlanningAttachmentDefinitions(),
        .. ReleaseReviewDefinitions(),
        .. ReleaseEvidenceDefinitions(),
        .. ExploratoryTestingDefinitions(),
        .. AcceptanceInvitationDefinitions(),
        .. QualityReportDefinitions(),
        .. TrashDefinitions(),
        .. CommentDefinitions(),
        .. NotificationDefinitions(),
        .. ResultFeedbackDefinitions(),
        .. LdapRoleRuleDefinitions(),
        .. ProjectUserDefinitions(),
        .. ObjectPermissionDefinitions(),
        .. ProjectSettingsDefinitions(),
        .. ProjectUserGroupDefinitions()
    ];

    /// <summary>
    /// revoke is narrowed to Mcp only. Without the `with` block, Write would also offer it on
    /// WebChat.
    /// </summary>
    private static AiCapabilityDefinition[] AcceptanceInvitationDefinitions() => [
        Read("project.release-review.invitation-read", "project.release-review", "invitation-read",
            "release-acceptance-invitation", AiCapabilitySurface.Mcp),
        Write("project.release-review.invitation-revoke", "project.release-review", "invitation-revoke",
            "release-acceptance-invitation", AiActionRiskClass.StructuralWrite,
            AiCapabilityImplementationStatus.Available, requiresAdministrator: false) with
        {
            Surfaces = AiCapabilitySurface.Mcp,
            AvailableSurfaces = AiCapabilitySurface.Mcp
        }
    ];

    /// <summary>
    /// commit and project-mapping both override Write's WebChat and Mcp pair down to Mcp, matching
    /// the reads in this group.
    /// </summary>
    private static AiCapabilityDefinition[] AutomationImportDefinitions() => [
        Read("project.automation-import.read", "project.automation-import", "read", "test-run", AiCapabilitySurface.Mcp),
        Read("project.automation-import.inbox", "project.automation-import", "inbox", "project",
            AiCapabilitySurface.Mcp),
        Read("project.automation-import.preview", "project.automation-import", "preview", "test-run",
            AiCapabilitySurface.Mcp),
        Write("project.automation-import.commit", "project.automation-import", "commit", "test-run",
            AiActionRiskClass.NonDestructiveWrite, AiCapabilityImplementationStatus.Available,
            requiresAdministrator: false) with
        {
            Surfaces = AiCapabilitySurface.Mcp,
            AvailableSurfaces = AiCapabilitySurface.Mcp
        },
        Write("project.automation-import.project-mapping", "project.automation-import", "project-mapping", "test-run",
            AiActionRiskClass.NonDestructiveWrite, AiCapabilityImplementationStatus.Available,
            requiresAdministrator: false) with
        {
            Surfaces = AiCapabilitySurface.Mcp,
            AvailableSurfaces = AiCapabilitySurface.Mcp
        }
    ];

    /// <summary>
    /// A single Mcp-only read. It is kept as its own group so that its place in the catalog order
    /// is explicit.
    /// </summary>
    private static AiCapabilityDefinition[] ChangeImpactDefinitions() =>
    [
        Read("project.change-impact.read", "project.change-impact", "read", "change-impact", AiCapabilitySurface.Mcp)
    ];

    /// <summary>
    /// These writes keep Write's default pair of surfaces, WebChat and Mcp. Creating and updating
    /// are non-destructive, while deleting is destructive for both manifests and mappings.
    /// </summary>
    private static AiCapabilityDefinition[] ChangeIntelligenceDefinitions() => [
        Write("project.change-manifest.create", "project.change-intelligence", "create", "change-manifest",
            AiActionRiskClass.NonDestructiveWrite, AiCapabilityImplementationStatus.Available, false),
        Write("project.change-manifest.update", "project.change-intelligence", "update", "change-manifest",
            AiActionRiskClass.NonDestructiveWrite, AiCapabilityImplementationStatus.Available, false),
        Write("project.change-manifest.delete", "project.change-intelligence", "delete", "change-manifest",
            AiActionRiskClass.DestructiveWrite, AiCapabilityImplementationStatus.Available, false),
        Write("project.change-mapping.create", "project.change-intelligence", "create", "change-mapping",
            AiActionRiskClass.NonDestructiveWrite, AiCapabilityImplementationStatus.Available, false),
        Write("project.change-mapping.update", "project.change-intelligence", "update", "change-mapping",
            AiActionRiskClass.NonDestructiveWrite, AiCapabilityImplementationStatus.Available, false),
        Write("project.change-mapping.delete", "project.change-intelligence", "delete", "change-mapping",
            AiActionRiskClass.DestructiveWrite, AiCapabilityImplementationStatus.Available, false)
    ];

    /// <summary>
    /// Returns nine entries: three Mcp-only reads, then six writes generated from the word list.
    /// Each word is used unchanged as the operation and appended to "project.ci." to form the id.
    /// For example, "repreview" yields the id "project.ci.repreview" with domain project.ci, entity
    /// type test-run, the NonDestructiveWrite risk class, and no administrator requirement. The
    /// order of the words fixes the catalog order of the six writes. Adding a word adds a write
    /// with the same settings, so a word that needs a different risk class or other surfaces must
    /// be built separately.
    /// </summary>
    private static AiCapabilityDefinition[] CiIntegrationDefinitions()
    {
        // A list is used here so that the generated writes can be appended after the three reads.
        // It is then copied into an array for the spread into Definitions.
        List<AiCapabilityDefinition> definitions =
        [
            Read("project.ci.connections", "project.ci", "connections", "test-run", AiCapabilitySurface.Mcp),
            Read("project.ci.receipt", "project.ci", "receipt", "test-run", AiCapabilitySurface.Mcp),
            Read("project.ci.status", "project.ci", "status", "test-run", AiCapabilitySurface.Mcp)
        ];
        // This produces ids "project.ci.start" through "project.ci.discard", all sharing the
        // test-run entity and the non-destructive risk class. Every one is narrowed to Mcp.
        definitions.AddRange(new[]
        {
            "start", "refresh", "preview", "repreview", "commit", "discard"
        }.Select(operation => Write("project.ci." + operation, "project.ci", operation, "test-run",
            AiActionRiskClass.NonDestructiveWrite, AiCapabilityImplementationStatus.Available, false) with
        {
            Surfaces = AiCapabilitySurface.Mcp,
            AvailableSurfaces = AiCapabilitySurface.Mcp
        }));
        // AddRange has already enumerated the Select by this point, so all six Write calls and
        // their `with` copies have run. The resulting array lists the reads before the writes, and
        // that is the order they take in Definitions.
        return definitions.ToArray();
    }

    /// <summary>
    /// add is built with a positional constructor to keep it Mcp-only, without going through Write
    /// and a `with` override.
    /// </summary>
    private static AiCapabilityDefinition[] CommentDefinitions() =>
    [
        Read("project.comments.read", "project.comments", "read", "object-comment", AiCapabilitySurface.Mcp),
        new("project.comments.add", 1, "project.comments", "add", "object-comment", AiCapabilityAccessMode.Write,
            AiActionRiskClass.NonDestructiveWrite, AiCapabilitySurface.Mcp, AiCapabilitySurface.Mcp,
            AiCapabilityImplementationStatus.Available, true, false)
    ];

    /// <summary>
    /// Linking is classed as structural and unlinking as destructive. Both keep the WebChat and Mcp
    /// surfaces.
    /// </summary>
    private static AiCapabilityDefinition[] DefectLinkDefinitions() => [
        Write("project.defect-link.link", "project.defect-link", "link", "defect-link",
            AiActionRiskClass.StructuralWrite, AiCapabilityImplementationStatus.Available, requiresAdministrator: false),
        Write("project.defect-link.unlink", "project.defect-link", "unlink", "defect-link",
            AiActionRiskClass.DestructiveWrite, AiCapabilityImplementationStatus.Available,
            requiresAdministrator: false)
    ];

    /// <summary>
    /// All three use the defect-link entity type. Adding a comment is the only non-destructive one.
    /// </summary>
    private static AiCapabilityDefinition[] DefectWorkflowDefinitions() => [
        Write("project.defect.create", "project.defect", "create", "defect-link", AiActionRiskClass.StructuralWrite,
            AiCapabilityImplementationStatus.Available, requiresAdministrator: false),
        Write("project.defect.comment.add", "project.defect", "add-comment", "defect-link",
            AiActionRiskClass.NonDestructiveWrite, AiCapabilityImplementationStatus.Available,
            requiresAdministrator: false),
        Write("project.defect.status.refresh", "project.defect", "refresh-status", "defect-link",
            AiActionRiskClass.StructuralWrite, AiCapabilityImplementationStatus.Available,
            requiresAdministrator: false)
    ];

    /// <summary>
    /// convert-finding is declared on its own because its entity type is test-case, not
    /// exploratory-session. The filter below removes it from the generated writes so that the id
    /// does not appear twice.
    /// </summary>
    private static AiCapabilityDefinition[] ExploratoryTestingDefinitions() =>
    [
        Read("project.exploratory-testing.read", "project.exploratory-testing", "read",
            "exploratory-session", AiCapabilitySurface.Mcp),
        Write("project.exploratory-testing.convert-finding", "project.exploratory-testing",
            "convert-finding", "test-case", AiActionRiskClass.NonDestructiveWrite,
            AiCapabilityImplementationStatus.Available, false) with
        {
            Surfaces = AiCapabilitySurface.Mcp,
            AvailableSurfaces = AiCapabilitySurface.Mcp
        },
        .. ExploratoryTestingCapabilities.Writes
            .Where(id => id != "project.exploratory-testing.convert-finding")
            .Select(id => Write(id, "project.exploratory-testing", id.Split('.').Last(), "exploratory-session",
                id == "project.exploratory-testing.transition"
                    ? AiActionRiskClass.StructuralWrite
                    : AiActionRiskClass.NonDestructiveWrite,
                AiCapabilityImplementationStatus.Available, false) with
            {
                Surfaces = AiCapabilitySurface.Mcp,
                AvailableSurfaces = AiCapabilitySurface.Mcp
            })
    ];

    /// <summary>
    /// The single read covers listing and getting, and is offered on both WebChat and Mcp.
    /// </summary>
    private static AiCapabilityDefinition[] KnowledgeGuidelineDefinitions() => [
        Read("project.knowledge-guideline.read", "project.knowledge-guideline", "list-get",
            "project-knowledge-guideline", AiCapabilitySurface.WebChat | AiCapabilitySurface.Mcp),
        Write("project.knowledge-guideline.create", "project.knowledge-guideline", "create",
            "project-knowledge-guideline", AiActionRiskClass.NonDestructiveWrite,
            AiCapabilityImplementationStatus.Available, requiresAdministrator: false),
        Write("project.knowledge-guideline.update", "project.knowledge-guideline", "update",
            "project-knowledge-guideline", AiActionRiskClass.NonDestructiveWrite,
            AiCapabilityImplementationStatus.Available, requiresAdministrator: false),
        Write("project.knowledge-guideline.delete", "project.knowledge-guideline", "delete",
            "project-knowledge-guideline", AiActionRiskClass.DestructiveWrite,
            AiCapabilityImplementationStatus.Available, requiresAdministrator: false)
    ];

    /// <summary>
    /// Read normally sets RequiresAdministrator to false, so the `with` override is what makes
    /// these two reads admin-only. The writes also pass false to Write and then override it to
    /// true. The override wins because `with` applies after construction.
    /// </summary>
    private static AiCapabilityDefinition[] LdapRoleRuleDefinitions() => [
        Read("project.ldap-role-rules.get", "project.ldap-role-rules", "get", "ldap-role-rule",
            AiCapabilitySurface.Mcp) with { RequiresAdministrator = true },
        Read("project.ldap-role-rules.preview", "project.ldap-role-rules", "preview", "ldap-role-rule",
            AiCapabilitySurface.Mcp) with { RequiresAdministrator = true },
        Write("project.ldap-role-rules.save", "project.ldap-role-rules", "save", "ldap-role-rule",
            AiActionRiskClass.AdministrativeWrite, AiCapabilityImplementationStatus.Available, false) with
        {
            RequiresAdministrator = true,
            Surfaces = AiCapabilitySurface.Mcp,
            AvailableSurfaces = AiCapabilitySurface.Mcp
        },
        Write("project.ldap-import.run", "project.ldap-import", "run", "ldap-import-configuration",
            AiActionRiskClass.AdministrativeWrite, AiCapabilityImplementationStatus.Available, false) with
        {
            RequiresAdministrator = true,
            Surfaces = AiCapabilitySurface.Mcp,
            AvailableSurfaces = AiCapabilitySurface.Mcp
        }
    ];

    /// <summary>
    /// The create entry is narrowed to Mcp so it matches the read.
    /// </summary>
    private static AiCapabilityDefinition[] LibraryBaselineDefinitions() => [
        Read("project.library-baseline.read", "project.library-baseline", "read", "library-baseline",
            AiCapabilitySurface.Mcp),
        Write("project.library-baseline.create", "project.library-baseline", "create", "library-baseline",
            AiActionRiskClass.NonDestructiveWrite, AiCapabilityImplementationStatus.Available,
            requiresAdministrator: false) with
        {
            Surfaces = AiCapabilitySurface.Mcp,
            AvailableSurfaces = AiCapabilitySurface.Mcp
        }
    ];

    /// <summary>
    /// This returns the static Definitions array itself, typed as a read-only list, rather than a
    /// new collection for each call.
    /// </summary>
    public static IReadOnlyList<AiCapabilityDefinition> GetAll()
    {
        // GetAll and GetAvailable read the same array, so the relative order of entries is
        // identical in both results. GetAll always holds the complete catalog, including any entry
        // whose AvailableSurfaces is None.
        return Definitions;
    }

    /// <summary>
    /// This builds a new array on every call and keeps catalog order. The filtering rule lives in
    /// IsAvailableOn and is not decided here.
    /// </summary>
    public static IReadOnlyList<AiCapabilityDefinition> GetAvailable(AiCapabilitySurface surface)
    {
        // The result is a snapshot array of matching entries in catalog order. If nothing matches,
        // it is an empty array, not null. Whether an entry passes depends only on IsAvailableOn,
        // so passing a combined surface value such as WebChat | Mcp is answered by that method's
        // rule and not by any logic here. Of the entries built here, only Workbench entries carry
        // the AiWorkbench bit in either surface field.
        return Definitions.Where(definition => definition.IsAvailableOn(surface)).ToArray();
    }

    /// <summary>
    /// A null, empty or whitespace id returns null without searching. Otherwise ids match ordinally
    /// and ignore case, so "Project.Trash.Read" finds "project.trash.read". An unknown id also
    /// returns null, so callers must handle null in both cases.
    /// </summary>
    public static AiCapabilityDefinition? Get(string? id)
    {
        // The id is not trimmed before comparison. For example, " project.trash.read" with a
        // leading space passes the whitespace check but matches no entry and returns null. The
        // search is a linear scan of the whole array that stops at the first match. Every call
        // therefore walks the entries in catalog order, and an id that matches nothing is compared
        // against every entry.
        return string.IsNullOrWhiteSpace(id)
            ? null
            : Definitions.FirstOrDefault(definition => definition.Id.Equals(id, StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>
    /// Read entries always get the Read access mode and the DraftOnly risk class. They never
    /// require an administrator, and they are offered and available on exactly the surfaces passed
    /// in. The one way to change the administrator flag is a `with` override, as the LDAP group
    /// does.
    /// </summary>
    private static AiCapabilityDefinition Read(string id, string domain, string operation, string entityType,
        AiCapabilitySurface surfaces)
    {
        // The same surfaces value fills both Surfaces and AvailableSurfaces, so a read is
        // reachable on every surface it is listed for. For example, passing Mcp gives an entry
        // with both fields set to Mcp. Narrowing a read requires no `with` block, unlike a write,
        // because the caller chooses the surfaces directly.
        return new AiCapabilityDefinition(id, ContractVersion, domain, operation, entityType,
            AiCapabilityAccessMode.Read, AiActionRiskClass.DraftOnly, surfaces, surfaces,
            AiCapabilityImplementationStatus.Available, true, false);
    }

    /// <summary>
    /// Write always offers an entry on both WebChat and Mcp, but it only makes the entry available
    /// there when the status is Available. Any other status leaves AvailableSurfaces at None.
    /// Status defaults to Planned, so a call that leaves the status out adds an entry that is
    /// listed but reachable on no surface. Every call shown passes Available explicitly.
    /// </summary>
    private static AiCapabilityDefinition Write(string id, string domain, string operation,
        string entityType, AiActionRiskClass riskClass,
        AiCapabilityImplementationStatus status = AiCapabilityImplementationStatus.Planned,
        bool requiresAdministrator = false)
    {
        // The argument after `status` is always true here. The last argument carries
        // requiresAdministrator, which is the same position the positional `new(...)` entries fill
        // with false.
        return new AiCapabilityDefinition(id, ContractVersion, domain, operation, entityType,
            AiCapabilityAccessMode.Write, riskClass, AiCapabilitySurface.WebChat | AiCapabilitySurface.Mcp,
            status == AiCapabilityImplementationStatus.Available
                ? AiCapabilitySurface.WebChat | AiCapabilitySurface.Mcp
                : AiCapabilitySurface.None,
            status, true, requiresAdministrator);
    }

    /// <summary>
    /// Workbench entries all share the project.ai-workbench domain. They are the only ones here
    /// that include the AiWorkbench surface, alongside WebChat and Mcp. Like Read entries, they use
    /// the Read access mode with the DraftOnly risk class.
    /// </summary>
    private static AiCapabilityDefinition Workbench(string id, string operation, string entityType)
    {
        // Only the id, operation and entity type vary here, while the domain is fixed and the id
        // is not checked against it. For example,
        // Workbench("project.ai-workbench.test-planning.prepare", "plan", "test-plan") gives an
        // entry listed and available on WebChat, Mcp and AiWorkbench with status Available and no
        // administrator requirement.
        return new AiCapabilityDefinition(id, ContractVersion, "project.ai-workbench", operation, entityType,
            AiCapabilityAccessMode.Read, AiActionRiskClass.DraftOnly,
            AiCapabilitySurface.WebChat | AiCapabilitySurface.Mcp | AiCapabilitySurface.AiWorkbench,
            AiCapabilitySurface.WebChat | AiCapabilitySurface.Mcp | AiCapabilitySurface.AiWorkbench,
            AiCapabilityImplementationStatus.Available, true, false);
    }

    /// <summary>
    /// mark-read is a positional write that is available on Mcp only.
    /// </summary>
    private static AiCapabilityDefinition[] NotificationDefinitions() => [
        Read("project.notifications.channels.read", "project.notifications", "read-channels",
            "notification-channel", AiCapabilitySurface.Mcp),
        Read("project.notifications.read", "project.notifications", "read", "notification",
            AiCapabilitySurface.Mcp),
        new("project.notifications.mark-read", 1, "project.notifications", "mark-read", "notification",
            AiCapabilityAccessMode.Write, AiActionRiskClass.NonDestructiveWrite, AiCapabilitySurface.Mcp,
            AiCapabilitySurface.Mcp, AiCapabilityImplementationStatus.Available, true, false)
    ];

    /// <summary>
    /// These are classed as AdministrativeWrite, but the requiresAdministrator argument is false.
    /// The risk class and the administrator flag are set independently of each other.
    /// </summary>
    private static AiCapabilityDefinition[] ObjectPermissionDefinitions() => [
        Write("project.object-permission.create", "project.object-permission", "create", "project-object-permission",
            AiActionRiskClass.AdministrativeWrite, AiCapabilityImplementationStatus.Available, false),
        Write("project.object-permission.update", "project.object-permission", "update", "project-object-permission",
            AiActionRiskClass.AdministrativeWrite, AiCapabilityImplementationStatus.Available, false),
        Write("project.object-permission.delete", "project.object-permission", "delete", "project-object-permission",
            AiActionRiskClass.AdministrativeWrite, AiCapabilityImplementationStatus.Available, false)
    ];

    /// <summary>
    /// Every entry here passes false for requiresAdministrator, and synchronizing from the library
    /// is classed as destructive.
    /// </summary>
    private static AiCapabilityDefinition[] PlannedTestContentDefinitions() => [
        Write("project.planned-test-unit.update", "project.test-planning", "update", "planned-test-unit",
            AiActionRiskClass.NonDestructiveWrite, AiCapabilityImplementationStatus.Available, false),
        Write("project.planned-test-unit.copy", "project.test-planning", "copy", "planned-test-unit",
            AiActionRiskClass.StructuralWrite, AiCapabilityImplementationStatus.Available, false),
        Write("project.planned-test-unit.move", "project.test-planning", "move", "planned-test-unit",
            AiActionRiskClass.StructuralWrite, AiCapabilityImplementationStatus.Available, false),
        Write("project.planned-test-unit.reorder", "project.test-planning", "reorder", "planned-test-unit",
            AiActionRiskClass.StructuralWrite, AiCapabilityImplementationStatus.Available, false),
        Write("project.planned-test-unit.delete", "project.test-planning", "delete", "planned-test-unit",
            AiActionRiskClass.DestructiveWrite, AiCapabilityImplementationStatus.Available, false),
        Write("project.planned-test-case.update", "project.test-planning", "update", "planned-test-case",
            AiActionRiskClass.NonDestructiveWrite, AiCapabilityImplementationStatus.Available, false),
        Write("project.planned-test-case.copy", "project.test-planning", "copy", "planned-test-case",
            AiActionRiskClass.StructuralWrite, AiCapabilityImplementationStatus.Available, false),
        Write("project.planned-test-case.move", "project.test-planning", "move", "planned-test-case",
            AiActionRiskClass.StructuralWrite, AiCapabilityImplementationStatus.Available, false),
        Write("project.planned-test-case.reorder", "project.test-planning", "reorder", "planned-test-case",
            AiActionRiskClass.StructuralWrite, AiCapabilityImplementationStatus.Available, false),
        Write("project.planned-test-case.delete", "project.test-planning", "delete", "planned-test-case",
            AiActionRiskClass.DestructiveWrite, AiCapabilityImplementationStatus.Available, false),
        Write("project.planned-test-content.add-from-library", "project.test-planning", "add-from-library",
            "planned-test-content", AiActionRiskClass.StructuralWrite, AiCapabilityImplementationStatus.Available, false),
        Write("project.planned-test-case.synchronize-from-library", "project.test-planning",
            "synchronize-from-library", "planned-test-case", AiActionRiskClass.DestructiveWrite,
            AiCapabilityImplementationStatus.Available, false),
        Write("project.planned-test-case-variant.texts.update", "project.test-planning", "update-texts",
            "planned-test-case-variant", AiActionRiskClass.NonDestructiveWrite,
            AiCapabilityImplementationStatus.Available, false),
        Write("project.planned-test-case-variant.quick-rows.replace", "project.test-planning", "replace-quick-rows",
            "planned-test-case-variant", AiActionRiskClass.DestructiveWrite,
            AiCapabilityImplementationStatus.Available, false),
        Write("project.planned-test-case-variant.promoted-attributes.update", "project.test-planning",
            "update-promoted-attributes",
            "planned-test-case-variant-promoted-attribute", AiActionRiskClass.NonDestructiveWrite,
            AiCapabilityImplementationStatus.Available, false)
    ];

    /// <summary>
    /// The three project.attachment writes are narrowed to Mcp. The planning attachment writes keep
    /// both WebChat and Mcp.
    /// </summary>
    private static AiCapabilityDefinition[] PlanningAttachmentDefinitions() => [
        Read("project.attachment.read", "project.attachments", "read", "project-attachment", AiCapabilitySurface.Mcp),
        Write("project.attachment.upload", "project.attachments", "upload", "project-attachment",
            AiActionRiskClass.NonDestructiveWrite, AiCapabilityImplementationStatus.Available, false) with
        {
            Surfaces = AiCapabilitySurface.Mcp,
            AvailableSurfaces = AiCapabilitySurface.Mcp
        },
        Write("project.attachment.update", "project.attachments", "update", "project-attachment",
            AiActionRiskClass.NonDestructiveWrite, AiCapabilityImplementationStatus.Available, false) with
        {
            Surfaces = AiCapabilitySurface.Mcp,
            AvailableSurfaces = AiCapabilitySurface.Mcp
        },
        Write("project.attachment.delete", "project.attachments", "delete", "project-attachment",
            AiActionRiskClass.DestructiveWrite, AiCapabilityImplementationStatus.Available, false) with
        {
            Surfaces = AiCapabilitySurface.Mcp,
            AvailableSurfaces = AiCapabilitySurface.Mcp
        },
        Write("project.planning.attachment.upload", "project.test-planning", "upload", "planning-attachment",
            AiActionRiskClass.NonDestructiveWrite, AiCapabilityImplementationStatus.Available, false),
        Write("project.planning.attachment.update", "project.test-planning", "update", "planning-attachment",
            AiActionRiskClass.NonDestructiveWrite, AiCapabilityImplementationStatus.Available, false),
        Write("project.planning.attachment.delete", "project.test-planning", "delete", "planning-attachment",
            AiActionRiskClass.DestructiveWrite, AiCapabilityImplementationStatus.Available, false)
    ];

    /// <summary>
    /// A single Mcp-only read of the planning execution tree.
    /// </summary>
    private static AiCapabilityDefinition[] PlanningTreeDefinitions() => [
        Read("project.test-planning.tree.read", "project.test-planning", "read-tree", "planning-execution-tree",
            AiCapabilitySurface.Mcp)
    ];

    /// <summary>
    /// Export is a Read entry, while import is a structural write. Both are offered on Mcp only.
    /// </summary>
    private static AiCapabilityDefinition[] PortableArchiveDefinitions() => [
        Read("project.portable-archive.export", "project.portable-archive", "export", "project",
            AiCapabilitySurface.Mcp),
        Write("project.portable-archive.import", "project.portable-archive", "import", "project",
            AiActionRiskClass.StructuralWrite, AiCapabilityImplementationStatus.Available,
            requiresAdministrator: false) with
        {
            Surfaces = AiCapabilitySurface.Mcp,
            AvailableSurfaces = AiCapabilitySurface.Mcp
        }
    ];

    /// <summary>
    /// An administrative risk class with the administrator flag left false, matching the object
    /// permission group.
    /// </summary>
    private static AiCapabilityDefinition[] ProjectSettingsDefinitions() => [
        Write("project.presentation-settings.update", "project.configuration", "update-presentation",
            "project-configuration", AiActionRiskClass.AdministrativeWrite,
            AiCapabilityImplementationStatus.Available, false)
    ];

    /// <summary>
    /// apply is narrowed to Mcp so it matches the read.
    /// </summary>
    private static AiCapabilityDefinition[] ProjectStandardsDefinitions() => [
        Read("project.standards.read", "project.standards", "read", "project-standard", AiCapabilitySurface.Mcp),
        Write("project.standards.apply", "project.standards", "apply", "project-standard",
            AiActionRiskClass.StructuralWrite, AiCapabilityImplementationStatus.Available,
            requiresAdministrator: false) with
        {
            Surfaces = AiCapabilitySurface.Mcp,
            AvailableSurfaces = AiCapabilitySurface.Mcp
        }
    ];

    /// <summary>
    /// Along with the user group and LDAP groups, these are the only entries shown whose
    /// administrator flag is true.
    /// </summary>
    private static AiCapabilityDefinition[] ProjectUserGroupDefinitions() => [
        Write("project.user-group.create", "project.user-group", "create", "project-user-group",
            AiActionRiskClass.AdministrativeWrite, AiCapabilityImplementationStatus.Available, true),
        Write("project.user-group.update", "project.user-group", "update", "project-user-group",
            AiActionRiskClass.AdministrativeWrite, AiCapabilityImplementationStatus.Available, true),
        Write("project.user-group.delete", "project.user-group", "delete", "project-user-group",
            AiActionRiskClass.AdministrativeWrite, AiCapabilityImplementationStatus.Available, true),
        Write("project.user-group.members.add", "project.user-group", "link-members", "project-user-group",
            AiActionRiskClass.AdministrativeWrite, AiCapabilityImplementationStatus.Available, true),
        Write("project.user-group.members.remove", "project.user-group", "unlink-members", "project-user-group",
            AiActionRiskClass.AdministrativeWrite, AiCapabilityImplementationStatus.Available, true)
    ];

    /// <summary>
    /// Creating, updating and deleting users all require an administrator, and all are
    /// AdministrativeWrite.
    /// </summary>
    private static AiCapabilityDefinition[] ProjectUserDefinitions() => [
        Write("project.user.create", "project.user", "create", "project-user",
            AiActionRiskClass.AdministrativeWrite, AiCapabilityImplementationStatus.Available, true),
        Write("project.user.update", "project.user", "update", "project-user",
            AiActionRiskClass.AdministrativeWrite, AiCapabilityImplementationStatus.Available, true),
        Write("project.user.delete", "project.user", "delete", "project-user",
            AiActionRiskClass.AdministrativeWrite, AiCapabilityImplementationStatus.Available, true)
    ];
    /// <summary>
    /// triage is structural and Mcp-only. Both reports are reads.
    /// </summary>
    private static AiCapabilityDefinition[] QualityReportDefinitions() => [
        Read("project.library-health.read", "project.library-health", "read", "library-health-report",
            AiCapabilitySurface.Mcp),
        Read("project.test-stability.read", "project.test-stability", "read", "test-stability-report",
            AiCapabilitySurface.Mcp),
        Write("project.test-stability.triage", "project.test-stability", "triage", "failure-group",
            AiActionRiskClass.StructuralWrite, AiCapabilityImplementationStatus.Available,
            requiresAdministrator: false) with
        {
            Surfaces = AiCapabilitySurface.Mcp,
            AvailableSurfaces = AiCapabilitySurface.Mcp
        }
    ];

    /// <summary>
    /// The overview reads are Mcp-only, while the context writes keep both WebChat and Mcp.
    /// </summary>
    private static AiCapabilityDefinition[] ReleaseContextDefinitions() => [
        Read("project.release-overview.read", "project.release-overview", "read", "release-context",
            AiCapabilitySurface.Mcp),
        Read("project.release-overview.export", "project.release-overview", "export", "release-context",
            AiCapabilitySurface.Mcp),
        Write("project.release-context.create", "project.release-context", "create", "release-context",
            AiActionRiskClass.NonDestructiveWrite, AiCapabilityImplementationStatus.Available,
            requiresAdministrator: false),
        Write("project.release-context.update", "project.release-context", "update", "release-context",
            AiActionRiskClass.NonDestructiveWrite, AiCapabilityImplementationStatus.Available,
            requiresAdministrator: false),
        Write("project.release-context.delete", "project.release-context", "delete", "release-context",
            AiActionRiskClass.DestructiveWrite, AiCapabilityImplementationStatus.Available,
            requiresAdministrator: false)
    ];

    /// <summary>
    /// configure and observe are both structural and both narrowed to Mcp.
    /// </summary>
    private static AiCapabilityDefinition[] ReleaseEvidenceDefinitions() => [
        Read("project.release-evidence.read", "project.release-evidence", "read", "release-evidence",
            AiCapabilitySurface.Mcp),
        Write("project.release-evidence.configure", "project.release-evidence", "configure", "release-evidence",
            AiActionRiskClass.StructuralWrite, AiCapabilityImplementationStatus.Available,
            requiresAdministrator: false) with
        {
            Surfaces = AiCapabilitySurface.Mcp,
            AvailableSurfaces = AiCapabilitySurface.Mcp
        },
        Write("project.release-evidence.observe", "project.release-evidence", "observe", "release-evidence",
            AiActionRiskClass.StructuralWrite, AiCapabilityImplementationStatus.Available,
            requiresAdministrator: false) with
        {
            Surfaces = AiCapabilitySurface.Mcp,
            AvailableSurfaces = AiCapabilitySurface.Mcp
        }
    ];

    /// <summary>
    /// Every write here is narrowed to Mcp, and only decision-record is structural.
    /// </summary>
    private static AiCapabilityDefinition[] ReleaseReviewDefinitions() => [
        Read("project.release-review.read", "project.release-review", "read", "release-review",
            AiCapabilitySurface.Mcp),
        Read("project.release-review.evidence-package", "project.release-review", "evidence-package",
            "release-review", AiCapabilitySurface.Mcp),
        Write("project.release-review.jira-link", "project.release-review", "jira-link", "release-review",
            AiActionRiskClass.NonDestructiveWrite, AiCapabilityImplementationStatus.Available,
            requiresAdministrator: false) with
        {
            Surfaces = AiCapabilitySurface.Mcp,
            AvailableSurfaces = AiCapabilitySurface.Mcp
        },
        Write("project.release-review.snapshot-create", "project.release-review", "snapshot-create",
            "release-review", AiActionRiskClass.NonDestructiveWrite,
            AiCapabilityImplementationStatus.Available, requiresAdministrator: false) with
        {
            Surfaces = AiCapabilitySurface.Mcp,
            AvailableSurfaces = AiCapabilitySurface.Mcp
        },
        Write("project.release-review.decision-record", "project.release-review", "decision-record",
            "release-review", AiActionRiskClass.StructuralWrite,
            AiCapabilityImplementationStatus.Available, requiresAdministrator: false) with
        {
            Surfaces = AiCapabilitySurface.Mcp,
            AvailableSurfaces = AiCapabilitySurface.Mcp
        }
    ];

    /// <summary>
    /// external-apply is built positionally so that it stays Mcp-only. The Word export read is
    /// offered on WebChat as well.
    /// </summary>
    private static AiCapabilityDefinition[] RequirementDefinitions() => [
        Write("project.requirements.promoted-attributes.update", "project.requirements", "update-promoted-attributes",
            "custom-attribute", AiActionRiskClass.NonDestructiveWrite, AiCapabilityImplementationStatus.Available, false),
        Write("project.requirements.object-attributes.apply", "project.requirements", "apply-object-attributes",
            "custom-attribute", AiActionRiskClass.DestructiveWrite, AiCapabilityImplementationStatus.Available, false),
        Write("project.requirement-folder.create", "project.requirements", "create", "requirement-folder",
            AiActionRiskClass.NonDestructiveWrite, AiCapabilityImplementationStatus.Available, false),
        Write("project.requirement-folder.update", "project.requirements", "update", "requirement-folder",
            AiActionRiskClass.NonDestructiveWrite, AiCapabilityImplementationStatus.Available, false),
        Write("project.requirement-folder.copy", "project.requirements", "copy", "requirement-folder",
            AiActionRiskClass.StructuralWrite, AiCapabilityImplementationStatus.Available, false),
        Write("project.requirement-folder.move", "project.requirements", "move", "requirement-folder",
            AiActionRiskClass.StructuralWrite, AiCapabilityImplementationStatus.Available, false),
        Write("project.requirement-folder.reorder", "project.requirements", "reorder", "requirement-folder",
            AiActionRiskClass.StructuralWrite, AiCapabilityImplementationStatus.Available, false),
        Write("project.requirement-folder.delete", "project.requirements", "delete", "requirement-folder",
            AiActionRiskClass.DestructiveWrite, AiCapabilityImplementationStatus.Available, false),
        Write("project.requirement-document.create", "project.requirements", "create", "requirement-document",
            AiActionRiskClass.NonDestructiveWrite, AiCapabilityImplementationStatus.Available, false),
        Write("project.requirement-document.update", "project.requirements", "update", "requirement-document",
            AiActionRiskClass.NonDestructiveWrite, AiCapabilityImplementationStatus.Available, false),
        Write("project.requirement-document.copy", "project.requirements", "copy", "requirement-document",
            AiActionRiskClass.StructuralWrite, AiCapabilityImplementationStatus.Available, false),
        Write("project.requirement-document.move", "project.requirements", "move", "requirement-document",
            AiActionRiskClass.StructuralWrite, AiCapabilityImplementationStatus.Available, false),
        Write("project.requirement-document.reorder", "project.requirements", "reorder", "requirement-document",
            AiActionRiskClass.StructuralWrite, AiCapabilityImplementationStatus.Available, false),
        Write("project.requirement-document.delete", "project.requirements", "delete", "requirement-document",
            AiActionRiskClass.DestructiveWrite, AiCapabilityImplementationStatus.Available, false),
        Write("project.requirement-chapter.create", "project.requirements", "create", "requirement",
            AiActionRiskClass.NonDestructiveWrite, AiCapabilityImplementationStatus.Available, false),
        Write("project.requirement-chapter.update", "project.requirements", "update", "requirement",
            AiActionRiskClass.NonDestructiveWrite, AiCapabilityImplementationStatus.Available, false),
        Write("project.requirement-chapter.copy", "project.requirements", "copy", "requirement",
            AiActionRiskClass.StructuralWrite, AiCapabilityImplementationStatus.Available, false),
        Write("project.requirement-chapter.move", "project.requirements", "move", "requirement",
            AiActionRiskClass.StructuralWrite, AiCapabilityImplementationStatus.Available, false),
        Write("project.requirement-chapter.reorder", "project.requirements", "reorder", "requirement",
            AiActionRiskClass.StructuralWrite, AiCapabilityImplementationStatus.Available, false),
        Write("project.requirement-chapter.delete", "project.requirements", "delete", "requirement",
            AiActionRiskClass.DestructiveWrite, AiCapabilityImplementationStatus.Available, false),
        Write("project.requirement.attachment.upload", "project.requirements", "upload", "requirement-attachment",
            AiActionRiskClass.NonDestructiveWrite, AiCapabilityImplementationStatus.Available, false),
        Write("project.requirement.attachment.update", "project.requirements", "update", "requirement-attachment",
            AiActionRiskClass.NonDestructiveWrite, AiCapabilityImplementationStatus.Available, false),
        Write("project.requirement.attachment.delete", "project.requirements", "delete", "requirement-attachment",
            AiActionRiskClass.DestructiveWrite, AiCapabilityImplementationStatus.Available, false),
        Write("project.requirement.word-import", "project.requirements", "import", "requirement-word-document",
            AiActionRiskClass.DestructiveWrite, AiCapabilityImplementationStatus.Available, false),
        Read("project.requirement.coverage-matrix.read", "project.requirements", "read-coverage-matrix", "requirement",
            AiCapabilitySurface.Mcp),
        Read("project.requirements.external-preview", "project.requirements", "external-preview", "requirement",
            AiCapabilitySurface.Mcp),
        new("project.requirements.external-apply", ContractVersion, "project.requirements", "external-apply",
            "requirement", AiCapabilityAccessMode.Write, AiActionRiskClass.StructuralWrite, AiCapabilitySurface.Mcp,
            AiCapabilitySurface.Mcp, AiCapabilityImplementationStatus.Available, true, false),
        Read("project.requirement.word-export", "project.requirements", "export", "requirement-word-document",
            AiCapabilitySurface.WebChat | AiCapabilitySurface.Mcp)
    ];

    /// <summary>
    /// These three are read-only entries, with no write in this group.
    /// </summary>
    private static AiCapabilityDefinition[] ResultFeedbackDefinitions() => [
        Read("project.result-feedback.read", "project.result-feedback", "read", "result-feedback",
            AiCapabilitySurface.Mcp),
        Read("project.result-feedback.preview", "project.result-feedback", "preview", "result-feedback",
            AiCapabilitySurface.Mcp),
        Read("project.result-feedback.export", "project.result-feedback", "export", "result-feedback",
            AiCapabilitySurface.Mcp)
    ];

    /// <summary>
    /// Unlike the other generated groups, each write here uses the full id as its operation, not a
    /// trailing segment. These writes keep Write's default surfaces, WebChat and Mcp, because no
    /// `with` override narrows them.
    /// </summary>
    private static AiCapabilityDefinition[] ReusableTestStepDefinitions() => [
        Read("project.reusable-test-step.read", "project.reusable-test-step", "list-get-usages-composition",
            "reusable-test-step", AiCapabilitySurface.WebChat | AiCapabilitySurface.Mcp),
        .. ReusableTestStepCapabilities.Writes.Select(id => Write(id, "project.reusable-test-step", id,
            "reusable-test-step", AiActionRiskClass.NonDestructiveWrite,
            AiCapabilityImplementationStatus.Available, requiresAdministrator: false))
    ];

    /// <summary>
    /// The review-settings write uses the project.requirement-chapter domain and a dotted
    /// operation. It is the only entry in this group narrowed to Mcp.
    /// </summary>
    private static AiCapabilityDefinition[] ReviewDefinitions() => [
        Write("project.review.start", "project.review", "start", "review", AiActionRiskClass.StructuralWrite,
            AiCapabilityImplementationStatus.Available, requiresAdministrator: false),
        Write("project.review.perform", "project.review", "perform", "review", AiActionRiskClass.StructuralWrite,
            AiCapabilityImplementationStatus.Available, requiresAdministrator: false),
        Write("project.requirement-chapter.review-settings.update", "project.requirement-chapter",
            "review-settings.update", "requirement-chapter-review-settings", AiActionRiskClass.NonDestructiveWrite,
            AiCapabilityImplementationStatus.Available, requiresAdministrator: false) with
        {
            Surfaces = AiCapabilitySurface.Mcp,
            AvailableSurfaces = AiCapabilitySurface.Mcp
        }
    ];

    /// <summary>
    /// change is narrowed to Mcp so it matches the read.
    /// </summary>
    private static AiCapabilityDefinition[] TeamQueryViewDefinitions() => [
        Read("project.team-query-views.read", "project.team-query-views", "read", "team-query-view",
            AiCapabilitySurface.Mcp),
        Write("project.team-query-views.change", "project.team-query-views", "change", "team-query-view",
            AiActionRiskClass.NonDestructiveWrite, AiCapabilityImplementationStatus.Available, false) with
        {
            Surfaces = AiCapabilitySurface.Mcp,
            AvailableSurfaces = AiCapabilitySurface.Mcp
        }
    ];

    /// <summary>
    /// restore keeps both WebChat and Mcp and is classed as non-destructive.
    /// </summary>
    private static AiCapabilityDefinition[] TestCaseVersionDefinitions() => [
        Read("project.test-case-version.read", "project.test-case-version", "list-read-compare-assets",
            "test-case-version", AiCapabilitySurface.WebChat | AiCapabilitySurface.Mcp),
        Write("project.test-case-version.restore", "project.test-case-version", "restore", "test-case-version",
            AiActionRiskClass.NonDestructiveWrite, AiCapabilityImplementationStatus.Available, false)
    ];

    /// <summary>
    /// apply is narrowed to Mcp, and its read uses the operation "context-preview".
    /// </summary>
    private static AiCapabilityDefinition[] TestDataMatrixDefinitions() => [
        Read("project.test-data-matrix.read", "project.test-data-matrix", "context-preview", "test-data-matrix",
            AiCapabilitySurface.Mcp),
        Write("project.test-data-matrix.apply", "project.test-data-matrix", "apply", "test-data-matrix",
            AiActionRiskClass.NonDestructiveWrite, AiCapabilityImplementationStatus.Available, false) with
        {
            Surfaces = AiCapabilitySurface.Mcp,
            AvailableSurfaces = AiCapabilitySurface.Mcp
        }
    ];

    /// <summary>
    /// Read ids are built as "project.test-data-set." plus the operation. For example, "binding"
    /// becomes "project.test-data-set.binding". The operation "import_preview" keeps its underscore
    /// in both the id and the operation.
    /// </summary>
    private static AiCapabilityDefinition[] TestDataSetDefinitions() => [
        .. new[] { "list", "read", "binding", "preview", "import_preview", "export" }.Select(operation => Read(
            "project.test-data-set." + operation, "project.test-data-set", operation, "test-data-set",
            AiCapabilitySurface.Mcp)),
        .. TestDataSetCapabilities.Writes.Select(id => Write(id, "project.test-data-set",
            id["project.test-data-set.".Length..], "test-data-set",
            id.EndsWith(".delete") ? AiActionRiskClass.DestructiveWrite : AiActionRiskClass.NonDestructiveWrite,
            AiCapabilityImplementationStatus.Available, false) with
        {
            Surfaces = AiCapabilitySurface.Mcp,
            AvailableSurfaces = AiCapabilitySurface.Mcp
        })
    ];

    /// <summary>
    /// The policy and allowed-environment updates are structural, whereas updating a single
    /// environment is non-destructive.
    /// </summary>
    private static AiCapabilityDefinition[] TestEnvironmentDefinitions() => [
        Write("project.predefined-test-environment.create", "project.test-environments", "create",
            "predefined-test-environment", AiActionRiskClass.NonDestructiveWrite,
            AiCapabilityImplementationStatus.Available, false),
        Write("project.predefined-test-environment.update", "project.test-environments", "update",
            "predefined-test-environment", AiActionRiskClass.NonDestructiveWrite,
            AiCapabilityImplementationStatus.Available, false),
        Write("project.predefined-test-environment.reorder", "project.test-environments", "reorder",
            "predefined-test-environment", AiActionRiskClass.StructuralWrite,
            AiCapabilityImplementationStatus.Available, false),
        Write("project.predefined-test-environment.delete", "project.test-environments", "delete",
            "predefined-test-environment", AiActionRiskClass.DestructiveWrite,
            AiCapabilityImplementationStatus.Available, false),
        Write("project.test-environment.update", "project.test-environments", "update",
            "test-environment", AiActionRiskClass.NonDestructiveWrite,
            AiCapabilityImplementationStatus.Available, false),
        Write("project.test-environment-policy.update", "project.test-environment-policy", "update",
            "test-environment-policy", AiActionRiskClass.StructuralWrite,
            AiCapabilityImplementationStatus.Available, false),
        Write("project.allowed-test-environments.update", "project.allowed-test-environments", "update",
            "allowed-test-environments", AiActionRiskClass.StructuralWrite,
            AiCapabilityImplementationStatus.Available, false)
    ];

    /// <summary>
    /// Both containers and plans treat archive as destructive and restore as structural.
    /// </summary>
    private static AiCapabilityDefinition[] TestPlanningStructureDefinitions() => [
        Write("project.test-container.create", "project.test-planning", "create", "test-container",
            AiActionRiskClass.NonDestructiveWrite, AiCapabilityImplementationStatus.Available, false),
        Write("project.test-container.update", "project.test-planning", "update", "test-container",
            AiActionRiskClass.NonDestructiveWrite, AiCapabilityImplementationStatus.Available, false),
        Write("project.test-container.copy", "project.test-planning", "copy", "test-container",
            AiActionRiskClass.StructuralWrite, AiCapabilityImplementationStatus.Available, false),
        Write("project.test-container.move", "project.test-planning", "move", "test-container",
            AiActionRiskClass.StructuralWrite, AiCapabilityImplementationStatus.Available, false),
        Write("project.test-container.reorder", "project.test-planning", "reorder", "test-container",
            AiActionRiskClass.StructuralWrite, AiCapabilityImplementationStatus.Available, false),
        Write("project.test-container.delete", "project.test-planning", "delete", "test-container",
            AiActionRiskClass.DestructiveWrite, AiCapabilityImplementationStatus.Available, false),
        Write("project.test-container.archive", "project.test-planning", "archive", "test-container",
            AiActionRiskClass.DestructiveWrite, AiCapabilityImplementationStatus.Available, false),
        Write("project.test-container.restore", "project.test-planning", "restore", "test-container",
            AiActionRiskClass.StructuralWrite, AiCapabilityImplementationStatus.Available, false),
        Write("project.test-plan.create", "project.test-planning", "create", "test-plan",
            AiActionRiskClass.NonDestructiveWrite, AiCapabilityImplementationStatus.Available, false),
        Write("project.test-plan.update", "project.test-planning", "update", "test-plan",
            AiActionRiskClass.NonDestructiveWrite, AiCapabilityImplementationStatus.Available, false),
        Write("project.test-plan.copy", "project.test-planning", "copy", "test-plan", AiActionRiskClass.StructuralWrite,
            AiCapabilityImplementationStatus.Available, false),
        Write("project.test-plan.move", "project.test-planning", "move", "test-plan", AiActionRiskClass.StructuralWrite,
            AiCapabilityImplementationStatus.Available, false),
        Write("project.test-plan.reorder", "project.test-planning", "reorder", "test-plan", AiActionRiskClass.StructuralWrite,
            AiCapabilityImplementationStatus.Available, false),
        Write("project.test-plan.delete", "project.test-planning", "delete", "test-plan", AiActionRiskClass.DestructiveWrite,
            AiCapabilityImplementationStatus.Available, false),
        Write("project.test-plan.archive", "project.test-planning", "archive", "test-plan",
            AiActionRiskClass.DestructiveWrite, AiCapabilityImplementationStatus.Available, false),
        Write("project.test-plan.restore", "project.test-planning", "restore", "test-plan", AiActionRiskClass.StructuralWrite,
            AiCapabilityImplementationStatus.Available, false)
    ];

    /// <summary>
    /// The share-link, schedule, guest-tester and handover entries are built positionally so they
    /// stay Mcp-only. The test-run and test-result writes at the end keep both WebChat and Mcp.
    /// </summary>
    private static AiCapabilityDefinition[] TestRunDefinitions() => [
        Read("project.test-execution.retest-ready.read", "project.test-execution", "read-retest-ready", "test-result",
            AiCapabilitySurface.Mcp),
        Read("project.test-run.data-rows.read", "project.test-execution", "read-data-rows", "test-result",
            AiCapabilitySurface.Mcp),
        Write("project.retest.create", "project.test-execution", "retest", "test-run",
            AiActionRiskClass.StructuralWrite, AiCapabilityImplementationStatus.Available, false) with
        {
            Surfaces = AiCapabilitySurface.Mcp,
            AvailableSurfaces = AiCapabilitySurface.Mcp
        },
        new("project.share-link.create", ContractVersion, "project.status-sharing", "create", "share-link",
            AiCapabilityAccessMode.Write, AiActionRiskClass.StructuralWrite, AiCapabilitySurface.Mcp, AiCapabilitySurface.Mcp,
            AiCapabilityImplementationStatus.Available, true, false),
        new("project.share-link.revoke", ContractVersion, "project.status-sharing", "revoke", "share-link",
            AiCapabilityAccessMode.Write, AiActionRiskClass.StructuralWrite, AiCapabilitySurface.Mcp, AiCapabilitySurface.Mcp,
            AiCapabilityImplementationStatus.Available, true, false),
        Read("project.status-report-schedule.read", "project.status-sharing", "read", "status-report-schedule",
            AiCapabilitySurface.Mcp),
        new("project.status-report-schedule.set", ContractVersion, "project.status-sharing", "set",
            "status-report-schedule", AiCapabilityAccessMode.Write, AiActionRiskClass.StructuralWrite,
            AiCapabilitySurface.Mcp, AiCapabilitySurface.Mcp, AiCapabilityImplementationStatus.Available, true, false),
        new("project.status-report-schedule.stop", ContractVersion, "project.status-sharing", "stop",
            "status-report-schedule", AiCapabilityAccessMode.Write, AiActionRiskClass.NonDestructiveWrite,
            AiCapabilitySurface.Mcp, AiCapabilitySurface.Mcp, AiCapabilityImplementationStatus.Available, true, false),
        Read("project.guest-tester.read", "project.test-execution", "read", "guest-tester-invitation",
            AiCapabilitySurface.Mcp),
        new("project.guest-tester.invite", ContractVersion, "project.test-execution", "invite",
            "guest-tester-invitation", AiCapabilityAccessMode.Write, AiActionRiskClass.StructuralWrite,
            AiCapabilitySurface.Mcp, AiCapabilitySurface.Mcp, AiCapabilityImplementationStatus.Available, true, false),
        new("project.guest-tester.revoke", ContractVersion, "project.test-execution", "revoke",
            "guest-tester-invitation", AiCapabilityAccessMode.Write, AiActionRiskClass.NonDestructiveWrite,
            AiCapabilitySurface.Mcp, AiCapabilitySurface.Mcp, AiCapabilityImplementationStatus.Available, true, false),
        new("project.test-run.handover", ContractVersion, "project.test-execution", "handover", "test-run",
            AiCapabilityAccessMode.Write, AiActionRiskClass.NonDestructiveWrite, AiCapabilitySurface.Mcp,
            AiCapabilitySurface.Mcp, AiCapabilityImplementationStatus.Available, true, false),
        new("project.test-run.assign", ContractVersion, "project.test-execution", "assign",
            "planned-test-case", AiCapabilityAccessMode.Write, AiActionRiskClass.NonDestructiveWrite, AiCapabilitySurface.Mcp,
            AiCapabilitySurface.Mcp, AiCapabilityImplementationStatus.Available, true, false),
        Read("project.test-run.workload.read", "project.test-execution", "read-workload", "test-plan",
            AiCapabilitySurface.Mcp),
        Read("project.regression-suite.read", "project.regression-suite", "read", "test-plan",
            AiCapabilitySurface.Mcp),
        Write("project.regression-suite.save", "project.regression-suite", "save", "test-plan",
            AiActionRiskClass.NonDestructiveWrite, AiCapabilityImplementationStatus.Available,
            requiresAdministrator: false) with
        {
            Surfaces = AiCapabilitySurface.Mcp,
            AvailableSurfaces = AiCapabilitySurface.Mcp
        },
        Write("project.regression-suite.run-create", "project.regression-suite", "run-create", "test-run",
            AiActionRiskClass.StructuralWrite, AiCapabilityImplementationStatus.Available,
            requiresAdministrator: false) with
        {
            Surfaces = AiCapabilitySurface.Mcp,
            AvailableSurfaces = AiCapabilitySurface.Mcp
        },
        Write("project.test-run.create", "project.test-execution", "create", "test-run",
            AiActionRiskClass.StructuralWrite, AiCapabilityImplementationStatus.Available, false),
        Write("project.test-run.update", "project.test-execution", "update", "test-run",
            AiActionRiskClass.NonDestructiveWrite, AiCapabilityImplementationStatus.Available, false),
        Write("project.test-run.clone", "project.test-execution", "clone", "test-run",
            AiActionRiskClass.StructuralWrite, AiCapabilityImplementationStatus.Available, false),
        Write("project.test-run.finish", "project.test-execution", "finish", "test-run",
            AiActionRiskClass.StructuralWrite, AiCapabilityImplementationStatus.Available, false),
        Write("project.test-run.reopen", "project.test-execution", "reopen", "test-run",
            AiActionRiskClass.StructuralWrite, AiCapabilityImplementationStatus.Available, false),
        Write("project.test-run.delete", "project.test-execution", "delete", "test-run", AiActionRiskClass.DestructiveWrite,
            AiCapabilityImplementationStatus.Available, false),
        Write("project.test-result.update", "project.test-execution", "update-result", "test-result",
            AiActionRiskClass.NonDestructiveWrite, AiCapabilityImplementationStatus.Available, false),
        Write("project.quick-test-result.update", "project.test-execution", "update-quick-result", "test-result-detail",
            AiActionRiskClass.NonDestructiveWrite, AiCapabilityImplementationStatus.Available, false),
        Write("project.test-result.attachment.upload", "project.test-execution", "upload", "test-result-attachment",
            AiActionRiskClass.NonDestructiveWrite, AiCapabilityImplementationStatus.Available, false),
        Write("project.test-result.attachment.update", "project.test-execution", "update", "test-result-attachment",
            AiActionRiskClass.NonDestructiveWrite, AiCapabilityImplementationStatus.Available, false),
        Write("project.test-result.attachment.delete", "project.test-execution", "delete", "test-result-attachment",
            AiActionRiskClass.DestructiveWrite, AiCapabilityImplementationStatus.Available, false)
    ];

    /// <summary>
    /// A single Mcp-only read of the selection report.
    /// </summary>
    private static AiCapabilityDefinition[] TestSelectionDefinitions() => [
        Read("project.test-selection.read", "project.test-selection", "read", "test-selection-report",
            AiCapabilitySurface.Mcp)
    ];

    /// <summary>
    /// restore is a positional, non-destructive write on Mcp only.
    /// </summary>
    private static AiCapabilityDefinition[] TrashDefinitions() => [
        Read("project.trash.read", "project.trash", "read", "trash-entry", AiCapabilitySurface.Mcp),
        new("project.trash.restore", ContractVersion, "project.trash", "restore", "trash-entry",
            AiCapabilityAccessMode.Write, AiActionRiskClass.NonDestructiveWrite, AiCapabilitySurface.Mcp,
            AiCapabilitySurface.Mcp, AiCapabilityImplementationStatus.Available, true, false)
    ];

    /// <summary>
    /// apply is structural and narrowed to Mcp so it matches the preview.
    /// </summary>
    private static AiCapabilityDefinition[] VendorMigrationDefinitions() => [
        Read("project.vendor-migration.preview", "project.vendor-migration", "preview", "test-case",
            AiCapabilitySurface.Mcp),
        Write("project.vendor-migration.apply", "project.vendor-migration", "apply", "test-case",
            AiActionRiskClass.StructuralWrite, AiCapabilityImplementationStatus.Available, false) with
        {
            Surfaces = AiCapabilitySurface.Mcp,
            AvailableSurfaces = AiCapabilitySurface.Mcp
        }
    ];
}
