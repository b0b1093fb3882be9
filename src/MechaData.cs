/*
 * Declares MechaData as a sealed record with no members.
 */
namespace Melretec.EKP
{
    public sealed record MechaData
    {
    }
}
