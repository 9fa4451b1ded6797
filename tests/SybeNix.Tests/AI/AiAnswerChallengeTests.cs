/*
 * Checks that the answer challenge analyzer sets each stored rich result of a chat answer against
 * a fresh replay of the same query and classifies it. The first test covers each status. It also
 * shows that the challenge id depends on the turn and the data but not on when the analysis runs.
 * The second test shows that without a current replay every claim stays unassessable.
 */
using RuntimeWebMain.AI.AnswerChallenge;
using RuntimeWebMain.AI.ProjectChat;
using RuntimeWebMain.AI.ProjectKnowledge;
using Xunit;

namespace SybeNix.Tests.AI;

public class AiAnswerChallengeTests
{
    /// <summary>
    /// A fixed UTC clock, so the evidence timestamps and the challenge ids stay the same from run
    /// to run.
    /// </summary>
    private static readonly DateTime Now = new(2026, 6, 1, 12, 0, 0, DateTimeKind.Utc);

    /// <summary>
    /// Every evidence set cites the single source S1 and was generated one day before Now; only the
    /// rich results differ between the stored answer and the replay.
    /// </summary>
    private static ProjectAiChatEvidenceSet Evidence(params ProjectAiChatRichResult[] results) =>
        new(new ProjectAiChatIntent("count", "How many?", "Count", "", ""), "P1", Now.AddDays(-1), [],
            [new ProjectAiChatEvidenceSource("S1", "Login works", "test_case", "P1", "S1", "/case/1")], [], 0, false) { RichResults = results };

    /// <summary>
    /// Each result holds one row citing S1, so a claim built from it inherits that source;
    /// truncated marks a result whose rows were cut off.
    /// </summary>
    private static ProjectAiChatRichResult Result(string id, long count, bool truncated = false) =>
        new(id, ProjectAiChatRichResultKind.Table, "Cases", count, [], [new ProjectKnowledgeRow(new Dictionary<string, string?>(), ["S1"])], truncated);

    [Fact]
    public void Challenge_compares_each_result_with_the_current_snapshot()
    {
        var analyzer = new AiAnswerChallengeAnalyzer();
        // The first set is the stored answer and the second the current replay: a is unchanged, b
        // drops from 12 to 7, c is truncated and gone is absent.
        var request = new AiAnswerChallengeRequest(Guid.NewGuid(),
            Evidence(Result("a", 12), Result("b", 12), Result("c", 12), Result("gone", 3)),
            Evidence(Result("a", 12), Result("b", 7), Result("c", 12, truncated: true)), true);

        var result = analyzer.Analyze(request, Now);

        // The statuses follow the stored order: an equal count confirms, a changed count
        // contradicts, a truncated count weakens, and a missing result cannot be assessed, like
        // the one further claim.
        Assert.Equal([AiAnswerChallengeStatus.Confirmed, AiAnswerChallengeStatus.Contradicted, AiAnswerChallengeStatus.Weakened,
            AiAnswerChallengeStatus.NotAssessable, AiAnswerChallengeStatus.NotAssessable], result.Claims.Select(claim => claim.Status));
        // The tuple lists weakened before contradicted, unlike the status order above.
        Assert.Equal((1, 1, 1, 2), (result.ConfirmedCount, result.WeakenedCount, result.ContradictedCount, result.NotAssessableCount));
        Assert.Equal("S1", Assert.Single(result.Claims[0].Sources).SourceId);
        Assert.Contains(AiAnswerChallengeLimitation.ModelInterpretationNotFactChecked, result.Limitations);
        // The same turn against the same data is the same challenge, which the stored evidence finds again.
        Assert.Equal(result.ChallengeId, analyzer.Analyze(request, Now.AddMinutes(5)).ChallengeId);
        // The challenge built into project evidence for P1 can be found again by its id.
        Assert.True(AiAnswerChallengeEvidenceBuilder.ContainsChallenge(new AiAnswerChallengeEvidenceBuilder().Build(result, "P1"), result.ChallengeId));
    }

    [Fact]
    public void Without_a_replay_nothing_is_assessable()
    {
        // No current set and the flag false, so there is nothing to compare against.
        var result = new AiAnswerChallengeAnalyzer().Analyze(new AiAnswerChallengeRequest(Guid.NewGuid(), Evidence(Result("a", 12)), null!, false), Now);

        Assert.Equal(AiAnswerChallengeStatus.NotAssessable, Assert.Single(result.Claims).Status);
        // Both limitations appear, in this order.
        Assert.Equal([AiAnswerChallengeLimitation.OriginalScopeUnknown, AiAnswerChallengeLimitation.NoReplayableQuery], result.Limitations);
        // With no replay there is no snapshot, so the fingerprint is empty.
        Assert.Equal("", result.CurrentSnapshotFingerprint);
    }
}
