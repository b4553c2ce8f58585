using Google.Protobuf.WellKnownTypes;
using Privetec.ZenneRel.V1;

namespace Privetec.ZenneRel.Services;

/// <summary>What the gRPC service implementations share: the caller's tenant and name, paging and timestamps.</summary>
internal static class GrpcCallHelpers
{
    /// <summary>An empty tenant id means the single-tenant "default".</summary>
    public static string TenantOf(string? tenantId) => string.IsNullOrEmpty(tenantId) ? "default" : tenantId;

    /// <summary>The actor as the audit log names it: the display name, else the user id, else "system".</summary>
    public static string ActorDisplay(ActorContext? actor) =>
        actor is { DisplayName.Length: > 0 } ? actor.DisplayName : actor is { UserId.Length: > 0 } ? actor.UserId : "system";

    public static Guid? ActorId(ActorContext? actor) => Guid.TryParse(actor?.UserId, out var id) ? id : null;

    /// <summary>The page token is the offset; the page size defaults to 50 and is clamped to 1..100.</summary>
    public static (int PageSize, int Offset) PageOf(PageRequest? page)
    {
        int.TryParse(page?.PageToken, out var offset);
        return (Math.Clamp(page?.PageSize > 0 ? page.PageSize : 50, 1, 100), Math.Max(offset, 0));
    }

    /// <summary>A full page has a next page token; a shorter one ends the listing.</summary>
    public static PageResponse NextPage(int count, int pageSize, int offset) =>
        new() { NextPageToken = count == pageSize ? (offset + pageSize).ToString() : string.Empty };

    public static Timestamp? Time(DateTime? at) => at is { } value ? Timestamp.FromDateTime(value.ToUniversalTime()) : null;
}
