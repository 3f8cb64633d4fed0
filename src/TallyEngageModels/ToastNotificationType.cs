/*
 * Lists the five toast notification kinds, from Info to Custom.
 */
namespace Tally.Engage.Models
{
    public enum ToastNotificationType { Info, Success, Warning, Error, Custom }
}
