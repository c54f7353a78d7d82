/*
 * KYC state text the player data is parsed into; anything unrecognised reads as NOT_SUBMITTED.
 */
namespace TorriVik.RummySport
{
    public enum KYCStatusState
    {
        NOT_SUBMITTED,
        PENDING_FOR_APPROVAL,
        APPROVED
    }
}
