using CommonServiceLocator;
using VallaTro.Services.Interfaces;

namespace VallaTro.Services.NotificationServices
{
    /// <summary>
    /// Shows the message in the app through StateService.Notification, which the main window shows.
    /// </summary>
    public class LocalNotificationService : INotificationService
    {
        public void PushNotification(string message)
        {
            ServiceLocator.Current.GetInstance<StateService>().Notification = message;
        }
    }
}
