// Left out of the build (README): a second parameter list of the record that builds in AiProjectActionService.NestedRecords.cs with all these members, kept beside AiProjectActionService.TestRunActions.cs.
        private sealed partial record ExploratoryAction(
            Guid RequestId,
            Guid SessionId,
            long Revision,
            int PlanId,
            string Title,
            string Charter,
            int Timebox,
            ExploratoryTransition Transition,
            string Summary,
            ExploratoryEntryKind Kind,
            string Text,
            ExploratoryEvidenceInput Evidence);
