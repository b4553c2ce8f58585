/*
 * Serves the browser portal's backend routes under /portal. Login and MFA pass credentials to the
 * auth service and put the returned session token into an HttpOnly cookie, and the [Authorize]
 * actions then read the caller's claims (NameIdentifier, "tid", roles, "mfa"). Account actions
 * read users, grants and pending workflow requests from repositories, and a grant extension is
 * filed as a new pending workflow request. SIEM target actions read and rewrite the JSON
 * configuration file directly, so edits apply only after a restart, while a test event goes
 * through the forwarder. Log actions scan dated log files on disk to filter, page, list and zip
 * them.
 */
namespace Privetec.ZenneRel.Services.Api;

using System.Security.Claims;
using System.Text.Json;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Privetec.ZenneRel.V1;

[ApiController]
[Route("portal")]
public sealed class PortalBffController : ControllerBase
{
    /// <summary>
    /// SetSessionCookie and Logout share this name; the delete in Logout also needs Path "/" to
    /// match the appended cookie, or the browser keeps it.
    /// </summary>
    private const string CookieName = "zennerel_session";
    /// <summary>
    /// The injected collaborators are assigned once in the constructor and never reassigned.
    /// </summary>
    private readonly AuthServiceImpl _auth;
    private readonly IUserRepository _users;
    private readonly IAccessRepository _access;
    private readonly IWorkflowRepository _workflow;
    private readonly ISiemForwarder _siemForwarder;
    private readonly ILogger<PortalBffController> _logger;

    public PortalBffController(
        AuthServiceImpl auth,
        IUserRepository users,
        IAccessRepository access,
        IWorkflowRepository workflow,
        ISiemForwarder siemForwarder,
        ILogger<PortalBffController> logger)
    {
        _auth = auth;
        _users = users;
        _access = access;
        _workflow = workflow;
        _siemForwarder = siemForwarder;
        _logger = logger;
    }

    [HttpPost("login")]
    public async Task<IActionResult> Login([FromBody] LoginRequest body, CancellationToken ct)
    {
        // Blank input is rejected with 400 before the auth service is called.
        if (string.IsNullOrWhiteSpace(body.Username) || string.IsNullOrWhiteSpace(body.Password))
        {
            return BadRequest(new { error = "username and password are required" });
        }

        // The tenant is fixed to "default". The IP becomes an empty string when the connection has
        // no remote address, and the user agent is the raw header text, which is empty when the
        // header is absent.
        var response = await _auth.Authenticate(new AuthenticateRequest
        {
            TenantId = "default",
            Username = body.Username,
            Password = body.Password,
            IpAddress = HttpContext.Connection.RemoteIpAddress?.ToString() ?? "",
            UserAgent = Request.Headers.UserAgent.ToString(),
        }, null!);

        // Only Unauthenticated becomes 401 and carries the service's detail. Any other non-Ok
        // status collapses to a generic 500 body.
        if (response.Status == ZenneRelStatus.Unauthenticated)
        {
            return Unauthorized(new { error = response.ErrorDetail });
        }
        if (response.Status != ZenneRelStatus.Ok)
        {
            return StatusCode(500, new { error = "internal_error" });
        }

        // No cookie is set on this path. The client must post the pre-auth token with a code to
        // the mfa route to get a session.
        if (response.MfaRequired)
        {
            return Ok(new { mfaRequired = true, preAuthToken = response.PreAuthToken });
        }

        // The session token is not echoed in the body; it reaches the client only through the
        // cookie.
        SetSessionCookie(response.SessionToken);
        return Ok(new { mfaRequired = false, loggedIn = true });
    }

    [HttpPost("mfa")]
    public async Task<IActionResult> CompleteMfa([FromBody] MfaRequest body, CancellationToken ct)
    {
        if (string.IsNullOrWhiteSpace(body.PreAuthToken) || string.IsNullOrWhiteSpace(body.MfaCode))
        {
            return BadRequest(new { error = "preAuthToken and mfaCode are required" });
        }

        // A missing MfaMethodId is sent as an empty string. Tenant and status handling match
        // Login.
        var response = await _auth.CompleteMfa(new CompleteMfaRequest
        {
            TenantId = "default",
            PreAuthToken = body.PreAuthToken,
            MfaCode = body.MfaCode,
            MfaMethodId = body.MfaMethodId ?? "",
        }, null!);

        if (response.Status == ZenneRelStatus.Unauthenticated)
        {
            return Unauthorized(new { error = response.ErrorDetail });
        }
        if (response.Status != ZenneRelStatus.Ok)
        {
            return StatusCode(500, new { error = "internal_error" });
        }

        // Reached only when the status is Ok, so the cookie is set only after a successful second
        // factor.
        SetSessionCookie(response.SessionToken);
        return Ok(new { loggedIn = true });
    }

    [HttpPost("logout")]
    public IActionResult Logout()
    {
        // The options mirror SetSessionCookie. Only the browser cookie is removed; the auth
        // service is not called, and the route works without a session.
        Response.Cookies.Delete(CookieName, new CookieOptions
        {
            Path = "/",
            HttpOnly = true,
            Secure = true,
            SameSite = SameSiteMode.Strict,
        });
        return Ok(new { loggedOut = true });
    }

    [HttpGet("me")]
    [Microsoft.AspNetCore.Authorization.Authorize]
    public async Task<IActionResult> GetMe(CancellationToken ct)
    {
        // The subject comes from the NameIdentifier claim, and a missing "tid" claim falls back to
        // the "default" tenant.
        var userId = User.FindFirstValue(System.Security.Claims.ClaimTypes.NameIdentifier);
        var tenantId = User.FindFirstValue("tid") ?? "default";

        // A missing or non-GUID subject counts as a broken session (401), not a bad request.
        if (string.IsNullOrEmpty(userId) || !Guid.TryParse(userId, out var uid))
        {
            return Unauthorized(new { error = "invalid_session" });
        }

        var user = await _users.GetUserByIdAsync(uid, tenantId, ct);
        if (user is null)
        {
            return NotFound(new { error = "user_not_found" });
        }

        // Roles and mfaVerified come from the current claims, not from the stored user.
        // mfaVerified is true only when the "mfa" claim is exactly "true".
        return Ok(new
        {
            id = user.Id,
            username = user.Username,
            displayName = user.DisplayName,
            email = user.Email,
            tenantId,
            roles = User.FindAll(ClaimTypes.Role).Select(c => c.Value),
            mfaVerified = User.FindFirstValue("mfa") == "true",
        });
    }

    [HttpGet("dashboard")]
    [Microsoft.AspNetCore.Authorization.Authorize]
    public async Task<IActionResult> GetDashboard(CancellationToken ct)
    {
        var tenantId = User.FindFirstValue("tid") ?? "default";
        // Both queries are filtered by tenant only and ask for at most 10 rows. The counts below
        // are the sizes of the returned lists, not tenant-wide totals.
        var activeGrants = await _access.GetActiveGrantsAsync(tenantId, pageSize: 10, offset: 0, ct: ct);
        var pendingTasks = await _workflow.ListPendingRequestsAsync(tenantId, limit: 10, ct);

        return Ok(new
        {
            activeGrantCount = activeGrants.Count,
            pendingTaskCount = pendingTasks.Count,
            grants = activeGrants.Select(g => new { g.Id, g.ResourceId, g.ExpiresAt }),
            tasks = pendingTasks.Select(r => new { r.Id, r.RequestNumber, r.SubmittedAt }),
        });
    }

    [HttpPost("grants/{grantId}/extend")]
    [Microsoft.AspNetCore.Authorization.Authorize]
    public async Task<IActionResult> RequestExtension(string grantId, [FromBody] ExtensionRequest body, CancellationToken ct)
    {
        var tenantId = User.FindFirstValue("tid") ?? "default";
        var userId = User.FindFirstValue(System.Security.Claims.ClaimTypes.NameIdentifier);

        // Both the route id and the caller's NameIdentifier must parse as GUIDs. A missing claim
        // also ends here with 400.
        if (!Guid.TryParse(grantId, out var gid) || !Guid.TryParse(userId, out var uid))
        {
            return BadRequest(new { error = "invalid_request" });
        }

        var grant = await _access.GetGrantAsync(gid, tenantId, ct);
        if (grant is null)
        {
            return NotFound(new { error = "grant_not_found" });
        }

        // A caller may only extend a grant whose UserId is their own; anyone else gets 403 through
        // Forbid.
        if (grant.UserId != uid)
        {
            return Forbid();
        }

        // An exact, case-sensitive compare: only the status string "active" passes.
        if (grant.Status != "active")
        {
            return BadRequest(new { error = "grant_not_active", detail = "Only active grants can be extended." });
        }

        // Create a workflow request for the extension
        var requestedMinutes = Math.Clamp(body.ExtensionMinutes, 15, 480);
        // Minutes are clamped to 15..480, so 5 becomes 15, 600 becomes 480 and 60 stays 60.
        // RequestNumber is "EXT-", then the UTC time to the second, then the first 8 characters of
        // the grant GUID. The grant is referenced only through that suffix.
        var extensionRequest = new Privetec.ZenneRel.Data.Entities.Tenant.WfRequest
        {
            Id = Guid.NewGuid(),
            RequestNumber = $"EXT-{DateTime.UtcNow:yyyyMMddHHmmss}-{gid.ToString()[..8]}",
            RequestorId = uid,
            Status = "pending",
            Justification = $"Grant extension: {body.Reason ?? "additional time needed"}",
            RequestedDurationMinutes = requestedMinutes,
            SubmittedAt = DateTime.UtcNow,
            CreatedAt = DateTime.UtcNow,
            UpdatedAt = DateTime.UtcNow,
        };

        // Only the pending request is stored; the grant itself is not modified here.
        await _workflow.CreateRequestAsync(extensionRequest, tenantId, ct);

        _logger.LogInformation("Grant extension requested: grant {GrantId}, user {UserId}, {Minutes} minutes", gid, uid, requestedMinutes);

        return Ok(new
        {
            success = true,
            requestId = extensionRequest.Id,
            requestNumber = extensionRequest.RequestNumber,
            message = $"Extension request submitted for {requestedMinutes} minutes. Awaiting approval.",
        });
    }

    // ── SIEM Forwarder Management ─────────────────────────────────────────

    [HttpGet("siem/targets")]
    [Microsoft.AspNetCore.Authorization.Authorize(Roles = "admin,security_admin")]
    public IActionResult GetSiemTargets()
    {
        // LoadConfig returns null only when the file is missing, which gives 500 here.
        var config = LoadConfig();
        if (config is null)
        {
            return StatusCode(500, new { error = "config_not_found" });
        }

        // A config with no "siem" section is not an error and returns an empty target list.
        var siem = config.RootElement.TryGetProperty("siem", out var s) ? s : (JsonElement?)null;
        if (siem is null)
        {
            return Ok(new { targets = Array.Empty<object>() });
        }

        var targets = new List<object>();

        // New format: targets array
        if (siem.Value.TryGetProperty("targets", out var targetsArr) && targetsArr.ValueKind == JsonValueKind.Array)
        {
            // Each element of the targets array is copied key by key into a dictionary so that
            // selected values can be replaced before serialization.
            foreach (var t in targetsArr.EnumerateArray())
            {
                var masked = new Dictionary<string, object?>();
                foreach (var prop in t.EnumerateObject())
                {
                    // Mask sensitive fields
                    if (prop.Name is "token" or "sharedKey" or "authToken" or "AuthToken")
                    {
                        // These exact, case-sensitive key spellings get a fixed mask string
                        // instead of their value. Other spellings pass through.
                        masked[prop.Name] = "••••••••";
                    }
                    else if (prop.Name == "headers")
                    {
                        // The whole headers value is masked whatever its shape, so header names
                        // are hidden too.
                        masked[prop.Name] = "••••••••";
                    }
                    else
                    {
                        // Numbers come back as double, so a port of 514 is returned as 514.
                        // Objects and arrays are returned as their raw JSON text.
                        masked[prop.Name] = prop.Value.ValueKind switch
                        {
                            JsonValueKind.String => prop.Value.GetString(),
                            JsonValueKind.Number => prop.Value.GetDouble(),
                            JsonValueKind.True => true,
                            JsonValueKind.False => false,
                            _ => prop.Value.ToString(),
                        };
                    }
                }
                targets.Add(masked);
            }
        }
        else
        {
            // Legacy single-target format — convert to targets list
            var legacy = new Dictionary<string, object?>();
            // In the legacy single-object format every value is stringified, so the same port is
            // returned as "514". Only authToken and AuthToken are masked here.
            foreach (var prop in siem.Value.EnumerateObject())
            {
                if (prop.Name is "authToken" or "AuthToken")
                {
                    legacy[prop.Name] = "••••••••";
                }
                else
                {
                    legacy[prop.Name] = prop.Value.ToString();
                }
            }
            // The legacy section is wrapped as a one-element list, so clients always receive an
            // array.
            targets.Add(legacy);
        }

        return Ok(new { targets });
    }

    [HttpPost("siem/targets")]
    [Microsoft.AspNetCore.Authorization.Authorize(Roles = "admin")]
    public IActionResult AddSiemTarget([FromBody] JsonElement body)
    {
        // LoadConfig only confirms that the file exists and parses. The file is then read again as
        // a mutable JsonNode tree for editing.
        var config = LoadConfig();
        if (config is null)
        {
            return StatusCode(500, new { error = "config_not_found" });
        }

        var configPath = GetConfigPath();
        var root = System.Text.Json.Nodes.JsonNode.Parse(System.IO.File.ReadAllText(configPath))!.AsObject();

        // Missing "siem" or "targets" nodes are created. A legacy section gains a targets array
        // beside its old keys, after which GetSiemTargets lists only that array.
        if (!root.ContainsKey("siem"))
        {
            root["siem"] = new System.Text.Json.Nodes.JsonObject();
        }

        var siem = root["siem"]!.AsObject();

        if (!siem.ContainsKey("targets"))
        {
            siem["targets"] = new System.Text.Json.Nodes.JsonArray();
        }

        var targets = siem["targets"]!.AsArray();
        // The posted JSON is appended as sent, whatever its shape. It is parsed again from raw
        // text so the new node can join this tree.
        var newTarget = System.Text.Json.Nodes.JsonNode.Parse(body.GetRawText())!;
        targets.Add(newTarget);

        // The whole file is rewritten, indented. The running forwarder is not touched, which is
        // why the reply asks for a restart.
        System.IO.File.WriteAllText(configPath, root.ToJsonString(new JsonSerializerOptions { WriteIndented = true }));

        // The target's "type" value is logged, or "unknown" when the body has no such property.
        _logger.LogInformation("SIEM target added via portal: {Type}", body.TryGetProperty("type", out var tv) ? tv.GetString() : "unknown");
        return Ok(new { success = true, message = "SIEM target added. Restart the service to apply." });
    }

    [HttpPut("siem/targets/{index:int}")]
    [Microsoft.AspNetCore.Authorization.Authorize(Roles = "admin")]
    public IActionResult UpdateSiemTarget(int index, [FromBody] JsonElement body)
    {
        var configPath = GetConfigPath();
        var root = System.Text.Json.Nodes.JsonNode.Parse(System.IO.File.ReadAllText(configPath))!.AsObject();
        var targets = root["siem"]?["targets"]?.AsArray();

        // The {index:int} constraint means only integers reach this action. A config without a
        // targets array, or an index outside 0..Count-1, gives 404; with 2 targets, index 2 is not
        // found.
        if (targets is null || index < 0 || index >= targets.Count)
        {
            return NotFound(new { error = "target_not_found" });
        }

        var updatedTarget = System.Text.Json.Nodes.JsonNode.Parse(body.GetRawText())!;
        // The element is replaced as a whole, not merged, so any field missing from the body is
        // gone afterwards.
        targets[index] = updatedTarget;

        System.IO.File.WriteAllText(configPath, root.ToJsonString(new JsonSerializerOptions { WriteIndented = true }));

        _logger.LogInformation("SIEM target {Index} updated via portal", index);
        return Ok(new { success = true, message = "SIEM target updated. Restart the service to apply." });
    }

    [HttpDelete("siem/targets/{index:int}")]
    [Microsoft.AspNetCore.Authorization.Authorize(Roles = "admin")]
    public IActionResult DeleteSiemTarget(int index)
    {
        var configPath = GetConfigPath();
        var root = System.Text.Json.Nodes.JsonNode.Parse(System.IO.File.ReadAllText(configPath))!.AsObject();
        // The lookup and bounds check are the same as in UpdateSiemTarget.
        var targets = root["siem"]?["targets"]?.AsArray();

        if (targets is null || index < 0 || index >= targets.Count)
        {
            return NotFound(new { error = "target_not_found" });
        }

        // Get type name for log before removing
        var removedType = targets[index]?["type"]?.ToString() ?? "unknown";

        // Later targets shift down by one. Deleting index 0 of [a, b, c] leaves b at index 0, so
        // indexes read before a delete no longer line up.
        targets.RemoveAt(index);

        System.IO.File.WriteAllText(configPath, root.ToJsonString(new JsonSerializerOptions { WriteIndented = true }));

        _logger.LogInformation("SIEM target {Index} ({Type}) removed via portal", index, removedType);
        return Ok(new { success = true, message = "SIEM target removed. Restart the service to apply." });
    }

    [HttpPost("siem/test")]
    [Microsoft.AspNetCore.Authorization.Authorize(Roles = "admin,security_admin")]
    public async Task<IActionResult> TestSiemTargets(CancellationToken ct)
    {
        var tenantId = User.FindFirstValue("tid") ?? "default";
        var userId = User.FindFirstValue(System.Security.Claims.ClaimTypes.NameIdentifier);

        // ActorId is null when the subject claim is missing or not a GUID, and ActorDisplay falls
        // back to "admin".
        var testEvent = new SiemEvent
        {
            TenantId = tenantId,
            Category = "System",
            Action = "SiemTestEvent",
            ActorDisplay = User.FindFirstValue(System.Security.Claims.ClaimTypes.Name) ?? "admin",
            ActorId = Guid.TryParse(userId, out var uid) ? uid : (Guid?)null,
            Result = "Success",
            Detail = "Test event sent from ZENNEREL web portal",
            IpAddress = HttpContext.Connection.RemoteIpAddress?.ToString(),
            OccurredAt = DateTime.UtcNow,
            SourceNode = Environment.MachineName,
            Severity = "info",
        };

        // A failure still returns 200 with success false and the exception message, so clients
        // must read the success flag rather than the status code.
        try
        {
            await _siemForwarder.ForwardEventAsync(testEvent, ct);
            return Ok(new { success = true, message = "Test event sent to all configured SIEM targets." });
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "SIEM test event failed");
            return Ok(new { success = false, message = $"Test event failed: {ex.Message}" });
        }
    }

    // ── Log Viewer ────────────────────────────────────────────────────────

    [HttpGet("logs")]
    [Microsoft.AspNetCore.Authorization.Authorize(Roles = "admin,security_admin")]
    public IActionResult GetLogs(
        [FromQuery] string? level,
        [FromQuery] string? source,
        [FromQuery] string? search,
        [FromQuery] DateTime? from,
        [FromQuery] DateTime? to,
        [FromQuery] string logType = "main",
        [FromQuery] int limit = 200,
        [FromQuery] int offset = 0)
    {
        var tenantId = User.FindFirstValue("tid") ?? "default";
        var logDir = GetLogDirectory();

        // A missing log directory yields an empty result, not an error.
        if (logDir is null || !Directory.Exists(logDir))
        {
            return Ok(new { entries = Array.Empty<object>(), total = 0 });
        }

        // Determine log file prefix based on log type
        var prefix = logType switch
        {
            "audit" => "zennerel-audit-",
            "module" => "zennerel-module-",
            "error" => "zennerel-error-",
            _ => "zennerel-",
        };

        // Default date range: today
        var fromDate = from ?? DateTime.UtcNow.Date;
        // With no bounds, the range is today in UTC, from midnight until now. Only the date parts
        // are compared, against the date in each file name.
        var toDate = to ?? DateTime.UtcNow;

        // Descending order by name puts the newest files first because the date in the names is in
        // yyyyMMdd form. For "main" the "zennerel-*.log" pattern also matches audit, module and
        // error files.
        var logFiles = Directory.GetFiles(logDir, prefix + "*.log")
            .OrderByDescending(f => f)
            .ToList();

        var entries = new List<object>();
        foreach (var file in logFiles)
        {
            // Parse date from filename to filter files by date range
            var datePart = Path.GetFileNameWithoutExtension(file).Replace(prefix.TrimEnd('-'), "").TrimStart('-');
            // For "main", "zennerel-audit-yyyyMMdd" loses "zennerel" and leading dashes and
            // becomes "audit-yyyyMMdd". That fails the exact parse, so the other log kinds drop
            // out. For "audit", the same name reduces to the bare date.
            if (!DateTime.TryParseExact(datePart, "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out var fileDate)
                || fileDate.Date < fromDate.Date || fileDate.Date > toDate.Date)
            {
                continue;
            }

            try
            {
                // Files are streamed line by line, but every line of every file in range is
                // scanned.
                foreach (var line in System.IO.File.ReadLines(file))
                {
                    if (string.IsNullOrWhiteSpace(line))
                    {
                        continue;
                    }

                    try
                    {
                        // Each line is expected to be one JSON event. A line without "@l" counts
                        // as level Information.
                        var doc = JsonDocument.Parse(line);
                        var root = doc.RootElement;

                        // Apply filters
                        if (level is not null && !(root.TryGetProperty("@l", out var lv) ? lv.GetString()! : "Information").Equals(level, StringComparison.OrdinalIgnoreCase))
                        {
                            continue;
                        }

                        // The source filter is a case-insensitive substring match on
                        // SourceContext. Lines without that property are excluded whenever a
                        // source is given.
                        if (source is not null && (!root.TryGetProperty("SourceContext", out var sc) || !sc.GetString()!.Contains(source, StringComparison.OrdinalIgnoreCase)))
                        {
                            continue;
                        }

                        // The search is a substring test over the raw JSON line, so it can also
                        // match property names and keys.
                        if (search is not null && !line.Contains(search, StringComparison.OrdinalIgnoreCase))
                        {
                            continue;
                        }

                        // The line is deserialized again as a generic object so that it serializes
                        // back out as the original JSON shape.
                        entries.Add(JsonSerializer.Deserialize<object>(line)!);
                    }
                    catch
                    {
                        // skip malformed lines
                    }
                }
            }
            catch
            {
                // skip unreadable files
            }
        }

        // All matches are collected in memory first. total counts them before paging, and limit is
        // capped at 500, so limit 1000 still returns at most 500.
        var total = entries.Count;
        var paged = entries.Skip(offset).Take(Math.Min(limit, 500)).ToList();

        return Ok(new { entries = paged, total });
    }

    [HttpGet("logs/download")]
    [Microsoft.AspNetCore.Authorization.Authorize(Roles = "admin,security_admin")]
    public IActionResult DownloadLogs([FromQuery] DateTime? from, [FromQuery] DateTime? to, [FromQuery] string logType = "all")
    {
        var logDir = GetLogDirectory();
        if (logDir is null || !Directory.Exists(logDir))
        {
            return NotFound(new { error = "log_directory_not_found" });
        }

        // The default range is the last three days up to now, compared by date, so it spans four
        // calendar dates, today included.
        var fromDate = from ?? DateTime.UtcNow.AddDays(-3);
        var toDate = to ?? DateTime.UtcNow;

        var logFiles = new List<string>();
        foreach (var file in Directory.GetFiles(logDir, "zennerel-*.log"))
        {
            var name = Path.GetFileNameWithoutExtension(file);
            if (logType != "all")
            {
                var prefix = logType switch
                {
                    "audit" => "zennerel-audit-",
                    "module" => "zennerel-module-",
                    "error" => "zennerel-error-",
                    "main" => "zennerel-",
                    _ => "zennerel-",
                };
                // "main" excludes names that start with the other three kinds, and the other types
                // require their own prefix. An unknown type maps to "zennerel-", trimmed to
                // "zennerel", which every file matches, so it acts like "all".
                if ((logType == "main" && (name.StartsWith("zennerel-audit") || name.StartsWith("zennerel-module") || name.StartsWith("zennerel-error")))
                    || (logType != "main" && !name.StartsWith(prefix.TrimEnd('-'))))
                {
                    continue;
                }
            }

            // The date is the last dash-separated segment of 8 digits. A file with no such segment
            // is never included.
            var datePart = name.Split('-').LastOrDefault(p => p.Length == 8 && p.All(char.IsDigit));
            if (datePart is not null && DateTime.TryParseExact(datePart, "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out var fileDate))
            {
                if (fileDate.Date >= fromDate.Date && fileDate.Date <= toDate.Date)
                {
                    logFiles.Add(file);
                }
            }
        }

        if (logFiles.Count == 0)
        {
            return NotFound(new { error = "no_logs_found", from = fromDate, to = toDate });
        }

        // Build zip in memory
        var zipStream = new System.IO.MemoryStream();
        // leaveOpen keeps the MemoryStream alive after the archive is disposed. Disposing the
        // archive writes the zip directory, which must happen before the stream is returned.
        using (var archive = new System.IO.Compression.ZipArchive(zipStream, System.IO.Compression.ZipArchiveMode.Create, leaveOpen: true))
        {
            foreach (var file in logFiles)
            {
                var entryName = Path.GetFileName(file);
                var entry = archive.CreateEntry(entryName, System.IO.Compression.CompressionLevel.Optimal);
                using var entryStream = entry.Open();
                // FileShare.ReadWrite lets a file be read while another writer still has it open.
                using var fileStream = new System.IO.FileStream(file, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite);
                fileStream.CopyTo(entryStream);
            }
        }

        // The stream is rewound so the response is sent from the start of the zip.
        zipStream.Position = 0;
        var fromStr = fromDate.ToString("yyyyMMdd");
        var toStr = toDate.ToString("yyyyMMdd");
        // The download name uses the requested range, for example
        // zennerel-logs-yyyyMMdd-to-yyyyMMdd.zip.
        var downloadName = $"zennerel-logs-{fromStr}-to-{toStr}.zip";
        return File(zipStream, "application/zip", downloadName);
    }

    [HttpGet("logs/files")]
    [Microsoft.AspNetCore.Authorization.Authorize(Roles = "admin,security_admin")]
    public IActionResult GetLogFiles()
    {
        var logDir = GetLogDirectory();
        if (logDir is null || !Directory.Exists(logDir))
        {
            return Ok(new { files = Array.Empty<object>() });
        }

        // sizeMb is bytes divided by 1,048,576 and rounded to 2 places, so 1,572,864 bytes is
        // reported as 1.5.
        var files = Directory.GetFiles(logDir, "zennerel-*.log")
            .Select(f => new FileInfo(f))
            .OrderByDescending(f => f.Name)
            .Select(f => new { name = f.Name, size = f.Length, sizeMb = Math.Round(f.Length / 1_048_576.0, 2), modified = f.LastWriteTimeUtc })
            .ToList();

        return Ok(new { files, directory = logDir });
    }

    /// <summary>
    /// Returns a fixed path chosen by operating system and never null, despite the nullable return
    /// type.
    /// </summary>
    private static string? GetLogDirectory()
    {
        return OperatingSystem.IsWindows()
            ? @"C:\ProgramData\Privetec\ZENNEREL\Logs"
            : "/var/log/zennerel";
    }

    /// <summary>
    /// MaxAge is one hour, set independently of any expiry inside the token. SameSite Strict keeps
    /// the browser from sending the cookie on cross-site requests.
    /// </summary>
    private void SetSessionCookie(string jwt)
    {
        Response.Cookies.Append(CookieName, jwt, new CookieOptions
        {
            HttpOnly = true,
            Secure = true,
            SameSite = SameSiteMode.Strict,
            Path = "/",
            MaxAge = TimeSpan.FromHours(1),
        });
    }

    // The file the server loaded its configuration from (ZENNEREL_CONFIG_PATH, else the OS default).
    private static string GetConfigPath() => Privetec.ZenneRel.Infrastructure.Configuration.ZenneRelConfigLoader.ResolveConfigPath();

    /// <summary>
    /// Returns null only when the file is missing. Unreadable or malformed JSON throws instead.
    /// </summary>
    private static JsonDocument? LoadConfig()
    {
        var path = GetConfigPath();
        return System.IO.File.Exists(path) ? JsonDocument.Parse(System.IO.File.ReadAllText(path)) : null;
    }
}
