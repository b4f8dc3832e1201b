/*
 * Request, result and status shapes for deleting an account. They cover a start request with an
 * email and an integer reason, a code to verify, and a success flag with an optional message. They
 * also cover a status snapshot whose fields after State are all nullable, and an admin list of
 * pending deletions.
 */
namespace OgrenciYurduTakipMobil.Models;

public class AccountDeletionStartRequestDto
{
    public string Email { get; set; } = string.Empty;
    public int Reason { get; set; }
}

public class AccountDeletionVerifyRequestDto
{
    public string Code { get; set; } = string.Empty;
}

public class AccountDeletionResultDto
{
    public bool Success { get; set; }
    public string? Message { get; set; }
}

public class AccountDeletionStatusDto
{
    public int State { get; set; }
    public string? Email { get; set; }
    public DateTime? CodeExpiresAt { get; set; }
    public int? AttemptsRemaining { get; set; }
    public DateTime? EffectiveAt { get; set; }
}

public class AdminPendingDeletionItemDto
{
    public int UserId { get; set; }
    public string FullName { get; set; } = string.Empty;
    public string Role { get; set; } = string.Empty;
    public int Reason { get; set; }
    public DateTime VerifiedAt { get; set; }
    public DateTime EffectiveAt { get; set; }
}

public class AdminPendingDeletionListDto
{
    /// <summary>
    /// A new list starts empty rather than null.
    /// </summary>
    public List<AdminPendingDeletionItemDto> Items { get; set; } = [];
}
