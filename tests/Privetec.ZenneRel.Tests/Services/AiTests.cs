/*
 * Runs the AI features against an in-process provider server on a free loopback port.
 * EmbeddingWorker chunks and embeds an ingested document. NlRequestParser pulls a resource, a
 * duration and a justification from free text. RiskScoringService adds the provider's adjustment
 * to its rule-based score. Each test builds its own HttpAiProvider from Config, which enables AI
 * with small chunk settings and points at the running server unless another base URL is given.
 */
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Privetec.ZenneRel.Data.Entities.Tenant;
using Privetec.ZenneRel.Infrastructure.Cache;
using Privetec.ZenneRel.Infrastructure.Configuration;
using Privetec.ZenneRel.Services;
using Privetec.ZenneRel.Services.Api;
using Privetec.ZenneRel.Stubs;
using Privetec.ZenneRel.Tests.Data;

namespace Privetec.ZenneRel.Tests.Services;

/// <summary>Embeddings, request parsing and risk scoring through HttpAiProvider and the AI provider stand-in on 127.0.0.1.</summary>
public sealed class AiTests(MigratedDatabase db) : IClassFixture<MigratedDatabase>, IAsyncLifetime
{
    private const string Tenant = "default";
    /// <summary>
    /// Port 0 lets the operating system choose a free port, read from Urls once started.
    /// </summary>
    private readonly WebApplication _provider = AiProvider.Create("http://127.0.0.1:0");

    public Task InitializeAsync() => _provider.StartAsync();

    public async Task DisposeAsync() => await _provider.DisposeAsync();

    /// <summary>
    /// ChunkSize 40 with ChunkOverlap 10 matches the values the embedding test passes to
    /// SplitIntoChunks, so the stored chunks can be compared with them.
    /// </summary>
    private AiConfig Config(string? baseUrl = null) => new()
    {
        Enabled = true, Provider = "ollama", OllamaBaseUrl = baseUrl ?? _provider.Urls.First(), ChunkSize = 40, ChunkOverlap = 10,
    };

    [Fact]
    public async Task Rag_document_is_embedded_by_the_worker_and_listed_in_the_audit()
    {
        var rag = new RagRepository(db.Tenant);
        // The document enters with embedding status pending, which the loop below waits to see
        // change.
        var doc = await rag.IngestDocumentAsync(new RagDocument
        {
            DocType = "runbook", Title = "Restarting web01", ContentHash = "h1",
            ContentText = "Stop the web service on web01, rotate its logs, then start it again and check the health page.",
        }, Tenant, default);
        // The worker gets an election this node already holds, asserted on the next line.
        var election = new LeaderElectionService(new InMemoryCacheProvider(), new NodeConfig(), NullLogger<LeaderElectionService>.Instance);
        Assert.True(await election.TryAcquireOrRenewAsync(default));
        var config = Config();
        using var worker = new EmbeddingWorker(rag, new HttpAiProvider(config), new SingleTenantProvider(), election, config, NullLogger<EmbeddingWorker>.Instance);

        // The worker's first cycle comes 30 seconds after its start.
        await worker.StartAsync(default);
        // The 60-second deadline leaves room beyond the worker's start delay.
        var deadline = DateTime.UtcNow.AddSeconds(60);
        while ((await rag.GetDocumentAsync(doc.Id, Tenant, default))!.EmbeddingStatus == "pending" && DateTime.UtcNow < deadline)
            await Task.Delay(500);
        await worker.StopAsync(default);

        await using var ctx = await db.Tenant.CreateDbContextForTenantAsync(Tenant);
        var chunks = await ctx.RagEmbeddings.Where(e => e.DocumentId == doc.Id).OrderBy(e => e.ChunkIndex).ToListAsync();
        // The stored chunk texts, in ChunkIndex order, must equal splitting the same text with the
        // same 40 and 10 settings.
        Assert.Equal(EmbeddingWorker.SplitIntoChunks(doc.ContentText, 40, 10), chunks.Select(c => c.ChunkText));
        // The vector is stored as comma-separated numbers.
        var vector = chunks[0].EmbeddingVector!.Split(',').Select(float.Parse).ToArray();
        Assert.Equal(1536, vector.Length);
        // 1536 values whose squares sum to between 0.999 and 1.001, which means a unit-length
        // vector.
        Assert.InRange(vector.Sum(v => v * v), 0.999f, 1.001f);

        var controller = new RagAuditController(NullLogger<RagAuditController>.Instance, rag) { ControllerContext = new() { HttpContext = new DefaultHttpContext() } };
        // The result value is serialized so its items can be read; the property names are
        // PascalCase, as checked below.
        var listed = JsonSerializer.SerializeToElement(Assert.IsType<OkObjectResult>(await controller.ListDocuments(ct: default)).Value);
        var item = Assert.Single(listed.GetProperty("items").EnumerateArray());
        Assert.Equal(("Restarting web01", "completed", "text-embedding-3-small"),
            (item.GetProperty("Title").GetString(), item.GetProperty("EmbeddingStatus").GetString(), item.GetProperty("EmbeddingModel").GetString()));
    }

    [Fact]
    public async Task Natural_language_request_is_parsed_by_the_provider_against_the_tenant_resources()
    {
        var resources = new ResourceRepository(db.Tenant);
        await resources.CreateResourceAsync(new ResResource { DisplayName = "db-prod-7", ResourceType = "database", ModuleId = "com.test.sql" }, Tenant, default);
        var parser = new NlRequestParser(new HttpAiProvider(Config()), new RagRepository(db.Tenant), resources, NullLogger<NlRequestParser>.Instance);

        // "2 hours" becomes 120 minutes, and the justification is the text after "because".
        var parsed = await parser.ParseAsync("I need db-prod-7 for 2 hours because the nightly import failed", Tenant, default);

        Assert.Equal(("db-prod-7", 120, "the nightly import failed", true),
            (parsed.ResourceName, parsed.DurationMinutes, parsed.Justification, parsed.IsHighConfidence));
    }

    [Fact]
    public async Task Risk_score_takes_the_provider_adjustment_and_stays_rule_based_when_the_provider_refuses()
    {
        // Tier 1, 30 minutes and a fixed request time keep the rule-based base score the same on
        // every run.
        var context = new RiskScoringContext { ResourceCriticalityTier = 1, DurationMinutes = 30, RequestedAt = new DateTime(2026, 1, 5, 10, 0, 0), Justification = "fix" };
        var scored = await new RiskScoringService(NullLogger<RiskScoringService>.Instance, new HttpAiProvider(Config())).ScoreAsync(context, default);
        Assert.True(scored.AiUsed);
        Assert.NotEqual(0, scored.AiAdjustment);
        // The final score is exactly the base score plus the provider's adjustment.
        Assert.Equal(scored.BaseScore + scored.AiAdjustment, scored.Score);

        // A LicenseServer app on its own port answers in place of the AI provider, so the provider
        // call does not succeed.
        await using var refusing = LicenseServer.Create("http://127.0.0.1:0");
        await refusing.StartAsync();
        scored = await new RiskScoringService(NullLogger<RiskScoringService>.Instance, new HttpAiProvider(Config(refusing.Urls.First()))).ScoreAsync(context, default);
        // When the provider call does not succeed, AiUsed is false, the adjustment is 0 and the
        // score falls back to the base score.
        Assert.Equal((false, 0, scored.BaseScore), (scored.AiUsed, scored.AiAdjustment, scored.Score));
    }
}
