/*
 * Carries a secret with its code, optional description and optional client Guid.
 */
using lorlaVel.Commands;

namespace QUAVAZO.Commands;

public class SaveSecretCommand : Command
{
    public Guid? ClientUid { get; set; }
    public string Code { get; set; } = null!;
    public string? Description { get; set; }
    public string Secret { get; set; } = null!;
}
