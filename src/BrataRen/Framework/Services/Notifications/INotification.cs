/*
 * Declares a notification service with a settable enable flag and a registration call.
 */
using BrataRen.Framework.Core;

namespace BrataRen.Framework.Services.Notifications
{
    public interface INotification : IProvider, IService
    {
        bool isEnabled { get; set; }
        void RegisterNotificationService();
    }
}
