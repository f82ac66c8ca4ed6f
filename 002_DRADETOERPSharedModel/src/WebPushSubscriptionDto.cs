/*
 * Carries a push subscription; Endpoint, P256dh and Auth start as empty strings, while DeviceName
 * is optional.
 */
namespace DRADETO.ERP.Shared.Model;

public class WebPushSubscriptionDto
{
    public String Endpoint { get; set; } = String.Empty;
    public String P256dh { get; set; } = String.Empty;
    public String Auth { get; set; } = String.Empty;
    public String? DeviceName { get; set; }
}
