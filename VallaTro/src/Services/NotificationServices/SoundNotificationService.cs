using System.Media;
using VallaTro.Services.Interfaces;

namespace VallaTro.Services.NotificationServices
{
    /// <summary>
    /// Plays the system alert sound; the message itself is not shown.
    /// </summary>
    public class SoundNotificationService : INotificationService
    {
        public void PushNotification(string message)
        {
            SystemSounds.Exclamation.Play();
        }
    }
}
