/*
 * Scores an access request from 0 to 100 by adding fixed points for criticality tier, duration,
 * off-hours timing, first-time access and a blank justification, then optionally shifting that sum
 * by a model-supplied adjustment. ScoreAsync calls the static rule scorer first and asks the
 * provider for an adjustment only when one was injected. It then clamps the total and maps it to
 * low, medium or high. Any exception from the provider path leaves the adjustment at zero, so a
 * result is always produced from the rules alone. A factor list naming the strongest rule hits is
 * returned with the score.
 */
using System.Text.Json;
using Microsoft.Extensions.Logging;

namespace Privetec.ZenneRel.Services;

/// <summary>
/// Hybrid risk scoring: deterministic base score + optional AI adjustment (±20 pts),
/// capped at [0, 100].
/// </summary>
public sealed class RiskScoringService
{
    /// <summary>
    /// Null when no provider was supplied; ScoreAsync then skips the model step entirely and
    /// reports AiUsed as false.
    /// </summary>
    private readonly IAiProvider? _ai;
    private readonly ILogger<RiskScoringService> _logger;

    public RiskScoringService(ILogger<RiskScoringService> logger, IAiProvider? ai = null)
    {
        _logger = logger;
        _ai = ai;
    }

    /// <summary>
    /// Example: tier 1 (30) plus 150 minutes (10), requested at 20:00 (15), with a justification
    /// and prior access, gives a base of 55. An adjustment of +20 then yields 75, which lands in
    /// high.
    /// </summary>
    public async Task<RiskScore> ScoreAsync(RiskScoringContext ctx, CancellationToken ct)
    {
        var baseScore = ComputeRuleBasedScore(ctx);

        int aiAdjustment = 0;
        bool aiUsed = false;

        if (_ai is not null)
        {
            // aiUsed becomes true whenever this call returns, even when the reply could not be
            // parsed, because GetAiAdjustmentAsync turns parse errors into a zero adjustment
            // itself.
            try
            {
                aiAdjustment = await GetAiAdjustmentAsync(ctx, ct);
                aiUsed = true;
            }
            catch (Exception ex)
            {
                // The catch takes every exception type, so cancellation through ct is also logged
                // and absorbed here rather than propagated.
                _logger.LogWarning(ex, "RiskScoring: AI scoring failed; falling back to rule-based score.");
            }
        }

        var finalScore = Math.Clamp(baseScore + aiAdjustment, 0, 100);
        // 75 and above is high, 40 to 74 is medium, and anything below 40 is low.
        var level = finalScore switch { >= 75 => "high", >= 40 => "medium", _ => "low" };

        _logger.LogDebug(
            "RiskScoring: base={Base} ai={AiAdj} final={Final} level={Level} aiUsed={AiUsed}",
            baseScore, aiAdjustment, finalScore, level, aiUsed);

        return new RiskScore
        {
            Score = finalScore,
            Level = level,
            BaseScore = baseScore,
            AiAdjustment = aiAdjustment,
            AiUsed = aiUsed,
            Factors = BuildFactors(ctx, baseScore)
        };
    }

    public static int ComputeRuleBasedScore(RiskScoringContext ctx)
    {
        int score = 0;

        // Any tier other than 1 or 2, including 0 or negative values, adds the minimum 5 points.
        score += ctx.ResourceCriticalityTier switch { 1 => 30, 2 => 15, _ => 5 };

        // Bands use exclusive lower bounds: exactly 240 minutes adds 10, 241 adds 20, and 60 or
        // less adds nothing.
        score += ctx.DurationMinutes switch { > 240 => 20, > 120 => 10, > 60 => 5, _ => 0 };

        // The hour is read as stored, with no time-zone conversion; the default RequestedAt is
        // UtcNow, so business hours are judged in UTC unless the caller supplies another value.
        var hour = ctx.RequestedAt.Hour;
        if (hour < 8 || hour >= 18) score += 15;

        if (ctx.IsFirstTimeAccess) score += 15;
        if (string.IsNullOrWhiteSpace(ctx.Justification)) score += 10;

        // The rule points always sum to between 5 and 90, so with these rules the clamp leaves the
        // value unchanged.
        return Math.Clamp(score, 0, 100);
    }

    private async Task<int> GetAiAdjustmentAsync(RiskScoringContext ctx, CancellationToken ct)
    {
        // Only the integer adjustment property of the requested object is read below; the reason
        // text is ignored.
        const string systemPrompt = """
            You are a security risk analyst for a PAM system. Given an access request context,
            provide a risk adjustment between -20 and +20 based on:
            - Quality and specificity of the justification
            - Whether the request pattern seems unusual
            - Any concerning keywords or patterns

            Respond with ONLY a JSON object: {"adjustment": 0, "reason": "..."}
            """;

        var userPrompt =
            $"Resource: {ctx.ResourceName} (Tier {ctx.ResourceCriticalityTier})\n" +
            $"Duration: {ctx.DurationMinutes} minutes\n" +
            $"Justification: {ctx.Justification}\n" +
            $"Time: {ctx.RequestedAt:u}\n" +
            $"First time access: {ctx.IsFirstTimeAccess}";

        // The null-forgiving operator relies on ScoreAsync calling this only after it has checked
        // _ai.
        var response = await _ai!.CompleteAsync(systemPrompt, userPrompt, ct);

        try
        {
            // A reply that is not JSON, lacks adjustment, or holds a non-integer value falls into
            // the catch and yields 0. An out-of-range integer such as 35 is clamped to 20.
            using var doc = JsonDocument.Parse(response);
            return Math.Clamp(
                doc.RootElement.GetProperty("adjustment").GetInt32(),
                -20, 20);
        }
        catch
        {
            return 0;
        }
    }

    private static IReadOnlyList<string> BuildFactors(RiskScoringContext ctx, int baseScore)
    {
        // Factors mirror only the top band of each rule, so tier 2 and durations of 61 to 240
        // minutes add points but produce no factor.
        var factors = new List<string>();
        if (ctx.ResourceCriticalityTier == 1) factors.Add("tier_1_resource");
        if (ctx.DurationMinutes > 240) factors.Add("long_duration");
        if (ctx.RequestedAt.Hour < 8 || ctx.RequestedAt.Hour >= 18) factors.Add("outside_business_hours");
        if (ctx.IsFirstTimeAccess) factors.Add("first_time_access");
        if (string.IsNullOrWhiteSpace(ctx.Justification)) factors.Add("no_justification");
        return factors;
    }
}

public sealed class RiskScoringContext
{
    public Guid RequestorId { get; init; }
    public string ResourceName { get; init; } = string.Empty;
    public short ResourceCriticalityTier { get; init; } = 2;
    public int DurationMinutes { get; init; } = 60;
    public string Justification { get; init; } = string.Empty;
    public DateTime RequestedAt { get; init; } = DateTime.UtcNow;
    public bool IsFirstTimeAccess { get; init; }
}

public sealed class RiskScore
{
    public int Score { get; init; }
    public string Level { get; init; } = "low";
    public int BaseScore { get; init; }
    public int AiAdjustment { get; init; }
    public IReadOnlyList<string> Factors { get; init; } = [];
    public bool AiUsed { get; init; }
}
