/*
 * Declares one method that pushes a text message as a notification.
 */
namespace VallaTro.Services.Interfaces
{
    public interface INotificationService
    {
        void PushNotification(string message);
    }
}
